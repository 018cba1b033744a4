/*
 * Draws one string three times with one font, so it shows two colored offset copies behind it: one
 * up and to the left, one down and to the right, with the main text on top. The constructors,
 * Reset and Set all pass the position through Move, which derives both offset positions from the
 * main one, so the three locations stay in step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MidaRo.QuadaTor
{
    public class MultiColorString
    {
		private Vector2 mScreenTitleLoc;
        private Color mMainColor;
		private Vector2 mScreenTitleLocL;
        private Color mLColor;
		private Vector2 mScreenTitleLocR;
        private Color mRColor;

        private string mScreenTitle;
        private SpriteFont mFont;

        /// <summary>
        /// Setting this property changes only the main position; the two offset copies keep their
        /// old positions, so use Move to shift the whole effect.
        /// </summary>
        public Vector2 ScreenTextLoc
        {
            get { return mScreenTitleLoc;  }
            set { mScreenTitleLoc = value; }
        }


        public MultiColorString()
        {
            Reset();
        }

        public MultiColorString(Vector2 aTitleLoc, string aTitle, 
                                Color aLColor,Color aMColor, Color aRColor, 
                                SpriteFont aFont)
        {
            Set(aTitleLoc, aTitle, aLColor, aMColor, aRColor, aFont);
        }


        public MultiColorString(MultiColorString aFrom)
        {
            mMainColor = aFrom.mMainColor;
            mLColor = aFrom.mLColor;
            mRColor = aFrom.mRColor;
            mScreenTitle = aFrom.mScreenTitle;
            mFont = aFrom.mFont;

            Move(aFrom.mScreenTitleLoc);
        }


        public void Reset()
        {
            mMainColor = Color.White;
            mLColor = Color.Red;
            mRColor = Color.Blue;
            // The font is left null here, so Set must supply one before Draw is called.
            mScreenTitle = "";
            mFont = null;

            Move(new Vector2(10.0f, 10.0f));
        }

        public void Set(Vector2 aTitleLoc, string aTitle,
                        Color aLColor, Color aMColor, Color aRColor,
                        SpriteFont aFont)
        {
            mMainColor = aMColor;
            mLColor = aLColor;
            mRColor = aRColor;
            mScreenTitle = aTitle;
            mFont = aFont;

            Move(aTitleLoc);
        }

        public void Move(Vector2 aNewLoc)
        {
            mScreenTitleLoc = aNewLoc;
            // The offsets are fixed: for a location of (100, 50) the left copy sits at (98, 48)
            // and the right copy at (104, 54).
            mScreenTitleLocL = new Vector2(aNewLoc.X-2.0f, aNewLoc.Y-2.0f);
            mScreenTitleLocR = new Vector2(aNewLoc.X+4.0f, aNewLoc.Y+4.0f);
        }

		public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
		{
            // The two offset copies are drawn first so that the main-colored text, drawn last,
            // covers them.
            aSpriteBatch.DrawString(mFont, mScreenTitle, mScreenTitleLocL, mLColor);
            aSpriteBatch.DrawString(mFont, mScreenTitle, mScreenTitleLocR, mRColor);
            aSpriteBatch.DrawString(mFont, mScreenTitle, mScreenTitleLoc, mMainColor);
        }

    }
}
