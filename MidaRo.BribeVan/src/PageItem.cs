/*
 * Describes one text, link or image element on a page. Its position is a pair of coordinates in
 * which negative values are named placement codes rather than pixels. Only Pos, Link, FontSize,
 * FColor, Text and Image are serialized: Compress turns Over and Down into a Pos string such as
 * ctr:120, and Uncompress reads it back. After loading, SetDerived must run before Draw, because
 * it restores the coordinates, resolves color, font and texture from the lists, and computes the
 * text and underline rectangles. Draw then renders the text, a blue link underline and the image
 * at ItemLoc.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;
using System.Xml.Serialization;

namespace MidaRo.BribeVan
{
    [Serializable]
    public class PageItem
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Full type name including the namespace, used as a log prefix.
        /// </summary>
        public static string CLASS_NAME = typeof(PageItem).ToString();

        /// <summary>
        /// Placement codes stored in Over and Down in place of pixel values. All of them are
        /// negative, so Draw skips any item whose location still holds one.
        /// </summary>
        public const int START_COORD    = -1;
        public const int CUR_COORD      = -2;
        public const int CENTER_COORD   = -3;
        public const int TOP_INSET      = -4;
        public const int BOTTOM_INSET   = -5;
        public const int TITLE          = -6;
        
        /// <summary>
        /// Text form of Over and Down as over:down, and the only position data serialized; Compress
        /// writes it and Uncompress parses it.
        /// </summary>
        String mPos;
        public String Pos
        {
            get { return mPos; }
            set { mPos = value; }
        }

        String mLink;
        public String Link
        {
            get { return mLink; }
            set { mLink = value; }
        }

        /// <summary>
        /// Horizontal coordinate or placement code. It is not serialized, so it reflects a loaded
        /// Pos only after SetDerived runs Uncompress.
        /// </summary>
        int mOver;
        [XmlIgnore]
        public int Over
        {
            get { return mOver; }
            set { mOver = value; }
        }
        /// <summary>
        /// Vertical counterpart of Over.
        /// </summary>
        int mDown;
        [XmlIgnore]
        public int Down
        {
            get { return mDown; }
            set { mDown = value; }
        }

        /// <summary>
        /// Point size used to pick the font named Arial followed by this number, with the Bold
        /// variant tried first.
        /// </summary>
        int mFontSize;
        public int FontSize
        {
            get { return mFontSize; }
            set { mFontSize = value; }
        }

        SpriteFont mFont;
        [XmlIgnore]
        public SpriteFont Font
        {
            get { return mFont; }
            set { mFont = value; }
        }

        /// <summary>
        /// Color name that SetDerived turns into FontColor; null or empty gives black.
        /// </summary>
        String mFColor;
        public String FColor
        {
            get { return mFColor; }
            set { mFColor = value; }
        }

        Color mFontColor;
        [XmlIgnore]
        public Color FontColor
        {
            get { return mFontColor; }
            set { mFontColor = value; }
        }

        String mText;
        public String Text
        {
            get { return mText; }
            set { mText = value; }
        }

        /// <summary>
        /// Texture name that SetDerived looks up to fill ImageTx.
        /// </summary>
        String mImage;
        public String Image
        {
            get { return mImage; }
            set { mImage = value; }
        }

        Texture2D mImageTx;
        [XmlIgnore]
        public Texture2D ImageTx
        {
            get { return mImageTx; }
            set { mImageTx = value; }
        }

        // These are internal - no need to serialize these
        Vector2 mItemLoc;
        [XmlIgnore]
        public Vector2 ItemLoc
        {
            get { return mItemLoc; }
            set { mItemLoc = value; }
        }
        /// <summary>
        /// Text bounds at ItemLoc, 4 pixels taller than the measured text, set by SetItemLoc.
        /// </summary>
        Rectangle mItemRect;
        [XmlIgnore]
        public Rectangle ItemRect
        {
            get { return mItemRect; }
            set { mItemRect = value; }
        }
        /// <summary>
        /// Thin band under the text, drawn as the link underline.
        /// </summary>
        Rectangle mLinkRect;
        [XmlIgnore]
        public Rectangle LinkRect
        {
            get { return mLinkRect; }
            set { mLinkRect = value; }
        }

        /// <summary>
        /// XmlSerializer uses this constructor, so Pos reads strt:strt from Reset until the XML
        /// supplies its own Pos.
        /// </summary>
        public PageItem()
        {
            Reset();
        }

        /// <summary>
        /// Font, color, texture and rectangles stay unset here; SetDerived fills them.
        /// </summary>
        public PageItem(int aOver, int aDown, String aLink, int aFontSize, String aFColor, String aText, String aImage, SpriteFontList aFontList, QuadaTor.TextureList aTextureList)
        {
            Set(aOver, aDown, aLink, aFontSize, aFColor, aText, aImage, aFontList, aTextureList);
        }

        /// <summary>
        /// Derived values are copied as well, so the copy can be drawn without calling SetDerived.
        /// </summary>
        public PageItem(PageItem aItem)
        {
            Set(aItem);
        }

        public override string ToString()
        {
            return ("Pos=" + mPos + ", Over=" + mOver + ", Down=" + Down + ", Link='" + mLink + "', FontSize=" + mFontSize + ", FColor=" + mFColor + ", mText='" + mText + "', mImage='" + mImage + "'");
        }

        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            String texSet = "null";
            if (mImageTx != null)
                texSet = "(" + mImageTx.Width + "," + mImageTx.Height + ")";

            String fontSet = "null";
            if (mFont != null)
                fontSet = "(set)";

            logger.Log(lvl, indent + hdr + " Pos='" + mPos + "', Over=" + mOver + ", Down=" + mDown + ", Link='" + mLink + "'");
            logger.Log(lvl, indent + "    FontSize=" + mFontSize + ", Font=" + fontSet + ", FColor=" + mFColor + ", mText='" + mText + "', mImage='" + mImage + "', mImageTx=" + texSet);
        }

        public void LogitL(String indent, String hdr, LogLevel lvl)
        {
            logger.Log(lvl, indent + hdr + " Pos='" + mPos + "', Sz " + mFontSize + " (" + mFColor + "), Link='" + mLink + "', Text='" + mText + "', mImage='" + mImage + "'");
        }

        /// <summary>
        /// Expects SetDerived to have run: Text and Link must be non-null, and a font must be set
        /// for any non-empty text.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Texture2D aWhite)
        {
            // If this is an absolute item, just return
            if (mItemLoc.X < 0 || mItemLoc.Y < 0)
            {
                return;
            }

            if (mText.Length > 0)
                aSpriteBatch.DrawString(mFont, mText, mItemLoc, mFontColor);

            // A non-empty link adds a blue bar over LinkRect, drawn by tinting the plain white
            // texture aWhite.
            if (mLink.Length > 0)
                aSpriteBatch.Draw(aWhite, mLinkRect, Color.Blue);

            // The image is drawn at the same corner as the text, so the two overlap when both are
            // present.
            if (mImageTx != null)
                aSpriteBatch.Draw(mImageTx, mItemLoc, Color.White);
        }

        /// <summary>
        /// Defaults both coordinates to the start code, the size to 18 and the color to black, then
        /// Compress gives Pos strt:strt. Font, texture and rectangles are left as they were.
        /// </summary>
        public void Reset()
        {
            mOver   = PageItem.START_COORD;
            mDown   = PageItem.START_COORD;
            mLink   = "";
            mFontSize = 18;
            mFColor = "black";
            mText   = "";
            mImage  = "";
            Compress();
        }

        /// <summary>
        /// Assigns the serialized fields and rebuilds Pos. The two lists are not read here, so
        /// SetDerived is still needed before Draw.
        /// </summary>
        public void Set(int aOver, int aDown, String aLink, int aFontSize, String aFColor, String aText, String aImage, SpriteFontList aFontList, QuadaTor.TextureList aTextureList)
        {
            mOver   = aOver;
            mDown   = aDown;
            mLink   = aLink;
            mFontSize = aFontSize;
            mFColor = aFColor;
            mText   = aText;
            mImage  = aImage;
            Compress();
        }

        /// <summary>
        /// Copies both the serialized fields and the derived font, color, texture, location and
        /// rectangles.
        /// </summary>
        public void Set(PageItem from)
        {
            mPos    = from.mPos;
            mOver   = from.mOver;
            mDown   = from.mDown;
            mLink   = from.mLink;
            mFontSize = from.mFontSize;
            mFColor = from.mFColor;
            mText   = from.mText;
            mImage  = from.mImage;

            mFont      = from.mFont;
            mImageTx   = from.mImageTx;
            mFontColor = from.mFontColor;
            mItemLoc   = from.mItemLoc;
            mItemRect  = from.mItemRect;
            mLinkRect  = from.mLinkRect;
        }

        /// <summary>
        /// Builds Pos from Over and Down; for example, Over -3 and Down 120 give ctr:120. It must
        /// run after Over or Down change directly, since only Pos is saved.
        /// </summary>
        public void Compress()
        {
            mPos = IntToSpecCoord(mOver) + ":" + IntToSpecCoord(mDown);
        }

        /// <summary>
        /// Rebuilds all non-serialized state in a fixed order. Uncompress restores the coordinates,
        /// the color name is resolved, the font is chosen, SetItemLoc measures the text with that
        /// font, and finally the image texture is fetched.
        /// </summary>
        public void SetDerived(SpriteFontList aFontList, QuadaTor.TextureList aTextureList)
        {
            logger.Debug(CLASS_NAME + "SetDerived: start, Pos='" + mPos + "', aFontList cnt=" + aFontList.GetCount() + ", aTextureList cnt=" + aTextureList.GetCount());
            Uncompress();

            if (mFColor == null || mFColor.Length < 1)
            {
                mFontColor = Color.Black;
            }
            else
            {
                mFontColor = QuadaTor.Globals.StringToColor(mFColor);
            }

            // With FontSize 18, the lookup falls back from Arial18Bold to Arial18 and then to the
            // list's default font.
            SpriteFontItem item = aFontList.GetContentName("Arial" + mFontSize + "Bold");
            if (item == null)
            {
                item = aFontList.GetContentName("Arial" + mFontSize);
            }
            if (item == null)
            {
                logger.Error(CLASS_NAME + ".SetDerived: Can't find font for 'Arial" + mFontSize + "Bold' or 'Arial" + mFontSize + "', using default font");
                item = aFontList.GetDefaultFont();
            }
            mFont = item.SpriteFontValue;

            // Must follow the font assignment, because SetItemLoc measures the text with mFont.
            SetItemLoc(mOver, mDown);

            mImageTx = aTextureList.GetTexture2D(mImage);
        }

        /// <summary>
        /// Parses Pos back into Over and Down. Anything without exactly one colon, such as 120 or
        /// 1:2:3, resets both to 0.
        /// </summary>
        void Uncompress()
        {
            Char[] splitter = ":".ToCharArray();
            String[] splitString = mPos.Split(splitter);
            if (splitString.Length != 2)
            {
                logger.Warn(CLASS_NAME + ".Uncompress: PageItem '"+ mPos + "' has wrong num of fields (" + splitString.Length + "), reseting");
                mOver = 0;
                mDown = 0;
                return;
            }

            try
            {
                Over = SpecCoordToInt(splitString[0]);
                Down = SpecCoordToInt(splitString[1]);
            }
            catch (Exception ex)
            {
                logger.Error(CLASS_NAME + ".Uncompress: got ex:" + ex + ", resetting");
                mOver = 0;
                mDown = 0;
            }
        }

        /// <summary>
        /// Places the item and sizes its rectangles from the measured text. For text measuring 100
        /// by 20 at (30, 40), ItemRect is (30, 40, 100, 24) and LinkRect is (30, 60, 100, 2),
        /// starting at the text's bottom edge. The bar is 3 pixels tall when the client height
        /// exceeds 1000.
        /// </summary>
        public void SetItemLoc(int aOver, int aDown)
        {
            ItemLoc = new Vector2(aOver, aDown);

            Vector2 size = mFont.MeasureString(mText);
            mItemRect = new Rectangle((int)mItemLoc.X, (int)mItemLoc.Y, (int)size.X, (int)size.Y + 4);

            int linkHt = 2;
            if (ScreenDimensions.mClientHeight > 1000)
                linkHt = 3;
            mLinkRect = new Rectangle(mItemRect.X, mItemRect.Y + mItemRect.Height - 4, mItemRect.Width, linkHt);
        }

        /// <summary>
        /// Maps a placement token to its code and otherwise parses a number. Text that is neither,
        /// such as abc, becomes the start code -1.
        /// </summary>
        int SpecCoordToInt(String aCoord)
        {
            if (aCoord == "cur")
                return (PageItem.CUR_COORD);
            if (aCoord == "ctr")
                return (PageItem.CENTER_COORD);
            if (aCoord == "strt")
                return (PageItem.START_COORD);
            if (aCoord == "tinset")
                return (PageItem.TOP_INSET);
            if (aCoord == "binset")
                return (PageItem.BOTTOM_INSET);
            if (aCoord == "title")
                return (PageItem.TITLE);

            try
            {
                return int.Parse(aCoord);
            }
            catch (Exception)
            {
                return (PageItem.START_COORD);
            }
        }

        /// <summary>
        /// Inverse of SpecCoordToInt: codes become their tokens and other values their decimal
        /// text, so ordinary coordinates round-trip unchanged.
        /// </summary>
        String IntToSpecCoord(int aCoord)
        {
            if (aCoord == PageItem.START_COORD)
                return ("strt");
            if (aCoord == PageItem.CUR_COORD)
                return ("cur");
            if (aCoord == PageItem.CENTER_COORD)
                return ("ctr");
            if (aCoord == PageItem.TOP_INSET)
                return ("tinset");
            if (aCoord == PageItem.BOTTOM_INSET)
                return ("binset");
            if (aCoord == PageItem.TITLE)
                return ("title");

            return (aCoord.ToString());
        }
    }
}
