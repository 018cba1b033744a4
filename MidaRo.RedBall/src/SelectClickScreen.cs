/*
 * Lets the player pick one of the units standing on a single board cell and hands that choice back
 * to the main screen. A caller builds the candidate list, for example with CreatePossibleUnits,
 * and passes it to EnterScreen together with the cell and the mouse press state. EnterScreen fills
 * a SelectBox with one line per unit on that cell and places the OK and Cancel buttons. Box clicks
 * move the box's current index. OK maps that index back to a unit, returns to the main screen and
 * forwards the unit with the saved press state, while Cancel only returns. EnterScreen must run
 * before any mouse handling, since the box is built there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;

namespace MidaRo.RedBall
{
    public class SelectClickScreen : BaseScreen
    {
        public const String TITLE = "Select Unit to Click On";
        public const int WITHIN_REACH = 10;

        public static string CLASS_NAME = typeof(SelectClickScreen).Name;

        MyImageButton mUpArrow;
        MyImageButton mDownArrow;
        MyImageButton mCheckBox;

        SelectBox mChooseUnitBox;
        /// <summary>
        /// Set by FindSelectedUnit when OK is pressed; null when the box index has no matching
        /// unit.
        /// </summary>
        MainDisplayUnit mChosenUnit;

        /// <summary>
        /// Candidate units from the caller. Only those whose CurrentRC equals mBoardRC are shown,
        /// and LoadUnitChoices and FindSelectedUnit both filter it the same way and in the same
        /// order.
        /// </summary>
        List<MainDisplayUnit> mCheckList;

        IntPoint mBoardRC;

        Rectangle mTitleArea;
        MyButton mCancelButton;
        MyButton mOkButton;

        /// <summary>
        /// Captured on entry and passed unchanged to MouseClickUnit on OK.
        /// </summary>
        Utility.MousePressState mPressState;
        public Utility.MousePressState PressState
        {
            get { return mPressState; }
            set { mPressState = value; }
        }

        public SelectClickScreen()
            : base()
        {
            SpriteFont tFont = Utility.mFontList.GetArialBoldFont(6);
            SpriteFont smallFont = Utility.mFontList.GetFont("Arial18Bold");
            SpriteFont bigFont = Utility.mFontList.GetFont("Arial24Bold");
            SpriteFont hugeFont = Utility.mFontList.GetFont("Arial28Bold");
            SpriteFont enormousFont = Utility.mFontList.GetFont("Arial36Bold");

            Title localTitle = new Title(tFont, ScreenDimensions.mClientWidth, 50, TITLE,
                Color.Black, Color.Olive, Color.Black);

            LoadUnder(localTitle, Utility.mTextureList.GetTexture2D("ltbackground"));

            mSurfaces = new List<SurfaceItem>();
            mChooseUnitBox = null;

            mBoardRC = new IntPoint(0, 0);
            mChosenUnit = null;
            mCheckList = null;
            mPressState = Utility.MousePressState.NONE;
            mUpArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("uparrow"), "uparrowstrip.xml");
            mDownArrow = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("downarrow"), "downarrowstrip.xml");
            mCheckBox = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");

            mCancelButton = new MyButton("cancelbutton", new Vector2(30, 20),
                                        Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, bigFont, Color.Black, Color.Green, "Cancel");

            mOkButton = new MyButton("okbutton", new Vector2(40, 20),
                                        Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, bigFont, Color.Black, Color.Green, "OK");

            // Initial surface list; SetupSurfaces replaces it on every EnterScreen and adds the
            // unit box as well.
            mSurfaces.Add(mCancelButton);
            mSurfaces.Add(mOkButton);

        }

        public void EnterScreen(IntPoint aBoardRC, List<MainDisplayUnit> aCheckList, Utility.MousePressState aMps)
        {
            SpriteFont hugeFont = Utility.mFontList.GetFont("Arial28Bold");
            SpriteFont enormousFont = Utility.mFontList.GetFont("Arial36Bold");

            mBoardRC = aBoardRC;
            mCheckList = aCheckList;
            mPressState = aMps;

            // Leaves only load, new scenario and exit active on the menu bar while this screen is
            // shown.
            Utility.OnlyActiveCommands(new List<string>() { "load", "newscen", "exit" }, Utility.mAllowDebugView);
            LoadUnitChoices();

            // OK sits 50 px in from the bottom-right corner. Cancel takes OK's Y and starts 200 px
            // to its left, so OK must be placed first.
            mOkButton.MoveTo(ScreenDimensions.mClientWidth - mOkButton.ScreenAreaValue.Width - 50,
                            ScreenDimensions.mClientHeight - mOkButton.ScreenAreaValue.Height - 50);

            mCancelButton.MoveTo(mOkButton.ScreenAreaValue.X - 200, mOkButton.ScreenAreaValue.Y);

            SetupSurfaces();
        }

        private void SetupSurfaces()
        {
            // Cleared first so a repeated entry doesn't stack duplicate buttons or keep the box
            // from an earlier entry.
            mSurfaces.Clear();

            mSurfaces.Add(mOkButton);
            mSurfaces.Add(mCancelButton);
            mSurfaces.Add(mChooseUnitBox);
        }

        private void LoadUnitChoices()
        {
            int i;
            SpriteFont hugeFont = Utility.mFontList.GetFont("Arial28Bold");
            logger.Info("LoadUnitChoices:1: Checklist cnt=" + this.mCheckList.Count);
            // Provisional area used only to construct the box; it is replaced below once the
            // longest line is known.
            mTitleArea = new Rectangle(200, 200, 600, 600);

            mChooseUnitBox = new SelectBox("chooseunit", mUpArrow, mDownArrow, 3, mCheckBox,
                        hugeFont, Color.Yellow, Color.Gray, mTitleArea);

            for (i = 0; i < mCheckList.Count; i++)
            {
                MainDisplayUnit mdu = mCheckList[i];
                // Units on the chosen cell become items in mCheckList order. FindSelectedUnit
                // relies on this same order to turn the box index back into a unit.
                if (IntPoint.IsEqual(mBoardRC, mdu.CurrentRC))
                {
                    Color tempColor = Player.SideToColor(mdu.Side);
                    mChooseUnitBox.AddNewItem(mdu.MiniHelpString(true) + " at (" + mdu.CurrentRC.X + "," + mdu.CurrentRC.Y + ")",
                                                false, true, tempColor);
                }
            }
            // Centres the box at a width of at least 300 px. With a client width of 1024 and a
            // longest line of 240, lineWidth becomes 300 and startX is (1024 - 300) / 2 = 362. The
            // box starts at y 250 and ends 50 px above the bottom.
            int lineWidth = mChooseUnitBox.FindLongestLine();
            if (lineWidth < 300)
            {
                lineWidth = 300;
            }
            int startX = (ScreenDimensions.mClientWidth - lineWidth) / 2;
            mTitleArea = new Rectangle(startX, 250, lineWidth, ScreenDimensions.mClientHeight - 300);

            mChooseUnitBox.MoveBorderBox(mTitleArea);

            // Highlights the first entry's check box as the default; when GetItem returns null,
            // nothing is highlighted.
            SelectItem firstItem = mChooseUnitBox.GetItem(0);
            if (firstItem != null)
            {
                firstItem.CheckBox.IsHighlighted = true;
            }
            mChooseUnitBox.PlacePieces();
        }

        public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            SurfaceItem localSurface = base.GetMouseArea(aMouseState, out newX, out newY);
            if (localSurface != null)
            {
                return localSurface;
            }

            // Reached only when no registered surface was hit. The box's own hit test reports the
            // item position in newX, leaving it -1 when the mouse is outside the box; newY is
            // fixed at 0 for a box hit.
            newX = -1; newY = -1;
            mChooseUnitBox.GetMouseArea(aMouseState, out newX);
            if (newX != -1)
            {
                newY = 0;
                return mChooseUnitBox;
            }
            return null;
        }

        public override void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (aCurrentArea == null)
            {
                return;
            }

            switch (aCurrentArea.NameValue)
            {
                case "chooseunit":
                    {
                        // aCurrentX is the item position that GetMouseArea reported for the box.
                        mChooseUnitBox.MouseClick(aCurrentX);
                        break;
                    }

                case "okbutton":
                    {
                        mOkButton.ClearExisting(aCurrentX, aCurrentY);
                        this.FindSelectedUnit();
                        // The main list's current index is captured before ReturnToMain and
                        // written back afterwards, so MouseClickUnit runs with the index that was
                        // current when OK was pressed. mChosenUnit is null here if the box index
                        // was out of range.
                        int originalIdx = Utility.mMduList.CurIdx;
                        this.ReturnToMain();
                        Utility.mMduList.CurIdx = originalIdx;
                        Utility.mMainScreen.MouseClickUnit(this.mChosenUnit, this.mPressState);
                        break;
                    }
                case "cancelbutton":
                    {
                        mCancelButton.ClearExisting(aCurrentX, aCurrentY);
                        this.ReturnToMain();
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps the box's current index into the entries of mCheckList on mBoardRC. An index outside
        /// that list gives a null choice rather than an exception.
        /// </summary>
        private void FindSelectedUnit()
        {
            // Rebuilds the same filtered list LoadUnitChoices used, so a box index of 1 means the
            // second unit on the cell in mCheckList order.
            List<MainDisplayUnit> matching = this.mCheckList.Where(m => IntPoint.IsEqual(mBoardRC, m.CurrentRC)).ToList();
            if (mChooseUnitBox.CurIdx < 0 || mChooseUnitBox.CurIdx >= matching.Count)
            {
                logger.Info("FindSelectedUnit: CurIdx " + mChooseUnitBox.CurIdx + " is out of range");
                this.mChosenUnit = null;
                return;
            }
            mChosenUnit = matching[mChooseUnitBox.CurIdx];
        }

        private void ReturnToMain()
        {
            LeaveScreen();
            Utility.mCurrentScreen = Utility.GameScreen.MAIN;
            Utility.mMainScreen.EnterScreen();
            // Resets the shared current area and position so values left from this screen aren't
            // applied on the main screen.
            Utility.mCurrentArea = null;
            Utility.mCurrentX = -1;
            Utility.mCurrentY = -1;
        }

        public static List<MainDisplayUnit> CreatePossibleUnits(IntPoint aBoardRC, MainDisplayUnitList aMduList)
        {
            // Uses the same cell filter as LoadUnitChoices and keeps list order; a cell with no
            // units yields an empty list rather than null.
            List<MainDisplayUnit> retList = new List<MainDisplayUnit>();
            for (int i = 0; i < aMduList.GetCount(); i++)
            {
                MainDisplayUnit mdu = aMduList.GetItem(i);
                if (IntPoint.IsEqual(aBoardRC, mdu.CurrentRC))
                {
                    retList.Add(mdu);
                }
            }

            return retList;
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            // Draws the background and title first, with buttons and the unit box on top.
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

            DrawSurfaces(gameTime, aSpriteBatch);
        }
    }
}
