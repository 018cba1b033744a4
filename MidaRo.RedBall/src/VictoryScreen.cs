/*
 * Shows the end-of-game outcome and animates it until the player leaves. EnterScreen maps the
 * endgame result code to an outcome letter and sizes the flag area. SetAccordingToVictory then
 * picks the music, a blinking title prefixed with the objective count, the scenario's result lines
 * and the pacing of the symbols. PerformUpdates, called repeatedly from outside, advances the
 * blink; once per mBulletDelay milliseconds it has UpdateBullets ask PlaceItem for a free random
 * spot on the flag. Draw paints the background, title, flag, every recorded symbol and the text
 * lines. EnterScreen must run before Draw, since the title is created there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MidaRo.BribeVan;

using MidaRo.QuadaTor;

namespace MidaRo.RedBall
{
    public class VictoryScreen : BaseScreen
    {
        public const string TITLE            = "Victory!";
        public const string VERSION          = "Version 0.1";
        public const string GOBACK_SURFACE   = "gobackSurface";

        public static string CLASS_NAME = typeof(VictoryScreen).Name;

        /// <summary>
        /// Blinking title built in SetAccordingToVictory; null until then.
        /// </summary>
        private AnimEventItem mFlashTitle;
        private ScreenTextItem mWinningAllianceName;
        private Alliance mWinningAlliance;

        /// <summary>
        /// Flag area, centred horizontally at y 140. mPlacementRect is the same area inset by 10 px
        /// on each side, and symbols are placed only inside it.
        /// </summary>
        private Rectangle mGFlagRect;
        private Rectangle mPlacementRect;

        /// <summary>
        /// Positions of symbols placed so far; cleared on each entry and grown by UpdateBullets.
        /// </summary>
        List<Rectangle> mSymbolRects;
        List<MultiColorString> mResultTexts;

        /// <summary>
        /// Outcome letter, one of 'v', 'h', 'a' or 'd', set from the endgame result in EnterScreen.
        /// </summary>
        private char mVictoryType;
        /// <summary>
        /// Time of the last UpdateBullets call; PerformUpdates compares the elapsed time with
        /// mBulletDelay milliseconds.
        /// </summary>
        private DateTime mLastUpdate;
        /// <summary>
        /// UpdateBullets keeps adding while the symbol count is not above this value.
        /// </summary>
        private int mNumBullets;
        private int mBulletDelay;

        public VictoryScreen()
            : base()
        {
            mWinningAlliance = null;
            Title localTitle = SetTitle("");
            LoadUnder(  localTitle, Utility.mTextureList.GetTexture2D("background") );
            mFlashTitle       = null;
            mWinningAllianceName = new ScreenTextItem(Utility.mFontList.GetFont("Arial24Bold"), "Winner",
                                      new Vector2(100, 630), Color.Blue, "lbl");
            
            
            mGFlagRect        = default(Rectangle);
            mPlacementRect    = default(Rectangle);
            mSymbolRects      = new List<Rectangle>();
            mResultTexts      = new List<MultiColorString>();

            mVictoryType = 'd';

            mLastUpdate = DateTime.MinValue;
            mNumBullets = 20;
            mBulletDelay = 1000;
        }

        public void EnterScreen(Alliance aWinningAlliance, int aEndgameResult )
        {
            mWinningAlliance = aWinningAlliance;
            mWinningAlliance.LogitL( NLog.LogLevel.Info, "", "VictoryScreen:1: aEndgameResult=" + aEndgameResult);
            // Backdating by ten minutes makes the first PerformUpdates call place a symbol at once
            // instead of waiting a full delay.
            mLastUpdate = DateTime.Now - new TimeSpan(0, 10, 0);

            Utility.OnlyActiveCommands(new List<string>() { "load", "newscen", "exit", "instruc" }, Utility.mAllowDebugView);
            Utility.StopAllSounds();

            Texture2D gflagTx;
            // On small screens the rectangle takes the size of the smaller flag texture. Draw
            // always paints the gflag texture, scaled into whichever rectangle was sized here.
            if (Utility.IsASmallScreen())
            {
                gflagTx = Utility.mTextureList.GetTexture2D("gflagsml");
            }
            else
            {
                gflagTx = Utility.mTextureList.GetTexture2D("gflag");
            }
            
            // With a client width of 1024 and a 400 px flag, the flag starts at x 312 and the
            // placement area at x 322, 380 px wide.
            mGFlagRect = new Rectangle( (ScreenDimensions.mClientWidth - gflagTx.Width)/2, 140,
                            gflagTx.Width, gflagTx.Height);
            mPlacementRect = new Rectangle(mGFlagRect.X + 10, mGFlagRect.Y + 10, mGFlagRect.Width - 20,
                                mGFlagRect.Height - 20);
            logger.Info("EnterScreen: mPlacementRect=" + mPlacementRect);

            // Result codes: 2 gives 'v', 1 gives 'h' and -2 gives 'a'. Any other value, including
            // 0, falls to 'd'.
            if (aEndgameResult == 2)
            {
                mVictoryType = 'v';
            }
            else if (aEndgameResult == 1)
            {
                mVictoryType = 'h';
            }
            else if (aEndgameResult == -2)
            {
                mVictoryType = 'a';
            }
            else
            {
                mVictoryType = 'd';
            }
            // Must follow the mVictoryType assignment, since it reads that letter to choose music,
            // texts and pacing.
            SetAccordingToVictory();

            SetupSurfaces();
        }

        private void SetupSurfaces()
        {
            mSurfaces.Clear();
        }

        private void SetAccordingToVictory()
        {
            String localTitle;
            List<String> localTextList;
            ScenParam scenParam = Utility.mScenarioList.GetCurScenario().Parameters;

            Color localTitleColor;
            Color localColor1;
            Color localColor2;

            // Prefix such as "3 / 5 Objectives --- " built from the working values and placed
            // before the outcome title.
            String header = Utility.mWorkingValues.CurrentObj + " / " + Utility.mWorkingValues.TotalObj +
                " Objectives --- ";

            logger.Info("SetAccordingToVictory:1: mVictoryType='" + mVictoryType + "'");
            switch (mVictoryType)
            {
                case 'd':
                    {
                        Utility.mDefeatMusicInstance.Play();
                        localTitle = "Defeat!";
                        localTextList = scenParam.DefeatResultList;
                        localTitleColor = Color.Black;
                        localColor1 = Color.Red;
                        localColor2 = Color.Black;
                        break;
                    }
                case 'a':
                    {
                        Utility.mDefeatMusicInstance.Play();
                        localTitle = "Beaten!";
                        localTextList = scenParam.AllyResultList;
                        localTitleColor = Color.Black;
                        localColor1 = Color.Red;
                        localColor2 = Color.Black;
                        break;
                    }

                case 'v':
                    {
                        MediaPlayer.Play(Utility.mStarsStripes);
                        localTitle = TITLE;
                        localTextList = scenParam.VictoryResultList;
                        localTitleColor = Color.Red;
                        localColor1 = Color.White;
                        localColor2 = Color.Blue;
                        
                        // Victory places up to 26 symbols at 100 ms intervals, and the historical
                        // case up to 21 at 1000 ms. The 'd' and 'a' cases leave both fields as
                        // they were.
                        this.mNumBullets = 25;
                        this.mBulletDelay = 100;
                        Utility.mMgSoundInstance.Play();
                        
                        break;
                    }
                // Reached for 'h', the only other letter EnterScreen sets.
                default:
                    {
                        MediaPlayer.Play(Utility.mStarsStripes);
                        localTitle = "Historical Result";
                        localTextList = scenParam.HistoricalResultList;
                        localTitleColor = Color.Black;
                        localColor1 = Color.Yellow;
                        localColor2 = Color.Black;
                        this.mNumBullets = 20;
                        this.mBulletDelay = 1000;
                        break;
                    }
            }
            localTitle = header + localTitle;
            SpriteFont flashFont = Utility.mFontList.GetFont("Arial36Bold");
            Vector2 stringSize = flashFont.MeasureString(localTitle);
            // Centres the whole title, header included, by its width as measured in the flash
            // font.
            int startX = (int)((ScreenDimensions.mClientWidth - stringSize.X) / 2);

            // Holds two strings at the same position: the first in the neutral black and olive
            // scheme, the second in the outcome's colours. The anim item switches between them.
            mFlashTitle = new AnimEventItem(AnimEventItem.AnimType.BLINK_MCS, 500, -1, null);
            mFlashTitle.LoadMcs(new MultiColorString(new Vector2(startX, 50), localTitle,
                                    Color.Black, Color.Olive, Color.Black, flashFont),
                                new MultiColorString(new Vector2(startX, 50), localTitle,
                                    localTitleColor, localColor1, localColor2, flashFont));

            mResultTexts.Clear();
            startX = 100;
            MultiColorString localText;
            // Result lines start at y 600 (460 on small screens), each 38 px below the last, so
            // three lines on a large screen sit at 600, 638 and 676.
            int startY = 600;
            if (Utility.IsASmallScreen())
            {
                startY = 460;
            }
            SpriteFont smallFont = Utility.mFontList.GetFont("Arial28Bold");
            for (int i = 0; i < localTextList.Count; i++)
            {
                localText = new MultiColorString(new Vector2(startX, startY), localTextList[i],
                                localTitleColor, localColor1, localColor2, smallFont);
                mResultTexts.Add(localText);
                startY += 38;
            }

            // Removes symbols from an earlier entry so the flag starts empty.
            mSymbolRects.Clear();
        }

        /// <summary>
        /// Tries up to 40 random top-left corners inside mPlacementRect, keeping the whole texture
        /// inside it. A candidate is rejected when it lies within 10 px of an existing symbol on
        /// both axes. Returns the first accepted rectangle, or (-1,-1,-1,-1) when all 40 tries
        /// collide.
        /// </summary>
        private Rectangle PlaceItem( Texture2D tx )
        {
            int x = 10, y = 10;
            bool overlap = false;
            for (int i = 0; i < 40; i++)
            {
                overlap = false;
                // Random.Next(n) gives 0 to n - 1. With a 380 px area and a 30 px texture, x
                // ranges from X to X + 349.
                x = mPlacementRect.X + Utility.random.Next(mPlacementRect.Width - tx.Width);
                y = mPlacementRect.Y + Utility.random.Next(mPlacementRect.Height - tx.Height);
                foreach (Rectangle checkRect in mSymbolRects)
                {
                    if (Math.Abs(checkRect.X - x) < 10 && (Math.Abs(checkRect.Y - y) < 10))
                    {
                        overlap = true;
                        break;
                    }
                }
                if (!overlap)
                {
                    break;
                }
            }

            Rectangle rect;
            if (!overlap)
            {
                rect = new Rectangle(x, y, tx.Width, tx.Height);
            }
            else
            {
                rect = new Rectangle(-1, -1, -1, -1);
            }
            return rect;
        }

        public void PerformUpdates(GameTime gameTime)
        {
            if (mFlashTitle != null)
            {
                mFlashTitle.PerformUpdates(gameTime);
            }

            // UpdateBullets runs at most once per mBulletDelay milliseconds, measured on the wall
            // clock rather than game time.
            if ((DateTime.Now - mLastUpdate).TotalMilliseconds >= mBulletDelay)
            {
                UpdateBullets();
            }
        }

        private void UpdateBullets()
        {
            // Resets the timer even when nothing gets placed, so a skipped or failed placement
            // still waits a full delay.
            mLastUpdate = DateTime.Now;
            // Defeat shows no symbols, while 'a' still does.
            if (mVictoryType == 'd')
            {
                return;
            }
            // With mNumBullets at 25, placing continues while there are 25 or fewer symbols and
            // stops once there are 26.
            if (mSymbolRects.Count> mNumBullets)
            {
                return;
            }

            Texture2D bulletTx = Utility.mTextureList.GetTexture2D("BULLET");
            if (mVictoryType == 'h')
            {
                bulletTx = Utility.mTextureList.GetTexture2D("USFLAG");
            }
            Rectangle placeRect = PlaceItem(bulletTx);
            // A negative X is PlaceItem's signal that no free spot was found. Nothing is added,
            // and the next interval tries again.
            if (placeRect.X >= 0)
            {
                if (mVictoryType == 'h')
                {
                    // The click sound only accompanies flag placements in the historical case.
                    Utility.mClickSound.Play(1, 0, 0);
                }
                mSymbolRects.Add(placeRect);
            }
        }

        public override void LeaveScreen()
        {
            // Stops the music and effects started on entry and turns off the alliance, save,
            // messages and build commands.
            Utility.StopAllSounds();
            Utility.mMenuBar.MakeCommandActive("alliance", false);
            Utility.mMenuBar.MakeCommandActive("save", false);
            Utility.mMenuBar.MakeCommandActive("messages", false);
            Utility.mMenuBar.MakeCommandActive("build", false);
        }

        public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            SurfaceItem localSurface = base.GetMouseArea(aMouseState, out newX, out newY);
            if (localSurface != null)
            {
                return localSurface;
            }

            // SetupSurfaces left no surfaces of this screen's own, so when the base finds nothing
            // there is no further hit test.
            newX = -1; newY = -1;
            return null;
        }

        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);
            mFlashTitle.GetCurrentMcs().Draw(gameTime, aSpriteBatch);
            
            Texture2D gflagTx;
            gflagTx = Utility.mTextureList.GetTexture2D("gflag");
            aSpriteBatch.Draw(gflagTx, mGFlagRect, Color.White);

            // Picks the same texture UpdateBullets placed, since the stored rectangles were sized
            // from it.
            Texture2D bulletTx = Utility.mTextureList.GetTexture2D("BULLET");
            if (mVictoryType == 'h')
            {
                bulletTx = Utility.mTextureList.GetTexture2D("USFLAG");
            }
           
            foreach (Rectangle rect in mSymbolRects) 
            {
                aSpriteBatch.Draw(bulletTx, rect, Color.White);
            }

            foreach (MultiColorString mcs in mResultTexts)
            {
                mcs.Draw(gameTime, aSpriteBatch);
            }

            DrawSurfaces(gameTime, aSpriteBatch);
        }

        private Title SetTitle(String aTitle)
        {
            return new Title(Utility.mFontList.GetArialBoldFont(5), ScreenDimensions.mClientWidth, 50, aTitle,
                Color.Red, Color.White, Color.Blue);
        }
    }
}
