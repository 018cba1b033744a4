/*
 * Converts between bytes and text with one shared UTF-8 encoder, and writes byte buffers to the
 * class logger as hex dumps. The string converters return the literal text "(null)" for a null
 * buffer instead of throwing. The offset form first copies the requested slice into a new array
 * through MakeZeroBased and then decodes that copy.
 */
using System.Linq;
using System.Text;
using NLog;

namespace MidaRo.QuadaTor
{
    public static class ByteConvert
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        static UTF8Encoding encScheme = new UTF8Encoding();

        public static string ArrayToString(byte [] buffer)
        {
            if (buffer == null)
                return "(null)";

            return encScheme.GetString(buffer);
        }

		public static char ByteToChar(byte b)
		{
            byte[] singleByte = new byte[1];
            singleByte[0] = b;

            // Decodes the single byte as UTF-8 and takes its first char, which for values 0 to 127
            // is the same character code.
            return encScheme.GetString(singleByte)[0];
		}

        public static string ArrayToString(byte [] buffer, int aOffset, int aCount)
        {
            if (buffer == null)
                return "(null)";

            byte [] result = MakeZeroBased(buffer, aOffset, aCount);

            return encScheme.GetString(result);
        }

        public static byte[] StringToArray(string str)
        { 
            return encScheme.GetBytes(str);
        }

		public static byte CharToByte(char aChar)
		{
            string s = aChar.ToString();

			// Returns only the first byte of the UTF-8 encoding. For ASCII characters that is the
			// character code; for others it is the lead byte of a longer sequence.
			return encScheme.GetBytes(s)[0];
		}

        /// <summary>
        /// Copies aLength bytes starting at aInput[aStartIdx] into a new array that starts at index
        /// 0. For example, start 3 with length 2 copies input[3] and input[4]. The range must lie
        /// inside aInput, or the array indexer throws.
        /// </summary>
        public static byte [] MakeZeroBased(byte [] aInput, int aStartIdx, int aLength)
        {
            byte [] output = new byte[aLength];

            int numFound = aStartIdx;
            for (int i = 0; i < aLength; i++)
            {
                if (i >= aLength)
                    break;
                output[i] = aInput[numFound];
                numFound++;
            }

            return output;
        }

        public static void LogBytes(LogLevel lvl, byte[] buffer, int len)
        {
            LogBytes(lvl, buffer, len, 0);
        }

        public static void LogBytes(LogLevel lvl, byte[] buffer, int len, int indent)
        {
            string ind = "";
            if (indent > 0)
                ind = "                                                                                                                                    ".Substring(0, indent);

            if (buffer == null || len < 0)
            {
                logger.Error(ind + "LogBytes: invalid buffer or len argument");
                return;
            }

            logger.Log(lvl, ind + "LogBytes: buffer length=" + len);
            int i;
            StringBuilder sbLine = new StringBuilder(3 * 16);
            StringBuilder sbChar = new StringBuilder(16);
            // A line is flushed every 10 bytes. Each byte adds four characters, so a full hex
            // column is 40 wide, and the -48 alignment pads it so the character column lines up.
            // For len 25 this logs lines of 10, 10 and 5 bytes, the last one through the check
            // after the loop.
            for (i = 0; i < len; i++)
            {
                if (i % 10 == 0 && i > 0)
                {
                    logger.Log(lvl, ind + $"    {sbLine,-48}    {sbChar}");
                    sbLine.Length = 0;
                    sbChar.Length = 0;
                }
                sbLine.Append($"  {buffer[i]:x2}");
                // Only printable ASCII 32 to 126 is shown as itself; every other byte shows as a
                // dot.
                if (buffer[i] >= 32 && buffer[i] < 127)
                    sbChar.Append((char)buffer[i]);
                else
                    sbChar.Append(".");
            }
            if (sbLine.Length > 0)
                logger.Log(lvl, ind + $"    {sbLine,-48}    {sbChar}");
        }
    } // end class ByteConvert
}
