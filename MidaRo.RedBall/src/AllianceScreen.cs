/*
 * Shows the alliance standings, either as a list the player can open from the main screen or as
 * the victory screen. On entry, EnterScreen copies the global alliance list, sorts it by systems
 * owned and works out a screen position and font pair for each rank, so that the leader is drawn
 * largest. Draw then renders each alliance at its rank's position. The single button returns to
 * the main screen or the intro screen, depending on which game screen was current when it was
 * pressed.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MidaRo.BribeVan;

namespace MidaRo.RedBall
{
  public class AllianceScreen : BaseScreen
  {
    #region Constructor

    // Constructor
    public AllianceScreen()
        : base()
    {
      // The title and background are set once here; EnterScreen later replaces the title and
      // button to suit the current game screen.
      Title myTitle = SetTitle(ATITLE);

      LoadUnder(myTitle, Utility.mTextureList.GetTexture2D("background"));

      SetButton("Go Back");

      // Both arrays start with one element; EnterScreen replaces both before the screen is shown
      // with real data.
      mColumnPos = new Vector2[1];

      mSortAll = new Alliance[1];
    }
    #endregion

    #region Event Handling

    //****************************************
    public override void EnterScreen()
    {
      // The array is rebuilt on every entry, so alliances added since the last visit are included.
      mSortAll = new Alliance[Utility.mAllList.GetCount()];

      for (int x = 0; x < Utility.mAllList.GetCount(); x++)
      {
        mSortAll[x] = Utility.mAllList.GetItem(x);
      }

      // Sorting must come before SetColumns, because positions and fonts are chosen by rank and by
      // how many alliances there are.
      SortNumSystems();

      SetColumns();

      if (Utility.mCurrentScreen == Utility.GameScreen.VICTORY)
      {
        // SetButton creates a new button object, so SetupSurfaces below must run after it to
        // register the new one for mouse handling.
        SetButton("Done");

        mTitle = SetTitle(VTITLE);

      }
      else
      {
        SetButton("Go Back");

        mTitle = SetTitle(ATITLE);

      }

      SetupSurfaces();

      // Only end turn is disabled here, while LeaveScreen enables both end turn and build.
      Utility.mMenuBar.MakeCommandActive("endturn", false);
    }//EnterScreen

    //********************************************
    private void SetupSurfaces()
    {
      mSurfaces.Clear();

      mSurfaces.Add(mGoBackButton);
    }//SetupSurfaces

    //********************************************
    public void SortNumSystems()
    {
      // Orders alliances by SysOwned, largest first: with counts 3 and 7, the comparer gives 7 - 3
      // = 4 > 0 for (3, 7), so the alliance with 7 comes first. Array.Sort is not stable, so the
      // order of tied alliances is not fixed.
      Array.Sort(mSortAll, delegate(Alliance user1, Alliance user2)
      {
        return user2.SysOwned - user1.SysOwned;
      });
    }//SortNumSystems

    //********************************************
    // Called when current screen loses focus
    public override void LeaveScreen()
    {
      Utility.mMenuBar.MakeCommandActive("endturn", true);
      Utility.mMenuBar.MakeCommandActive("build", true);

    }//LeaveScreen


    #endregion

    #region Surface Handling

    //*********************************************
    public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
    {
      SurfaceItem myItem = base.GetMouseArea(aMouseState, out newX, out newY);

      if (myItem != null)
      {
        return myItem;
      }
      else
      {
        // When no surface is under the mouse, -1 in both coordinates marks the miss for the
        // caller.
        newX = -1;
        newY = -1;

        return null;
      }
    }

    //********************************************
    public override void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      // A null area means nothing is hovered, so there is nothing to clear.
      if (aCurrentArea == null)
      {
        return;
      }

      base.ClearExisting(aCurrentArea, aCurrentX, aCurrentY);

      String myName = aCurrentArea.NameValue;

      if ("startbutton" == myName)
      {
        mGoBackButton.ClearExisting(aCurrentX, aCurrentY);
      }
    }

    //********************************************
    public override void NewMouseLoc(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      if (aCurrentArea == null)
      {
        return;
      }

      base.NewMouseLoc(aCurrentArea, aCurrentX, aCurrentY);

      String myName = aCurrentArea.NameValue;

      if ("startbutton" == myName)
      {
        mGoBackButton.NewMouseLoc(aCurrentX);
      }
    }//NewMouseLoc

    //********************************************
    public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      // Unlike the other mouse handlers, this one is not an override and does not call the base
      // class.
      logger.Info("HandleMouseClick: Start, CurrentArea=" + aCurrentArea);

      if (null == aCurrentArea)
      {
        return;
      }

      String myName = aCurrentArea.NameValue;

      if (myName == GOBACK_SURFACE)
      {
        mGoBackButton.ClearExisting(aCurrentX, aCurrentY);

        // From the alliance screen the player returns to the main screen; from any other screen,
        // such as the victory screen, the player goes to the intro screen.
        LeaveScreen();

        if (Utility.mCurrentScreen == Utility.GameScreen.ALLIANCE)
        {
          Utility.mCurrentScreen = Utility.GameScreen.MAIN;
          Utility.mMainScreen.EnterScreen();
        }
        else
        {
          Utility.mCurrentScreen = Utility.GameScreen.INTRO;
          Utility.mIntroScreen.EnterScreen();
        }

        // The global hover state is reset so the next screen does not act on a surface from this
        // one.
        Utility.mCurrentArea = null;
        Utility.mCurrentX = -1;
        Utility.mCurrentY = -1;
      }
    }

    #endregion

    #region Draw and Setup Resolution

    //**********************************************
    public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch,
        Rectangle aClientArea)
    {
      base.DrawUnder(gameTime, aSpriteBatch, aClientArea);

      for (Int32 x = 0; x < mSortAll.Length; x++)
      {
        SpriteFont myAllianceFont;
        SpriteFont myPlayerFont;

        // There are at most MAX_ALLIANCE columns, so ranks past the last column reuse its position
        // and font. With 12 alliances, ranks 9 to 11 are drawn at column 8.
        Int32 myColIdx;

        if (mColumnPos.Length > x)
        {
          myColIdx = x;
        }
        else
        {
          myColIdx = mColumnPos.Length - 1;
        }

        ChooseFont(myColIdx, out myAllianceFont, out myPlayerFont);

        mSortAll[x].Draw(aSpriteBatch, myAllianceFont, myPlayerFont,
            mColumnPos[myColIdx]);
      }

      base.DrawSurfaces(gameTime, aSpriteBatch);
    }

    //*****************************************************
    public void SetColumns()
    {
      // With more than MAX_ALLIANCE alliances, only that many positions are kept; otherwise there
      // is one per alliance.
      if (Utility.mAllList.GetCount() > MAX_ALLIANCE)
      {
        mColumnPos = new Vector2[MAX_ALLIANCE];
      }
      else
      {
        mColumnPos = new Vector2[mSortAll.Length];
      }

      for (Int32 x = 0; x < mSortAll.Length && x < mColumnPos.Length; x++)
      {
        Int32 left;
        Int32 top;

        SpriteFont myAllianceFont;
        SpriteFont myPlayerFont;

        ChooseFont(x, out myAllianceFont, out myPlayerFont);

        // Rank 0 is centred in the left 60% and rank 1 in the right 40%, both near a quarter of
        // the height. Later ranks sit at three quarters of the height, and the small top offsets
        // stagger them. With a client height of 800, the tops are 200, 210, 600, 605 and 608.
        switch (x)
        {
          case 0:
            left = CenterLeftTwoThirds(mSortAll[x], myAllianceFont, myPlayerFont);
            top = ScreenDimensions.mClientHeight / 4;
            break;
          case 1:
            left = CenterRightThird(mSortAll[x], myAllianceFont, myPlayerFont);
            top = ScreenDimensions.mClientHeight / 4 + 10;
            break;
          case 2:
            // With three or four alliances, the bottom row repeats the top row's 60/40 split;
            // otherwise the bottom row is split into strips of 30%, 30%, 20% and 20%.
            if (mSortAll.Length == 3 || mSortAll.Length == 4)
            {
              left = CenterLeftTwoThirds(mSortAll[x], myAllianceFont, myPlayerFont);
            }
            else
            {
              left = CenterBottom1(mSortAll[x], myAllianceFont, myPlayerFont);
            }
            top = 3 * ScreenDimensions.mClientHeight / 4;
            break;
          case 3:
            if (mSortAll.Length == 4)
            {
              left = CenterRightThird(mSortAll[x], myAllianceFont, myPlayerFont);
            }
            else
            {
              left = CenterBottom2(mSortAll[x], myAllianceFont, myPlayerFont);
            }
            top = 3 * ScreenDimensions.mClientHeight / 4 + 5;
            break;
          case 4:
            left = CenterBottom3(mSortAll[x], myAllianceFont, myPlayerFont);
            top = 3 * ScreenDimensions.mClientHeight / 4 + 8;
            break;
          // Every rank from 5 upward gets the same position in the last strip.
          default:
            left = CenterBottom4(mSortAll[x], myAllianceFont, myPlayerFont);
            top = 3 * ScreenDimensions.mClientHeight / 4 + 8;
            break;
        }

        mColumnPos[x] = new Vector2(left, top);
      }
    }//SetColumns

    //********************************************
    public void ChooseFont(Int32 aIdx,
        out SpriteFont aAllianceFont, out SpriteFont aPlayerFont)
    {
      Int32 myVal;

      // Maps rank to a size level from 1 (largest fonts) to 5; ranks 2 and 3 share a level, and so
      // do 4 and 5.
      switch (aIdx)
      {
        case 0:
          myVal = 1;
          break;

        case 1:
          myVal = 2;
          break;

        case 2:
        case 3:
          myVal = 3;
          break;

        case 4:
        case 5:
          myVal = 4;
          break;

        default:
          myVal = 5;
          break;
      }

      // Narrow clients use fonts one level smaller, capped at level 6. For example, rank 2 at
      // width 800 goes from level 3 to level 4, giving Arial18Bold and Arial14Bold.
      if (ScreenDimensions.mClientWidth < 1000)
      {
        myVal = Math.Min(myVal + 1, 6);
      }

      switch (myVal)
      {
        case 1:
          aAllianceFont = Utility.mFontList.GetFont("Arial48Bold");
          aPlayerFont = Utility.mFontList.GetFont("Arial36Bold");
          break;

        case 2:
          aAllianceFont = Utility.mFontList.GetFont("Arial36Bold");
          aPlayerFont = Utility.mFontList.GetFont("Arial24Bold");
          break;

        case 3:
          aAllianceFont = Utility.mFontList.GetFont("Arial24Bold");
          aPlayerFont = Utility.mFontList.GetFont("Arial18Bold");
          break;

        case 4:
          aAllianceFont = Utility.mFontList.GetFont("Arial18Bold");
          aPlayerFont = Utility.mFontList.GetFont("Arial14Bold");
          break;

        case 5:
          aAllianceFont = Utility.mFontList.GetFont("Arial14Bold");
          aPlayerFont = Utility.mFontList.GetFont("Arial12");
          break;

        default:
          aAllianceFont = Utility.mFontList.GetFont("Arial12");
          aPlayerFont = Utility.mFontList.GetFont("Arial10");
          break;
      }
    }//ChooseFont

    //*************************************************************************
    public Int32 CenterLeftTwoThirds(Alliance aSortAll, SpriteFont aAllFont,
        SpriteFont aPlyFont)
    {
      // The usable width is 60% of the client less a 10-pixel margin. At width 1280, myMax is 758;
      // if the returned text width is 400, the left edge is (758 - 400) / 2 = 179.
      Int32 myMax = (Int32)(ScreenDimensions.mClientWidth * 0.6 - 10);

      Int32 myTextWidth =
          aSortAll.DisplayWithinMax(myMax,
          aAllFont,
          aPlyFont);

      Int32 myColAriaWidth = myMax;

      return (myColAriaWidth - myTextWidth) / 2;
    }

    //*************************************************************************
    public Int32 CenterRightThird(Alliance aSortAll, SpriteFont aAllFont,
        SpriteFont aPlyFont)
    {
      Int32 myMax = (Int32)(ScreenDimensions.mClientWidth * 0.4 - 10);

      Int32 myTextWidth =
          aSortAll.DisplayWithinMax(myMax,
          aAllFont,
          aPlyFont);

      Int32 myColAriaWidth = myMax;

      // The result is offset to the start of the right-hand area, at 60% of the width.
      return (Int32)(ScreenDimensions.mClientWidth * 0.6 + (myColAriaWidth - myTextWidth) / 2);
    }

    //*************************************************************************
    public Int32 CenterBottom1(Alliance aSortAll, SpriteFont aAllFont,
        SpriteFont aPlyFont)
    {
      // The bottom strips start at 0%, 30%, 60% and 80% of the width. The limit is held at 1 or
      // more so that a very narrow client never passes zero or a negative width.
      Int32 myMax = (Int32)(ScreenDimensions.mClientWidth * 0.3 - 5);

      if (myMax < 1)
      {
        myMax = 1;
      }

      Int32 myTextWidth =
          aSortAll.DisplayWithinMax(myMax,
          aAllFont,
          aPlyFont);

      return (myMax - myTextWidth) / 2;
    }

    //*************************************************************************
    public Int32 CenterBottom2(Alliance aSortAll, SpriteFont aAllFont,
        SpriteFont aPlyFont)
    {
      Int32 myMax = (Int32)(ScreenDimensions.mClientWidth * 0.3 - 5);

      if (myMax < 1)
      {
        myMax = 1;
      }

      Int32 myTextWidth =
          aSortAll.DisplayWithinMax(myMax,
          aAllFont,
          aPlyFont);

      // The offset of 30% of the width places this strip after the first bottom strip.
      return (Int32)(ScreenDimensions.mClientWidth * 0.3 + (myMax - myTextWidth) / 2);
    }

    //*************************************************************************
    public Int32 CenterBottom3(Alliance aSortAll, SpriteFont aAllFont,
        SpriteFont aPlyFont)
    {
      Int32 myMax = (Int32)(ScreenDimensions.mClientWidth * 0.2 - 5);

      if (myMax < 1)
      {
        myMax = 1;
      }

      Int32 myTextWidth =
          aSortAll.DisplayWithinMax(myMax,
          aAllFont,
          aPlyFont);

      // The third strip covers 60% to 80% of the width.
      return (Int32)(ScreenDimensions.mClientWidth * 0.6 + (myMax - myTextWidth) / 2);
    }

    //*************************************************************************
    public Int32 CenterBottom4(Alliance aSortAll, SpriteFont aAllFont,
        SpriteFont aPlyFont)
    {
      Int32 myMax = (Int32)(ScreenDimensions.mClientWidth * 0.2 - 5);

      if (myMax < 1)
      {
        myMax = 1;
      }

      Int32 myTextWidth =
          aSortAll.DisplayWithinMax(myMax,
          aAllFont,
          aPlyFont);

      // The last strip starts at 80% of the width, and every rank above 4 is drawn there.
      return (Int32)(ScreenDimensions.mClientWidth * 0.8 + (myMax - myTextWidth) / 2);
    }

    //************************************************
    private Title SetTitle(String aTitle)
    {
      // The title spans the full client width with a fixed height of 50.
      Title myTitle = new Title(
          Utility.mFontList.GetArialBoldFont(6),
          ScreenDimensions.mClientWidth,
          50,
          aTitle,
          Color.Black,
          Color.Olive,
          Color.Black);

      return myTitle;
    }

    //**************************************************************
    private void SetButton(String aTitle)
    {
      // The button is built at a temporary spot because its size is known only after it is
      // created.
      mGoBackButton = new MyButton(GOBACK_SURFACE, new Vector2(20, 20),
                  Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx,
                  Utility.mFontList.GetFont("Arial14Bold"),
                  Color.Black, Color.Green, aTitle);

      // Moves the button to the bottom-right corner with a 10-pixel margin; with a client width of
      // 1280 and a button width of 100, x is 1170.
      mGoBackButton.MoveTo(ScreenDimensions.mClientWidth -
                             mGoBackButton.ScreenAreaValue.Width - 10,
                             ScreenDimensions.mClientHeight -
                             mGoBackButton.ScreenAreaValue.Height - 10);
    }

    #endregion

    #region Member Variables and Constants

    public const String ATITLE = "Alliance List";
    public const String VTITLE = "Victory!";

    /// <summary>
    /// Caps how many distinct positions SetColumns computes.
    /// </summary>
    public const Int32 MAX_ALLIANCE = 9;
    public const Int32 DEFT_COL_WIDTH = 400;

    public const String GOBACK_SURFACE = "gobackSurface";

    private MyButton mGoBackButton;

    /// <summary>
    /// Holds one screen position per rank, filled by SetColumns and indexed by rank in Draw.
    /// </summary>
    private Vector2[] mColumnPos;

    /// <summary>
    /// Holds the alliances ordered by systems owned, largest first, after EnterScreen.
    /// </summary>
    private Alliance[] mSortAll;

    public static String CLASS_NAME = typeof(AllianceScreen).Name;
    #endregion
  }
}
