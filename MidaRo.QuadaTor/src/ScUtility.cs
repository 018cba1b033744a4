/*
 * Static helpers that compare successive mouse states and that build and filter NLog messages. The
 * mouse helpers take the current and previous frame's states and report any change or a new button
 * press. The logging helpers format a list of strings with its count and each entry's index and
 * length, gated by WithinLoggerLevel.
 */
namespace MidaRo.QuadaTor
{
    using Microsoft.Xna.Framework.Input;
    using NLog;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;

    public static class ScUtility
    {
        /// <summary>
        /// True if the position or the left or right button differs; the middle button, extra
        /// buttons and scroll wheel are not compared.
        /// </summary>
        public static bool MouseStateChanged(MouseState mouseStateCurrent, MouseState mouseStatePrevious)
        {
            bool flag = false;
            if (mouseStateCurrent.X != mouseStatePrevious.X)
            {
                flag = true;
            }
            if (mouseStateCurrent.Y != mouseStatePrevious.Y)
            {
                flag = true;
            }
            if (mouseStateCurrent.LeftButton != mouseStatePrevious.LeftButton)
            {
                flag = true;
            }
            if (mouseStateCurrent.RightButton != mouseStatePrevious.RightButton)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Detects the frame in which the left or right button goes from released to pressed, so
        /// holding a button reports true once, not on every frame.
        /// </summary>
        public static bool MouseWasClicked(MouseState mouseStateCurrent, MouseState mouseStatePrevious)
        {
            if ((mouseStateCurrent.LeftButton == ButtonState.Pressed) && (mouseStatePrevious.LeftButton == ButtonState.Released))
            {
                return true;
            }
            if ((mouseStateCurrent.RightButton == ButtonState.Pressed) && (mouseStatePrevious.RightButton == ButtonState.Released))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Logs the formatted text at aLevel; when that level is filtered out, the text is empty.
        /// </summary>
        public static void LogStringList(NLog.Logger logger, LogLevel aLevel, string aIndent, string aHeader, List<string> aString)
        {
            string str = LogStringListToString(logger, aLevel, aIndent, aHeader, aString);
            logger.Log(aLevel, str);
        }

        /// <summary>
        /// Returns "" without reading the list when the level is filtered out; otherwise returns a
        /// header line with the count, then one line per entry. With indent "  ", header "Items"
        /// and list ["ab"], the result is "  Items (Cnt=1)" then "      [0]: 'ab' (2)", each line
        /// ending in CRLF.
        /// </summary>
        public static string LogStringListToString(NLog.Logger logger, LogLevel aLevel, string aIndent, string aHeader, List<string> aString)
        {
            if (!WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }
            StringBuilder builder = new StringBuilder();
            builder.Append(aIndent + aHeader + " (Cnt=" + aString.Count + ")\r\n");
            for (int i = 0; i < aString.Count; i++)
            {
                builder.Append(string.Concat(new object[] { aIndent, "    [", i, "]: '", aString[i], "' (", aString[i].Length, ")\r\n" }));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Matches aLevel against each level in turn and returns the logger's corresponding
        /// Is...Enabled flag.
        /// </summary>
        public static bool WithinLoggerLevel(NLog.Logger aLogger, LogLevel aLevel)
        {
            if ((aLevel == LogLevel.Trace) && aLogger.IsTraceEnabled)
            {
                return true;
            }
            if ((aLevel == LogLevel.Debug) && aLogger.IsDebugEnabled)
            {
                return true;
            }
            if ((aLevel == LogLevel.Info) && aLogger.IsInfoEnabled)
            {
                return true;
            }
            if ((aLevel == LogLevel.Warn) && aLogger.IsWarnEnabled)
            {
                return true;
            }
            if ((aLevel == LogLevel.Fatal) && aLogger.IsFatalEnabled)
            {
                return true;
            }
            // Error always passes, even if the logger has it disabled. Off never passes.
            return (aLevel == LogLevel.Error);
        }
    }
}
