/*
 * Serves as both the load screen and the save screen, choosing the mode from
 * Utility.mCurrentScreen each time EnterScreen runs. EnterScreen rebuilds the saved-game list from
 * the .sav files in ./Scenarios. It then places the list, its side titles and, in save mode only,
 * a new-name text box with its check box, and registers the clickable surfaces. Clicks pass
 * through GetMouseArea to HandleMouseClick, which switches between the new-name option and a list
 * entry. The action button reads or writes the chosen file and then hands control to the main
 * screen, while Cancel returns to the intro screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

using MidaRo.BribeVan;
using MidaRo.QuadaTor;

namespace MidaRo.RedBall {

    public class LoadSaveScreen : BaseScreen {

        public static string CLASS_NAME = typeof(LoadSaveScreen).Name;

        public const string SSCREENTITLE        = "Save Game";
        public const string LSCREENTITLE        = "Load Game";
        public const string NEWSAVETITLE        = "New Save";
        public const string BOXTITLE1           = "Saved";
        public const string BOXTITLE2           = "Games";
        public const string DEFT_LMSG           = "Select a game and click the Load Game button";
        public const string DEFT_SMSG           = "Select a game and click the Save Game button";
        public const int    STATUS_HEIGHT       = 30;
        public const string CHECKBOX1_SURFACE   = "checkbox1Surface";
        public const string TEXTBOX1_SURFACE    = "textbox1Surface";
        public const string CANCEL_SURFACE      = "cancelbutton";
        public const string LOADSAVE_SURFACE    = "loadsavebutton";
        public const string LOADB_MSG           = "Load Game";
        public const string SAVEB_MESSAGE       = "Save Game";

        /// <summary>
        /// Bottom text line that shows mDeftMsg, or a load or save error in red.
        /// </summary>
        private StatusBar          mStatusBar;
        private MyImageButton      mUpArrow;
        private MyImageButton      mDownArrow;
        private MyImageButton      mCheckBox;

        /// <summary>
        /// Prompt for the current mode. EnterScreen sets it, and it is restored on the status bar
        /// after each action-button or list click.
        /// </summary>
        private string             mDeftMsg;

        /// <summary>
        /// Top-left positions of the "New Save" label and the two words of the list title, drawn
        /// every frame. mNewSaveLoc is moved off-screen in load mode.
        /// </summary>
        private Vector2            mNewSaveLoc;
        private Vector2            mTitleLoc1;
        private Vector2            mTitleLoc2;
        /// <summary>
        /// Bounds of the saved-game list. The constructor's value is replaced in
        /// LoadScenarioChoices once the longest line is known.
        /// </summary>
        private Rectangle          mTitleArea;

        private MyTextBox          mSaveNameBox;
        private MyButton           mLoadSaveButton;
        private MyButton           mCancelButton;
        /// <summary>
        /// Its highlight tells SaveScenarioToFile which name to use: highlighted means the typed
        /// name, otherwise the checked list entry.
        /// </summary>
        private MyImageButton      mSaveNameCheckBox;

        private SelectBox          mChooseScenarioBox;

        /// <summary>
        /// Named hit targets for the check box and the text box, returned by GetMouseArea. Their
        /// own rectangles sit far outside the client area.
        /// </summary>
        private SurfaceItem        mCheckbox1Surface;
        private SurfaceItem        mTextbox1Surface;

        public LoadSaveScreen() {
            // The constructor only builds the controls. The list contents, the titles and the
            // layout for each mode are filled in by EnterScreen.
            try {
                Title aTitle        = SetTitle(SSCREENTITLE);
                LoadUnder(aTitle, Utility.mTextureList.GetTexture2D("background"));

                mUpArrow       = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("uparrow"), "uparrowstrip.xml");
                mDownArrow     = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("downarrow"), "downarrowstrip.xml");
                mCheckBox      = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");
                mSaveNameCheckBox = new MyImageButton(Vector2.Zero, Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");

                // Temporary area used until LoadScenarioChoices computes the centred list area. No
                // list exists yet, so PlaceBoxTitle falls back to fixed title positions.
                mTitleArea     = new Rectangle(50, 250, 300, ScreenDimensions.mClientHeight - 300);
                PlaceBoxTitle();

                // This caption follows the mode that is current at construction. EnterScreen
                // builds a fresh button on every visit so the caption matches that visit's mode.
                string aTitleMsg = null;
                if (Utility.mCurrentScreen == Utility.GameScreen.LOAD) {
                    aTitleMsg  = LOADB_MSG;
                } else if (Utility.mCurrentScreen == Utility.GameScreen.SAVE) {
                    aTitleMsg  = SAVEB_MESSAGE;
                } else {
                    aTitleMsg  = "Unknown";
                }

                Texture2D aBlackTexture = Utility.blackTx;
                Texture2D aWhiteTexture = Utility.whiteTx;
                mStatusBar = new StatusBar(aBlackTexture, aWhiteTexture, 
                                           Utility.mFontList.GetFont("Consolas12Bold"), Color.Black, "",
                                           ScreenDimensions.mClientHeight, ScreenDimensions.mClientWidth);

                mSaveNameBox  = new MyTextBox(aBlackTexture, aWhiteTexture, new Rectangle(100, 100, 300, 40),
                                              "save1", Color.Black, Utility.mFontList.GetFont("Arial12"), STATUS_HEIGHT);
                mSaveNameBox.SetSelected(true);

                mLoadSaveButton = new MyButton(LOADSAVE_SURFACE, new Vector2(20, 20),
                                               Utility.ltgrayTx, Utility.redTx,  Utility.ltgrayTx, 
                                               Utility.mFontList.GetFont("Arial14Bold"),
                                               Color.Black, Color.Green, aTitleMsg);
                // Anchors the button to the bottom-right corner, 10 px in from the right edge and
                // 10 px above the STATUS_HEIGHT strip.
                mLoadSaveButton.MoveTo(ScreenDimensions.mClientWidth - mLoadSaveButton.ScreenAreaValue.Width - 10,
                                       ScreenDimensions.mClientHeight - mLoadSaveButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

                mCancelButton   = new MyButton(CANCEL_SURFACE, new Vector2(20, 20),
                                               Utility.ltgrayTx, Utility.redTx,  Utility.ltgrayTx, 
                                               Utility.mFontList.GetFont("Arial14Bold"),
                                               Color.Black, Color.Green, "Cancel");
                // Cancel sits at the bottom-left with the same 10 px margins.
                mCancelButton.MoveTo(10, ScreenDimensions.mClientHeight - mCancelButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

                mCheckbox1Surface = new SurfaceItem(CHECKBOX1_SURFACE, new Rectangle(-1000, -1000, 1, 1));
                mTextbox1Surface  = new SurfaceItem(TEXTBOX1_SURFACE, new Rectangle(-1002, -1002, 1, 1));

            } catch (Exception e) {
                // Logs the full exception, then throws a new one that carries only its message.
                logger.Error("LoadSaveScreen: got ex: " + e);
                throw new Exception(e.Message);
            }
        }

        public override void EnterScreen() {
            string aTitleMsg;
            if (Utility.mCurrentScreen == Utility.GameScreen.LOAD) {
                mTitle        = SetTitle(LSCREENTITLE);
                mDeftMsg      = DEFT_LMSG;
                aTitleMsg     = LOADB_MSG;

                // Load mode parks the text box, its check box and the "New Save" label at (-100,
                // -100), outside the client area, because loading only picks from the list.
                mSaveNameBox.Move(new Vector2(-100, -100));
                mSaveNameCheckBox.MoveTo(-100, -100);
                mNewSaveLoc  = new Vector2(-100, -100);
            } else {
                mTitle        = SetTitle(SSCREENTITLE);
                mDeftMsg      = DEFT_SMSG;
                aTitleMsg     = SAVEB_MESSAGE;
            }
            mStatusBar.SetText(mDeftMsg, Color.Black);

            // Must run before the layout below, because it creates mChooseScenarioBox and sets
            // mTitleLoc1, and both feed the positions computed next.
            LoadScenarioChoices();
            if (Utility.mCurrentScreen == Utility.GameScreen.SAVE) {
                List<string> actives = new List<string>();
                actives.Add("load");
                actives.Add("newscen");
                actives.Add("exit");
                Utility.OnlyActiveCommands(actives, Utility.mAllowDebugView);

                int aNewBoxX;
                int aNewBoxY;
                // When saved games exist, the new-name box lines up with the first entry's text,
                // 50 px above the list. Its check box starts clear because the first entry is
                // already checked. With an empty list, the box aligns with the list's left edge
                // and the check box starts highlighted, so a save uses the typed name.
                if (mChooseScenarioBox != null && mChooseScenarioBox.GetCount() > 0) {
                    aNewBoxX     = (int)mChooseScenarioBox.GetItem(0).ULText.X;
                    aNewBoxY     = mChooseScenarioBox.ScreenAreaValue.Top - 50;
                    mSaveNameCheckBox.IsHighlighted = false;
                }
                else {
                    aNewBoxX     = mChooseScenarioBox.ScreenAreaValue.Left;
                    aNewBoxY     = mChooseScenarioBox.ScreenAreaValue.Top - 50;
                    mSaveNameCheckBox.IsHighlighted = true;
                }
                mSaveNameBox.Move(new Vector2(aNewBoxX, aNewBoxY));

                // Centres the check box vertically on the text box and puts it 5 px to the left.
                // For a 40 px box and a 20 px check box, the offset is (40 - 20) / 2 = 10 px.
                int aCheckBoxY     = aNewBoxY + ((mSaveNameBox.ScreenArea.Height - mSaveNameCheckBox.Height ) / 2);
                mSaveNameCheckBox.MoveTo(aNewBoxX - mSaveNameCheckBox.Width - 5, aCheckBoxY);
                // The "New Save" label goes 20 px left of the list title, on the text box's row.
                mNewSaveLoc  = new Vector2(mTitleLoc1.X - 20, mSaveNameBox.ScreenArea.Y); 
            } else {
                List<string> actives = new List<string>();
                actives.Add("newscen");
                actives.Add("exit");
                actives.Add("about");
                actives.Add("instruc");
                Utility.OnlyActiveCommands(actives, Utility.mAllowDebugView);
            }

            // Rebuilt so the caption, "Load Game" or "Save Game", matches this visit's mode.
            mLoadSaveButton = new MyButton(LOADSAVE_SURFACE, new Vector2(20, 20),
                                           Utility.ltgrayTx, Utility.redTx,  Utility.ltgrayTx, 
                                           Utility.mFontList.GetFont("Arial14Bold"),
                                           Color.Black, Color.Green, aTitleMsg);
            mLoadSaveButton.MoveTo(ScreenDimensions.mClientWidth - mLoadSaveButton.ScreenAreaValue.Width - 10,
                                   ScreenDimensions.mClientHeight - mLoadSaveButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

            SetupSurfaces();
        }

        private void SetupSurfaces() {
            // LoadScenarioChoices replaces mChooseScenarioBox with a new object, so the list is
            // rebuilt here to register the current one.
            mSurfaces.Clear();
            mSurfaces.Add(mLoadSaveButton);
            mSurfaces.Add(mCancelButton);
            mSurfaces.Add(mCheckbox1Surface);
            mSurfaces.Add(mTextbox1Surface);
            mSurfaces.Add(mChooseScenarioBox);
        }

        private Title SetTitle(string aTitle) {
            Title aTemp = new Title(Utility.mFontList.GetArialBoldFont(6), ScreenDimensions.mClientWidth, 50, aTitle,
                                    Color.Black, Color.Olive, Color.Black);
            return aTemp;
        }

        public void PlaceBoxTitle() {
            // Puts "Saved" above "Games", left of the list. The X is the list's left edge minus
            // the wider word minus 100, clamped at 0. For example, a list at X 362 and a 120 px
            // word give X = 362 - 120 - 100 = 142. The first word sits 5 px below the top of the
            // first entry, and the second sits one line height plus 5 px lower.
            SpriteFont aFont = Utility.mFontList.GetFont("Arial24Bold");
            Vector2 aSize1 = aFont.MeasureString(BOXTITLE1);
            Vector2 aSize2 = aFont.MeasureString(BOXTITLE2);
            int     aWidth = (int)Math.Max(aSize1.X, aSize2.X);
            int     istr   = mTitleArea.X - aWidth - 100;
            if (istr < 0) {
                istr = 0;
            }
            if (mChooseScenarioBox != null) {
                SelectItem aItem0 = mChooseScenarioBox.GetItem(0);
                // An empty list moves the first word to (-500, -500), and the second word follows
                // it off-screen.
                if (aItem0 == null) {
                    mTitleLoc1 = new Vector2(-500, -500);
                } else {
                    mTitleLoc1 = new Vector2(istr, aItem0.Rect.Y + 5);
                }
                mTitleLoc2 = new Vector2(istr, mTitleLoc1.Y + aSize1.Y + 5);
            } else {
                // Before any list exists, as in the constructor, fixed positions are used.
                mTitleLoc1 = new Vector2(100, 100);
                mTitleLoc2 = new Vector2(100, 200);
            }
        }

        private void LoadScenarioChoices() {
            logger.Info("LoadScenarioChoices:1:");

            // A new box is created on every call, so no entries from an earlier visit are kept.
            mChooseScenarioBox = new SelectBox("choose", mUpArrow, mDownArrow, 3, mCheckBox,
                                               Utility.mFontList.GetFont("Arial24Bold"),
                                               Color.Yellow, Color.Gray, mTitleArea);

            int i;
            // Each .sav file becomes one entry: its last-write time, " --- ", then
            // Utility.StripFrontBack of its path. The load and save methods parse the name back
            // out of this text.
            string[] filepaths = Directory.GetFiles("./Scenarios", "*.sav");
            for (i = 0; i < filepaths.Length; i++) {
                DateTime aTime = File.GetLastWriteTime(filepaths[i]);
                string aDesc = aTime.ToString("yyyy-MM-dd HH:mm")+ " --- " + Utility.StripFrontBack(filepaths[i]);
                mChooseScenarioBox.AddNewItem(aDesc, false, true);
            }
            // The zero-padded timestamp leads each description, so an alphabetical sort also
            // orders the entries by write time.
            mChooseScenarioBox.SortAlphaDown();

            // The list is at least 300 px wide and centred horizontally. For example, a 1024 px
            // client and a 300 px list give X = (1024 - 300) / 2 = 362. The list starts at Y 250
            // and is 300 px shorter than the client height.
            int aWidth = mChooseScenarioBox.FindLongestLine();
            if (aWidth < 300) {
                aWidth = 300;
            }
            int aX     = (ScreenDimensions.mClientWidth - aWidth) / 2;
            mTitleArea = new Rectangle(aX, 250, aWidth, ScreenDimensions.mClientHeight - 300);
            mChooseScenarioBox.MoveBorderBox(mTitleArea);
            // The titles are placed again now that the list has its final area and first entry.
            PlaceBoxTitle();
            // The first entry starts checked, so the action button has a selection without any
            // click.
            SelectItem aItem = mChooseScenarioBox.GetItem(0);
            if (aItem != null) {
                aItem.CheckBox.IsHighlighted = true;
            }

            mChooseScenarioBox.PlacePieces();
        }

        public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY) {
            // Surfaces in mSurfaces are checked first. Only when the base finds none are the text
            // box and its check box tested, since neither is in that list.
            SurfaceItem aSurface = base.GetMouseArea(aMouseState, out newX, out newY);
            if (aSurface != null) {
                return aSurface;
            }

            newX = -1;
            newY = -1;

            // A hit on the check box reports (0, 0). A hit on the text box reports, as newX, the
            // character position from IndexOfMouse, which HandleMouseClick passes to mSaveNameBox.
            if (mSaveNameCheckBox.LocInButton(aMouseState.X, aMouseState.Y)) {
                aSurface = mCheckbox1Surface;
                newX = 0;
                newY = 0;
                return aSurface;
            }

            if (mSaveNameBox.LocInBox(aMouseState.X, aMouseState.Y)) {
                aSurface = mTextbox1Surface;
                newX = mSaveNameBox.IndexOfMouse(aMouseState.X, aMouseState.Y);
                newY = 0;
                return aSurface;
            }
            // With no hit, the method returns null and newX and newY stay at -1.
            return null;
        }

        public override void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            // A null area means there is nothing to clear, so the base is not called.
            if (aCurrentArea == null) {
                return;
            }
            base.ClearExisting(aCurrentArea, aCurrentX, aCurrentY);
        }

        public void HandlePressedKey(KeyboardState aKeyboardStateCurrent, Keys aKey) {
            // Every key press goes to the new-name text box, whichever mode is active.
            mSaveNameBox.HandlePressedKey(aKeyboardStateCurrent, aKey);
        }

        public override void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY) {
            if (aCurrentArea == null) {
                return;
            }
            // Clicking the text box or its check box selects the new-name option and clears every
            // list check. Clicking the list does the reverse, which keeps the two choices
            // exclusive.
            switch(aCurrentArea.NameValue) {
            case  TEXTBOX1_SURFACE:
                mSaveNameCheckBox.IsHighlighted = true;
                mChooseScenarioBox.ClearAllCheckBoxes();
                mSaveNameBox.HandleMouseClick(aCurrentX);
                break;
            case  CHECKBOX1_SURFACE:
                mSaveNameCheckBox.IsHighlighted = true;
                mChooseScenarioBox.ClearAllCheckBoxes();
                break;
            case  LOADSAVE_SURFACE:
                mLoadSaveButton.ClearExisting(aCurrentX, aCurrentY);
                mStatusBar.SetText(mDeftMsg, Color.Black);
                // In load mode, the read scenario becomes the only and current one. It is then
                // applied, and the mMduList refresh calls run in this order.
                if (Utility.mCurrentScreen == Utility.GameScreen.LOAD) {
                    // If the load or save fails, the method returns before switching screens and
                    // before SetupSurfaces, so this screen stays up showing the red status
                    // message.
                    if (!LoadScenarioFromFile()) {
                        return;
                    }
                    LeaveScreen();
                    Utility.LoadScenario(Utility.mScenarioList.GetCurScenario());
                    Utility.mMduList.SetOverallStatus();
                    Utility.mMduList.SetFillBarLevel();
                    Utility.mMduList.SetDisplayPosition();
                    Utility.mMduList.ClearUnitSelect();
                    Utility.mMduList.SetObjectiveCounts(Utility.mWorkingValues);
                    Utility.mMduList.SetVisibility();
                } else {
                    if (!SaveScenarioToFile()) {
                        return;
                    }
                    LeaveScreen();
                }

                // After a successful action, control moves to the main screen with the current
                // area reset to null and the position reset to -1.
                Utility.mCurrentScreen = Utility.GameScreen.MAIN;
                Utility.mCurrentArea  = null;
                Utility.mCurrentX      = -1;
                Utility.mCurrentY      = -1;
                Utility.mMainScreen.EnterScreen();
                break;
            case  CANCEL_SURFACE:
                // Cancel always returns to the intro screen, whichever mode this screen is in.
                mCancelButton.ClearExisting(aCurrentX, aCurrentY);
                LeaveScreen();
                Utility.mIntroScreen.EnterScreen();
                Utility.mCurrentScreen = Utility.GameScreen.INTRO;
                Utility.mCurrentArea   = null;
                Utility.mCurrentX      = -1;
                Utility.mCurrentY      = -1;
                break;
            case  "choose":
                mStatusBar.SetText(mDeftMsg, Color.Black);
                mChooseScenarioBox.MouseClick(aCurrentX);
                mSaveNameCheckBox.IsHighlighted = false;
                break;
            }
            // Registers the surfaces again after every click that completes.
            SetupSurfaces();
        }

        public bool LoadScenarioFromFile() {
            // Starts as "unknown" so the status message still names something if an exception
            // comes before the name is parsed.
            string aFilename = "unknown";
            try {
                string aDesc     = mChooseScenarioBox.GetItem(mChooseScenarioBox.CurIdx).Desc;
                // A description has the form "<timestamp> --- <name>". Skipping "--- " (three
                // dashes and a space) leaves the name, so "<timestamp> --- camp1" loads
                // ./Scenarios/camp1.sav.
                int aIdx         = aDesc.IndexOf("---") + 4;
                aFilename        = aDesc.Substring(aIdx) + ".sav";

                Scenario aScenario = new Scenario();
                if (!aScenario.ReadFile("./Scenarios/" + aFilename)) {
                    logger.Error("LoadScenarioFromFile: Failed to read '" + aFilename + "'");
                    mStatusBar.SetText("Unable to read saved game '" + aFilename + "'", Color.Red);
                    return false;
                }

                // The scenario list is emptied and then holds only the loaded scenario at index 0,
                // which the caller reads back with GetCurScenario.
                Utility.mScenarioList.Reset();
                Utility.mScenarioList.AddItem(aScenario);
                Utility.mScenarioList.CurIdx = 0;
                return true;
            } catch (Exception ex) {
                logger.Error("LoadScenarioFromFile: Failed to read '" + aFilename + "'");
                logger.Error("LoadScenarioFromFile: Got ex: " + ex.Message);
                mStatusBar.SetText("Unable to read saved game '" + aFilename + "'", Color.Red);
                return false;
            }
        }

        public bool SaveScenarioToFile() {
            string aFilename = "unknown";
            try {
                // The new-name option is used when its check box is highlighted. An empty name is
                // rejected with a red status message.
                if (mSaveNameCheckBox.IsHighlighted) {
                    if (mSaveNameBox.Text.Length < 1) {
                        logger.Info("SaveScenarioToFile: SaveNameBox is empty");
                        mStatusBar.SetText("New Save Name is empty.", Color.Red);
                        return false;
                    }
                    aFilename    = mSaveNameBox.Text + ".sav";
                } else {
                    // Otherwise the checked entry's name is parsed the same way as in
                    // LoadScenarioFromFile, so saving onto an entry targets that entry's file
                    // name.
                    string aDesc = mChooseScenarioBox.GetItem(mChooseScenarioBox.CurIdx).Desc;
                    int aIdx     = aDesc.IndexOf("---") + 4;
                    aFilename    = aDesc.Substring(aIdx) + ".sav";
                }

                Scenario aCur = Utility.mScenarioList.GetCurScenario();
                if (aCur == null) {
                    logger.Error("SaveScenarioToFile: CurScenario is null");
                    mStatusBar.SetText("Current Scenario is missing", Color.Red);
                    return false;
                }
                logger.Debug("");
                logger.Debug("**************** SaveScenarioToFile *********************");
                // A new Scenario is filled with the current one's parameters and event list
                // through Utility.SaveToScenario, and that new object is what gets written.
                Scenario aScenario = new Scenario();
                Utility.SaveToScenario(aCur.Parameters, aCur.EventListValue, aScenario);

                logger.Info("SaveScenarioToFile: new filename='" + aFilename + "'");
                if (!aScenario.WriteFile("./Scenarios/" + aFilename)) {
                    logger.Error("SaveScenarioToFile: Failed to write '" + aFilename + "'");
                    mStatusBar.SetText("Unable to write saved game '" + aFilename + "'", Color.Red);
                    return false;
                }
                return true;
            } catch (Exception ex) {
                logger.Error("SaveScenarioToFile: Failed to write '" + aFilename + "'");
                logger.Error("SaveScenarioToFile: Got ex: " + ex.Message);
                mStatusBar.SetText("Unable to write saved game '" + aFilename + "'", Color.Red);
                return false;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea) {
            // The drawing order sets the layering: background first, then the text box and check
            // box, the three labels, the status bar, and the registered surfaces on top. In load
            // mode, the text box, its check box and the "New Save" label are drawn at their
            // off-screen positions.
            DrawUnder(gameTime, aSpriteBatch, aClientArea);

            // Draw the active items
            mSaveNameBox.Draw(gameTime, aSpriteBatch);
            mSaveNameCheckBox.Draw(gameTime, aSpriteBatch);

            SpriteFont aFont = Utility.mFontList.GetFont("Arial24Bold");
            aSpriteBatch.DrawString(aFont, NEWSAVETITLE, mNewSaveLoc, Color.White);
            aSpriteBatch.DrawString(aFont, BOXTITLE1, mTitleLoc1, Color.White);
            aSpriteBatch.DrawString(aFont, BOXTITLE2, mTitleLoc2, Color.White);

            mStatusBar.Draw(gameTime, aSpriteBatch);

            DrawSurfaces(gameTime, aSpriteBatch);
        }
        
    }
}
