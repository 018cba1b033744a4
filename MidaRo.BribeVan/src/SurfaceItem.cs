/*
 * Base record for anything placed on the drawing surface: a name plus a screen rectangle, with
 * helpers to copy, log, hit-test and round-trip itself through XML and files. Both Set overloads
 * reset before assigning, so every copy starts from cleared fields. ToXML and FromXML build an
 * XmlSerializer for the runtime type of the instance they are called on, so a derived class writes
 * and expects its own public properties. ReadFile parses a file into a new object and then copies
 * only its name and area into this one. Static helpers search and log a List<SurfaceItem> by name
 * or rectangle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using MidaRo.QuadaTor;

namespace MidaRo.BribeVan
{
    // --- SurfaceItem constants and records ---
    [Serializable()]
    public class SurfaceItem
    {
        public static String CLASS_NAME = typeof(SurfaceItem).Name;

        // --- Members ---
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// FindName and GetName compare this with ==, so lookups are exact and case-sensitive.
        /// </summary>
        protected String mName;
        protected Rectangle mScreenArea;

        // --- Properties ---
        public String NameValue
        {
            get { return mName; }
            set { mName = value; }
        }

        public Rectangle ScreenAreaValue
        {
            get { return mScreenArea; }
            set { mScreenArea = value; }
        }

        // --- Constructors and Destructors ---
        public SurfaceItem()
        {
            // Reset is non-virtual, so this always runs SurfaceItem.Reset, even while a derived
            // object is being constructed.
            Reset();
        }

        public SurfaceItem(String aName, Rectangle aScreenArea)
        {
            Set(aName, aScreenArea);
        }

        public SurfaceItem(SurfaceItem aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mName = "";
            mScreenArea = new Rectangle();
        }

        public void Set(String aName, Rectangle aScreenArea)
        {
            Reset();
            mName = aName;
            mScreenArea = new Rectangle(aScreenArea.X, aScreenArea.Y, aScreenArea.Width, aScreenArea.Height);
        }

        public void Set(SurfaceItem aFrom)
        {
            Reset();
            mName = aFrom.mName;
            mScreenArea = new Rectangle(aFrom.mScreenArea.X, aFrom.mScreenArea.Y, aFrom.mScreenArea.Width, aFrom.mScreenArea.Height);
        }

        // --- Methods ---
        public static String ToStringP(SurfaceItem aValue)
        {
            // Gives "null" for a null item instead of throwing, for use in log text.
            if (aValue == null) return "null";

            return aValue.ToString();
        }

        public override String ToString()
        {
            return "mName='" + mName + "', DerivedType='" + GetDerivedType() +
               "', mScreenArea= " + "[" + mScreenArea.ToString() + "]";
        }

        public void Logit(NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            String s = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, s);
        }

        public String LogitDetailToString(NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // When IdLibrary.WithinLoggerLevel reports false, an empty string is returned before
            // any formatting is done.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return ""; // FAST OUT IF NOT READY

            StringBuilder sb = new StringBuilder();
            // UNKNOWN gives the one-line ToString form, and because ToString is virtual a derived
            // override such as StatusBar's is used. Every other depth produces the same multi-line
            // block, and the depth appears only in its header.
            if (aDepth == IdLibrary.LogDocDepth.UNKNOWN)
            {
                sb.Append(aIndent + aHeader + " " + ToString());
            }
            else
            {
                sb.AppendLine(aIndent + aHeader + " SurfaceItem (" + aDepth.ToString() + "):");
                sb.AppendLine(aIndent + "    mName='" + mName + "', DerivedType='" + GetDerivedType() + "'");
                sb.AppendLine(aIndent + "    mScreenArea='" + mScreenArea.ToString() + "'");
                sb.AppendLine(aIndent + "    End of SurfaceItem");
            }
            String sOut = sb.ToString();
            return sOut;
        }

        public String ToXML()
        {
            try
            {
                // The serializer is built for the runtime type, so the XML holds the public properties
                // NameValue and ScreenAreaValue plus any a derived type adds.
                XmlSerializer xs = new XmlSerializer(GetType());
                using (StringWriter sw = new IdLibrary.Utf8StringWriter())
                {
                    xs.Serialize(sw, this);
                    String xml = sw.ToString();
                    return xml;
                }
            }
            catch (System.Exception e)
            {
                // Failures are logged and rethrown wrapped in an Exception with the message ToXML,
                // which WriteFile turns into false.
                logger.Error("ToXML: Exception '" + e + "'");
                throw new System.Exception("ToXML", e);
            }
        }

        public SurfaceItem FromXML(String xml)
        {
            // Null or empty input returns null without creating a serializer. Otherwise the result
            // is a new object and this instance is left unchanged.
            SurfaceItem item = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(GetType());
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are refused and no resolver is set, so the parser loads no external
                    // entities or files.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
                    {
                        item = (SurfaceItem)xs.Deserialize(reader);
                    }
                }
                catch (System.Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new System.Exception("FromXML", e);
                }
            }
            return item;
        }

        // Open and Save
        public bool WriteFile(String fileName)
        {
            try
            {
                // Any failure, from opening the file through serialising, is logged at Info and
                // returned as false.
                StreamWriter w = new StreamWriter(fileName);
                w.Write(ToXML());
                w.Close();
            }
            catch (Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        public bool ReadFile(String fileName)
        {
            try
            {
                StreamReader r = new StreamReader(fileName);
                String s = r.ReadToEnd();
                r.Close();

                // Set(SurfaceItem) copies only the name and rectangle, so fields a derived class
                // adds are not loaded into this instance. An empty file makes FromXML return null.
                // Set then throws after its Reset has already cleared this item, so false comes
                // back with an empty name and a zero area.
                SurfaceItem copyItem = FromXML(s);
                Set(copyItem);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        public bool CoordinatesWithinArea(int aX, int aY)
        {
            // XNA's Contains includes the left and top edges and excludes the right and bottom
            // ones. For the area (10,10,300,50), (10,10) is inside, but (310,10) and (10,60) are
            // not.
            return mScreenArea.Contains(aX, aY);
        }

        public virtual String GetDerivedType()
        {
            return CLASS_NAME;
        }



        // --- Items list helper ---
        // For aList<SurfaceItem>

        public static int FindName(List<SurfaceItem> aList, String aValue)
        {
            // Returns the index of the first match, so later duplicates are not reported; -1 means
            // no item has that name.
            for (int i = 0; i < aList.Count; i++)
            {
                if (aList[i].NameValue == aValue)
                {
                    return i;
                }
            }
            return -1;
        }

        public static SurfaceItem GetName(List<SurfaceItem> aList, String aValue)
        {
            foreach (SurfaceItem item in aList)
            {
                if (item.NameValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        public static int FindScreenArea(List<SurfaceItem> aList, Rectangle aValue)
        {
            for (int i = 0; i < aList.Count; i++)
            {
                // Rectangle equality compares X, Y, Width and Height, so only an identical
                // rectangle matches, not one that overlaps or contains it.
                if (aList[i].ScreenAreaValue == aValue)
                {
                    return i;
                }
            }
            return -1;
        }

        public static SurfaceItem GetScreenArea(List<SurfaceItem> aList, Rectangle aValue)
        {
            foreach (SurfaceItem item in aList)
            {
                if (item.ScreenAreaValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        public static String ListToString(List<SurfaceItem> aList)
        {
            // Only the count is shown, and a null list gives "null" instead of throwing.
            return "aList= " + (aList == null ? "null" : "(Cnt=" + aList.Count + ")");
        }

        public static void ListLogit(List<SurfaceItem> aList, NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            String o = ListLogitDetailToString(aList, aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, o);
        }

        public static String ListLogitDetailToString(List<SurfaceItem> aList, NLog.LogLevel aLevel, String aIndent, String aHeader, IdLibrary.LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) return ""; // FAST OUT IF NOT READY

            StringBuilder sb = new StringBuilder();
            if (aDepth == IdLibrary.LogDocDepth.UNKNOWN)
            {
                // UNKNOWN gives only the header and count, with no items listed.
                sb.Append(aIndent + aHeader + " SurfaceList. item count=" + aList.Count + ":");
            }
            else
            {
                sb.AppendLine();
                sb.AppendLine(aIndent + aHeader + " SurfaceList. item count=" + aList.Count + " (" + aDepth + "):");
                for (int i = 0; i < aList.Count; i++)
                {
                    String o1;
                    // Each depth sends items one step further down: L1 items are logged at L1, L2
                    // items at L3, and L3 items at UNKNOWN, which collapses them to the one-line
                    // form. Any other depth writes the word unknown for every item.
                    switch (aDepth)
                    {
                        case IdLibrary.LogDocDepth.L1:
                            o1 = aList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.L1); break;
                        case IdLibrary.LogDocDepth.L2:
                            o1 = aList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.L3); break;
                        case IdLibrary.LogDocDepth.L3:
                            o1 = aList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.UNKNOWN); break;
                        default:
                            o1 = "unknown";
                            break;
                    }
                    sb.AppendLine(o1);
                }
                sb.Append(aIndent + "    End of SurfaceList");
            }

            String sOut = sb.ToString();
            return sOut;
        }
    }
}
