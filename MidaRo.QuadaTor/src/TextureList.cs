using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace MidaRo.QuadaTor
{
    /// <summary>
    /// Ordered list of TextureItems looked up by content name, with an "error" entry used as the
    /// fallback texture.
    /// </summary>
    [Serializable]
    public class TextureList
    {
        public static string CLASS_NAME = typeof(TextureList).ToString();
        static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private List<TextureItem> mTheList;
        public List<TextureItem> TheList
        {
            get { return mTheList; }
            set { mTheList = value; }
        }


        public TextureList()
        {
            Reset();
        }

        public TextureList(TextureList aList)
        {
            Set(aList);
        }

        public void Reset()
        {
            mTheList = new List<TextureItem>();
        }

        /// <summary>
        /// Each item is copied with TextureItem(TextureItem), which reloads its texture. Throws if
        /// from is null.
        /// </summary>
        public void Set(TextureList from)
        {
            mTheList = new List<TextureItem>();

            for (int i = 0; i < from.mTheList.Count; i++)
            {
                mTheList.Add(new TextureItem(from.mTheList[i]));
            }
        }

        public void AddItem(TextureItem item)
        {
            mTheList.Add(item);
        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        public TextureItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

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
        /// Case-sensitive exact match, unlike GetTexture2D, which ignores case.
        /// </summary>
        public int FindContentName(string aName)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].ContentName == aName)
                {
                    return i;
                }
            }
            return -1;
        }


        public override string ToString()
        {
            string result = "TextureList item count=" + mTheList.Count() +"\r\n";
            for (int i = 0; i < mTheList.Count(); i++)
            {
                result += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            }
            result += "End of TextureList";
            return result;
        }
        public void Logit(string indent, string hdr, NLog.LogLevel lvl)
        {
            if (hdr == "")
            {
                logger.Log(lvl, indent + "TextureList: item count=" + mTheList.Count() + ":");
            }
            else
            {
                logger.Log(lvl, indent + hdr + " TextureList: item count=" + mTheList.Count() + ":");
            }
            for (int i = 0; i < mTheList.Count(); i++)
            {
                // The index is padded to three digits, for example "[007]: ".
                mTheList[i].Logit(indent+"  ", "[" + i.ToString("D3") + "]: ", lvl);
            }
            logger.Log(lvl, indent + "End of TextureList");
        }

        public void LogitL(string indent, string hdr, NLog.LogLevel lvl)
        {
            if (hdr == "")
            {
                logger.Log(lvl, indent + "TextureList: item count=" + mTheList.Count() + ":");
            }
            else
            {
                logger.Log(lvl, indent + hdr + " TextureList: item count=" + mTheList.Count() + ":");
            }
            for( int i=0; i<mTheList.Count(); i++ )
            {
                mTheList[i].LogitL(indent+"  ", "[" + i + "]:", lvl);
            }
            logger.Log(lvl, indent + "End of TextureList");
        }

        public string ToXML()
        {
            try
            {
                MemoryStream stream1 = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(TextureList));
                XmlTextWriter writer = new XmlTextWriter(stream1, new UTF8Encoding(false));
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 2;
                xs.Serialize(writer, this);
                MemoryStream stream2 = (MemoryStream)writer.BaseStream;
                return UTF8ByteArrayToString(stream2.ToArray());
            }
            catch (Exception e)
            {
                logger.Info("TextureList.ToXML: Exception '" + e +"'");
                throw (new Exception("TextureList_ToXML", e));
            }
        }

        private static string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// After deserializing it reloads the textures. Items keep their names, but the XML holds no
        /// directory or ContentManager, so their textures come back null.
        /// </summary>
        public TextureList FromXML(string xml)
        {
            TextureList result = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(TextureList));
                    result = (TextureList)serializer.Deserialize(new StringReader(xml));
                    result.SetDerived();
                }
                catch (Exception e)
                {
                    logger.Error("TextureList.FromXML: Got exception '" + e + "'");
                    throw (new Exception("TextureList_FromXML", e));
                }
            }
            return result;
        }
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
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader rd = new StreamReader(fileName);
                string temp = rd.ReadToEnd();
                rd.Close();
                // Set copies items again, so each texture goes through SetDerived twice during a
                // read.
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
        /// Reloads every item with no fallback, so an item that fails to load ends up with a null
        /// texture.
        /// </summary>
        public void SetDerived()
        {
            foreach( var item in mTheList )
            {
                item.SetDerived(null);
            }
        }

        public TextureItem GetContentName(string aName)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                TextureItem item = mTheList[i];
                if (item.ContentName == aName)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Return item texture 2d with a certain content name
        /// </summary>
        public Texture2D GetTexture2D(string aName)
        {
            if (aName == null || aName.Length < 1)
            {
                return null;
            }
            for (int i = 0; i < mTheList.Count; i++)
            {
                TextureItem item = mTheList[i];
                if (string.Compare(item.ContentName, aName, true) == 0)
                {
                    return item.TextureValue;
                }
            }
            TextureItem errItem = GetContentName("error");
            if (errItem != null)
            {
                logger.Warn(CLASS_NAME + ".GetTexture2D: Can't find ContentName '" + aName + "', returning error picture");
                return errItem.TextureValue;
            }

            logger.Error(CLASS_NAME + ".GetTexture2D: Can't find ContentName '" + aName + "' or error pic, returning null");
            return null;
        }

        /// <summary>
        /// Get first item and image
        /// </summary>
        public TextureItem GetDefault()
        {
            if (GetCount() < 1)
            {
                return null;
            }
            for (int i = 0; i < GetCount(); i++)
            {
                TextureItem item = mTheList[i];
                if (item.TextureValue != null)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Sort list of TextureItems by content name
        /// </summary>
        public void SortAscend()
        {
            mTheList.Sort(CompareSortAscend);
        }

        /// <summary>
        /// Case-sensitive, culture-aware comparison. An item with a null ContentName as x throws.
        /// </summary>
        private static int CompareSortAscend(TextureItem x, TextureItem y)
        {
            return x.ContentName.CompareTo(y.ContentName);
        }

    }
}
