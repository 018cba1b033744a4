using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NLog;
using MidaRo.BribeVan;
using System.IO;

namespace MidaRo.RedBall
{
   public class NewScenarioScreen : BaseScreen
   {
      public const string SCREENTITLE = "New Scenario";
      public const string DIFFICULTYTITLE = "Difficulty";
      public const string TITLE = "Title";
      public const string DESC = "Description";
      public const string DEFT_MSG = "Select a scenario and click the Start Game button";

      public const int STATUS_HEIGHT = 30;
      public static string CLASS_NAME = typeof(NewScenarioScreen).Name;

      private MyImageButton mUpArrow;
      private MyImageButton mDownArrow;
      private MyImageButton mCheckBox;
      private StatusBar mStatusBar;

      // Complexity box variables
      private Vector2 mComplexityTitleLoc;
      private Rectangle mComplexityTitleArea;

      // Scenario title variables
      private Vector2 mTitleLoc;
      private Rectangle mTitleArea;

      // Scenario description box
      private Vector2 mDescLoc;
      private Rectangle mDescArea;

      // The scenario description box
      private SelectBox mScenDescBox;

      private MyButton mStartButton;
      private MyButton mCancelButton;

      // The box containing the scenario choices
      private SelectBox mChooseScenarioBox;
      // The box containing the difficulty choices
      private SelectBox mChooseComplexityBox;

      // The staturbar surface
      private SurfaceItem mStatusbarSurface;
      public const string STATUSBAR_SURFACE = "statusbarSurface";

