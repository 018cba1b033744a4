/*
 * A clickable text button drawn with SpriteBatch: a bordered box sized around its text, filled
 * with an inner or disabled texture, with the text in a normal or highlight color. The full Set
 * overload starts from Reset, assigns every value and then has CalcBorderBox derive the screen
 * area and text position from the measured text. Moving the button reruns that calculation. Hit
 * testing goes through LocInButton, and the mouse handlers only toggle the highlight flag that
 * Draw reads. The XML and file methods persist the plain values, but textures and font are
 * excluded and must be assigned again after loading.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace MidaRo.BribeVan
{
    [Serializable]
    public class MyButton : SurfaceItem
    {
        /// <summary>
        /// Holds the short type name, used as the prefix of log messages and returned by
        /// GetDerivedType.
        /// </summary>
        public static string CLASS_NAME = typeof(MyButton).Name;

        /// <summary>
        /// Texture drawn over the whole screen area; the inner texture later covers all but a
        /// 2-pixel edge, so this one shows only as the border.
        /// </summary>
        Texture2D mBorderColor;
        [XmlIgnore]
        public Texture2D BorderColor
        {
            get { return mBorderColor; }
            set { mBorderColor = value; }
        }

        /// <summary>
        /// Fills the inside of the box while the button is enabled.
        /// </summary>
        Texture2D mInnerColor;
        [XmlIgnore]
        public Texture2D InnerColor
        {
            get { return mInnerColor; }
            set { mInnerColor = value; }
        }

        /// <summary>
        /// Replaces the inner texture in Draw while IsDisabled is true.
        /// </summary>
        Texture2D mDisabledColor;
        [XmlIgnore]
        public Texture2D DisabledColor
        {
            get { return mDisabledColor; }
            set { mDisabledColor = value; }
        }

        /// <summary>
        /// Set by CalcBorderBox to 10 pixels right of and 5 pixels below the box corner; it keeps
        /// its old value when the font is null.
        /// </summary>
        Vector2 mTextLoc;           // loc where text starts, calc'ed
        public Vector2 TextLoc
        {
            get { return mTextLoc; }
            set { mTextLoc = value; }
        }

        /// <summary>
        /// Writing through the property does not move the box; MoveTo updates both the location and
        /// the area.
        /// </summary>
        Vector2    mLoc;              // Upper left loc of button
        public Vector2 Loc
        {
            get { return mLoc; }
            set { mLoc = value; }
        }


        /// <summary>
        /// Needed by CalcBorderBox to size the box and by Draw to render the text; it is excluded
        /// from XML like the textures.
        /// </summary>
        SpriteFont mFont;
        [XmlIgnore]
        public SpriteFont FontValue
        {
            get { return mFont; }
            set { mFont = value; }
        }

        Color      mTextColor;
        public Color TextColor
        {
            get { return mTextColor; }
            set { mTextColor = value; }
        }

        /// <summary>
        /// Used in place of TextColor for the text while IsHighlighted is true.
        /// </summary>
        Color      mHighlightColor;
        public Color HighlightColor
        {
            get { return mHighlightColor; }
            set { mHighlightColor = value; }
        }
        bool       mIsHighlighted;
        public bool IsHighlighted
        {
            get { return mIsHighlighted; }
            set { mIsHighlighted = value; }
        }

        /// <summary>
        /// While true, LocInButton reports no hits and Draw uses the disabled texture.
        /// </summary>
        bool       mIsDisabled;
        public bool IsDisabled
        {
            get { return mIsDisabled; }
            set { mIsDisabled = value; }
        }
        
        String     mText;
        public String Text
        {
            get { return mText; }
            set { mText = value; }
        }

        /// <summary>
        /// XmlSerializer uses this parameterless constructor when reading XML, so a loaded button
        /// starts from the Reset defaults, with null textures and font.
        /// </summary>
        public MyButton()
        {
            Reset();
        }

        public MyButton(Vector2 aLoc, Texture2D aBorderColor, Texture2D aInnerColor, Texture2D aDisabledColor, SpriteFont aFont, Color aTextColor, Color aHighlightColor, String aText)
        {
            // Takes the placeholder name deftName.
            Set("deftName", aLoc, aBorderColor, aInnerColor, aDisabledColor, aFont, aTextColor, aHighlightColor, aText);
        }

        public MyButton(String aName, Vector2 aLoc, Texture2D aBorderColor, Texture2D aInnerColor, Texture2D aDisabledColor, SpriteFont aFont, Color aTextColor, Color aHighlightColor, String aText)
        {
            Set(aName, aLoc, aBorderColor, aInnerColor, aDisabledColor, aFont, aTextColor, aHighlightColor, aText);
        }

        /// <summary>
        /// The copy shares the same texture and font objects, because Set(MyButton) copies their
        /// references.
        /// </summary>
        public MyButton(MyButton aButton)
        {
            Set(aButton);
        }

        /// <summary>
        /// Sizes the box as the measured text plus 20 pixels in width and 10 in height, and places
        /// the text 10 right and 5 down so that it sits centered. For text measuring 100 by 30 at
        /// Loc (50, 60), the area becomes (50, 60, 120, 40) and the text starts at (60, 65).
        /// </summary>
        void CalcBorderBox()
        {
            // Without a font the text cannot be measured, so a fixed 300 by 50 box at Loc is used
            // and TextLoc is left unchanged.
            if (mFont == null)
            {
                logger.Warn(CLASS_NAME + ".CalcBorderBox: Font is null, using tiny box");
                mScreenArea = new Rectangle((int)mLoc.X, (int)mLoc.Y, 300, 50);
                return;
            }

            Vector2 size = mFont.MeasureString(mText);

            mScreenArea = new Rectangle((int)mLoc.X, (int)mLoc.Y, (int)size.X + 20, (int)size.Y + 10);

            mTextLoc    = new Vector2(mScreenArea.X + 10, mScreenArea.Y + 5);
        }

        /// <summary>
        /// Restores the defaults: a 300 by 50 area at (10, 10), no textures or font, black text
        /// with a yellow highlight, empty text, and neither highlighted nor disabled.
        /// </summary>
        public void Reset()
        {
            Set("", new Rectangle(10, 10, 300, 50));
            mBorderColor = null;
            mInnerColor = null;
            mDisabledColor = null;
            mFont = null;
            mTextColor = Color.Black;
            mHighlightColor = Color.Yellow;
            mText = "";
            mIsHighlighted = false;
            mIsDisabled = false;
            mLoc = new Vector2(10, 10);
        }

        /// <summary>
        /// Copies the name, screen area and button fields from another button, taking the area as
        /// stored rather than recomputing it. A null argument throws NullReferenceException.
        /// </summary>
        public void Set(MyButton from)
        {
            Set(from.mName, from.mScreenArea);
            mLoc = from.mLoc;
            mBorderColor = from.mBorderColor;
            mInnerColor = from.mInnerColor;
            mDisabledColor = from.mDisabledColor;
            mFont = from.mFont;
            mTextColor = from.mTextColor;
            mHighlightColor = from.mHighlightColor;
            mText = from.mText;
            mIsHighlighted = from.mIsHighlighted;
            mIsDisabled = from.mIsDisabled;
        }

        /// <summary>
        /// Resets first and then assigns every value. CalcBorderBox must run last because it reads
        /// Loc, font and text to produce the area and text position.
        /// </summary>
        public void Set(String aName, Vector2 aLoc, Texture2D aBorderColor, Texture2D aInnerColor, Texture2D aDisabledColor, SpriteFont aFont, Color aTextColor, Color aHighlightColor, String aText)
        {
            Reset();
            Set(aName, new Rectangle());
            mLoc = aLoc;
            mBorderColor = aBorderColor;
            mInnerColor = aInnerColor;
            mDisabledColor = aDisabledColor;
            mFont = aFont;
            mTextColor = aTextColor;
            mHighlightColor = aHighlightColor;
            mText = aText;

            CalcBorderBox();
        }

        /// <summary>
        /// Textures are reported only as set or null, while the font is written through its own
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            String textureSet = "(null)";
            if (mBorderColor != null)
                textureSet = "(set)";
            String textureSet2 = "(null)";
            if (mInnerColor != null)
                textureSet2 = "(set)";

            String outStr = "MyButton: Loc=" + mLoc + ", mBorderColor=" + textureSet + ", mInnerColor=" + textureSet2 + ", mFont="
                + mFont + ", mTextColor=" + mTextColor + "\r\n";
            outStr += "mName='" + mName + "', ScreenArea=[" + mScreenArea + "], mText='" + mText + "', DerivedType='" + GetDerivedType() + "'\r\n";
            outStr += "End of MyButton";
            return outStr;
        }

        /// <summary>
        /// Writes four log lines at the given level, each prefixed by indent, with hdr on the first
        /// line; textures and font appear only as set or null.
        /// </summary>
        public void Logit(String indent, String hdr, NLog.LogLevel lvl)
        {
            String textureSet = "(null)";
            if (mBorderColor != null)
                textureSet = "(set)";
            String textureSet2 = "(null)";
            if (mInnerColor != null)
                textureSet2 = "(set)";
            String fontSet = "(null)";
            if (mFont != null)
                fontSet = "(set)";

            logger.Log(lvl, indent + hdr + " MyButton: Loc=" + mLoc + ", BorderColor=" + textureSet + ", InnerColor=" + textureSet2 + ", Font=" + fontSet);
            logger.Log(lvl, indent + "  TextColor=" + mTextColor + ", HighColor=" + mHighlightColor + ", IsHigh=" + mIsHighlighted + ", IsDisabled=" + mIsDisabled);
            logger.Log(lvl, indent + "  [ScreenArea=" + mScreenArea + "], Name='" + mName + "', DerivedType='" + GetDerivedType() + "', Text='" + mText + "'");
            logger.Log(lvl, indent + "End of MyButton");
        }

        /// <summary>
        /// One-line variant of Logit showing location, border texture, text color, text and screen
        /// area.
        /// </summary>
        public void LogitL(String indent, String hdr, NLog.LogLevel lvl)
        {
            String textureSet = "(null)";
            if (mBorderColor != null)
                textureSet = "(set)";

            logger.Log(lvl, indent + hdr + " MyButton: Loc=" + mLoc + ", BorderColor=" + textureSet + ", TextColor=" + mTextColor + ", Text='" + mText + "', ScreenArea=[" + mScreenArea + "]");
        }


        /// <summary>
        /// Serializes this button with XmlSerializer into indented UTF-8 XML held in memory.
        /// Failures are logged and rethrown, wrapped with the message MyButton_ToXML.
        /// </summary>
        public String ToXML()
        {
            try
            {
                MemoryStream mStream = new MemoryStream();

                XmlSerializer serializer = new XmlSerializer(typeof(MyButton));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(mStream, new UTF8Encoding(false));
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlTextWriter.Indentation = 2;
                serializer.Serialize(xmlTextWriter, this);
                // The writer emits no byte order mark, so FromXML can read the string back.
                return UTF8ByteArrayToString((((MemoryStream)xmlTextWriter.BaseStream).ToArray()));
            }
            catch (Exception ex)
            {
                logger.Error("MyButton.ToXML: Exception '" + ex + "'");
                throw new Exception("MyButton_ToXML", ex);
            }
        }

        static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Returns a new button read from xml and leaves this one unchanged. Null or empty input
        /// returns null, and parse errors are logged and rethrown wrapped.
        /// </summary>
        public MyButton FromXML(String xml)
        {
            MyButton button = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(MyButton));
                    button = (MyButton)serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("MyButton.FromXML: Got exception '" + ex + "'");
                    throw new Exception("MyButton_FromXML", ex);
                }
            }

            return (button);
        }

        /// <summary>
        /// Writes the output of ToXML to fileName, replacing any existing content. Any exception,
        /// including one from ToXML, is logged and reported as false.
        /// </summary>
        public Boolean WriteFile(string fileName)
        {
            try
            {
                StreamWriter sw = new StreamWriter(fileName);
                String xml = ToXML();
                sw.Write(xml);
                sw.Close();
            }
            catch (Exception ex)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + ex + "'");
                return(false);
            }
            return (true);
        }

        /// <summary>
        /// Loads the file into this button through FromXML and then Set. An empty file makes
        /// FromXML return null, so Set throws and the method logs the error and returns false. On
        /// success, textures and font are null because they come from the parameterless
        /// constructor.
        /// </summary>
        public Boolean ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                String xml = sr.ReadToEnd();
                sr.Close();
                Set(FromXML(xml));
            }
            catch (Exception ex)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + ex + "'");
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// A disabled button never reports a hit; otherwise CoordinatesWithinArea decides.
        /// </summary>
        public Boolean LocInButton(int aX, int aY)
        {
            if (mIsDisabled)
                return (false);

            return (CoordinatesWithinArea(aX, aY));
        }

        /// <summary>
        /// Ignores the coordinates and only clears the highlight.
        /// </summary>
        public void ClearExisting(int aCurrentX, int aCurrentY)
        {
            mIsHighlighted = false;
        }

        /// <summary>
        /// Ignores the coordinate and sets the highlight, which Draw shows by switching to
        /// HighlightColor.
        /// </summary>
        public void NewMouseLoc(int aCurrentX)
        {
            mIsHighlighted = true;
        }

        /// <summary>
        /// Draws the border, then the inner fill, then the text, so each layer covers the one
        /// before it. SpriteBatch rejects null textures and fonts, so these must be set first.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            // The source rectangle equals the destination, so the texture is sampled at the
            // button's own screen coordinates.
            aSpriteBatch.Draw(mBorderColor, mScreenArea, mScreenArea, Color.White);

            // Insets 2 pixels on each side: a 120 by 40 area at (50, 60) gives an inner window of
            // 116 by 36 at (52, 62), leaving a 2-pixel frame of the border texture.
            Rectangle innerWindow = new Rectangle(mScreenArea.X + 2, mScreenArea.Y + 2, mScreenArea.Width - 4, mScreenArea.Height - 4);
            if (mIsDisabled)
                aSpriteBatch.Draw(mDisabledColor, innerWindow, innerWindow, Color.White);
            else
                aSpriteBatch.Draw(mInnerColor, innerWindow, innerWindow, Color.White);

            Color textColor;
            if (mIsHighlighted)
                textColor = mHighlightColor;
            else
                textColor = mTextColor;
            aSpriteBatch.DrawString(mFont, mText, mTextLoc, textColor);
        }

        /// <summary>
        /// Moves the upper left corner and reruns CalcBorderBox so that the area and text position
        /// follow.
        /// </summary>
        public void MoveTo(int aX, int aY)
        {
            mLoc = new Vector2(aX, aY);
            CalcBorderBox();
        }

        /// <summary>
        /// Only stores the text; the box and text position change the next time Set or MoveTo runs
        /// CalcBorderBox.
        /// </summary>
        public void SetText(String aText)
        {
            Text = aText;
        }

        public void SetDisabled(Boolean aIsDisabled)
        {
            mIsDisabled = aIsDisabled;
        }

        public override string GetDerivedType()
        {
            return (CLASS_NAME);
        }
    }
}
