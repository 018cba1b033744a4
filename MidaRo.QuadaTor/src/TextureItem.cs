/*
 * Pairs a Texture2D with the content name it comes from. It loads the texture through an XNA
 * ContentManager using a directory plus that name, and falls back to a default texture supplied by
 * the caller. Reset, both Set overloads and the loading constructor end in SetDerived, which
 * chooses between loading and the default. The constructor taking a Texture2D stores that texture
 * directly and loads nothing. Only ContentName travels through XML, so an item read back with
 * FromXML has no manager or texture until Set is called with one.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.QuadaTor
{
    /// <summary>
    /// Texture loaded through an XNA ContentManager. XML output carries only ContentName:
    /// TextureValue is marked XmlIgnore, and the other fields are private.
    /// </summary>
    [Serializable]
    public class TextureItem
    {
        public static string CLASS_NAME = typeof(TextureItem).Name;
        static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept so that Set(TextureItem) can copy it and reload through the same manager. It is
        /// null after Reset.
        /// </summary>
        private ContentManager mCM;						// the Content Manager to set things up
        private string mDirectory;						// the name of the parent directory
        private string mContentName;
        public string ContentName
        {
            get { return mContentName; }
            set { mContentName = value; }
        }

        private Texture2D mTexture;
        [XmlIgnore]
        public Texture2D TextureValue
        {
            get { return mTexture; }
            set { mTexture = value; }
        }

        public TextureItem()
        {
            Reset();
        }

        /// <summary>
        /// Construct from everything
        /// </summary>
        public TextureItem(Texture2D aTexture, string aContentName, Texture2D aDefault)
        {
            // Reset leaves the manager null and the name empty, so nothing is loaded here. A null
            // aTexture is replaced by aDefault, and the content name is only recorded.
            Reset();
            mTexture = aTexture;
            if (mTexture == null)
            {
                mTexture = aDefault;
            }
            mContentName = aContentName;
        }

        /// <summary>
        /// Construct and load image if possible, use passed default if not
        /// </summary>
        public TextureItem(ContentManager aCM, string aDirectory, string aContentName, Texture2D aDefault)
        {
            Set(aCM, aDirectory, aContentName, aDefault);
        }

        public TextureItem(TextureItem aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mCM = null;
            mDirectory = "";
            mContentName = "";
            SetDerived(null);
        }

        public void Set(ContentManager aCM, string aDirectory, string aContentName, Texture2D aDefault)
        {
            mCM = aCM;
            mDirectory = aDirectory;
            mContentName = aContentName;
            SetDerived(aDefault);
        }

        public void Set(TextureItem from)
        {
            mCM = from.mCM;
            mDirectory = from.mDirectory;
            mContentName = from.mContentName;
            // Passing the source's texture as the default makes the copy reload by name through
            // the shared manager. If that reload is impossible, the copy keeps the source's
            // texture.
            SetDerived(from.mTexture);
        }

        /// <summary>
        /// A null or empty content name selects aDefault without touching the manager. Otherwise
        /// the asset path is mDirectory + '/' + mContentName, e.g. 'Textures' and 'hero' give
        /// 'Textures/hero'. Any exception, including one from a null manager or a missing asset, is
        /// logged and the default is used. mTexture is therefore null whenever aDefault is null and
        /// loading does not succeed.
        /// </summary>
        public void SetDerived(Texture2D aDefault)
        {
            try
            {
                if (mContentName == null || mContentName.Length < 1)
                {
                    mTexture = aDefault;
                    return;
                }
                mTexture = mCM.Load<Texture2D>(mDirectory + "/" + mContentName);
            }
            catch (System.Exception)
            {
                logger.Error(CLASS_NAME + ".SetDerived: Can't load '" + mContentName + "', setting mTexture to default");
                mTexture = aDefault;
            }
        }

        public override string ToString()
        {
            string bool1 = (mTexture != null) ? "(set)" : "(null)";
            return "Directory=" + mDirectory + ", Content='" + mContentName + "', Texture=" + bool1;
        }
        public void Logit(string indent, string hdr, NLog.LogLevel lvl)
        {
            string bool1 = (mTexture != null) ? "(set)" : "(null)";
            logger.Log(lvl, indent + hdr + "Directory='" + mDirectory + "', Content='" + mContentName + "', Texture=" + bool1);
        }

        /// <summary>
        /// Shorter form of Logit that leaves out the directory.
        /// </summary>
        public void LogitL(string indent, string hdr, NLog.LogLevel lvl)
        {
            string bool1 = (mTexture != null) ? "(set)" : "(null)";
            logger.Log(lvl, indent + hdr + " Content='" + mContentName + ", Texture=" + bool1);
        }

        /// <summary>
        /// Serializing through a StringWriter makes the XML declaration state utf-16. The output
        /// carries only ContentName. Failures are logged and rethrown wrapped.
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(TextureItem));
                StringWriter writer = new StringWriter();
                xs.Serialize(writer, this);
                return writer.ToString();
            }
            catch (Exception e)
            {
                logger.Error(CLASS_NAME + ".ToXML: Exception '" + e + "'");
                throw (new Exception(CLASS_NAME + ".ToXML", e));
            }
        }


        /// <summary>
        /// Returns a new item and leaves this one unchanged. Null or empty input gives null, and
        /// malformed XML is logged and rethrown wrapped.
        /// </summary>
        public TextureItem FromXML(string xml)
        {
            TextureItem result = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(TextureItem));
                    result = (TextureItem)serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception e)
                {
                    logger.Error(CLASS_NAME + ".FromXML: Got exception '" + e + "'");
                    throw (new Exception(CLASS_NAME + ".FromXML", e));
                }
            }
            return result;
        }


    }
}
