/*
 * Keeps an ordered list of ColorItem objects and stores it as indented UTF-8 XML, where each item
 * appears only as its compressed text. WriteFile compresses every item, serializes through ToXML
 * and writes the file. ReadFile reads the file, deserializes through FromXML, which uncompresses
 * each item, and copies the result into this list with Set. Lookups by name scan from the front,
 * and the index accessors check bounds and report failure with null or false instead of throwing.
 * Tester exercises construction, copying, search and removal and reports the outcome as a bool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using NLog;

namespace MidaRo.QuadaTor
{
    [Serializable]
    public class ColorList
    {
        public static string CLASS_NAME = typeof(ColorList).ToString();

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private List<ColorItem> mTheList;

        /// <summary>
        /// Public read/write so XmlSerializer can read and write the items; assigning it replaces
        /// the list this object works on.
        /// </summary>
        public List<ColorItem> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        public ColorList()
        {
            Reset();
        }

        public ColorList(ColorList aList)
        {
            Set(aList);
        }

        public void Reset()
        {
            mTheList = new List<ColorItem>();
        }

        /// <summary>
        /// Builds a new list of item copies, so later changes to either list, or to the items in
        /// it, do not affect the other. A null argument throws.
        /// </summary>
        public void Set(ColorList from)
        {
            mTheList = new List<ColorItem>();
            for (int i = 0; i < from.mTheList.Count; i++)
                mTheList.Add(new ColorItem(from.mTheList[i]));
        }

        public void AddItem(ColorItem item)
        {
            // Adds the reference itself without copying, and accepts duplicate names.
            mTheList.Add(item);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        public ColorItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
                return null;
            return mTheList[idx];
        }

        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
                return false;
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// Returns the index of the first item whose name matches exactly and case-sensitively, or
        /// -1 if none does; with duplicate names the earliest one wins.
        /// </summary>
        public int FindName(string aName)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].Name == aName)
                    return i;
            }

            return -1;
        }

        public override string ToString()
        {
            String res = "ColorList item count=" + mTheList.Count() + "\r\n";

            for (int i = 0; i < mTheList.Count(); i++)
            {
                res = res + "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }

            res = res + "End of ColorList";

            return res;
        }

        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            if (hdr == "")
                logger.Log(lvl, indent + "ColorList: item count=" + mTheList.Count() + ":");
            else
                logger.Log(lvl, indent + hdr + " ColorList: item count=" + mTheList.Count() + ":");

            for (int i = 0; i < mTheList.Count(); i++)
            {
                mTheList[i].Logit(indent + "  ", "[" + i + "]:", lvl);
            }

            logger.Log(lvl, indent + "End of ColorList");
        }

        public void LogitL(String indent, String hdr, LogLevel lvl)
        {
            if (hdr == "")
                logger.Log(lvl, indent + "ColorList: item count=" + mTheList.Count() + ":");
            else
                logger.Log(lvl, indent + hdr + " ColorList: item count=" + mTheList.Count() + ":");

            for (int i = 0; i < mTheList.Count(); i++)
            {
                mTheList[i].LogitL(indent + "  ", "[" + i + "]:", lvl);
            }

            logger.Log(lvl, indent + "End of ColorList");
        }

        public String ToXML()
        {
            try
            {
                // Serializes into a memory stream with a UTF-8 encoder that writes no byte-order
                // mark and indents by two spaces, then decodes the stream bytes back into a
                // string. Errors are logged and rethrown wrapped in a new exception.
                MemoryStream theStream = new MemoryStream();

                XmlSerializer xs = new XmlSerializer(typeof(ColorList));
                XmlTextWriter xt = new XmlTextWriter(theStream, new System.Text.UTF8Encoding(false));
                xt.Formatting = Formatting.Indented;
                xt.Indentation = 2;
                xs.Serialize(xt, this);

                byte[] arr = ((MemoryStream)xt.BaseStream).ToArray();
                return UTF8ByteArrayToString(arr);
            }
            catch (Exception ex)
            {
                logger.Error("ColorList.ToXML: Exception '" + ex + "'");
                throw new Exception("ColorList_ToXML", ex);
            }
        }

        private static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public ColorList FromXML(String xml)
        {
            ColorList pi = null;

            // Null or empty text returns null without throwing. Otherwise the items are
            // uncompressed right after deserializing, so their name, channels and Color come from
            // the stored text.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer oDeserializer = new XmlSerializer(typeof(ColorList));
                    pi = (ColorList)oDeserializer.Deserialize(new StringReader(xml));
                    pi.Uncompress();
                }
                catch (Exception excp)
                {
                    logger.Error("ColorList.FromXML: Got exception '" + excp + "'");
                    throw new Exception("ColorList_FromXML", excp);
                }
            }

            return pi;
        }

        public bool WriteFile(String fileName)
        {
            try
            {
                int i;
                StreamWriter oWriter = new StreamWriter(fileName);

                // Compressing first makes the stored text match any changes made through Name or
                // the channel properties since the last Compress.
                for (i = 0; i < mTheList.Count; i++)
                {
                    mTheList[i].Compress();
                }

                String xmlStr = ToXML();
                oWriter.Write(xmlStr);
                oWriter.Close();
            }
            catch (Exception excp)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + excp + "'");
                return false;
            }

            return true;
        }

        public bool ReadFile(String fileName)
        {
            try
            {
                StreamReader oReader = new StreamReader(fileName);
                String xmlStr = oReader.ReadToEnd();
                oReader.Close();

                // Any failure is logged and reported as false. This includes an empty file, where
                // FromXML returns null and Set then throws.
                Set(FromXML(xmlStr));
            }
            catch (Exception excp)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + excp + "'");
                return false;
            }

            return true;
        }

        public static bool Tester()
        {
            logger.Info("");

            ColorItem pi1 = new ColorItem();
            logger.Info(CLASS_NAME + ".Tester:2: empty pi1='" + pi1.ToString() + "'");

            ColorItem pi2 = new ColorItem("blue", 0, 0, 255);
            pi2.Logit("  ", CLASS_NAME + ".Tester:3: pi2:", LogLevel.Info);

            ColorItem pi3 = new ColorItem(pi2);
            pi3.Name = "dkblue";
            pi3.Blue = 64;             // make it (0,0,64) for search by name
            pi3.Compress();

            pi3.LogitL("  ", CLASS_NAME + ".Tester:3.5: pi3:", LogLevel.Info);

            ColorList gl1 = new ColorList();

            gl1.AddItem(pi1);
            gl1.Logit("  ", CLASS_NAME + ".Tester:4: 1 item list:", LogLevel.Info);

            // gl2 is a deep copy of gl1, so after the adds gl2 holds black, blue and dkblue while
            // gl1 still holds one item. FindName("blue") is therefore expected to give index 1.
            ColorList gl2 = new ColorList(gl1);
            gl2.AddItem(pi2);
            gl2.AddItem(pi3);

            logger.Info("  " + CLASS_NAME + ".Tester:4.5: 3 item list='" + gl2.ToString());

            int p = gl2.FindName("blue");

            if (p < 0)
            {
                logger.Error(CLASS_NAME + ".Tester: FindUnitID(blue) failed, returning false");
                return false;
            }

            if (gl2.FindName("gold") >= 0)
            {
                logger.Warn(CLASS_NAME + ".Tester: FindUnitID(gold) succeeded, returning false");
                return false;
            }

            if (gl2.RemoveAt(p) != true)
            {
                logger.Error(CLASS_NAME + ".Tester: gl2.RemoveAt(" + p + ") failed, returning false");
                return false;
            }

            gl2.LogitL("  ", CLASS_NAME + ".Tester:5: After remove, gl2:", LogLevel.Info);

            return true;
        }

        public void Compress()
        {
            foreach (ColorItem pi in mTheList)
                pi.Compress();
        }

        public void Uncompress()
        {
            foreach (ColorItem pi in mTheList)
                pi.Uncompress();
        }

        /// <summary>
        /// Uses the same front-to-back scan as FindName but returns the first matching item itself,
        /// or null when no name matches.
        /// </summary>
        public ColorItem GetName(string aName)
        {
            for (int n = 0; n < mTheList.Count; n++)
            {
                ColorItem pi = mTheList[n];
                if (pi.Name == aName)
                    return pi;
            }
            return null;
        }
    } // end of ColorList
}
