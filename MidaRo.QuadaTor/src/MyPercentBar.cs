/*
 * Draws a horizontal percentage bar: a border box whose inner area is split left to right into a
 * used part and a remaining part, each filled by its own texture. The full constructor insets the
 * inner box from the border once. Every change to the percentage, whether through the property,
 * Set(int) or a mouse click, goes through SetUsedRemaining, which recomputes the two part
 * rectangles from the inner box. When the bar is disabled, both parts are drawn with the disabled
 * texture and location tests report no hit.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using NLog;

namespace MidaRo.QuadaTor
{
    [Serializable]
    public class MyPercentBar
    {
        public static string CLASS_NAME = typeof(MyPercentBar).ToString();
        // Static instantiation of the logger for this class, as described on the NLog page
        private static Logger logger = NLog.LogManager.GetCurrentClassLogger();

        // instance variables

        private Rectangle mBorderBox;
        private Texture2D mBorderColor;

        private Rectangle mInnerBox;
        private int mPercentUsed;

        private Rectangle mUsedBox;
        private Texture2D mUsedColor;

        private Rectangle mRemainBox;
        private Texture2D mRemainColor;

        private Texture2D mDisabledColor;

        private bool mIsDisabled;


        public Rectangle BorderBox
        {
            get { return mBorderBox; }
            set { mBorderBox = value; }
        }


        public Texture2D BorderColor
        {
            get { return mBorderColor; }
            set { mBorderColor = value; }
        }

        public Texture2D UsedColor
        {
            get { return mUsedColor; }
            set { mUsedColor = value; }
        }


        /// <summary>
        /// The setter accepts any value without clamping, unlike Set(int), and resizes the two
        /// parts at once.
        /// </summary>
        public int PercentUsed
        {
            get { return mPercentUsed; }
            set {
                    mPercentUsed = value;
                    SetUsedRemaining();
                }
        }

        public bool IsDisabled
        {
            get { return mIsDisabled; }
            set { mIsDisabled = value; }
        }

        public MyPercentBar()
        {
            Reset();
        }

        public MyPercentBar(Rectangle aBorderBox, int aPercentUsed,
            Texture2D aBorderColor, Texture2D aUsedColor, Texture2D aRemainColor, Texture2D aDisabledColor,
            int aInsetX = 5, int aInsetY = 2)
        {
            Reset();
            mBorderBox = aBorderBox;
            mBorderColor = aBorderColor;
            mUsedColor = aUsedColor;
            mRemainColor = aRemainColor;
            mDisabledColor = aDisabledColor;

            mPercentUsed = aPercentUsed;

            // With the default insets, a border of (10, 20, 300, 50) gives an inner box of (15,
            // 22, 290, 46).
            mInnerBox = new Rectangle(mBorderBox.X + aInsetX, mBorderBox.Y + aInsetY, mBorderBox.Width - aInsetX * 2, mBorderBox.Height - aInsetY * 2);
            SetUsedRemaining();
        }

        /// <summary>
        /// Multiplying before dividing keeps integer precision: for an inner width of 290 at 37
        /// percent, the used part is 290*37/100 = 107 pixels and the remaining part is 183,
        /// starting at X+107, so the two always add up to the inner width.
        /// </summary>
        private void SetUsedRemaining()
        {
            // start left justified, add percent actual; rest is a free box
            int usedWidth = mInnerBox.Width * mPercentUsed / 100;
            int remainWidth = mInnerBox.Width - usedWidth;
            mUsedBox = new Rectangle(mInnerBox.X, mInnerBox.Y, usedWidth, mInnerBox.Height);
            mRemainBox = new Rectangle(mInnerBox.X + usedWidth, mInnerBox.Y, remainWidth, mInnerBox.Height);
        }

        public MyPercentBar(MyPercentBar aButton)
        {
            Set(aButton);
        }

        /// <summary>
        /// Sets default boxes and clears the textures and the disabled flag, but leaves the inner
        /// box and percentage untouched; only the full constructor computes the inner box.
        /// </summary>
        public void Reset()
        {
            mBorderColor = null;
            mUsedColor = null;
            mRemainColor = null;
            mDisabledColor = null;

            mBorderBox = new Rectangle(10, 20, 300, 50);
            mUsedBox = new Rectangle(mBorderBox.X + 10, mBorderBox.Y - 4, mBorderBox.Width - 10, mBorderBox.Height - 4);
            mRemainBox = new Rectangle(mBorderBox.X + 10, mBorderBox.Y - 4, mBorderBox.Width - 10, mBorderBox.Height - 4);

            mIsDisabled = false;
        }

        /// <summary>
        /// Copies the textures, the three boxes and the disabled flag, with textures shared by
        /// reference; the percentage and inner box are not copied.
        /// </summary>
        public void Set(MyPercentBar from)
        {
            mBorderColor = from.mBorderColor;
            mUsedColor = from.mUsedColor;
            mRemainColor = from.mRemainColor;
            mDisabledColor = from.mDisabledColor;

            mBorderBox = from.mBorderBox;
            mUsedBox = from.mUsedBox;
            mRemainBox = from.mRemainBox;

            mIsDisabled = from.mIsDisabled;
        }

        /// <summary>
        /// Clamps to 0..100 before recomputing, so Set(150) stores 100 and Set(-5) stores 0.
        /// </summary>
        public void Set(int aValue)
        {
            if (aValue < 0) { aValue = 0; }
            if (aValue > 100) { aValue = 100; }
            mPercentUsed = aValue;
            SetUsedRemaining();
        }


        public override string ToString()
        {
            string tmpStr;
            string nullStr;

            // tmpStr keeps the border texture's state while nullStr is reused for the used
            // texture; only whether each is null is reported, and the used texture is labelled
            // mInnerColor.
            nullStr = "(null)";
            if (mBorderColor != null) { nullStr = "(set)"; }
            tmpStr = nullStr;
            nullStr = "(null)";
            if (mUsedColor != null) { nullStr = "(set)"; }

            string retStr = "MyPercentBar: BorderBox=" + mBorderBox + ", mBorderColor="
                            + tmpStr + ", mInnerColor=" + nullStr + ", UsedBox=" + mUsedBox + "\r\n"
                            + "IsDisabled=" + mIsDisabled.ToString() + "'\r\n" + "End of MyPercentBar";
            return retStr;
        }

        public void Logit(string indent, string hdr, LogLevel lvl)
        {
            string hdrStr;
            string nullStr;

            nullStr = "(null)";
            if (mBorderColor != null) { nullStr = "(set)"; }
            hdrStr = nullStr;
            nullStr = "(null)";
            if (mUsedColor != null) { nullStr = "(set)"; }

            logger.Log(lvl, indent + hdr + " MyPercentBar: BorderBox=" + mBorderBox
                            + ", BorderColor=" + hdrStr + ", UsedColor=" + nullStr);
           
            logger.Log(lvl, indent + "  UsedBox=" + mUsedBox + ", IsDisabled=" + mIsDisabled.ToString());
            logger.Log(lvl, indent + "End of MyPercentBar");
        }

        /// <summary>
        /// A single-line version of Logit for compact log output.
        /// </summary>
        public void LogitL(string indent, string hdr, LogLevel lvl)
        {
            string nullStr;
            nullStr = "(null)";
            if (mBorderColor != null) { nullStr = "(set)"; }

            logger.Log(lvl, indent + hdr + " MyPercentBar: BorderBox=" + mBorderBox
                            + ", BorderColor=" + nullStr + ", UsedBox=" + mUsedBox
                            + ", IsDisabled=" + mIsDisabled.ToString());
        }

        /// <summary>
        /// Hits are tested against the whole border box, including the inset margins.
        /// </summary>
        public bool LocInPercentBox(int aX, int aY)
        {
            if (mIsDisabled) { return false; }

            return mBorderBox.Contains(aX, aY);
        }

        public void ClearExisting(int aCurrentX, int aCurrentY)
        {
        }

        public void NewMouseLoc(int aCurrentX)
        {
        }

        /// <summary>
        /// Only the x coordinate is used. Clicks in the left margin up to the inner edge give 0,
        /// clicks in the right margin give 100, and any other x is scaled by its distance from the
        /// inner box's left edge; with inner X 15 and width 290, a click at x=160 gives 100*145/290
        /// = 50.
        /// </summary>
        public void HandleMouseClick(int aCurrentX, int aCurrentY)
        {
            if (aCurrentX >= mBorderBox.X && (aCurrentX <= mInnerBox.X))
            {
                // on left end
                mPercentUsed = 0;
            }
            else if (aCurrentX >= (mInnerBox.X + mInnerBox.Width) && aCurrentX <= (mBorderBox.X + mBorderBox.Width))
            {
                // right side                
                mPercentUsed = 100;
            }
            else
            {
                // within bar, but not on ends
                int newX = aCurrentX - mInnerBox.X;
                mPercentUsed = 100 * newX / mInnerBox.Width;
            }
            SetUsedRemaining();
        }


        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            // box around full thing
            aSpriteBatch.Draw(mBorderColor, mBorderBox, new Rectangle?(mBorderBox), Color.White);

            if (mIsDisabled)
            {
                aSpriteBatch.Draw(mDisabledColor, mUsedBox, new Rectangle?(mUsedBox), Color.White);
                aSpriteBatch.Draw(mDisabledColor, mRemainBox, new Rectangle?(mRemainBox), Color.White);
            }
            else
            {
                // inner bar
                aSpriteBatch.Draw(mUsedColor, mUsedBox, new Rectangle?(mUsedBox), Color.White);
                aSpriteBatch.Draw(mRemainColor, mRemainBox, new Rectangle?(mRemainBox), Color.White);
            }
        }
    }
}
