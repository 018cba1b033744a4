/*
 * Draws a bordered strip with one line of centred text along the foot of the client area, built on
 * SurfaceItem's name and screen rectangle. The parameterised constructors go through Set, which
 * stores the textures, font and text and then sizes the strip from the font's line height. SetText
 * later centres a new message inside that strip and records where to draw it. Draw paints the
 * border texture, then an inner texture inset by two pixels, then the text. Textures and font are
 * marked XmlIgnore, so SurfaceItem.ToXML carries only the name, area, text colour, text and text
 * location.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.QuadaTor;

namespace MidaRo.BribeVan
{
    [Serializable()]
    public class StatusBar : SurfaceItem
    {
        public static String CLASS_NAME = typeof(StatusBar).Name;

        // --- Members ---
        private Texture2D mBorderColor;
        private Texture2D mInnerColor;
        private SpriteFont mFont;
        private Color mTextColor;
        private String mText;
        private Vector2 mTextLoc;

        // --- Properties ---
        [XmlIgnore]
        public Texture2D BorderColor
        {
            get { return mBorderColor; }
            set { mBorderColor = value; }
        }

        [XmlIgnore]
        public Texture2D InnerColor
        {
            get { return mInnerColor; }
            set { mInnerColor = value; }
        }

        [XmlIgnore]
        public SpriteFont FontValue
        {
            get { return mFont; }
            set { mFont = value; }
        }

        public Color TextColor
        {
            get { return mTextColor; }
            set { mTextColor = value; }
        }

        public String Text
        {
            get { return mText; }
            set { mText = value; }
        }

        public Vector2 TextLoc
        {
            get { return mTextLoc; }
            set { mTextLoc = value; }
        }

        // --- Constructors and Destructors ---
        public StatusBar()
        {
            // Runs after the base constructor's reset, leaving the item at the default
            // (10,10,300,50) area with no textures, font or text.
            Reset();
        }

        public StatusBar(Texture2D aBorderColor, Texture2D aInnerColor, SpriteFont aFont,
            Color aTextColor, String aText, int aClientHeight, int aClientWidth)
        {
            Set("deftName", aBorderColor, aInnerColor, aFont, aTextColor, aText, aClientHeight, aClientWidth);
        }

        public StatusBar(String aName, Texture2D aBorderColor, Texture2D aInnerColor, SpriteFont aFont,
            Color aTextColor, String aText, int aClientHeight, int aClientWidth)
        {
            Set(aName, aBorderColor, aInnerColor, aFont, aTextColor, aText, aClientHeight, aClientWidth);
        }

        public StatusBar(StatusBar aBar)
        {
            Set(aBar);
        }

        private void CalcBorderBox(int aClientHeight, int aClientWidth)
        {
            // With no font to measure, a fixed 300 by 50 box at (10,10) is used.
            if (mFont == null)
            {
                logger.Info("CalcBorderBox: Font is null, using tiny box");
                mScreenArea = new Rectangle(10, 10, 300, 50);
            }
            else
            {
                // The height of "File" is taken as the line height, and the strip is 10 pixels
                // taller than that, sits on the bottom edge and spans the full width. A 20-pixel
                // line in a client 600 high and 800 wide gives (0, 570, 800, 30).
                Vector2 vLen = mFont.MeasureString("File");
                mScreenArea = new Rectangle(0, aClientHeight - ((int)vLen.Y) - 10, aClientWidth, ((int)vLen.Y) + 10);
            }
        }

        public void Reset()
        {
            // Reset here hides SurfaceItem.Reset rather than overriding it, so the base fields are
            // cleared through the inherited Set.
            Set("", new Rectangle(10, 10, 300, 50));
            mBorderColor = null;
            mInnerColor = null;
            mFont = null;
            mTextColor = Color.Black;
            mText = "";
            mTextLoc = Vector2.Zero;
        }

        public void Set(StatusBar from)
        {
            // Textures and font are shared references, not duplicated.
            Set(from.mName, from.mScreenArea);
            mBorderColor = from.mBorderColor;
            mInnerColor = from.mInnerColor;
            mFont = from.mFont;
            mTextColor = from.mTextColor;
            mText = from.mText;
            mTextLoc = from.mTextLoc;
        }

        public void Set(String aName, Texture2D aBorderColor, Texture2D aInnerColor, SpriteFont aFont,
            Color aTextColor, String aText, int aClientHeight, int aClientWidth)
        {
            // Reset puts mTextLoc back to zero until SetText is called. CalcBorderBox must come
            // after the mFont assignment because it measures with that font, and it replaces the
            // empty area set here.
            Reset();
            Set(aName, new Rectangle());
            mBorderColor = aBorderColor;
            mInnerColor = aInnerColor;
            mFont = aFont;
            mTextColor = aTextColor;
            mText = aText;
            CalcBorderBox(aClientHeight, aClientWidth);
        }

        public void SetText(String aText, Color aColor)
        {
            mTextColor = aColor;

            // Null or empty text clears the message and leaves mTextLoc as it was, and Draw then
            // skips the string.
            if (aText == null || aText.Length < 1)
            {
                mText = "";
                return;
            }

            // The text is centred across the strip and placed 7 pixels below its top. An 800-wide
            // strip at x 0 and a 200-pixel message give an x offset of 300. A message wider than
            // the strip gets a negative offset.
            Vector2 vLen = mFont.MeasureString(aText);
            int xOffset = (int)((mScreenArea.Width - vLen.X) / 2.0f);
            mTextLoc = new Vector2(mScreenArea.X + xOffset, mScreenArea.Y + 7);
            mText = aText;
        }

        public override String ToString()
        {
            String colorBorder = "(null)"; if (mBorderColor != null) colorBorder = "(set)";
            String colorInner = "(null)"; if (mInnerColor != null) colorInner = "(set)";
            return "StatusBar: mBorderColor=" + colorBorder +
                ", mInnerColor=" + colorInner +
                ", mFont=" + mFont +
                ", mTextColor=" + mTextColor +
                ", Text='" + mText +
                "'\r\n";
        }

        public void Logit(NLog.LogLevel lvl, String indent, String hdr)
        {
            String colorBorder = "(null)"; if (mBorderColor != null) colorBorder = "(set)";
            String colorInner = "(null)"; if (mInnerColor != null) colorInner = "(set)";
            logger.Log(lvl, indent + hdr + " StatusBar: BorderColor=" + colorBorder +
                ", InnerColor=" + colorInner + ", Font=" + mFont + ", TextColor=" + mTextColor);
            logger.Log(lvl, indent + "  ScreenArea=" + mScreenArea + ", Text='" + mText + "'");
        }

        public void LogitL(NLog.LogLevel lvl, String indent, String hdr)
        {
            String colorBorder = "(null)"; if (mBorderColor != null) colorBorder = "(set)";
            logger.Log(lvl, indent + hdr + " StatusBar: BorderColor=" + colorBorder +
                ", TextColor=" + mTextColor + ", Text='" + mText + "'");
        }

        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            // The screen rectangle serves as both destination and source, so the region of the
            // texture at those coordinates is drawn, and White leaves its colours untinted.
            aSpriteBatch.Draw(mBorderColor, mScreenArea, mScreenArea, Color.White);
            // Insetting 2 pixels on each side leaves a 2-pixel band of the border texture showing,
            // so a strip 30 pixels high has a 26-pixel interior.
            Rectangle r1 = new Rectangle(mScreenArea.X + 2, mScreenArea.Y + 2, mScreenArea.Width - 4, mScreenArea.Height - 4);
            aSpriteBatch.Draw(mInnerColor, r1, r1, Color.White);

            if (mText.Length > 0)
            {
                aSpriteBatch.DrawString(mFont, mText, mTextLoc, mTextColor);
            }
        }

        public override String GetDerivedType()
        {
            return CLASS_NAME;
        }
    }
}
