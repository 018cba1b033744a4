/*
 * Holds a named RGB color and keeps it in a colon-joined text form, which is the only member
 * written to XML because every other property is marked XmlIgnore. Compress rebuilds that text
 * from the name and channel values. Uncompress parses the text back and also builds the Color
 * value. So after changing Name or a channel, a caller runs Compress before serializing, and after
 * deserializing it runs Uncompress before reading the fields. Malformed text makes Uncompress log
 * the problem and fall back to Reset.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using NLog;

namespace MidaRo.QuadaTor
{
    [Serializable]
    public class ColorItem
    {
        public static string CLASS_NAME = typeof(ColorItem).ToString();

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string mCompressed;
        private string mName;
        private int mRed;
        private int mGreen;
        private int mBlue;

		/// <summary>
		/// Only Uncompress sets this field. Reset, both Set overloads and the constructors leave it
		/// untouched, so ColorValue keeps its default until Uncompress runs.
		/// </summary>
		private Color mColor;

        public string Compressed
        {
            get { return mCompressed; }
            set { mCompressed = value; }
        }

        [XmlIgnore]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        [XmlIgnore]
        public int Red
        {
            get { return mRed; }
            set { mRed = value; }
        }

        [XmlIgnore]
        public int Green
        {
            get { return mGreen; }
            set { mGreen = value; }
        }

        [XmlIgnore]
        public int Blue
        {
            get { return mBlue; }
            set { mBlue = value; }
        }

 		[XmlIgnore]
 		public Color ColorValue
 		{
 			get { return mColor; }
 			set { mColor = value; }
 		}

        /// <summary>
        /// Starts as black 0,0,0 with its compressed text already filled in.
        /// </summary>
        public ColorItem()
        {
            Reset();
        }

        public ColorItem(string aName, int aRed, int aGreen, int aBlue)
        {
            Set(aName, aRed, aGreen, aBlue);
        }

        public ColorItem(ColorItem aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mName  = "black";
            mRed = 0;
            mGreen = 0;
            mBlue = 0;
            Compress();
        }

        public void Set(string aName, int aRed, int aGreen, int aBlue)
        {
            mName = aName;
            mRed = aRed;
            mGreen = aGreen;
            mBlue = aBlue;
            Compress();
        }

        public void Set(ColorItem from)
        {
            mName = from.mName;
            mRed = from.mRed;
            mGreen = from.mGreen;
            mBlue = from.mBlue;
            Compress();
        }

        public override string ToString()
        {
            String r = "Compressed='" + mCompressed + "', Name='" + mName + "', Red=" + mRed
                     + ", Green=" + mGreen + ", Blue='" + mBlue + ", Color=" + mColor.ToString();

            return r;
        }

        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " Compressed='" + mCompressed + "', Name='" + mName
                + "', Red=" + mRed + ", Green=" + mGreen + ", Blue=" + mBlue + ", Color=" + mColor.ToString());
        }

        public void LogitL(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " Compressed='" + mCompressed + "'");
        }

        /// <summary>
        /// Serializes through the public Compressed property only, so the output is current only if
        /// Compress ran after the last field change. Failures are logged and rethrown wrapped in a
        /// new exception.
        /// </summary>
        public String ToXML()
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(ColorItem));
                StringWriter sw = new StringWriter();
                xs.Serialize(sw, this);

                return sw.ToString();
            }
            catch (Exception excp)
            {
                logger.Error("ColorItem.ToXML: Exception '" + excp + "'");
                throw new Exception("ColorItem_ToXML", excp);
            }
        }

        /// <summary>
        /// Builds and returns a new item rather than filling this one, and null or empty input
        /// gives null. The deserializer runs the default constructor and then sets only Compressed.
        /// The returned item's name and channels therefore stay at the black defaults until
        /// Uncompress is called.
        /// </summary>
        public ColorItem FromXML(String xml)
        {
            ColorItem pi = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer oDeserializer = new XmlSerializer(typeof(ColorItem));
                    pi = (ColorItem)oDeserializer.Deserialize(new StringReader(xml));
                }
                catch (Exception excp)
                {
                    logger.Error("ColorItem.FromXML: Got exception '" + excp + "'");
                    throw new Exception("ColorItem_FromXML", excp);
                }
            }

            return pi;
        }

        public void Compress()
        {
            // Produces name:red:green:blue; for example, blue with 0,0,255 gives "blue:0:0:255".
            mCompressed = mName + ":" + mRed + ":" + mGreen + ":" + mBlue;
        }

        public void Uncompress()
        {
            char[] aDelim = { ':' };

            String[] fields = mCompressed.Split(aDelim);

            // Exactly four fields are required. A name containing a colon, or a missing field,
            // fails here and resets the item to black.
            if (fields.Length != 4)
            {
                logger.Error(CLASS_NAME + ".Uncompress: ColorItem '" + mCompressed + "' has wrong num of fields (" + fields.Length + "), reseting");
                Reset();
                return;
            }

            try
            {
                mName = fields[0];
                mRed = int.Parse(fields[1]);
                mGreen = int.Parse(fields[2]);
                mBlue = int.Parse(fields[3]);
                // A failure parsing a channel reaches the outer catch and resets the whole item. A
                // failure building the Color only replaces the Color with black and keeps the
                // parsed name and channels.
                try
                {
                    mColor = new Microsoft.Xna.Framework.Color(mRed, mGreen, mBlue);
                }
                catch (Exception ex1)
                {
                    logger.Error("ColorItem.Uncompress: RGB(" + mRed + "," + mGreen + "," + mBlue + ") got ex:" + ex1);
                    mColor = Microsoft.Xna.Framework.Color.Black;
                }
            }
            catch (Exception ex)
            {
                logger.Error(CLASS_NAME + ".Uncompress: got ex:" + ex + ", resetting");
                Reset();
            }
        }
    } // end of ColorItem
}