      public NewScenarioScreen()
      {
         try
         {
            Title aTitle = new Title(Utility.mFontList.GetArialBoldFont(5),
               ScreenDimensions.mClientWidth, 50,
               SCREENTITLE, Color.Black, Color.Olive, Color.Black);
            base.LoadUnder(aTitle, Utility.mTextureList.GetTexture2D("background"));

            // Always need this step
            mSurfaces = new List<SurfaceItem>();

            mUpArrow = new MyImageButton(Vector2.Zero,
               Utility.mTextureList.GetTexture2D("uparrow"), "uparrowstrip.xml");

            mDownArrow = new MyImageButton(Vector2.Zero,
               Utility.mTextureList.GetTexture2D("downarrow"), "downarrowstrip.xml");

            // Create area to the display the Complexity title and choices
            mCheckBox = new MyImageButton(Vector2.Zero,
               Utility.mTextureList.GetTexture2D("CheckBox"), "checkboxstrip.xml");
            // The difficulty box starts at (50,160), one third of the client width wide and 240
            // high; the title box below it starts at y 440.
            mComplexityTitleArea = new Rectangle(50, 160, ScreenDimensions.mClientWidth / 3, 240);
            Vector2 aDimen = Utility.mFontList.GetFont("Arial18Bold").MeasureString(DIFFICULTYTITLE);
            // The label sits above its box: its height plus 10 pixels above the box top, indented
            // 30 pixels.
            mComplexityTitleLoc = new Vector2(mComplexityTitleArea.X + 30, mComplexityTitleArea.Y - aDimen.Y - 10);

            mTitleArea = new Rectangle(50, 440,
               ScreenDimensions.mClientWidth / 3, ScreenDimensions.mClientHeight - 300);
            aDimen = Utility.mFontList.GetFont("Arial18Bold").MeasureString(TITLE);
            mTitleLoc = new Vector2(mTitleArea.X + 30, mTitleArea.Y - aDimen.Y - 10);

            // Now create the scenario desc box
            int aX = (mTitleArea.X + mTitleArea.Width) + 50;
            mDescArea = new Rectangle(aX, 160, ScreenDimensions.mClientWidth - aX - 50, ScreenDimensions.mClientHeight - 300);
            mDescLoc = new Vector2(mDescArea.X, mComplexityTitleLoc.Y);

            mStatusBar = new StatusBar(Utility.blackTx, Utility.whiteTx,
               Utility.mFontList.GetFont("Consolas12Bold"), Color.Black, "",
               ScreenDimensions.mClientHeight, ScreenDimensions.mClientWidth);

            // Load the start and cancel buttons
            mStartButton = new MyButton("startbutton", new Vector2(20, 20),
               Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, Utility.mFontList.GetFont("Arial14Bold"),
               Color.Black, Color.Green, "Start Game");
            // The button is placed 10 pixels from the right and 10 pixels above the 30 pixel
            // status bar.
            mStartButton.MoveTo(ScreenDimensions.mClientWidth - mStartButton.ScreenAreaValue.Width - 10,
               ScreenDimensions.mClientHeight - mStartButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

            mCancelButton = new MyButton("cancelbutton", new Vector2(20, 20),
               Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, Utility.mFontList.GetFont("Arial14Bold"),
               Color.Black, Color.Green, "Cancel");
            mCancelButton.MoveTo(10, ScreenDimensions.mClientHeight - mCancelButton.ScreenAreaValue.Height - STATUS_HEIGHT - 10);

            // The statusbar surface
            mStatusbarSurface = new SurfaceItem(STATUSBAR_SURFACE, new Rectangle(-1000, -1000, 1, 1));
         }
         catch (Exception anEx)
         {
            logger.Info("NewGameScreen: got ex: " + anEx);
            // Rethrowing with only the message drops the original stack trace; the full exception
            // text goes to the log above.
            throw new Exception(anEx.Message);
         }
      }

      // Just initialization when we actually enter the game Screen
      public override void EnterScreen()
      {
         LoadDifficultyChoices();
         LoadScenarioChoices();
         SetupSurfaces();

         mStatusBar.SetText(DEFT_MSG, Color.Black);

         // Only process these commands
         List<string> allowList = new List<string>() { "load", "exit", "about", "instruc" };

         // Only these menu commands stay enabled while this screen is shown.
         Utility.OnlyActiveCommands(allowList, Utility.mAllowDebugView);
      } // End of EnterScreen method

      // Setup all the click-able surfaces
      private void SetupSurfaces()
      {
         // Cleared first so repeated calls never leave stale or duplicate surfaces from an earlier
         // box instance.
         mSurfaces.Clear();
         mSurfaces.Add(mStartButton);
         mSurfaces.Add(mCancelButton);
         mSurfaces.Add(mScenDescBox);
         mSurfaces.Add(mStatusbarSurface);
         mSurfaces.Add(mChooseScenarioBox);
         mSurfaces.Add(mChooseComplexityBox);
      } // End of SetupSurfaces method

      private void LoadDifficultyChoices()
      {
         mChooseComplexityBox = new SelectBox("choosecomplexity",
            mUpArrow, mDownArrow,
            3, mCheckBox,
            Utility.mFontList.GetFont("Arial18Bold"),
            Color.Yellow, Color.LightGray, mComplexityTitleArea);

         mChooseComplexityBox.AddNewItem("Easy", false, false);
         mChooseComplexityBox.AddNewItem("Normal", false, true);
         mChooseComplexityBox.AddNewItem("Difficult", false, false);
         // Normal, at index 1, starts as the highlighted difficulty.
         mChooseComplexityBox.GetItem(1).CheckBox.IsHighlighted = true;

         // Set their location
         mChooseComplexityBox.PlacePieces();
      } // End of method

      private void LoadScenarioChoices()
      {
         logger.Info("LoadScenarioChoices:1:");

         mChooseScenarioBox = new SelectBox("choosescenario",
            mUpArrow, mDownArrow,
            3, mCheckBox,
            Utility.mFontList.GetFont("Arial18Bold"),
            Color.Yellow, Color.Gray, mTitleArea);

         // The scenario list is emptied before rereading the folder so entering this screen again
         // does not add each scenario a second time.
         Utility.mScenarioList.Reset();

         // The list of scenarios are in the Scenarios folder with .sce file extensions
         string[] files = Directory.GetFiles("./Scenarios", "*.sce");
         for (int x = 0; x < files.Length; x++)
         {
            Scenario aSc = new Scenario();
            // A file that fails to parse is logged and skipped, so the select box rows and the
            // scenario list indices stay aligned one to one.
            if (aSc.ReadFile(files[x]) == false)
            {
               logger.Error("LoadScenarioChoices: Can't load scenario '" + files[x] + "', skipping...");
               continue;
            }

            aSc.Logit(LogLevel.Trace, "", "LoadScenarioChoices");
            Utility.mScenarioList.AddItem(aSc);
         }

         // Now that we loaded all the scenario fills, placed them in the select box
         for (int x = 0; x < Utility.mScenarioList.GetCount(); x++)
         {
            // Row x of the select box is scenario x of the list; the click handler relies on this
            // when it uses the returned row as CurIdx.
            mChooseScenarioBox.AddNewItem(Utility.mScenarioList.GetItem(x).Parameters.Title, false, true);
         }

         // Make the first scenario shown as current
         Utility.mScenarioList.CurIdx = 0;
         // Assumes at least one scenario loaded; with no readable .sce files GetItem(0) has no
         // item to highlight and CurIdx 0 points past the end of the list.
         mChooseScenarioBox.GetItem(0).CheckBox.IsHighlighted = true;

         // Set the location of the pieces in the select Box
         mChooseScenarioBox.PlacePieces();

         // Now initialize the scenario descirption box
         Scenario aScen = Utility.mScenarioList.GetItem(Utility.mScenarioList.CurIdx);
         LoadDescFromScen(aScen);

         logger.Info("");
      } // End of method

      // Load the description box from a scenario
      private void LoadDescFromScen(Scenario aSc)
      {
         ScenParam aScParm = aSc.Parameters;
         // The description box is rebuilt from scratch on each scenario change rather than
         // cleared, so SetupSurfaces must run afterwards to register the new instance as
         // clickable.
         mScenDescBox = new SelectBox("scendescbox", mUpArrow, mDownArrow, 3, null,
            Utility.mFontList.GetFont("Arial24Bold"), Color.Yellow, Color.White, mDescArea);

         // Add the title and complexity
         mScenDescBox.AddNewItem(aScParm.Title + " (" + aScParm.Complexity + ")", false, false);
         // Blank row separating the title line from the description lines.
         mScenDescBox.AddNewItem("", false, true);

         for (int x = 0; x < aScParm.DescList.Count; x++)
         {
            mScenDescBox.AddNewItem(aScParm.DescList[x], false, true);
         }

         // Set the location of the pieces in the select Box
         mScenDescBox.PlacePieces();
      } // End of method

      // Handle the mouse click on this game screen
      public override void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
      {
         // This can happen if they clicked in a surface we're not handling anymore, just return
         if (aCurrentArea == null)
         {
            return;
         }

         int aIdx;
         switch (aCurrentArea.NameValue)
         {
            case "startbutton":
               mStatusBar.SetText(DEFT_MSG, Color.Black);
               mStartButton.ClearExisting(aCurrentX, aCurrentY);
               // LeaveScreen runs before the scenario is loaded and the game started, so this
               // screen is torn down before the main screen's state is built.
               LeaveScreen();

               // load it
               Utility.LoadScenario(Utility.mScenarioList.GetCurScenario());

               // Objective changes and new-game events apply to the scenario just loaded, so
               // StartNewGame must follow LoadScenario.
               StartNewGame();
               Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;

               // Go to main game screen
               Utility.mCurrentScreen = Utility.GameScreen.MAIN;
               // Clearing the current area and setting X and Y to -1 means the click that started
               // the game is not seen again by the next screen.
               Utility.mCurrentArea = null;
               Utility.mCurrentX = -1;
               Utility.mCurrentY = -1;
               Utility.mMainScreen.EnterScreen();
               break;

            case "cancelbutton":
               mCancelButton.ClearExisting(aCurrentX, aCurrentY);
               LeaveScreen();
               Utility.mIntroScreen.EnterScreen();
               Utility.mCurrentScreen = Utility.GameScreen.INTRO;
               Utility.mCurrentArea = null;
               Utility.mCurrentX = -1;
               Utility.mCurrentY = -1;
               break;

            case "choosescenario":
               mStatusBar.SetText(DEFT_MSG, Color.Black);
               // Only need to perform action if the return is not -1
               aIdx = mChooseScenarioBox.MouseClick(aCurrentX);
               // A negative index means the click landed on no selectable row, such as an arrow or
               // empty space, so the current scenario is kept.
               if (aIdx < 0)
                  break;

               // Set the new scenario as the current one
               Utility.mScenarioList.CurIdx = aIdx;
               Scenario aSc = Utility.mScenarioList.GetCurScenario();

               // Load the desc box from the new scenario
               LoadDescFromScen(aSc);
               break;

            case "scendescbox":
               mStatusBar.SetText(DEFT_MSG, Color.Black);
               mScenDescBox.MouseClick(aCurrentX);
               break;

            case "choosecomplexity":
               mStatusBar.SetText(DEFT_MSG, Color.Black);
               // The chosen difficulty is only tracked inside the box; the returned index is not
               // used here.
               aIdx = mChooseComplexityBox.MouseClick(aCurrentX);
               break;
         }

         // Always rebuilt after a click because LoadDescFromScen may have replaced mScenDescBox,
         // leaving the old object in the surface list otherwise.
         SetupSurfaces();
      } // End of HandleMouseClick

      public void StartNewGame()
      {
         Utility.mAllList.CurIdx = 0;
         Utility.mAllList.GetItem(0).PlList.CurIdx = 0;
         Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;

         // We have a starting scenario, get it
         Scenario aScen = Utility.mScenarioList.GetCurScenario();

         // Adjust the objectives (only for certain scenarios)
         if (aScen.Parameters.Title.StartsWith("Breakout") ||
            aScen.Parameters.Title.StartsWith("Basic"))
         {
            RandomizeObjectives(Utility.random, aScen);
         }

         // New-game events are set before side events are handled, with the INVALID side passed to
         // HandleSideEvents.
         aScen.EventListValue.SetNewGameEvents(Utility.random);
         aScen.EventListValue.HandleSideEvents(Utility.random, Utility.mWorkingValues,
            Player.SideColor.INVALID, Utility.mMduList, Utility.mHBrd,
            Utility.mAllList);

         // Fill bar levels are set last, after objectives and events may have changed unit values.
         Utility.mMduList.SetFillBarLevel();
      } // End of StartNewGame method

      // This routine randomly lowers some of the VP objectives
      private void RandomizeObjectives(Random random, Scenario sc)
      {
         // The percent where we'll change a VP 3 objective to a VP of 1
         int aPercent = 50;
         MainDisplayUnitList aMduList = Utility.mMduList;

         for (int x = 0; x < aMduList.GetCount(); x++)
         {
            MainDisplayUnit aMdu = aMduList.GetItem(x);

            // if this MDU represents a VP level 3 hex, see if we want to change it to 1
            if (aMdu.Vp == 3)
            {
               // Next(100) gives 0 to 99, so values below 50 give each VP 3 unit an independent
               // 50% chance of dropping to VP 1; units with any other VP are untouched.
               if (random.Next(100) < aPercent)
               {
                  aMdu.Vp = 1;
               }
            }
         }
      } // End of RandomizeObjectives

      public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
      {
         // This all we're going to draw, call DrawUnder to draw over the surfaces
         base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

         SpriteFont large = Utility.mFontList.GetFont("Arial18Bold");
         SpriteFont huge = Utility.mFontList.GetFont("Arial24Bold");

         aSpriteBatch.DrawString(large, DIFFICULTYTITLE, mComplexityTitleLoc, Color.YellowGreen);
         aSpriteBatch.DrawString(large, TITLE, mTitleLoc, Color.YellowGreen);
         aSpriteBatch.DrawString(huge, DESC, mDescLoc, Color.YellowGreen);
         mStatusBar.Draw(gameTime, aSpriteBatch);

         base.DrawSurfaces(gameTime, aSpriteBatch);

      } // End of Draw
   }
}
