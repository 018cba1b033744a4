/*
 * Builds and runs one row of a transfer screen for a single commodity. The row has a left label
 * with the source amount, a right label with the destination's current and maximum, two direction
 * arrows, a centered numeric text box, and three back and three forward buttons that change the
 * amount. The constructors store their inputs, then SetDerived lays out every screen item from the
 * row's top Y and its height. GetMouseArea returns the item under the cursor, which is the value
 * NewMouseLoc, HandleMouseClick and ClearExisting expect; they dispatch on its name. The adjusting
 * methods pass each new amount through ClipTransAmt before showing it in the box.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.QuadaTor;
using MidaRo.BribeVan;

namespace MidaRo.RedBall
{
    /// <summary>
    /// Derives from SurfaceItem, but the items GetMouseArea reports are the inner buttons and
    /// mTransferSurface, not the row itself.
    /// </summary>
    public class CommodityLine : MidaRo.BribeVan.SurfaceItem
    {
        public static string CLASS_NAME = typeof(CommodityLine).Name;

        //=========================================================

        #region MEMBER_VARIABLES
        public const string TRANSFER_SURFACE = "transferSurface";

        private string mComName;
        /// <summary>
        /// Amount available at the source; one of the two upper bounds in ClipTransAmt.
        /// </summary>
        private int mFromMax;
        /// <summary>
        /// Destination's current amount; SetDerived subtracts it from mToMax to get mTransMax.
        /// </summary>
        private int mToCur;
        private int mToMax;
        private int mTransMax;
        /// <summary>
        /// Amount chosen for transfer, written back as text into mTransferBox after each
        /// adjustment.
        /// </summary>
        private int mTransAmt;

        /// <summary>
        /// Top Y of the row; mYinc is the row height that every item is centered in vertically.
        /// </summary>
        private int mStartY;
        /// <summary>
        /// X positions of the from label (left) and to label (right).
        /// </summary>
        private int mLeftX;
        private int mRightX;
        private int mYinc;
        private Unit.SupplyColor mSupColor;

        private SpriteFont mLineFont;
        private SpriteFont mBoxFont;

        private ScreenTextItem mFromItem;
        private ScreenTextItem mToItem;
        /// <summary>
        /// Direction shown by both arrow labels: true draws "--&gt;", false draws "&lt;--".
        /// </summary>
        private bool mPointRight;
        private ScreenTextItem mArrow1Item;
        private ScreenTextItem mArrow2Item;

        private MyTextBox mTransferBox;
        private MyImageButton mBackArrowButton;
        private MyImageButton mSBackArrowButton;
        private MyImageButton mABackArrowButton;
        private MyImageButton mForwArrowButton;
        private MyImageButton mSForwArrowButton;
        private MyImageButton mAForwArrowButton;

        /// <summary>
        /// GetMouseArea returns this item when the cursor is over the transfer box, and
        /// HandleMouseClick recognizes it by its TRANSFER_SURFACE name. Its own rectangle lies
        /// off-screen at (-1000,-1000).
        /// </summary>
        private SurfaceItem mTransferSurface;  //used to hold the mouse surface info.

        #endregion

        #region MEMBER_PROPERTIES
        /// <summary>
        /// Screen rectangles of the outermost back and forward buttons, which bound the button
        /// group on each side.
        /// </summary>
        public Rectangle ABackRect
        {
            get { return mABackArrowButton.GetRect(); }
        }
        public Rectangle AForwRect
        {
            get { return mAForwArrowButton.GetRect(); }
        }
        public string ComName
        {
            get { return mComName; }
            set { mComName = value; }
        }
        public int FromMax
        {
            get { return mFromMax; }
            set { mFromMax = value; }
        }
        public int ToMax
        {
            get { return mToMax; }
            set { mToMax = value; }
        }
        /// <summary>
        /// SetDerived overwrites this with mToMax - mToCur whenever a line is built, so a value set
        /// here lasts only until the next construction.
        /// </summary>
        public int TransMax
        {
            get { return mTransMax; }
            set { mTransMax = value; }
        }
        public bool PointRight
        {
            get { return mPointRight; }
        }
        public int TransAmt
        {
            get { return mTransAmt; }
            set { mTransAmt = value; }
        }
        public bool TransIsSelected
        {
            get
            {
                return mTransferBox.IsSelected;
            }
        }
        public int StartY
        {
            get { return mStartY; }
            set { mStartY = value; }
        }
        #endregion

        #region CONSTRUCTOR_METHODS
        /// <summary>
        /// aStartY is the row's top, aYinc its height, and aLeftX and aRightX place the from and to
        /// labels. The arrows start out pointing right. SetDerived runs last because it reads every
        /// field assigned above.
        /// </summary>
        public CommodityLine(SpriteFont aLineFont, SpriteFont aBoxFont,
            string aName, int aStartY, int aYinc, int aFromMax, int aToCur,
            int aToMax, Unit.SupplyColor aSupColor,
            int aLeftX, int aRightX, int aTransAmt)
        {
            mLineFont = aLineFont;
            mBoxFont = aBoxFont;
            mComName = aName;
            mFromMax = aFromMax;
            mToCur = aToCur;
            mToMax = aToMax;
            mTransAmt = aTransAmt;
            mStartY = aStartY;
            mYinc = aYinc;
            mPointRight = true;
            mSupColor = aSupColor;
            mLeftX = aLeftX;
            mRightX = aRightX;
            mTransferSurface = new SurfaceItem(TRANSFER_SURFACE,
                new Rectangle(-1000, -1000, 1, 1));

            SetDerived(aStartY);
        }
        /// <summary>
        /// Rebuilds only the arrow labels; this depends on the arrow buttons already existing from
        /// construction, since LoadArrows places the labels against them.
        /// </summary>
        public void SetPointRight(bool aValue)
        {
            mPointRight = aValue;
            LoadArrows(mStartY);
        }
        /// <summary>
        /// Order matters: the arrow buttons are placed relative to mTransferBox, and the arrow
        /// labels relative to the outer buttons. So LoadTransferBox must precede LoadArrowButtons,
        /// which must precede LoadArrows. For example, mToMax 100 and mToCur 80 give mTransMax 20.
        /// </summary>
        private void SetDerived(int aStartY)
        {
            mTransMax = mToMax - mToCur;
            LoadToFrom(aStartY, mLeftX, mRightX);
            LoadTransferBox(aStartY);
            LoadArrowButtons(aStartY);
            LoadArrows(aStartY);
        }
        /// <summary>
        /// Copies the stored inputs, including the arrow direction, then rebuilds every display
        /// item through SetDerived, so the copy gets newly created labels, box and buttons.
        /// mTransMax is recomputed, not copied.
        /// </summary>
        public CommodityLine(CommodityLine aFrom)
        {
            mLineFont = aFrom.mLineFont;
            mBoxFont = aFrom.mBoxFont;
            mComName = aFrom.mComName;
            mFromMax = aFrom.mFromMax;
            mToCur = aFrom.mToCur;
            mToMax = aFrom.mToMax;
            mTransAmt = aFrom.mTransAmt;
            mStartY = aFrom.mStartY;
            mYinc = aFrom.mYinc;
            mPointRight = aFrom.mPointRight;

            mSupColor = aFrom.mSupColor;
            mLeftX = aFrom.mLeftX;
            mRightX = aFrom.mRightX;
            mTransferSurface = new SurfaceItem(TRANSFER_SURFACE,
                new Rectangle(-1000, -1000, 1, 1));
            
            SetDerived(mStartY);
        }
        #endregion

        #region OBJ_METHODS
        public override string ToString()
        {
            return "Name='" + mComName + "', FromMax=" + mFromMax
                + ", TransMax=" + mTransMax + ", TransAmt=" + mTransAmt;
        }
        /// <summary>
        /// Writes two log lines including the supply color; LogitL writes the name and amounts on
        /// one line without the color.
        /// </summary>
        public void Logit(NLog.LogLevel lvl, string indent, string hdr)
        {
            logger.Log(lvl, indent + hdr + " EventItem: Name='" + mComName
                + "', FromMax=" + mFromMax + ", TransMax=" + mTransMax);
            logger.Log(lvl, indent + "   TransAmt = " + mTransAmt + ", SupColor="
                + mSupColor.ToString());
        }
        public void LogitL(NLog.LogLevel lvl, string indent, string hdr)
        {
            logger.Log(lvl, indent + hdr + " EventItem: Name='" + mComName
                + "', FromMax=" + mFromMax + ", TransMax=" + mTransMax
                + ", TransAmt = " + mTransAmt);
        }

        //This function checks to see if the cursor is in the SurfaceItems
        //that this class (derived from another SurfaceItem) has.  It will
        //return information letting AreaDisplays's MouseSurface code
        //know it has to send messages, etc.
        //Note that this code implicitly assumes that the surfaces are the
        //only thing that we handle.  

        // return: item
        //SIDE EFFECT: ret the (reset) x,y
        public SurfaceItem GetMouseArea(int aIdx, MouseState aMouseState,
            out int newX, out int newY, bool aCheckCenter)
        {
            // Buttons are tested in a fixed order and the first hit wins. newX always carries the
            // caller's row index aIdx, while newY is 0 for a button or the character index under
            // the cursor for the transfer box. If aCheckCenter is false or nothing is hit, both
            // outputs are -1 and null is returned.
            if (aCheckCenter)
            {
                if (mBackArrowButton.LocInButton(aMouseState.X, aMouseState.Y))
                {
                    newX = aIdx;
                    newY = 0;
                    return mBackArrowButton;
                }
                if (mSBackArrowButton.LocInButton(aMouseState.X, aMouseState.Y))
                {
                    newX = aIdx;
                    newY = 0;
                    return mSBackArrowButton;
                }
                if (mABackArrowButton.LocInButton(aMouseState.X, aMouseState.Y))
                {
                    newX = aIdx;
                    newY = 0;
                    return mABackArrowButton;
                }
                if (mForwArrowButton.LocInButton(aMouseState.X, aMouseState.Y))
                {
                    newX = aIdx;
                    newY = 0;
                    return mForwArrowButton;
                }
                if (mSForwArrowButton.LocInButton(aMouseState.X, aMouseState.Y))
                {
                    newX = aIdx;
                    newY = 0;
                    return mSForwArrowButton;
                }
                if (mAForwArrowButton.LocInButton(aMouseState.X, aMouseState.Y))
                {
                    newX = aIdx;
                    newY = 0;
                    return mAForwArrowButton;
                }
                // The box is reported as mTransferSurface rather than the box itself, so
                // HandleMouseClick can match it by name.
                if (mTransferBox.LocInBox(aMouseState.X, aMouseState.Y))
                {
                    newX = aIdx;
                    newY = mTransferBox.IndexOfMouse(aMouseState.X, aMouseState.Y);
                    return mTransferSurface;
                }
            }
            newX = -1;
            newY = -1;
            return null;
        }
        public void ClearExisting(SurfaceItem aCurrentArea)
        {
            if (aCurrentArea == null)
            {
                return;
            }
            // Case labels match the names given to the buttons in LoadArrowButtons; any other
            // name, TRANSFER_SURFACE included, changes nothing.
            switch (aCurrentArea.NameValue)
            {
                case ("backbutton"):
                    mBackArrowButton.ClearExisting(0, 0);
                    break;
                case ("sbackbutton"):
                    mSBackArrowButton.ClearExisting(0, 0);
                    break;
                case ("abackbutton"):
                    mABackArrowButton.ClearExisting(0, 0);
                    break;
                case ("forwbutton"):
                    mForwArrowButton.ClearExisting(0, 0);
                    break;
                case ("sforwbutton"):
                    mSForwArrowButton.ClearExisting(0, 0);
                    break;
                case ("aforwbutton"):
                    mAForwArrowButton.ClearExisting(0, 0);
                    break;
            }
        }

        //This is an optimization.  When the mouse moves, we want to know about
        //it so we can change the mouseLocation of the surface item where the
        //mouse is.
        public void NewMouseLoc(SurfaceItem aCurrentArea)
        {
            if (aCurrentArea == null)
            {
                return;
            }
            // Only the six buttons are updated, always with location 0; other names are ignored.
            switch (aCurrentArea.NameValue)
            {
                case ("backbutton"):
                    mBackArrowButton.NewMouseLoc(0);
                    break;
                case ("sbackbutton"):
                    mSBackArrowButton.NewMouseLoc(0);
                    break;
                case ("abackbutton"):
                    mABackArrowButton.NewMouseLoc(0);
                    break;
                case ("forwbutton"):
                    mForwArrowButton.NewMouseLoc(0);
                    break;
                case ("sforwbutton"):
                    mSForwArrowButton.NewMouseLoc(0);
                    break;
                case ("aforwbutton"):
                    mAForwArrowButton.NewMouseLoc(0);
                    break;
            }
        }
        /// <summary>
        /// A click on the box passes aCurrentX to the box. The buttons step the amount by 1 or 10.
        /// The 9999 steps, once clipped, move the amount to 0 or to the upper bound whenever those
        /// bounds lie within 9999 of it.
        /// </summary>
        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX)
        {
            if (aCurrentArea == null)
            {
                return;
            }
            switch (aCurrentArea.NameValue)
            {
                case (TRANSFER_SURFACE):
                    mTransferBox.HandleMouseClick(aCurrentX);
                    break;
                case ("backbutton"):
                    AdjustTransferAmt(-1);
                    break;
                case ("sbackbutton"):
                    AdjustTransferAmt(-10);
                    break;
                case ("abackbutton"):
                    AdjustTransferAmt(-9999);
                    break;
                case ("forwbutton"):
                    AdjustTransferAmt(1);
                    break;
                case ("sforwbutton"):
                    AdjustTransferAmt(10);
                    break;
                case ("aforwbutton"):
                    AdjustTransferAmt(9999);
                    break;
            }
        }
        /// <summary>
        /// Relative change. Example: mTransAmt 15 and aAmt 10 with mFromMax 30 and mTransMax 20
        /// give 25, which clips to 20, and the box then shows "20".
        /// </summary>
        public void AdjustTransferAmt(int aAmt)
        {
            int newAmt = ClipTransAmt(mTransAmt + aAmt);
            logger.Debug("AdjustTransferAmt: aAmt=" + aAmt + ", newAmt="
                + newAmt);
            mTransAmt = newAmt;
            mTransferBox.SetText(mTransAmt.ToString());
        }

        //This is called when a player clicks on the 0-100 transfer stuff.
        //If aAmt is negative, i.e. passed as -33, then it converts it to
        //percent.
        public void AdjustTransferToAmt(int aAmt)
        {
            // A non-negative aAmt is used as an absolute amount. A negative one is a percentage of
            // mToMax (replaced by 100 when mToMax exceeds 800), minus what the destination already
            // holds. Example: -33 with mToMax 200 and mToCur 50 gives (int)(0.33*200) - 50 = 16,
            // which is then clipped.
            if (aAmt < 0)
            {
                double percent = Math.Abs(aAmt) / 100.0;
                int tempToMax = mToMax;
                if (tempToMax > 800)
                {
                    tempToMax = 100;
                }
                aAmt = (int)(percent * tempToMax) - mToCur;
            }
            int newAmt = ClipTransAmt(aAmt);
            logger.Trace("AdjustTransferToAmt: aAmt=" + aAmt + ", newAmt="
                + newAmt);
            mTransAmt = newAmt;
            mTransferBox.SetText(mTransAmt.ToString());
        }
        #endregion

        #region DRAW_METHODS
        /// <summary>
        /// Labels and arrows always draw; the text box and the six buttons draw only when
        /// aTransferFlag is true.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, bool aTransferFlag)
        {
            mFromItem.Draw(aSpriteBatch);
            mToItem.Draw(aSpriteBatch);
            mArrow1Item.Draw(aSpriteBatch);
            mArrow2Item.Draw(aSpriteBatch);
            if (aTransferFlag)
            {
                mTransferBox.Draw(gameTime, aSpriteBatch);
                mABackArrowButton.Draw(gameTime, aSpriteBatch);
                mSBackArrowButton.Draw(gameTime, aSpriteBatch);
                mBackArrowButton.Draw(gameTime, aSpriteBatch);
                mAForwArrowButton.Draw(gameTime, aSpriteBatch);
                mSForwArrowButton.Draw(gameTime, aSpriteBatch);
                mForwArrowButton.Draw(gameTime, aSpriteBatch);
            }
        }
        #endregion

        #region COMP_METHODS
        /// <summary>
        /// Requires mTransferBox. Back buttons run leftward from 30 px before the box's left edge
        /// in 25 px strides, and forward buttons run rightward from 10 px past its right edge. With
        /// the box at x 350 and width 100, back, sback and aback sit at 320, 295 and 270, and forw,
        /// sforw and aforw at 460, 485 and 510.
        /// </summary>
        private void LoadArrowButtons(int aStartY)
        {
            int x = (mTransferBox.ScreenArea.Left - 30);
            int x0 = x - 25;
            int x1 = x0 - 25;
            int x2 = mTransferBox.ScreenArea.Left +
                mTransferBox.ScreenArea.Width + 10;
            int x3 = x2 + 25;
            int x4 = x3 + 25;

            mABackArrowButton = CreateArrowButton("abackbutton",
                x1,
                aStartY,
                "PlayerABack", "playerabackstrip.xml");

            mSBackArrowButton = CreateArrowButton("sbackbutton",
                x0,
                aStartY,
                "PlayerSBack", "playersbackstrip.xml");

            mBackArrowButton = CreateArrowButton("backbutton",
                x,
                aStartY,
                "PlayerBack", "playerbackstrip.xml");

            mAForwArrowButton = CreateArrowButton("aforwbutton",
                x4,
                aStartY,
                "PlayerAForw", "playeraforwstrip.xml");

            mSForwArrowButton = CreateArrowButton("sforwbutton",
                x3,
                aStartY,
                "PlayerSForw", "playersforwstrip.xml");

            mForwArrowButton = CreateArrowButton("forwbutton",
                x2,
                aStartY,
                "PlayerForw", "playerforwstrip.xml");
        }
        /// <summary>
        /// Centers the texture vertically in the row: aY 200, mYinc 30 and a 20 px high texture
        /// give Y 205. The texture's bounds are read directly, so GetTexture2D must return a
        /// texture for aTxName.
        /// </summary>
        private MyImageButton CreateArrowButton(string aName,
            int aX, int aY,
            string aTxName, string aXml)
        {
            Texture2D txBart = Utility.mTextureList.GetTexture2D(aTxName);
            int newCY;
            int height = txBart.Bounds.Height;
            newCY = aY + ((mYinc - height) / 2);
            return new MyImageButton(aName,
                new Vector2(aX, newCY),
                txBart, aXml);
        }
        /// <summary>
        /// The box is 100 px wide, centered on the client width, and 5 px shorter than the row,
        /// with the integer half of the padding (2 px) above it. A client width of 800 and mYinc 30
        /// give x 350, height 25 and y aStartY+2. The box starts out showing mTransAmt.
        /// </summary>
        private void LoadTransferBox(int aStartY)
        {
            int padding = 5;
            int width = 100;
            int height = mYinc - padding;
            int x = (ScreenDimensions.mClientWidth - width) / 2;
            int y = aStartY + padding / 2;

            mTransferBox = new MyTextBox(Utility.blackTx, Utility.whiteTx,
                new Rectangle(x, y, width, height), mTransAmt.ToString(),
                Color.Black, mBoxFont, padding);
        }
        /// <summary>
        /// Needs the outer buttons: arrow 1 ends 20 px left of the aback button and arrow 2 starts
        /// 20 px right of the aforw button. Both are centered vertically using the box font's
        /// height for the arrow text, and both point the way mPointRight says.
        /// </summary>
        private void LoadArrows(int aStartY)
        {
            int x, y;
            Vector2 v = mBoxFont.MeasureString("-->");
            y = aStartY + (int)((mYinc - v.Y) / 2);

            x = (int)(mABackArrowButton.GetRect().X - v.X - 20);
            if (mPointRight)
            {
                mArrow1Item = new ScreenTextItem(mBoxFont, "-->",
                    new Vector2(x, y), Color.White,
                    "a1");
            }
            else
            {
                mArrow1Item = new ScreenTextItem(mBoxFont, "<--",
                    new Vector2(x, y), Color.White,
                    "a1");
            }
    
            x = mAForwArrowButton.GetRect().X + mAForwArrowButton.GetRect().Width + 20;
            if (mPointRight)
            {
                mArrow2Item = new ScreenTextItem(mBoxFont, "-->",
                    new Vector2(x, y), Color.White,
                    "a2");
            }
            else
            {
                mArrow2Item = new ScreenTextItem(mBoxFont, "<--",
                    new Vector2(x, y), Color.White,
                    "a2");
            }
        }
        /// <summary>
        /// The left label reads "&lt;FromMax&gt; &lt;name&gt;" in black. The right label reads
        /// "&lt;ToCur&gt;/&lt;ToMax&gt; &lt;name&gt;" in the supply color. Each label is centered
        /// in the row by its own measured height.
        /// </summary>
        private void LoadToFrom(int aStartY, int aLeftX, int aRightX)
        {
            int x = aLeftX;
            int y = aStartY;
            mFromItem = new ScreenTextItem();
            mToItem = new ScreenTextItem();

            string from = mFromMax + " " + mComName;
            int height = (int)(mLineFont.MeasureString(from)).Y;
            y = aStartY + (mYinc - height) / 2;
            mFromItem = new ScreenTextItem(mLineFont, from, new Vector2(x, y), Color.Black,
                "from");

            x = aRightX;
            string to = mToCur + "/" + mToMax + " " + mComName;
            height = (int)(mLineFont.MeasureString(to)).Y;
            y = aStartY + (mYinc - height) / 2;
            mToItem = new ScreenTextItem(mLineFont, to, new Vector2(x, y),
                IdentUnitSidebar.GetSupplyColor(mSupColor), "to");
        }
        /// <summary>
        /// Horizontal span of the middle block, from arrow 1's left edge to arrow 2's right edge;
        /// valid once LoadArrows has run.
        /// </summary>
        public void GetCenterEdges(out int leftEdgeX, out int rightEdgeX)
        {
            leftEdgeX = (int)mArrow1Item.TextLoc.X;
            rightEdgeX = (int)mArrow2Item.TextLoc.X + mArrow2Item.GetTextWidth();
        }
        public void RecordFromToWidth(bool aUseLeft,
            out int aLongestWidth, out string aLongestStr, SpriteFont aFont)
        {
            // Measures the from label when aUseLeft is true, otherwise the to label, in aFont, and
            // returns its width and text.
            if (aUseLeft)
            {
                aLongestWidth = mFromItem.GetTextWidth(aFont);
                aLongestStr = mFromItem.Text;
                return;
            }
            aLongestWidth = mToItem.GetTextWidth(aFont);
            aLongestStr = mToItem.Text;
        }

        //SIDE EFFECT: NONE
        public bool CheckFontFit(int aDescWidth, SpriteFont aCheckFont)
        {
            // True only when both labels fit within aDescWidth in aCheckFont. A width under 1, a
            // null font or labels not yet built give false.
            if ((aDescWidth < 1) || (aCheckFont == null)
                || (mFromItem == null) || (mToItem == null))
            {
                return false;
            }
            if (mFromItem.GetTextWidth(aCheckFont) > aDescWidth)
            {
                return false;
            }
            if (mToItem.GetTextWidth(aCheckFont) > aDescWidth)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads typed text back into mTransAmt. Text that Convert.ToInt32 cannot convert, such as
        /// empty, non-numeric or out of int range, becomes 0. The clipped value is written back, so
        /// typing 50 against a bound of 20 leaves the box showing 20.
        /// </summary>
        public void UpdateTransAmt()
        {
            int newAmt;
            //Try to convert, otherwise set to zero.
            try
            {
                newAmt = Convert.ToInt32(mTransferBox.Text);
            }
            catch (Exception)
            {
                newAmt = 0;
            }
            mTransAmt = ClipTransAmt(newAmt);
            mTransferBox.SetText(mTransAmt.ToString());
        }
        /// <summary>
        /// Caps the value at mFromMax and at mTransMax, then floors it at 0. Because the floor
        /// comes last, a negative mTransMax (mToCur above mToMax) yields 0. Example: 25 with
        /// mFromMax 30 and mTransMax 20 gives 20.
        /// </summary>
        public int ClipTransAmt(int aValue)
        {
            if (aValue > mFromMax)
            {
                aValue = mFromMax;
            }
            if (aValue > mTransMax)
            {
                aValue = mTransMax;
            }
            if (aValue < 0)
            {
                aValue = 0;
            }
            return aValue;
        }
        public void SetTransferSelected(bool aValue)
        {
            mTransferBox.SetSelected(aValue);
        }
        /// <summary>
        /// Printable keys other than digits are dropped. Digits, and keys that
        /// Globals.IsPrintableChar does not report as printable, are passed to the box.
        /// </summary>
        public void HandlePressedKey(KeyboardState aKeyboardStateCurrent, Keys aKey)
        {
            char c;
            if (Globals.IsPrintableChar(aKeyboardStateCurrent, aKey, out c))
            {
                if ((c < '0') || (c > '9'))
                {
                    //Not a char we want to add to the display.
                    return;
                }
            }
            mTransferBox.HandlePressedKey(aKeyboardStateCurrent, aKey);
        }
        #endregion
    }
}
