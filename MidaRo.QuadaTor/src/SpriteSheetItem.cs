/*
 * A name paired with an XNA rectangle, with XML round-tripping through XmlSerializer and logging
 * through a per-class NLog logger. Serialization works on the public Name and Rect properties.
 * Failures in either direction are logged at Error and rethrown wrapped in a plain Exception that
 * carries the original as its inner exception.
 */
namespace MidaRo.QuadaTor
{
    using Microsoft.Xna.Framework;
    using NLog;
    using System;
    using System.IO;
    using System.Xml.Serialization;

    [Serializable]
    public class SpriteSheetItem
    {
        public static string CLASS_NAME = typeof(SpriteSheetItem).ToString();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private string mName;
        private Microsoft.Xna.Framework.Rectangle mRect;

        public SpriteSheetItem()
        {
            this.Reset();
        }

        public SpriteSheetItem(string aName, Microsoft.Xna.Framework.Rectangle aRect)
        {
            this.Set(aName, aRect);
        }

        public SpriteSheetItem(SpriteSheetItem aItem)
        {
            this.Set(aItem);
        }

        /// <summary>
        /// Builds and returns a new item from the XML and leaves this one unchanged; null or empty
        /// input returns null.
        /// </summary>
        public SpriteSheetItem FromXML(string xml)
        {
            SpriteSheetItem item = null;
            if ((xml != null) && (xml.Length > 0))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SpriteSheetItem));
                    item = (SpriteSheetItem) serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception exception)
                {
                    logger.Error("SpriteSheetItem.FromXML: Got exception '" + exception + "'");
                    throw new Exception("SpriteSheetItem_FromXML", exception);
                }
            }
            return item;
        }

        /// <summary>
        /// Writes the name and rectangle at the given level, prefixed by hdr; LogitL writes the
        /// same message.
        /// </summary>
        public void Logit(string hdr, LogLevel lvl)
        {
            logger.Log(lvl, hdr + "Name=" + this.mName + ", Rect=" + this.mRect);
        }

        public void LogitL(string hdr, LogLevel lvl)
        {
            logger.Log(lvl, hdr + "Name=" + this.mName + ", Rect=" + this.mRect);
        }

        /// <summary>
        /// Empty name and Rectangle.Empty; the parameterless constructor, which XmlSerializer uses,
        /// starts from this state.
        /// </summary>
        public void Reset()
        {
            this.mRect = Microsoft.Xna.Framework.Rectangle.Empty;
            this.mName = "";
        }

        public void Set(string aName, Microsoft.Xna.Framework.Rectangle aRect)
        {
            this.mRect = aRect;
            this.mName = aName;
        }

        /// <summary>
        /// Rectangle is a struct, so the copied rectangle is independent of the source.
        /// </summary>
        public void Set(SpriteSheetItem from)
        {
            this.mRect = from.mRect;
            this.mName = from.mName;
        }

        /// <summary>
        /// Serializes this item to an XML string that FromXML can read back.
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SpriteSheetItem));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, this);
                return writer.ToString();
            }
            catch (Exception exception)
            {
                logger.Error("SpriteSheetItem.ToXML: Exception '" + exception + "'");
                throw new Exception("SpriteSheetItem_ToXML", exception);
            }
        }

        /// <summary>
        /// Same fields as Logit's message, with the name in single quotes.
        /// </summary>
        public override string ToString()
        {
            return ("Name='" + this.mName + "', Rect=" + this.mRect);
        }

        public Microsoft.Xna.Framework.Rectangle Rect
        {
            get
            {
                return this.mRect;
            }
            set
            {
                this.mRect = value;
            }
        }

        public string Name
        {
            get
            {
                return this.mName;
            }
            set
            {
                this.mName = value;
            }
        }
    }
}
