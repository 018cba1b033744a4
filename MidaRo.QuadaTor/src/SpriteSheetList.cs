/*
 * Holds an ordered list of SpriteSheetItem entries with a file name and a cursor index, and saves
 * and loads it as indented XML. XmlSerializer handles the public read/write properties FileName,
 * TheList and CurIdx. On load it builds a fresh object, and ReadFile copies that object into the
 * current one through Set, which rebuilds every entry with the SpriteSheetItem copy constructor.
 * Static helpers work on a List of these objects: they fill it from matching files in a directory,
 * look one up by its stored FileName, and log one summary line per sheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;

namespace MidaRo.QuadaTor
{
    [Serializable]
    public class SpriteSheetList
    {
        public static string CLASS_NAME = typeof(SpriteSheetList).Name;
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Name written into the XML. ReadFile replaces it with the value stored in the file, not
        /// with the path that was read, and GetSslFromFileBaseName matches against it.
        /// </summary>
        private string mFileName;
        public string FileName
        {
            get { return mFileName; }
            set { mFileName = value; }
        }

        /// <summary>
        /// Entries in insertion order. Duplicate Names are allowed, and FindName and GetName return
        /// the first match.
        /// </summary>
        private List<SpriteSheetItem> mTheList;
        public List<SpriteSheetItem> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        /// <summary>
        /// Cursor into TheList that IncrIdx advances. After Reset it is -1, meaning no current
        /// item. Values set directly or loaded from XML are not range-checked.
        /// </summary>
        private int mCurIdx;
        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        public SpriteSheetList()
        {
            Reset();
        }
        public SpriteSheetList(string aFileName)
        {
            Reset();
            mFileName = aFileName;
        }

        /// <summary>
        /// Copy constructor that skips Reset and relies on Set to assign every field, so aList must
        /// not be null.
        /// </summary>
        public SpriteSheetList(SpriteSheetList aList)
        {
            Set(aList);
        }

        public void Reset()
        {
            mFileName = "";
            mTheList = new List<SpriteSheetItem>();
            mCurIdx = -1;
        }

        /// <summary>
        /// Builds a new list instead of sharing from.mTheList, so a later AddItem or RemoveAt on
        /// either list does not affect the other. A null from throws NullReferenceException after
        /// mTheList has already been replaced with an empty list.
        /// </summary>
        public void Set(SpriteSheetList from)
        {
            mTheList = new List<SpriteSheetItem>();
            mFileName = from.mFileName;
            mCurIdx = from.mCurIdx;

            for (int i = 0; i < from.mTheList.Count; i++)
            {
                mTheList.Add(new SpriteSheetItem(from.mTheList[i]));
            }
        }

        /// <summary>
        /// Stores the item itself, not a copy, so the caller and the list share it, unlike Set.
        /// </summary>
        public void AddItem(SpriteSheetItem item)
        {
            mTheList.Add(item);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Out-of-range indexes, including the -1 of a fresh CurIdx, return null instead of
        /// throwing.
        /// </summary>
        public SpriteSheetItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

        /// <summary>
        /// An out-of-range index returns false and leaves the list unchanged. CurIdx is not
        /// adjusted, so after a removal it may point past the end until IncrIdx resets it to 0.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison of Name. Returns the first matching index, or
        /// -1 when nothing matches or the list is empty.
        /// </summary>
        public int FindName(string aName)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].Name == aName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search as FindName, but returns the entry itself, or null when none matches.
        /// </summary>
        public SpriteSheetItem GetName(string aName)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                SpriteSheetItem item = mTheList[i];
                if (item.Name == aName)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Example with 3 items: CurIdx 1 becomes 2, and CurIdx 2 becomes 3 and then wraps to 0. A
        /// CurIdx of -1 or a stale value of 3 or more becomes 0. With an empty list CurIdx is still
        /// set to 0, so GetItem(CurIdx) returns null.
        /// </summary>
        public void IncrIdx()
        {
            if (mCurIdx < 0 || mCurIdx >= GetCount())
            {
                mCurIdx = 0;
                return;
            }
            mCurIdx++;
            if (mCurIdx >= GetCount())
            {
                mCurIdx = 0;
            }
        }

        /// <summary>
        /// One-line summary used by LogSslList. ToString also prints each entry.
        /// </summary>
        public string ToShortString()
        {
            return "FileName=["+mFileName+"], CurIdx="+mCurIdx +", item count=" + mTheList.Count();
        }

        public override string ToString()
        {
            string result = "SpriteSheetList FileName=[" + mFileName+"], CurIdx=" + mCurIdx +"\r\n";
            result += "item count=" + mTheList.Count() +"\r\n";
            for (int i = 0; i < mTheList.Count(); i++)
            {
                result += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }
            result += "End of SpriteSheetList";
            return result;
        }
        /// <summary>
        /// Logs a header line, then each entry through the entry's own Logit with the indent plus
        /// an [i]: prefix, then a closing line.
        /// </summary>
        public void Logit(string indent, string hdr, NLog.LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr
                + " SpriteSheetList: FileName='" + mFileName + "', CurIdx=" + mCurIdx + ", item count=" + mTheList.Count() + ":");
            for (int i = 0; i < mTheList.Count(); i++)
            {
                mTheList[i].Logit(indent + "[" + i + "]:", lvl);
            }
            logger.Log(lvl, indent + "End of SpriteSheetList\r\n");
        }

        /// <summary>
        /// Same layout as Logit, but calls each entry's LogitL.
        /// </summary>
        public void LogitL(string indent, string hdr, NLog.LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr
                + " SpriteSheetList: FileName='" + mFileName + "', CurIdx=" + mCurIdx + ", item count=" + mTheList.Count() + ":");
            for (int i = 0; i < mTheList.Count(); i++)
            {
                mTheList[i].LogitL(indent + "[" + i + "]:", lvl);
            }
            logger.Log(lvl, indent + "End of SpriteSheetList\r\n");
        }

        /// <summary>
        /// XmlSerializer writes into a MemoryStream through an XmlTextWriter with two-space
        /// indentation, and the resulting bytes are decoded as UTF-8. Any failure is logged and
        /// rethrown wrapped in a new Exception.
        /// </summary>
        public string ToXML()
        {
            try
            {
                MemoryStream stream1 = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(SpriteSheetList));
                XmlTextWriter writer = new XmlTextWriter(stream1, new UTF8Encoding(false));
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 2;
                xs.Serialize(writer, this);
                MemoryStream stream2 = (MemoryStream)writer.BaseStream;
                // The writer emits no byte order mark, so FromXML can read the string back.
                return UTF8ByteArrayToString(stream2.ToArray());
            }
            catch (Exception e)
            {
                logger.Error("SpriteSheetList.ToXML: Exception '" + e +"'");
                throw (new Exception("SpriteSheetList_ToXML", e));
            }
        }

        private static string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Returns a new SpriteSheetList and leaves this instance unchanged, and ReadFile copies
        /// the result in with Set. Null or empty input returns null without parsing. Malformed XML
        /// is logged and rethrown wrapped.
        /// </summary>
        public SpriteSheetList FromXML(string xml)
        {
            SpriteSheetList result = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SpriteSheetList));
                    result = (SpriteSheetList)serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception e)
                {
                    logger.Error("SpriteSheetList.FromXML: Got exception '" + e + "'");
                    throw (new Exception("SpriteSheetList_FromXML", e));
                }
            }
            return result;
        }
        /// <summary>
        /// Overwrites fileName with the ToXML output; StreamWriter writes UTF-8 without a byte
        /// order mark by default. Exceptions, including those rethrown by ToXML, are logged and
        /// turned into a false return.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                StreamWriter wr = new StreamWriter(fileName);
                string temp = this.ToXML();
                wr.Write(temp);
                wr.Close();
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// If FromXML throws, this object stays unchanged and false is returned. An empty file
        /// makes FromXML return null, and Set then throws on it. In that case TheList has already
        /// been emptied while FileName and CurIdx keep their old values, and false is returned.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader rd = new StreamReader(fileName);
                string temp = rd.ReadToEnd();
                rd.Close();
                Set(FromXML(temp));
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Self-check that logs each step and returns false at the first failed check. It writes
        /// sheetlist.xml in the current working directory and reads it back.
        /// </summary>
        public static bool Tester()
        {
            SpriteSheetItem b1 = new SpriteSheetItem();
            logger.Info(CLASS_NAME+".Tester:2: empty ui1='" + b1.ToString() + "'");

            SpriteSheetItem g1 = new SpriteSheetItem("name2", new Rectangle(1,1,100,100));
            g1.Logit(CLASS_NAME+".Tester:3: gi2:", NLog.LogLevel.Info);

            b1 = new SpriteSheetItem(g1);
            b1.Name = "SpriteSheetItem 1";
            b1.LogitL(CLASS_NAME+".Tester:3.5: gi1:", NLog.LogLevel.Info);

            SpriteSheetItem u3 = new SpriteSheetItem("SpriteSheetItem 3", new Rectangle(200,200,100,100));
            u3.LogitL(CLASS_NAME + ".Tester:3.7: ui3:", NLog.LogLevel.Info);

            SpriteSheetList gl1 = new SpriteSheetList("File1");
            gl1.AddItem(b1);
            gl1.Logit("  ", CLASS_NAME + ".Tester:4: 1 item list:", NLog.LogLevel.Info);

            // gl2 gets its own copies of gl1's entries, so removing 'SpriteSheetItem 1' from gl2
            // later leaves gl1's item in place.
            SpriteSheetList gl2 = new SpriteSheetList(gl1);
            gl2.FileName = "File2";
            gl2.AddItem(g1);
            gl2.AddItem(u3);
            logger.Info(CLASS_NAME + ".Tester:4.5: 3 item list='" + gl2.ToString());

            // Test Find and Remove...
            int i = gl2.FindName("SpriteSheetItem 1");
            if (i < 0)
            {
                logger.Info(CLASS_NAME+".Tester: FindName(2) failed, returning false");
                return false;
            }
            if (gl2.FindName("SpriteSheetItem 10") >= 0)
            {
                logger.Info(CLASS_NAME+".Tester: FindName(10) succeeded, returning false");
                return false;
            }
            if (!gl2.RemoveAt(i))
            {
                logger.Warn(CLASS_NAME+".Tester: gl2.RemoveAt(" + i + ") failed, returning false");
                return false;
            }
            gl2.LogitL("  ", CLASS_NAME+".Tester:5: After remove, gl2:", NLog.LogLevel.Info);

            if (!gl2.WriteFile("sheetlist.xml"))
            {
                logger.Error(CLASS_NAME+".Tester: gl2.WriteFile(sheetlist.xml) failed, returning false");
                return false;
            }
            // Reading back replaces gl1's File1 contents with gl2's FileName, its CurIdx of -1 and
            // its two remaining items.
            if (!gl1.ReadFile("sheetlist.xml"))
            {
                logger.Error(CLASS_NAME+".Tester: gl1.ReadFile(sheetlist.xml) failed, returning false");
                return false;
            }
            gl1.LogitL("  ", CLASS_NAME+".Tester:6: After ReadFile, gl1:", NLog.LogLevel.Info);

            return true;
        }

        /// <summary>
        /// Load all *strip.xml files in directory into list
        /// </summary>
        public static bool LoadFromDirectory(string aDir, List<SpriteSheetList> aList)
        {
            // The list is cleared first, so callers get an empty list even when the directory is
            // missing.
            aList.Clear();

            if (!Directory.Exists(aDir))
            {
                return false;
            }

            // Searches only the top directory, and only names ending in strip.xml, such as
            // monsterstrip.xml.
            string[] fileNames = Directory.GetFiles(aDir, "*strip.xml", SearchOption.TopDirectoryOnly);
            SpriteSheetList sheetList;

            foreach (var fullName in fileNames)
            {
                sheetList = new SpriteSheetList();
                // A file that fails to read is logged and skipped, and the remaining files still
                // load.
                if (!sheetList.ReadFile(fullName))
                {
                    logger.Error("LoadFromDirectory: Failed to load '" + fullName + "', skipping");
                    continue;
                }
                aList.Add(sheetList);
            }

            if (aList.Count < 1)
            {
                // no sprite sheets is an error...
                return false;
            }

            return true;
        }

        /// <summary>
        /// Find sheet with mFileName == aBaseName
        /// </summary>
        /// <param name="aBaseName">just name, ex "monsterstrip.xml"</param>
        public static SpriteSheetList GetSslFromFileBaseName(List<SpriteSheetList> aList, string aBaseName)
        {
            // Both names lose any path and their last extension and are lower-cased. Example:
            // 'Sheets/MonsterStrip.xml' and 'monsterstrip.xml' both give 'monsterstrip' and match.
            // The first match in list order is returned, or null if none matches.
            string baseName = System.IO.Path.GetFileNameWithoutExtension(aBaseName).ToLower();

            foreach (var item in aList)
            {
                string b2 = System.IO.Path.GetFileNameWithoutExtension(item.FileName).ToLower();
                if (baseName == b2)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Logs a header and one ToShortString line per sheet. A null or empty list gets a single
        /// line saying so instead.
        /// </summary>
        public static void LogSslList(List<SpriteSheetList> aList, string aHeader, NLog.LogLevel aLevel)
        {
            if (aList == null)
            {
                logger.Log(aLevel, aHeader + " LogSslList is null");
                return;
            }
            if (aList.Count < 1)
            {
                logger.Log(aLevel, aHeader + " LogSslList is empty");
                return;
            }

            logger.Log(aLevel, aHeader + " List has " + aList.Count + "items:");
            for (int i = 0; i < aList.Count; i++)
            {
                SpriteSheetList gl = aList[i];
                logger.Log(aLevel, "[" + i + "]:" + gl.ToShortString());
            }
        }

    }
}
