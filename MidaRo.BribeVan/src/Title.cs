/*
 * Holds a screen heading that is centred horizontally and drawn either in one colour or, through
 * MultiColorString, in three colours. Each Load method measures the text with the given font,
 * stores the result and sets mTitleType, which Draw switches on. A failed load sets the type to
 * NONE, so nothing is drawn. The constructors reset first and then load, and Reset makes NONE the
 * starting state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.QuadaTor;

namespace MidaRo.BribeVan
{
    public class Title
    {
        /// <summary>
        /// SINGLE draws with the stored font and colour, TRIPLE hands drawing to the
        /// MultiColorString, and NONE draws nothing.
        /// </summary>
        public enum TitleType { SINGLE, TRIPLE, NONE };

        // --- Fields ---
        public static String CLASS_NAME = typeof(BaseScreen).Name;

        // Logging
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        // --- Members ---
        private MultiColorString mMultiColorTitle;
        private TitleType mTitleType;

        private String mSingleTitleString;
        private Vector2 mSingleTitleLoc;
        private Color mSingleTitleColor;
        private SpriteFont mSingleTitleFont;


        // --- Properties ---
        public String TitleString
        {
            // Only LoadSingleTitle sets this string, so a Title loaded only as a triple returns
            // the empty string left by Reset.
            get { return mSingleTitleString; }
        }


        // --- Constructors and Destructors ---
        public Title()
        {
            Reset();
        }

        public Title(SpriteFont aTitleFont, int aClientWidth, int aY,
            String aTitle, Color aLColor, Color aCColor, Color aRColor)
        {
            Reset();
            LoadTriTitle(aTitleFont, aClientWidth, aY, aTitle, aLColor, aCColor, aRColor);
        }

        public Title(SpriteFont aTitleFont, int aClientWidth, int aY,
            String aTitle, Color aColor)
        {
            Reset();
            LoadSingleTitle(aTitleFont, aClientWidth, aY, aTitle, aColor);
        }


        // --- Methods ---
        public void Reset()
        {
            mMultiColorTitle = new MultiColorString();
            mTitleType = TitleType.NONE;
            mSingleTitleLoc = Vector2.Zero;
            mSingleTitleString = "";
            mSingleTitleColor = Color.Black;
            mSingleTitleFont = null;
        }

        public bool LoadTriTitle(SpriteFont aTitleFont, int aClientWidth, int aY,
            String aTitle, Color aLColor, Color aCColor, Color aRColor)
        {
            try
            {
                // Centring example: an 800-pixel client and a title 301 pixels wide give (800 -
                // 301) / 2 = 249.5, truncated to 249. A title wider than the client gets a
                // negative x.
                Vector2 vLen = aTitleFont.MeasureString(aTitle);
                int xOffset = (int)((aClientWidth - vLen.X) / 2.0f);

                mMultiColorTitle = new MultiColorString(
                    new Vector2(xOffset, aY),
                    aTitle, aLColor, aCColor, aRColor, aTitleFont);
                mTitleType = TitleType.TRIPLE;
                return true;
            }
            catch (Exception e)
            {
                // If measuring or building the coloured string throws, the type falls back to
                // NONE. The previous MultiColorString stays in place but is not drawn.
                logger.Error("LoadTriTitle: Title '" + aTitle + "' got ex: " + e);
                mTitleType = TitleType.NONE;
            }
            return false;
        }

        public bool LoadSingleTitle(SpriteFont aTitleFont, int aClientWidth, int aY,
            String aTitle, Color aColor)
        {
            try
            {
                Vector2 vLen = aTitleFont.MeasureString(aTitle);
                int xOffset = (int)((aClientWidth - vLen.X) / 2.0f);

                // These are assigned only after MeasureString succeeds, so a failed measure leaves
                // the previous single-title fields untouched.
                mSingleTitleColor = aColor;
                mSingleTitleFont = aTitleFont;
                mSingleTitleLoc = new Vector2(xOffset, aY);
                mSingleTitleString = aTitle;
                mTitleType = TitleType.SINGLE;
                return true;
            }
            catch (Exception e)
            {
                logger.Error("LoadSingleTitle: Title '" + aTitle + "' got ex: " + e);
                mTitleType = TitleType.NONE;
            }
            return false;
        }

        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            switch (mTitleType)
            {
                case TitleType.SINGLE:
                    aSpriteBatch.DrawString(mSingleTitleFont, mSingleTitleString, mSingleTitleLoc, mSingleTitleColor);
                    break;
                case TitleType.TRIPLE:
                    mMultiColorTitle.Draw(gameTime, aSpriteBatch);
                    break;
                case TitleType.NONE:
                    break;
                default:
                    break;
            }
        }
    }
}
