/*
 * Runs the main map screen of a turn-based hex war game: it steps a per-turn phase machine, draws
 * the map, units and status bar, and routes mouse input to the viewport and unit sidebar.
 * PerformUpdates is called each tick and dispatches on Utility.mWorkingValues.TurnPhaseValue; each
 * Start method prepares a phase and sets the next phase value, and each Perform method runs until
 * no activity remains and then moves on. The cycle runs START, ORDERS_S, ORDERS, an optional air
 * strike (AIR_TAKEOFF_S through AIR_MOVEMENT2), ATTACK_S, ATTACK, MOVEMENT_S, MOVEMENT, FINISH,
 * and back to START. Almost all game state lives in static Utility members such as mMduList,
 * mHBrd, mAllList and mWorkingValues, which this class reads and changes. The curPlayer field is
 * set in StartTurn and in the ORDERS_S step, and the later phase methods depend on it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;
using MidaRo.QuadaTor;
using MidaRo.BribeVan;

namespace MidaRo.RedBall
{
    public class MainScreen : BaseScreen
    {
        /// <summary>
        /// Used as the starting column of the generated air strike unit and as the column of its
        /// first path hex.
        /// </summary>
        public const int MAX_STAR_DIST = 30;
        public const int MAX_FLEET_DIST = 12;

        public const bool DEBUG_DRAW = false;
        /// <summary>
        /// Pixel X where the status message starts, leaving room for the truck counters that
        /// DrawStatusArea draws at x=10 and x=120.
        /// </summary>
        public const int START_STATUS_X = 250;

        public const bool INSERT_HEX = false;

        public static string CLASS_NAME = typeof(MainScreen).Name;

        public enum SidebarType { IDENT_UNIT, INVALID };

        #region Private Fields
        /// <summary>
        /// Length of one combat round in milliseconds; PerformAttackUpdate and
        /// PerformAirAttackUpdate wait this long between rounds, and SetOpaqueByTime fades battle
        /// markers over the same span.
        /// </summary>
        public const int ROUND_MS = 800;
        /// <summary>
        /// Normal status text; SetDisplayStatus shows it only while mPriorityLine is empty.
        /// </summary>
        private string mStatusLine;
        /// <summary>
        /// Priority status text, shown in red in preference to mStatusLine; ErrorBeep fills it and
        /// a later "clear" empties it.
        /// </summary>
        private string mPriorityLine;
        /// <summary>
        /// The text DrawStatusArea actually draws, recomputed from the two lines above on every
        /// SetDisplayStatus call.
        /// </summary>
        private string mDisplayStatus;
        private Vector2 mStatusLoc;
        private SpriteFont mStatusFont;
        private Color mStatusColor;

        private string mHelpLine1;
        private Vector2 mHelpLine1Loc;
        private SpriteFont mHelpLine1Font;

        private string mHelpLine2;
        private Vector2 mHelpLine2Loc;
        private SpriteFont mHelpLine2Font;

        private IdentUnitSidebar mIdentUnitSidebar;
        private DeftSidebar mDeftSidebar;
        /// <summary>
        /// Chooses which sidebar Draw renders and whether CheckMouseInSidebar hit-tests the ident
        /// sidebar; INVALID shows mDeftSidebar.
        /// </summary>
        private SidebarType mSidebarType;

        /// <summary>
        /// Running animations; BuildSite and DowngradeSite add blink animations here, and
        /// PerformUpdates advances them each tick before the delayed procedures.
        /// </summary>
        private AnimEventList mAnimEvents;
        /// <summary>
        /// Pending delayed procedures; PerformMoveUpdate keeps the MOVEMENT phase open while any
        /// MOVE_UNIT entry remains in this list.
        /// </summary>
        private DelayedProcList mDelayedProcs;

        /// <summary>
        /// Player whose turn is running. Set by StartTurn and the ORDERS_S step; the attack,
        /// movement and air phase methods read it without a null check, so a phase run before
        /// StartTurn would fail here.
        /// </summary>
        private Player curPlayer;
        /// <summary>
        /// Count of combat rounds in the current attack or air attack phase; reset to zero at phase
        /// start and raised once per ROUND_MS.
        /// </summary>
        private int mCombatRound;
        /// <summary>
        /// Time the current combat round began; the attack update methods compare it with
        /// DateTime.Now to decide when the next round runs.
        /// </summary>
        private DateTime mStartRound;

        /// <summary>
        /// Battle markers drawn over units during combat; their opaqueness is set each tick from
        /// SetOpaqueByTime.
        /// </summary>
        private OverlayList mBattleMarkers;

        /// <summary>
        /// Buffers combat log text for a round; it is written and reset at the start of each new
        /// round and reset at each phase start.
        /// </summary>
        private NlogStringLog mStringLog;

        public const string VIEWPORT_SURFACE = "viewportSurface";
        public const string IDENTUNIT_SURFACE = "identunitSurface";
        public const string SETUPCONVOY_SURFACE = "setupconvoySurface";
        #endregion

        #region Surfaces
        private SurfaceItem mViewportSurface;
        private SurfaceItem mIdentUnitSurface;
        private SurfaceItem mSetupConvoySurface;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds fonts, text positions, sidebars and input surfaces from the view area in Utility,
        /// so Utility.mViewArea, mViewHeight, the font list and the texture list must be ready
        /// before construction.
        /// </summary>
        public MainScreen()
        {
            mStatusLine = "";
            mStatusFont = Utility.mFontList.GetConsolasBoldFont(1);
            mPriorityLine = "";
            mDisplayStatus = "";
            Vector2 lineSize;
            SpriteFont h1Font = Utility.mFontList.GetArialBoldFont(3);
            SpriteFont tFont = Utility.mFontList.GetConsolasBoldFont(3);
            mStatusColor = Color.Black;
            // Status line sits above the view area: one measured line height plus 5 pixels above
            // its top edge.
            mStatusLoc = new Vector2(Utility.mViewArea.X, Utility.mViewArea.Y - mStatusFont.MeasureString("Statuy").Y - 5);

            mHelpLine1 = "";
            mHelpLine1Font = Utility.mFontList.GetConsolasBoldFont(1);
            lineSize = mHelpLine1Font.MeasureString("Statuy");
            // First help line starts 5 pixels below the bottom of the view area; the second is
            // placed one line height plus 10 pixels below it.
            mHelpLine1Loc = new Vector2(Utility.mViewArea.X, Utility.mViewArea.Y + Utility.mViewHeight + 5);

            mHelpLine2 = "";
            mHelpLine2Font = Utility.mFontList.GetConsolasBoldFont(1);

            mHelpLine2Loc = new Vector2(Utility.mViewArea.X, Utility.mViewArea.Y + Utility.mViewHeight + 10 + lineSize.Y);

            mStringLog = new NlogStringLog();
            mBattleMarkers = new OverlayList();

            mAnimEvents = new AnimEventList();
            mDelayedProcs = new DelayedProcList();

            new MyImageButton (Vector2.Zero, Utility.mTextureList.GetTexture2D("PlayerABack"), "playerabackstrip.xml");
            new MyImageButton (Vector2.Zero, Utility.mTextureList.GetTexture2D("PlayerBack"), "playerbackstrip.xml");
            new MyImageButton (Vector2.Zero, Utility.mTextureList.GetTexture2D("PlayerAForw"), "playeraforwstrip.xml");
            new MyImageButton (Vector2.Zero, Utility.mTextureList.GetTexture2D("PlayerForw"), "playerforwstrip.xml");
            new MyButton ("cancel", Vector2.Zero, Utility.blackTx, Utility.redTx,
                Utility.ltgrayTx, Utility.mFontList.GetFont("Consolas10Bold"), Color.Black, Color.Green, "Cancel");
            new MyButton ("accept", Vector2.Zero, Utility.blackTx, Utility.redTx,
                Utility.ltgrayTx, Utility.mFontList.GetFont("Consolas10Bold"), Color.Black, Color.Green, "Accept");

            // Sidebar fills the space right of the view area with a 10-pixel gap on each side and
            // 10 pixels trimmed off the top and bottom.
            int sidebarX = Utility.mViewArea.X + Utility.mViewArea.Width + 10;
            int sidebarY = Utility.mViewArea.Y + 10;
            int sidebarWidth = ScreenDimensions.mClientWidth - sidebarX - 10;
            int sidebarHeight = Utility.mViewArea.Height - 20;
            Rectangle sidebarArea = new Rectangle(sidebarX, sidebarY, sidebarWidth, sidebarHeight);

            // Starts with no unit sidebar, so Draw shows the default sidebar until a unit is
            // clicked.
            mSidebarType = SidebarType.INVALID;
            mDeftSidebar = new DeftSidebar(Utility.mFontList.GetFont("Arial48Bold"), Color.Blue, sidebarArea);
            mIdentUnitSidebar = new IdentUnitSidebar(h1Font, tFont, Color.Blue, Color.Black, sidebarArea);

            // Each surface gets a distinct 1x1 rectangle far off-screen; GetMouseArea returns
            // these objects from its own bounds checks, and the NameValue strings are what
            // ClearExisting, NewMouseLoc and HandleMouseClick dispatch on.
            mViewportSurface = new SurfaceItem(MainScreen.VIEWPORT_SURFACE, new Rectangle(-1000, -1000, 1, 1));
            mIdentUnitSurface = new SurfaceItem(MainScreen.IDENTUNIT_SURFACE, new Rectangle(-(1002), -(1002), 1, 1));
            mSetupConvoySurface = new SurfaceItem(MainScreen.SETUPCONVOY_SURFACE, new Rectangle(-(1004), -(1004), 1, 1));
        }
        #endregion

        #region Overridden object methods
        /// <summary>
        /// Prepares the screen each time it becomes active: refreshes the status line, clears
        /// animations, pending procedures and unit selection, rebuilds the surface list, and
        /// enables the menu commands this screen allows.
        /// </summary>
        public override void EnterScreen()
        {
            logger.Info("EnterScreen: start");

            // Reads Utility.mWorkingValues and the current player, so both must exist before the
            // screen is entered.
            TurnPhaseStatus();

            mPriorityLine = "";
            mAnimEvents.Reset();
            mDelayedProcs.Reset();

            Utility.mMduList.ClearUnitSelect();
            Utility.mCurrentArea = null;
            Utility.mCurrentX = -1;
            Utility.mCurrentY = -1;

            // Only the viewport and ident-unit surfaces are registered here for input.
            mSurfaces.Clear();
            mSurfaces.Add(mViewportSurface);
            mSurfaces.Add(mIdentUnitSurface);

            List<string> activeCommands = new List<string> { "newscen", "load", "exit", "showNone", "showFuel", "showTank",
                "showInf", "showArty", "showFood", "showAmmo", "showMed", "showEnt", "alliance", "save", "movecost",
                "messages", "zoomin", "zoomout", "endturn", "build", "stratsupply", "downgrade"};
            Utility.OnlyActiveCommands (activeCommands, Utility.mAllowDebugView);

            // Build and downgrade stay disabled when the engineer has already been used this turn,
            // or when there are no working values yet.
            if ((Utility.mWorkingValues == null) || Utility.mWorkingValues.EngineerUsed) {
                Utility.mMenuBar.MakeCommandActive ("build", false);
                Utility.mMenuBar.MakeCommandActive ("downgrade", false);
            }
        }
        #endregion

        #region Accessor Methods
        /// <summary>
        /// Help text drawn below the map; an empty string draws nothing visible.
        /// </summary>
        public void SetHelpLine1(string aValue)
        {
            mHelpLine1 = aValue;
        }

        public void SetHelpLine2(string aValue)
        {
            mHelpLine2 = aValue;
        }

        /// <summary>
        /// Updates the status line pair and picks what is shown. For each argument, null or ""
        /// leaves the stored line unchanged and "clear" empties it. A non-empty priority line wins
        /// and turns the text red; otherwise a non-empty normal line is shown in black. Example:
        /// ErrorBeep("No unit is selected") passes ("", msg), so the normal line is kept and the
        /// message shows in red until a call with "clear" as priority, such as the one in
        /// HandleMouseClick, returns the display to the normal line.
        /// </summary>
        public void SetDisplayStatus(string aNormal, string aPriority)
        {
            if (aNormal != null)
            {
                if (aNormal == "clear")
                {
                    mStatusLine = "";
                }
                else if (aNormal.Length > 0)
                {
                    mStatusLine = aNormal;
                }
            }

            if (aPriority != null)
            {
                if (aPriority == "clear")
                {
                    mPriorityLine = "";
                }
                else if (aPriority.Length > 0)
                {
                    mPriorityLine = aPriority;
                }
            }

            if ((mPriorityLine != null) && (mPriorityLine.Length > 0))
            {
                mDisplayStatus = mPriorityLine;
                mStatusColor = Color.Red;
            }
            else if ((mStatusLine != null) && (mStatusLine.Length > 0))
            {
                mDisplayStatus = mStatusLine;
                mStatusColor = Color.Black;
            }
            else
            {
                mDisplayStatus = "";
            }
            mStatusLoc.X = START_STATUS_X; // allow room for icons
        }

        /// <summary>
        /// Logs the message, plays the error sound and shows the message as the red priority
        /// status.
        /// </summary>
        public void ErrorBeep(string aMessage)
        {
            logger.Info("ErrorBeep: Msg='" + aMessage + "'");
            Utility.mErrorSound.Play();
            SetDisplayStatus ("", aMessage);
        }

        /// <summary>
        /// Rebuilds the normal status line from round number, current player name and phase, and
        /// clears any priority message. The local curPlayer here shadows the field and leaves it
        /// unchanged.
        /// </summary>
        public void TurnPhaseStatus()
        {
            Player curPlayer = Utility.mAllList.GetCurPlayer();
            SetDisplayStatus("Turn " + Utility.mWorkingValues.CurrentRound + " --- " + curPlayer.Name + " " + Utility.mWorkingValues.TurnPhaseValue + ".", "clear");
        }
        #endregion

        #region Overridden BaseScreen methods
        /// <summary>
        /// Disables the menu commands that only make sense on this screen.
        /// </summary>
        public override void LeaveScreen()
        {
            Utility.mMenuBar.MakeCommandActive ("alliance", false);
            Utility.mMenuBar.MakeCommandActive ("save", false);
            Utility.mMenuBar.MakeCommandActive ("messages", false);
            Utility.mMenuBar.MakeCommandActive ("build", false);
        }

        /// <summary>
        /// Called every tick: advances animations, then delayed procedures, then runs one step of
        /// the phase machine keyed on TurnPhaseValue. Each Start step changes the phase value
        /// before returning, so the matching Perform step runs from the next tick on.
        /// </summary>
        public void PerformUpdates(GameTime gameTime)
        {
            logger.Trace("PerformUpdates: start, TurnPhaseValue=" + Utility.mWorkingValues.TurnPhaseValue);
            // Animations are updated before delayed procedures, and the procedures are given the
            // animation list.
            mAnimEvents.PerformUpdates(gameTime);
            mDelayedProcs.PerformUpdates(gameTime, mAnimEvents);

            switch (Utility.mWorkingValues.TurnPhaseValue) {
            case WorkingValues.TurnPhase.FINISH:
                DoFinishTurn ();
                break;
            case WorkingValues.TurnPhase.ATTACK_S:
                StartAttackPhase();
                break;
            case WorkingValues.TurnPhase.ATTACK:
                PerformAttackUpdate(gameTime);
                break;
            case WorkingValues.TurnPhase.AIR_ATTACK_S:
                StartAirAttackPhase();
                break;
            case WorkingValues.TurnPhase.AIR_ATTACK:
                PerformAirAttackUpdate(gameTime);
                break;
            case WorkingValues.TurnPhase.AIR_TAKEOFF_S:
                StartAirTakeoffPhase();
                break;
            case WorkingValues.TurnPhase.AIR_MOVEMENT1:
            case WorkingValues.TurnPhase.AIR_MOVEMENT2:
                PerformAirMoveUpdate(gameTime);
                break;
            case WorkingValues.TurnPhase.AIR_LANDING_S:
                StartAirLandingPhase();
                break;
            case WorkingValues.TurnPhase.MOVEMENT_S:
                StartMovementPhase(gameTime);
                break;
            case WorkingValues.TurnPhase.MOVEMENT:
                PerformMoveUpdate(gameTime);
                break;
            // Enters ORDERS and refreshes the field curPlayer. A human-owned player ("h") stays in
            // ORDERS until EndTurn moves on; any other owner issues its orders at once and
            // continues to AIR_TAKEOFF_S on the WHITE side or ATTACK_S on any other side.
            case WorkingValues.TurnPhase.ORDERS_S:
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS;
                curPlayer = Utility.mAllList.GetCurPlayer();
                TurnPhaseStatus();
                SetHelpLine1("");
                SetHelpLine2("");
                if (curPlayer.Owner != "h")
                {
                    curPlayer.IssueOrders();
                    Utility.mMduList.SetDisplayPosition();
                    if (curPlayer.Side == Player.SideColor.WHITE)
                    {
                        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.AIR_TAKEOFF_S;
                    }
                    else
                    {
                        Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK_S;
                    }
                }
                break;
            case WorkingValues.TurnPhase.START:
                StartTurn ();
                break;
            // IDLE and ORDERS do nothing here: IDLE waits for another screen such as messages or
            // victory, and ORDERS waits for the human to end the turn.
            case WorkingValues.TurnPhase.IDLE:
                break;
            case WorkingValues.TurnPhase.ORDERS:
                break;
            default:
                logger.Info("EnterScreen: Unknown case '" + Utility.mWorkingValues.TurnPhaseValue + "'");
                break;
            }
        }

        /// <summary>
        /// Begins a player's turn. The victory check runs first and, if the game is over, parks the
        /// phase in IDLE and switches to the victory screen. Otherwise it resets the engineer flag
        /// for humans, runs scenario side events, does production for humans, regenerates and
        /// supplies units, recounts objectives, refreshes unit state, visibility and hex ownership,
        /// and rebuilds the darkened map.
        /// </summary>
        public void StartTurn()
        {
            curPlayer = Utility.GetCurrentPlayer();
            Player.SideColor curSide = curPlayer.Side;
            int result = VictoryAchieved ();
            if (result != 0) {
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.IDLE;
                Utility.mCurrentScreen = Utility.GameScreen.VICTORY;
                InitVictoryScreen (result);
                return;
            }
            Utility.mMduList.ClearUnitSelect ();
            logger.Info ("StartTurn:1: curRound=" + Utility.mWorkingValues.CurrentRound + ", curSide=" + curSide);
            // EngineerUsed is only reset on human turns, so build or downgrade is allowed once per
            // human turn.
            if (curPlayer.IsHumanOwned()) {
                Utility.mWorkingValues.EngineerUsed = false;
            }
            Utility.mScenarioList.GetCurScenario ().EventListValue.HandleSideEvents (Utility.random, Utility.mWorkingValues,
                curSide, Utility.mMduList, Utility.mHBrd, Utility.mAllList);
            if (curPlayer.IsHumanOwned()) {
                Utility.mBattleSummaryList.AppendEvents(curPlayer);
                DoProduction (curPlayer);
                Utility.mDeliverySummaryList.AppendDeliveryEvents (curPlayer);
                Utility.mDeliverySummaryList.Reset();
            }
            // Operating supplies are only consumed on turns whose side is allied with the human.
            bool humanIsAlly = Utility.mAllList.IsHumanAlly (curPlayer.Side);
            Utility.mMduList.RegenerateUnits (curPlayer.Side, humanIsAlly);
            if (humanIsAlly) {
                Utility.mMduList.ConsumeOperatingSupplies ();
            }
            Utility.mMduList.SetObjectiveCounts (Utility.mWorkingValues);
            DoUpdateUnits ();
            Utility.mMduList.SetVisibility ();
            // Hex owners must be set from unit positions before OwnerDarkenedMap, which shades
            // each hex by its owner.
            Utility.mHBrd.SetHexOwners (Utility.mMduList);
            OwnerDarkenedMap ();

            // A human player with pending messages is sent to the message screen in IDLE; that
            // screen is given ORDERS_S as the phase to continue with.
            if ((curPlayer.MessageL.Count > 0) && (curPlayer.Owner == "h"))
            {
                // if any messages then have human look at them first
                // also display convoy pics and new truck picture summaries
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.IDLE;
                Utility.mCurrentScreen = Utility.GameScreen.MESSAGE;
                Utility.mMessageScreen.EnterScreen(curPlayer.MessageL, curPlayer.ConvoyPicSumL, curPlayer.NewTruckSumL, 
                    WorkingValues.TurnPhase.ORDERS_S);
            }
            else
            {
                // no messages, mark normal/keyboard input
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS_S;
            }
        }

        /// <summary>
        /// Returns the end-of-game code: -1 when the round passes the scenario's EndRound; -2 when
        /// the WHITE side, not allied with the human, holds at least TotalObj objectives by
        /// VictRound; 2 when all objectives are held by VictRound and the critical objective counts
        /// as captured; 1 when all objectives are held after VictRound; 0 otherwise. The EndRound
        /// check comes first, so -1 wins over every other result.
        /// </summary>
        private int VictoryAchieved() {
            ScenParam scp = Utility.mScenarioList.GetCurScenario ().Parameters;
            int endRound = scp.EndRound;
            MainDisplayUnit mdu = null;

            if (Utility.mWorkingValues.CurrentRound > endRound) {
                return -1;
            }
            bool mdu_captured = false;
            // The critical objective counts as captured when the scenario names none, when no unit
            // of that name exists, or when that unit belongs to the YELLOW side.
            if ((scp.CriticalObjective == null) || (scp.CriticalObjective.Length < 1))
            {
                mdu_captured = true;
            } else {
                mdu = Utility.mMduList.GetUnitName (scp.CriticalObjective);
                if (mdu == null) {
                    mdu_captured = true;
                } else if (mdu.Side == Player.SideColor.YELLOW) {
                    mdu_captured = true;
                } else {
                    mdu_captured = false;
                }
            }

            Player curPlayer = Utility.GetCurrentPlayer ();
            Player.SideColor curSide = curPlayer.Side;
            Alliance human = Utility.mAllList.GetHumanAlliance();
            bool humanIsAlly = Utility.mAllList.IsHumanAlly (curPlayer.Side);
            int victRound = Utility.mScenarioList.GetCurScenario().Parameters.VictRound;

            // The -2 check only runs while CurrentObj is below TotalObj, and only on a WHITE turn
            // that is not human-allied; it compares that alliance's objective count against
            // TotalObj.
            if (Utility.mWorkingValues.CurrentObj < Utility.mWorkingValues.TotalObj) {
                if ((curSide == Player.SideColor.WHITE) && (!humanIsAlly)) {
                    int axisMduCount = Utility.mMduList.GetObjectiveCountForAlliance (Utility.mAllList.GetAllianceFromSide (curSide));
                    bool axisEnough = (axisMduCount >= Utility.mWorkingValues.TotalObj);
                    if ((Utility.mWorkingValues.CurrentRound <= victRound) && axisEnough) {
                        return -2;
                    } else {
                        return 0;
                    }
                } else {
                    return 0;
                }
            } else { // all objectives captured
                // Example: with TotalObj 5, CurrentObj 5 and VictRound 10, round 8 with the
                // critical objective captured gives 2, round 8 without it gives 0, and round 11
                // gives 1 whatever the critical objective's state.
                if ((Utility.mWorkingValues.CurrentRound <= victRound) && mdu_captured) {
                    return 2;
                } else if (Utility.mWorkingValues.CurrentRound > victRound) { 
                    return 1;
                } else { // critical wasn't captured and not enough rounds
                    return 0;
                }
            }
        }

        /// <summary>
        /// Picks the winning alliance for the victory screen: a positive code gives the human
        /// alliance, zero or negative gives the first alliance in the list that is not the human
        /// one. If either alliance cannot be found it logs and returns without entering the victory
        /// screen.
        /// </summary>
        private void InitVictoryScreen(int aEndgameResult) {
            Alliance human = Utility.mAllList.GetHumanAlliance();
            if (human == null) {
                logger.Info ("InitVictoryScreen: Can't find human player!");
                return;
            }
            Alliance humanEnemy = null;
            for (int i = 0; i < Utility.mAllList.GetCount (); i++) {
                Alliance curAll = Utility.mAllList.GetItem (i);
                if (curAll != human) {
                    humanEnemy = curAll;
                    break;
                }
            }
            if (humanEnemy == null) {
                logger.Info ("InitVictoryScreen: Can't find enemy alliance!");
                return;
            }
            Alliance victAlliance;
            if (aEndgameResult > 0) {
                victAlliance = human;
            } else {
                victAlliance = humanEnemy;
            }
            Utility.mVictoryScreen.EnterScreen (victAlliance, aEndgameResult);
        }

        /// <summary>
        /// Runs the human player's production for the turn. With no generators it only computes
        /// truck arrivals and repairs with zero generators; otherwise it copies the production
        /// list, has the unit list generate production for the current side, computes trucks from
        /// the generator count and refreshes depot sprites.
        /// </summary>
        private void DoProduction (Player aCurPlayer)
        {
            int genCount = 0;

            Player.SideColor curSide = aCurPlayer.Side;
            logger.Info ("DoProduction:1: curSide=" + curSide);

            // The generator count scales both production and new truck arrivals in
            // TruckProductionRepair.
            genCount = Utility.mMduList.GetGeneratorCount();
            if (genCount < 1) {
                logger.Info ("DoProduction: No generators, so returning");
                // calc trucks produced ignoring generators
                TruckProductionRepair (0);
                return;
            }
            // A new list built from the working production list, so production works on a copy
            // rather than on ProductionList itself.
            SquadronList workList = new SquadronList(Utility.mWorkingValues.ProductionList);
            if (workList == null) {
                logger.Info ("DoProduction: DivideBy failed, so returning");
                // calc trucks produced ignoring generators
                TruckProductionRepair (0);
                return;
            }
            workList.Logit (LogLevel.Info, "", "DoProduction: " + genCount + " gen:");
            Player curPlayer = Utility.GetCurrentPlayer();
            // produce in random list order
            Utility.mMduList.GenerateProduction (workList, curPlayer.Side);
            TruckProductionRepair (genCount);

            Utility.mMduList.SetDepotSprites ();
            logger.Info ("DoProduction: returning");
        }

        /// <summary>
        /// Updates truck counts for a human player only, then records a three-entry picture summary
        /// and a message. New trucks are TrucksProdPerTurn times the generator count; repairs move
        /// up to TrucksRepairedPerTurn trucks from maintenance to available, capped at the number
        /// in maintenance. Example: 5 per turn with 3 generators adds 15; with 400 in maintenance
        /// and 20 repaired per turn, maintenance drops to 380, available rises by 20, and the
        /// scavenging rule below then applies.
        /// </summary>
        private void TruckProductionRepair (int aGenerators)
        {
            Player ply = Utility.GetCurrentPlayer();
            if (!ply.IsHumanOwned()) {
                return;
            }
            int newTruckRepaired, newTruckRepMaint;
            int newTruckScavenged = 0; 
            newTruckRepMaint = Utility.mWorkingValues.TrucksProdPerTurn * aGenerators;
            Utility.mWorkingValues.TrucksAvail += newTruckRepMaint;
            newTruckRepaired = Utility.mWorkingValues.TrucksRepairedPerTurn;
            if (newTruckRepaired > Utility.mWorkingValues.TrucksMaint) {
                newTruckRepaired = Utility.mWorkingValues.TrucksMaint;
            }
            Utility.mWorkingValues.TrucksMaint -= newTruckRepaired;
            Utility.mWorkingValues.TrucksAvail += newTruckRepaired;
            // Above 300 trucks in maintenance, 50 are added to available while 100 leave
            // maintenance; in the example above maintenance ends at 280 and available rises by
            // another 50.
            if (Utility.mWorkingValues.TrucksMaint > 300) {
                // add scavenging so we don't get permanent logjam
                newTruckScavenged = 50;
                Utility.mWorkingValues.TrucksAvail += newTruckScavenged;
                Utility.mWorkingValues.TrucksMaint -= (newTruckScavenged * 2);
            }
            // The summary list is reset and refilled each call, so it holds only this turn's
            // arrived, repaired and scavenged counts, in that order; the message screen receives
            // it from StartTurn.
            ply.NewTruckSumL.Reset ();
            Microsoft.Xna.Framework.Graphics.Texture2D txNew = Utility.mTextureList.GetTexture2D("truckOkMsg");
            PictureSummaryItem psiNew = new PictureSummaryItem("Transport: ", "arrived", txNew, newTruckRepMaint);
            ply.NewTruckSumL.TheListValue.Add (psiNew);
            Microsoft.Xna.Framework.Graphics.Texture2D txRep = Utility.mTextureList.GetTexture2D("truckRepairMsg");
            PictureSummaryItem psiRep = new PictureSummaryItem("", "repaired", txRep, newTruckRepaired);
            ply.NewTruckSumL.TheListValue.Add (psiRep);
            Microsoft.Xna.Framework.Graphics.Texture2D txScav = Utility.mTextureList.GetTexture2D("truckScavengeMsg");
            PictureSummaryItem psiNonRep = new PictureSummaryItem("", "scavenged", txScav, newTruckScavenged);
            ply.NewTruckSumL.TheListValue.Add (psiNonRep);
            Utility.HumanPlayerMessage ("i:" + newTruckRepMaint + " new trucks arrived, " + newTruckRepaired + " repaired, " + newTruckScavenged + " scavenged.", true);
        }

        /// <summary>
        /// Restores unit movement, recomputes overall status and recomputes display positions,
        /// logging the list before and after the position step.
        /// </summary>
        public void DoUpdateUnits()
        {
            logger.Trace("DoUpdateUnits:1:");
            Utility.mMduList.RestoreMovement();
            Utility.mMduList.SetOverallStatus();
            Utility.mMduList.Logit(LogLevel.Debug, "", "DoUpdateUnits:");
            Utility.mMduList.SetDisplayPosition();
            logger.Debug("");
            Utility.mMduList.Logit(LogLevel.Debug, "", "MainScreen.DoUpdateUnits: after SetDisplay:");
        }

        /// <summary>
        /// Ends the human orders phase by clearing the battle summary and moving to ATTACK_S; it
        /// reads the field curPlayer, so StartTurn must have run first.
        /// </summary>
        public void EndTurn()
        {
            int curRound = Utility.mWorkingValues.CurrentRound;
            logger.Info("");
            logger.Info("EndTurn:1: curRound=" + curRound + ", curPlayer=" + curPlayer.Name);
            Utility.mBattleSummaryList.Reset ();
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK_S;
        }

        /// <summary>
        /// Closes a player's turn: stops phase sound, recomputes supply, movement and fight state,
        /// advances to the next player and returns to START. When NextPlayer returns true the round
        /// number rises, new weather is drawn from CLEAR with the value 50, darkness restarts for
        /// that weather, and scenario events run with INVALID as the side.
        /// </summary>
        private void DoFinishTurn()
        {
            Utility.StopPhaseSound (Utility.SidePhase.INVALID);
            Utility.mMduList.DetermineSupplyMoveFight();
            if (Utility.mAllList.NextPlayer()) {
                Utility.mWorkingValues.CurrentRound++;
                Scenario curScen = Utility.mScenarioList.GetCurScenario ();
                WorkingValues.Weather weath = WorkingValues.AdjustWeatherByProbability(Utility.random, WorkingValues.Weather.CLEAR, 50);
                Utility.mWorkingValues.WeatherValue = weath;
                Utility.mDarkness.Restart(null, (int) weath);
                curScen.EventListValue.HandleSideEvents(Utility.random, Utility.mWorkingValues,
                    Player.SideColor.INVALID, Utility.mMduList, Utility.mHBrd, Utility.mAllList);
            }
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.START;
        }

        /// <summary>
        /// Prepares the ground combat phase. A human player on an allied alliance skips combat and
        /// goes straight to MOVEMENT_S; other players get a side-specific fire sound, a reset log,
        /// round counter and markers, and move to ATTACK.
        /// </summary>
        private void StartAttackPhase()
        {
            logger.Info("StartAttackPhase: ########## " + curPlayer.Side + " #############");
            Utility.StopPhaseSound (Utility.SidePhase.INVALID);
            if (Utility.IsAlliedAlliance(Utility.mAllList.GetCurAlliance()))
            {
                // starting allied turn
                if (curPlayer.IsHumanOwned()) {
                    Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.MOVEMENT_S;
                    return;
                } else {
                    logger.Trace("StartAttackPhase: Playing allied fire sound");
                    Utility.StartPhaseSound(Utility.SidePhase.ALLIED_FIRE);
                }
            }
            else
            {
                // starting axis turn
                logger.Trace("StartAttackPhase: Playing axis fire sound");
                Utility.StartPhaseSound(Utility.SidePhase.AXIS_FIRE);
            }
            mStringLog.Reset();
            mCombatRound = 0;
            // The four-argument TimeSpan constructor takes days, hours, minutes and seconds, so
            // this backdates the round start by 800 seconds; either way the elapsed time already
            // exceeds ROUND_MS, so the first PerformAttackUpdate call runs a round at once.
            mStartRound = DateTime.Now - new TimeSpan(0, 0, 0, ROUND_MS);
            mBattleMarkers.Reset();
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK;
            TurnPhaseStatus();
            logger.Debug("StartAttackPhase: Switching to ATTACK phase");
        }

        /// <summary>
        /// Runs one combat round per ROUND_MS. Between rounds it only updates marker opaqueness. At
        /// each round boundary it flushes the log, chooses targets, and asks the unit list to
        /// fight; when there are no targets or the unit list reports no activity, it resets
        /// markers, clears routed and destroyed units, updates positions, destinations and
        /// objective counts, and moves to MOVEMENT_S.
        /// </summary>
        public void PerformAttackUpdate(GameTime gameTime)
        {
            TimeSpan diff = DateTime.Now - mStartRound;
            mBattleMarkers.OpaquenessValue = SetOpaqueByTime((int) diff.TotalMilliseconds);
            if (diff.TotalMilliseconds < ROUND_MS) {
                return; // not time for end of phase yet
            }
            mStringLog.Write();
            mStringLog.Reset();
            mCombatRound++;
            logger.Info("PerformAttackUpdate:1: start of Side '" + curPlayer.Side + "' combat round " + mCombatRound);
            mStartRound = DateTime.Now;
            bool phaseActivity;
            // want unit selections before loop so the marker doesn't appear in the wrong position
            phaseActivity = AssignTargets();

            if (phaseActivity) {
                phaseActivity = Utility.mMduList.PerformAttackUpdate (gameTime, curPlayer.Side, mStringLog, mCombatRound);
            }
            if (!phaseActivity) {
                logger.Info("PerformAttackUpdate: Finished round " + mCombatRound);
                mBattleMarkers.Reset();
                Utility.mMduList.ResetRoutedDestroyedUnits();
                Utility.mMduList.SetDisplayPosition();
                Utility.mMduList.UpdateDestination(Utility.mHBrd);
                Utility.mMduList.Logit(LogLevel.Debug, "", "PerformAttackUpdate:After " + curPlayer.Side + " move:");
                Utility.mMduList.SetObjectiveCounts (Utility.mWorkingValues);
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.MOVEMENT_S;
            }
        }

        /// <summary>
        /// Gives each eligible unit of the current side the closest enemy within range 2 as its
        /// TargetID and rebuilds the battle markers; returns true when at least one unit got a
        /// target. Eligible means combat type, not a fort, not destroyed or routed, and either
        /// non-allied or allowed to attack by CanWeAttack.
        /// </summary>
        private bool AssignTargets()
        {
            // add a battle marker for each unit that will have an attack (melee or shoot) with target
            int i;
            int targetCnt = 0;
            Alliance curAll = Utility.mAllList.GetAllianceFromSide(curPlayer.Side);

            mBattleMarkers.Reset();
            Utility.mMduList.ClearBattleMarkers(true);

            // assign unit targets, care about both melee (high priority on unit) and shooting (mid priority on unit)
            for (i = 0; i < Utility.mMduList.GetCount(); i++) {
                MainDisplayUnit mdu = Utility.mMduList.GetItem (i);
                if ((mdu.Side == curPlayer.Side) && mdu.IsCombat() && (mdu.SubType != Unit.SType.C_FORT) && (!mdu.IsDestroyed()) && (!mdu.IsRouted()) && 
                    ((!Utility.IsUnitAllied(mdu)) || mdu.CanWeAttack())) {
                    // The highest practical opponent value is passed into the enemy search to
                    // limit which enemies qualify.
                    int practical = mdu.GetHighestPracticalOpponent (0);
                    MainDisplayUnit tgtMdu = GetClosestEnemyInRange (mdu, practical, 2, false);
                    // A unit with no enemy in range keeps whatever TargetID it had;
                    // ClearBattleMarkers(true) above runs before the loop.
                    if (tgtMdu != null) {
                        targetCnt++;
                        logger.Debug ("AssignTargets: Unit '" + mdu.Name + "' has target '" + tgtMdu.Name + "'");
                        mdu.TargetID = tgtMdu.UnitID;
                    }
                }
            }
            mBattleMarkers.AssignBattleMarkers(Utility.mMduList);
            mBattleMarkers.Logit (LogLevel.Debug, "    ", "AssignBM, targetCnt=" + targetCnt + ":");
            return targetCnt > 0;
        }

        /// <summary>
        /// Maps elapsed round time to an opaqueness from 0 to 100 that rises and falls across the
        /// round. offset is the percent of ROUND_MS elapsed: below 5 or above 95 gives 0, up to 50
        /// gives offset*2, and above 50 gives (100-offset)*2. Example with ROUND_MS 800: 200 ms
        /// gives offset 25 and opacity 50, 400 ms gives 100, 700 ms gives offset 87 and opacity 26.
        /// Times past the round, such as the backdated start, give 0.
        /// </summary>
        private int SetOpaqueByTime(int aMs) {
            // aMs ranges from 0-ROUND_MS, where 0 is beginning of round and ROUND_MS is end
            int offset = 100 * aMs / ROUND_MS;
            if ((offset < 5) || (offset > 95)) {
                return 0;
            }
            int opaque;
            if (offset <= 50) {
                opaque = (offset * 2);
            } else {
                opaque = ((100 - offset) * 2);
            }
            // Clamps the result to 0..100.
            if (opaque < 0) {
                opaque = 0;
            } else if (opaque > 100) {
                opaque = 100;
            }
            return opaque;
        }

        /// <summary>
        /// Prepares the air combat phase in the same way as StartAttackPhase, except that every
        /// side that runs combat plays the AIR_FIRE sound and the phase moves to AIR_ATTACK; a
        /// human player on an allied alliance goes to MOVEMENT_S instead.
        /// </summary>
        private void StartAirAttackPhase()
        {
            Utility.StopPhaseSound (Utility.SidePhase.INVALID);
            if (Utility.IsAlliedAlliance(Utility.mAllList.GetCurAlliance()))
            {
                // starting allied turn
                if (curPlayer.IsHumanOwned()) {
                    Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.MOVEMENT_S;
                    return;
                } else {
                    logger.Trace("StartAirAttackPhase: Playing allied fire sound");
                    Utility.StartPhaseSound(Utility.SidePhase.AIR_FIRE);
                }
            }
            else
            {
                // starting axis turn
                logger.Trace("StartAirAttackPhase: Playing axis fire sound");
                Utility.StartPhaseSound(Utility.SidePhase.AIR_FIRE);
            }
            mStringLog.Reset();
            mCombatRound = 0;
            mStartRound = DateTime.Now - new TimeSpan(0, 0, 0, ROUND_MS);
            mBattleMarkers.Reset();
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.AIR_ATTACK;
            TurnPhaseStatus();
            logger.Debug ("StartAirAttackPhase: Switching to AIR_ATTACK phase");
        }

        /// <summary>
        /// Runs air combat one round per ROUND_MS like PerformAttackUpdate, using AirAssignTargets
        /// and the unit list's air attack. When activity stops it cleans up destroyed and routed
        /// units, updates positions and moves to AIR_LANDING_S so the plane flies back.
        /// </summary>
        public void PerformAirAttackUpdate(GameTime gameTime)
        {
            TimeSpan diff = DateTime.Now - mStartRound;
            mBattleMarkers.OpaquenessValue = SetOpaqueByTime((int) diff.TotalMilliseconds);
            if (diff.TotalMilliseconds < ROUND_MS) {
                return; // not time for end of phase yet
            }
            mStringLog.Write();
            mStringLog.Reset();
            mCombatRound++;
            logger.Debug ("PerformAirAttackUpdate:1: start of Side '" + curPlayer.Side + "' combat round " + mCombatRound);
            mStartRound = DateTime.Now;
            bool phaseActivity;
            // want unit selections before loop so the marker doesn't appear in the wrong position
            phaseActivity = AirAssignTargets ();
            if (phaseActivity) {
                phaseActivity = Utility.mMduList.PerformAirAttackUpdate (gameTime, curPlayer.Side, mStringLog, mCombatRound);
            }
            if (!phaseActivity) {
                logger.Debug ("PerformAirAttackUpdate: Finished round " + mCombatRound);
                mBattleMarkers.Reset();
                Utility.mMduList.ResetRoutedDestroyedUnits();
                Utility.mMduList.SetDisplayPosition();
                Utility.mMduList.Logit(LogLevel.Debug, "", "PerformAirAttackUpdate:After " + curPlayer.Side + " move:");
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.AIR_LANDING_S;
            }
        }

        /// <summary>
        /// Counts current-side plane units that are not destroyed and whose existing TargetID
        /// resolves to a unit, then rebuilds markers; no new targets are chosen here, so the plane
        /// keeps the target set at takeoff. Returns true when at least one plane has a target.
        /// </summary>
        bool AirAssignTargets() 
        {
            // add a battle marker for each unit that will have an attack (melee or shoot) with target
            int i;
            int targetCnt = 0;
            Alliance curAll = Utility.mAllList.GetAllianceFromSide(curPlayer.Side);

            mBattleMarkers.Reset();
            // Passes false where the ground version passes true, giving a different clearing mode
            // for air combat.
            Utility.mMduList.ClearBattleMarkers(false);

            for (i = 0; i < Utility.mMduList.GetCount(); i++) {
                MainDisplayUnit mdu = Utility.mMduList.GetItem (i);
                if ((mdu.Side == curPlayer.Side) && (mdu.SubType == Unit.SType.C_PLANE) && (!mdu.IsDestroyed()) && ((!Utility.IsUnitAllied(mdu)) || mdu.CanWeAttack())) {
                    MainDisplayUnit tgtMdu = Utility.mMduList.GetUnitID (mdu.TargetID);
                    if (tgtMdu != null) {
                        targetCnt++;
                        logger.Info ("AssignTargets: Unit '" + mdu.Name + "' has target '" + tgtMdu.Name + "'");
                    }
                }
            }
            mBattleMarkers.AssignBattleMarkers(Utility.mMduList);
            mBattleMarkers.Logit (LogLevel.Debug, "    ", "AssignBM, targetCnt=" + targetCnt + ":");
            return targetCnt > 0;
        }

        /// <summary>
        /// Prepares unit movement for the current side. For each combat or convoy unit of the side
        /// it updates its can-move flag and counts units whose path ends somewhere other than their
        /// current hex; a movement sound plays only when that count is above zero. It then clears
        /// the player's messages, recomputes supply state, enters MOVEMENT, places waypoints and
        /// queues moving units as delayed procedures.
        /// </summary>
        private void StartMovementPhase(GameTime gameTime)
        {
            logger.Warn("StartMovementPhase:1: ########### " + curPlayer.Side + " ###########");
            SetHelpLine1 ("");
            SetHelpLine2 ("");

            int effTarg = 0;
            for (int i = 0; i < Utility.mMduList.GetCount(); i++) {
                MainDisplayUnit mdu = Utility.mMduList.GetItem (i);
                if (mdu.IsCombat() || (mdu.Type == Unit.UType.CONVOY)) {
                    if (mdu.Side == curPlayer.Side) {
                        Hex curHex;
                        IntPoint curRC;
                        Hex nextHex;
                        IntPoint nextRC;

                        mdu.GetCurrentNextHex (out curHex, out curRC, out nextHex, out nextRC);
                        bool eeh;
                        mdu.SetCanMoveFlag (curHex, nextHex, out eeh);
                        logger.Info ("StartMovementPhase: Un #" + mdu.UnitID + " (" + mdu.Name + ") - CanMove=" + mdu.CanMove);

                        // Units with no resolvable destination are skipped and do not count toward
                        // effTarg.
                        IntPoint lastRC = mdu.DestPathValue.GetLastCoordinate (Utility.mMduList);
                        if (lastRC == null) {
                            logger.Info ("StartMovementPhase: No dest for Unit '" + mdu.Name + "', skipping");
                            continue;
                        }
                        if (!IntPoint.IsEqual (lastRC, mdu.CurrentRC)) {
                            effTarg++;
                        }
                    }
                }
            }

            Utility.StopPhaseSound (Utility.SidePhase.INVALID);
            if (effTarg > 0) {
                if (Utility.IsAlliedAlliance(Utility.mAllList.GetCurAlliance())) {
                    if (curPlayer.IsHumanOwned()) {
                        Utility.StartPhaseSound (Utility.SidePhase.TRANSPORT_MOVE);
                    } else {
                        Utility.StartPhaseSound (Utility.SidePhase.ALLIED_MOVE);
                    }
                } else {
                    Utility.StartPhaseSound (Utility.SidePhase.AXIS_MOVE);
                }
            }

            curPlayer.MessageL.Clear();
            Utility.mMduList.DetermineSupplyMoveFight();
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.MOVEMENT;
            TurnPhaseStatus();
            mStringLog.Reset();
            Utility.mMduList.PositionWayPoints(curPlayer.Side);
            Utility.mMduList.LoadMovingUnits (curPlayer.Side, mDelayedProcs);
            // Darkness restarts with the game time only on the YELLOW side; other sides pass null.
            Utility.mDarkness.Restart (((curPlayer.Side == Player.SideColor.YELLOW) ? gameTime : null), (int) Utility.mWorkingValues.WeatherValue);
        }

        /// <summary>
        /// Runs while moves are animating: redraws the darkened map when the darkness timer steps,
        /// and returns early while any MOVE_UNIT delayed procedure remains. Once none remain it
        /// updates visibility, positions, destinations and objective counts, moves to FINISH and
        /// restarts darkness with no game time.
        /// </summary>
        public void PerformMoveUpdate(GameTime gameTime)
        {
            // we want a continuous loop of move, attack, move, attack
            bool procActive = false;
            // possibly change map darkness based on night timer
            if (Utility.mDarkness.CheckIncrement(gameTime)) 
            {
                OwnerDarkenedMap ();
            }
            foreach (DelayedProcItem proc in mDelayedProcs) {
                if (proc.TypeValue == DelayedProcItem.PROC_TYPE.MOVE_UNIT) {
                    procActive = true;
                    break;
                }
            }
            if (procActive) {
                return;
            }
            logger.Warn ("PerformMoveUpdate: end of move phase *** Side=" + curPlayer.Side + " *** ");
            Utility.mMduList.SetVisibility();
            Utility.mMduList.SetDisplayPosition();
            Utility.mMduList.UpdateDestination(Utility.mHBrd);
            Utility.mMduList.Logit(LogLevel.Debug, "", "PerformMoveUpdate:After " + curPlayer.Side + " move:");
            Utility.mMduList.SetObjectiveCounts (Utility.mWorkingValues);
            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.FINISH;
            Utility.mDarkness.Restart(null, (int) Utility.mWorkingValues.WeatherValue);
        }

        /// <summary>
        /// Starts an air strike for the WHITE side. It falls back to ATTACK_S with a status update
        /// when it is not WHITE's turn, when Utility.AirCombatRounds returns less than 1, when
        /// there is no target, or when the strongest RED unit has combat power below 90. Otherwise
        /// it creates a temporary "Air Strike" plane unit with ID 12345 flying from column
        /// MAX_STAR_DIST on row 0 to one row above the target, and enters AIR_MOVEMENT1.
        /// </summary>
        private void StartAirTakeoffPhase() {
            int combatRounds = Utility.AirCombatRounds ();
            logger.Info ("StartAirTakeoffPhase:1: ##########");
            SetHelpLine1 ("");
            SetHelpLine2 ("");
            if (curPlayer.Side != Player.SideColor.WHITE) {
                logger.Info ("StartAirTakeoffPhase:2: returning because not Allied turn");
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK_S;
                TurnPhaseStatus();
                return;
            }
            if (combatRounds < 1) {
                ErrorBeep ("No air strike possible");
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK_S;
                TurnPhaseStatus();
                return;
            }
            Utility.mMduList.SetVisibility ();
            MainDisplayUnit tgtMdu = GetAirTarget ();
            if (tgtMdu == null) {
                ErrorBeep ("Air strike cancelled due to lack of target.");
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK_S;
                TurnPhaseStatus();
                return;
            }
            int combatPower = tgtMdu.GetCombatPower ();
            if (combatPower < 90) {
                ErrorBeep ("Air strike cancelled due to lack of worthwhile target.");
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK_S;
                TurnPhaseStatus();
                return;
            }
            // create plane mdu
            HexList hl = new HexList ();
            // first start at edge of map
            hl.AddItem (new HexItem ( 0, MainScreen.MAX_STAR_DIST));
            // next add target destination
            hl.AddItem (new HexItem (tgtMdu.CurrentRC.Y-1, tgtMdu.CurrentRC.X));
            DestPath dp = new DestPath (new WaypointList(), hl);

            // The plane's ammunition squadron size equals the number of air combat rounds.
            SquadronList needSupList = new SquadronList();
            needSupList.AddItem (new Squadron(50, 50, "Tank Platoon", Player.SideColor.WHITE, 12346));
            SquadronList supList = new SquadronList();
            needSupList.AddItem (new Squadron (500, 500, "Fuel", Player.SideColor.WHITE, 12347));
            needSupList.AddItem (new Squadron(combatRounds, combatRounds, "Ammunition", Player.SideColor.WHITE, 12348));

            // The name "Air Strike" and ID 12345 must stay as they are: StartAirLandingPhase finds
            // the plane by name and PerformAirMoveUpdate removes it by ID.
            MainDisplayUnit mdu = new MainDisplayUnit (Unit.UType.COMBAT, Unit.SType.C_PLANE, Unit.SType.C_PLANE,
                new IntPoint(MAX_STAR_DIST, 0), dp, 12345, Player.SideColor.WHITE, "Air Strike", "USAAF",
                supList, needSupList, true, false, 0, 0, 999, new Vector2(), new Vector2(), 0, false);
            mdu.TargetID = tgtMdu.UnitID;

            mdu.SetDisplayPosition ();
            // Destination screen point is the same hex one row above the target, centered; the
            // heading adds a quarter turn to the angle from the plane's position to it.
            mdu.DestDispPos = Utility.BoardToScreenPosCentered (new IntPoint (tgtMdu.CurrentRC.X, tgtMdu.CurrentRC.Y - 1));
            Utility.mAirplaneAngle = Utility.Angle (mdu.DispPos.X, mdu.DispPos.Y, mdu.DestDispPos.X, mdu.DestDispPos.Y) + Math.PI / 2;
            Utility.mMduList.AddItem (mdu);

            Utility.StopPhaseSound (Utility.SidePhase.INVALID);
            Utility.StartPhaseSound (Utility.SidePhase.AIR_MOVE);
            logger.Info ("StartAirTakeoffPhase: Side=" + curPlayer.Side);

            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.AIR_MOVEMENT1;
            TurnPhaseStatus();
            mStringLog.Reset();
        }

        /// <summary>
        /// Returns the strongest RED unit from the unit list, or null when none is found.
        /// </summary>
        private MainDisplayUnit GetAirTarget() {
            MainDisplayUnit mdu;
            mdu = Utility.mMduList.GetStrongestUnit (Player.SideColor.RED, false);
            return mdu;
        }

        /// <summary>
        /// Turns the air strike around: it swaps the two hexes of the plane's path so the plane
        /// flies from the target hex back to its starting hex, resets the path index, re-enables
        /// movement, aims the plane at the new destination and enters AIR_MOVEMENT2. If the plane
        /// is missing it logs an error and falls back to ATTACK_S.
        /// </summary>
        private void StartAirLandingPhase()
        {
            logger.Info("StartAirLandingPhase:1: ##########");
            SetHelpLine1 ("");
            SetHelpLine2 ("");
            MainDisplayUnit mdu = Utility.mMduList.GetUnitName ("Air Strike");
            if (mdu == null) {
                logger.Error ("StartAirLandingPhase: Can't find our airstrike. Changing to attack phase");
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK_S;
                TurnPhaseStatus();
                return;
            }
            HexItem curHi = mdu.DestPathValue.HexListValue.GetItem (0);
            HexItem nextHi = mdu.DestPathValue.HexListValue.GetItem (1);
            // A copy is taken first because curHi is overwritten before nextHi is set from the old
            // values.
            HexItem tmpHi = new HexItem (curHi);
            curHi.Set (nextHi);
            nextHi.Set (tmpHi);

            mdu.DestPathValue.HexListValue.CurIdx = 0;
            mdu.CanMove = true;
            mdu.SetDisplayPosition ();
            mdu.DestDispPos = Utility.BoardToScreenPosCentered (new IntPoint (nextHi.C, nextHi.R));
            Utility.mAirplaneAngle = Utility.Angle (mdu.DispPos.X, mdu.DispPos.Y, mdu.DestDispPos.X, mdu.DestDispPos.Y) + Math.PI / 2;
            Utility.StopPhaseSound (Utility.SidePhase.INVALID);
            Utility.StartPhaseSound (Utility.SidePhase.AIR_MOVE);
            logger.Info ("StartAirLandingPhase: Side=" + curPlayer.Side);

            Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.AIR_MOVEMENT2;
            TurnPhaseStatus();
            mStringLog.Reset();
        }

        /// <summary>
        /// Moves the plane each tick until the unit list reports no activity. At the end of
        /// AIR_MOVEMENT1 it moves to AIR_ATTACK_S; at the end of AIR_MOVEMENT2 it removes the plane
        /// by ID 12345 and moves to ATTACK_S.
        /// </summary>
        public void PerformAirMoveUpdate(GameTime gameTime)
        {
            bool phaseActivity;
            phaseActivity = Utility.mMduList.PerformAirMoveUpdate (gameTime, curPlayer.Side, mStringLog);
            if (!phaseActivity) {
                mStringLog.Write ();
                logger.Info ("PerformAirMoveUpdate: CurrentPhase=" + Utility.mWorkingValues.TurnPhaseValue);
                if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.AIR_MOVEMENT1) {
                    // just returning from over water
                    Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.AIR_ATTACK_S;
                    return;
                }
                // landing phase complete, remove airstrike unit
                logger.Info ("PerformAirMoveUpdate:3: Removing unit 12345 (air strike)");
                Utility.mMduList.RemoveId (12345);
                Utility.mWorkingValues.TurnPhaseValue = WorkingValues.TurnPhase.ATTACK_S;
            }
        }

        /// <summary>
        /// Upgrades the selected depot with the engineer: after validation it starts a blink
        /// animation on the unit and queues an UPGRADE_DEPOT delayed procedure linked to that
        /// animation's ID, then marks the engineer used and disables build and downgrade for the
        /// turn.
        /// </summary>
        public void BuildSite()
        {
            logger.Info ("BuildSite:1:");
            MainDisplayUnit curMdu;
            if ((curMdu = ValidateBuildSite(false)) == null) {
                return;
            }
            AnimEventItem animEI = new AnimEventItem(AnimEventItem.AnimType.BLINK_UNIT, 300, 10, null);
            animEI.LoadUnit ("constructstrip", curMdu);
            animEI.Logit(LogLevel.Info, "", "BuildSite: depot:");
            mAnimEvents.AddItem (animEI);
            List<int> animL = new List<int> ();
            animL.Add (animEI.IdValue);
            DelayedProcItem procDI = new DelayedProcItem (DelayedProcItem.GetNextId(), DelayedProcItem.PROC_TYPE.UPGRADE_DEPOT,
                animL, false, curMdu.UnitID, 0, 0, "", "", false, DateTime.Now);
            procDI.Logit(LogLevel.Info, "", "BuildSite: delayed:");
            mDelayedProcs.AddItem (procDI);
            Utility.mBuildSound.Play();
            Utility.mWorkingValues.EngineerUsed = true;
            Utility.mMenuBar.MakeCommandActive ("build", false);
            Utility.mMenuBar.MakeCommandActive ("downgrade", false);
        }

        /// <summary>
        /// Same flow as BuildSite but queues DOWN_DEPOT and validates as a downgrade; on a failed
        /// validation it also plays the error sound itself.
        /// </summary>
        public void DowngradeSite()
        {
            logger.Info ("DowngradeSite:1:");
            MainDisplayUnit curMdu;
            if ((curMdu = ValidateBuildSite(true)) == null) {
                Utility.mErrorSound.Play ();
                return;
            }
            AnimEventItem animEI = new AnimEventItem(AnimEventItem.AnimType.BLINK_UNIT, 300, 10, null);
            animEI.LoadUnit ("constructstrip", curMdu);
            animEI.Logit(LogLevel.Info, "", "DowngradeSite: depot:");
            mAnimEvents.AddItem (animEI);
            List<int> animL = new List<int> ();
            animL.Add (animEI.IdValue);

            DelayedProcItem procDI = new DelayedProcItem (DelayedProcItem.GetNextId(), DelayedProcItem.PROC_TYPE.DOWN_DEPOT,
                animL, false, curMdu.UnitID, 0, 0, "", "", false, DateTime.Now);
            procDI.Logit(LogLevel.Info, "", "DowngradeSite: delayed:");
            mDelayedProcs.AddItem (procDI);
            Utility.mBuildSound.Play();
            Utility.mWorkingValues.EngineerUsed = true;
            Utility.mMenuBar.MakeCommandActive ("build", false);
            Utility.mMenuBar.MakeCommandActive ("downgrade", false);
        }

        /// <summary>
        /// Returns the selected depot if an engineer action is allowed on it, otherwise shows an
        /// error and returns null. Checks run in order: engineer still unused, a unit selected, the
        /// unit is a depot other than D_LOC, source limit for upgrading D_DEPOT, YELLOW ownership,
        /// then the floor or ceiling for the change.
        /// </summary>
        private MainDisplayUnit ValidateBuildSite(bool aIsDowngrade) {
            if ((Utility.mWorkingValues == null) || Utility.mWorkingValues.EngineerUsed) {
                ErrorBeep ("Engineer already used this turn");
                return null;
            }
            if (Utility.mMduList.CurIdx < 0) {
                ErrorBeep ("No unit is selected");
                return null;
            }
            MainDisplayUnit mdu = null;
            mdu = Utility.mMduList.GetItem(Utility.mMduList.CurIdx);
            if ((mdu == null) || (mdu.Type != Unit.UType.DEPOT) || (mdu.SubType == Unit.SType.D_LOC)) {
                ErrorBeep ("Not a buildable unit");
                return null;
            }
            if (!aIsDowngrade && (mdu.SubType == Unit.SType.D_DEPOT)) {
                // Upgrading a D_DEPOT is refused once YELLOW already has MaxSupplySources supply
                // sources; example, with a maximum of 4 and 4 sources the request fails.
                int supSourceCount = Utility.mMduList.GetSupplySourceCount(Player.SideColor.YELLOW);
                if (supSourceCount >= Utility.mWorkingValues.MaxSupplySources) {
                    ErrorBeep ("Can't have more than " + supSourceCount + " sources at a time");
                    logger.Info("ValidateBuildSite: sources " + supSourceCount + " >= max " + Utility.mWorkingValues.MaxSupplySources);
                    return null;
                }
            }
            if (mdu.Side != Player.SideColor.YELLOW) {
                ErrorBeep ("Not owned by transport command");
                return null;
            }
            if (aIsDowngrade) {
                if (mdu.SubType == Unit.SType.D_DEPOT) {
                    ErrorBeep(mdu.Name + " cannot be downgraded further");
                    return null;
                }
            } else if ((mdu.SubType == Unit.SType.D_COMPLEX) || (mdu.SubType >= mdu.MaxSubType)) {
                ErrorBeep(mdu.Name + " cannot be upgraded further");
                return null;
            }
            logger.Info ("ValidateBuildSite: returning unit '" + mdu.Name + "'");
            return mdu;
        }
        #endregion

        #region Mouse/keyboard input methods
        /// <summary>
        /// Finds the surface under the mouse, trying the base screen surfaces first, then the map
        /// viewport, then the sidebar. When none matches both outputs are -1 and null is returned.
        /// </summary>
        public override SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
        {
            SurfaceItem curArea;
            curArea = base.GetMouseArea(aMouseState, out newX, out newY);
            if (curArea != null)
            {
                return curArea;
            }
            curArea = Utility.mMainScreen.GetViewPortArea(out newX, out newY);
            if (curArea != null)
            {
                return curArea;
            }
            curArea = CheckMouseInSidebar(aMouseState, out newX, out newY);
            if (curArea != null)
            {
                return curArea;
            }
            newX = -1;
            newY = -1;
            return null;
        }

        /// <summary>
        /// Hit-tests the ident sidebar only when it is the shown sidebar; the sidebar reports a
        /// miss by setting newX to -1.
        /// </summary>
        private SurfaceItem CheckMouseInSidebar(MouseState aMouseState, out int newX, out int newY)
        {
            switch (mSidebarType)
            {
                case SidebarType.IDENT_UNIT:
                    mIdentUnitSidebar.GetMouseArea(aMouseState, out newX, out newY);
                    if (newX == -1)
                    {
                        return null;
                    }
                    return mIdentUnitSurface;
                default:
                    newX = -1;
                    newY = -1;
                    return null;
            }
        }

        /// <summary>
        /// Lets the base screen clear its state, then clears hover state on the ident sidebar when
        /// that was the area; the viewport and convoy surfaces need nothing more.
        /// </summary>
        public override void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (aCurrentArea == null)
            {
                return;
            }
            base.ClearExisting(aCurrentArea, aCurrentX, aCurrentY);
            string curAreaName = aCurrentArea.NameValue;
            if (curAreaName == VIEWPORT_SURFACE)
            {
                return;
            }
            if (curAreaName == IDENTUNIT_SURFACE)
            {
                mIdentUnitSidebar.ClearExisting(aCurrentX, aCurrentY);
                return;
            }
            if (curAreaName == SETUPCONVOY_SURFACE)
            {
                return;
            }
        }

        /// <summary>
        /// Handles mouse movement: over the viewport it shows help for the hovered hex, over the
        /// ident sidebar it forwards the position.
        /// </summary>
        public override void NewMouseLoc(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (aCurrentArea == null)
            {
                return;
            }
            base.NewMouseLoc(aCurrentArea, aCurrentX, aCurrentY);
            string curAreaName = aCurrentArea.NameValue;
            if (curAreaName == VIEWPORT_SURFACE)
            {
                HelpForNearest(aCurrentX, aCurrentY);
                return;
            }
            if (curAreaName == IDENTUNIT_SURFACE)
            {
                mIdentUnitSidebar.NewMouseLoc(aCurrentX, aCurrentY);
                return;
            }
            if (curAreaName == SETUPCONVOY_SURFACE)
            {
                return;
            }
        }

        /// <summary>
        /// Converts the screen point to a board hex, trims the units there to at most two with
        /// AdjustHelpDown, and shows the resulting help line; an empty list is used when no units
        /// are found.
        /// </summary>
        public void HelpForNearest(int aCurrentX, int aCurrentY)
        {
            IntPoint boardRC = Utility.ScreenToBoardPos(new Vector2(aCurrentX, aCurrentY));
            MainDisplayUnitList unitsHere = Utility.mMduList.GetUnitsAt(boardRC.X, boardRC.Y);
            if (unitsHere == null)
            {
                unitsHere = new MainDisplayUnitList();
            }
            AdjustHelpDown(unitsHere);
            string help = unitsHere.GetHelpLine(boardRC.X, boardRC.Y);
            SetHelpLine1(help);
        }

        /// <summary>
        /// Replaces the list contents with at most two visible units, in place. Units count as
        /// visible when IsVisible is set or debug view is on. Mixed stacks keep the first of each
        /// of two kinds, preferring combat plus depot, then combat plus convoy, then depot plus
        /// convoy; a single kind keeps its first two. Example: three combat units and one depot
        /// keep the first combat unit and the depot. With no visible units the list ends up empty.
        /// </summary>
        private void AdjustHelpDown(MainDisplayUnitList unitsHere)
        {
            if ((unitsHere == null) || (unitsHere.GetCount() < 1))
            {
                return;
            }
            unitsHere.Logit(LogLevel.Trace, "", "AdjustHelpDown: start:");
            MainDisplayUnitList combatUnits = new MainDisplayUnitList();
            MainDisplayUnitList depotUnits = new MainDisplayUnitList();
            MainDisplayUnitList convoyUnits = new MainDisplayUnitList();

            MainDisplayUnitList visUnits = new MainDisplayUnitList();
            for (int i = 0; i < unitsHere.GetCount(); i++)
            {
                MainDisplayUnit curMdu = unitsHere.GetItem(i);
                if (curMdu.IsVisible || Utility.mDebugView)
                {
                    visUnits.AddItem(curMdu);
                }
            }
            for (int i = 0; i < visUnits.GetCount(); i++)
            {
                MainDisplayUnit curMdu = visUnits.GetItem(i);
                if (curMdu.IsCombat())
                {
                    combatUnits.AddItem(curMdu);
                }
                else if (curMdu.Type == Unit.UType.DEPOT)
                {
                    depotUnits.AddItem(curMdu);
                }
                else if (curMdu.Type == Unit.UType.CONVOY)
                {
                    convoyUnits.AddItem(curMdu);
                }
            }
            visUnits.Reset();
            bool combatAtPos = (combatUnits.GetCount() > 0);
            bool depotAtPos = (depotUnits.GetCount() > 0);
            bool convoyAtPos = (convoyUnits.GetCount() > 0);
            if (combatAtPos && depotAtPos)
            {
                // add one depot and one combat
                visUnits.AddItem(combatUnits.GetItem(0));
                visUnits.AddItem(depotUnits.GetItem(0));
            }
            else if (combatAtPos && convoyAtPos)
            {
                // add one combat and one convoy
                visUnits.AddItem(combatUnits.GetItem(0));
                visUnits.AddItem(convoyUnits.GetItem(0));
            }
            else if (depotAtPos && convoyAtPos)
            {
                // add one depot and one convoy
                visUnits.AddItem(depotUnits.GetItem(0));
                visUnits.AddItem(convoyUnits.GetItem(0));
            }
            else if (combatAtPos)
            {
                visUnits.AddItem(combatUnits.GetItem(0));
                if (combatUnits.GetCount() > 1)
                {
                    visUnits.AddItem(combatUnits.GetItem(1));
                }
            }
            else if (depotAtPos)
            {
                visUnits.AddItem(depotUnits.GetItem(0));
                if (depotUnits.GetCount() > 1)
                {
                    visUnits.AddItem(depotUnits.GetItem(1));
                }
            }
            else if (convoyAtPos)
            {
                visUnits.AddItem(convoyUnits.GetItem(0));
                if (convoyUnits.GetCount() > 1)
                {
                    visUnits.AddItem(convoyUnits.GetItem(1));
                }
            }
            unitsHere.Set(visUnits);
        }

        /// <summary>
        /// Clears the priority status message on every click, then routes the click by surface name
        /// to the viewport or the ident sidebar.
        /// </summary>
        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY, Utility.MousePressState aMps)
        {
            logger.Info("HandleMouseClick: mCurrentArea=" + Utility.mCurrentArea);
            SetDisplayStatus ("", "clear");
            if (aCurrentArea == null)
            {
                return;
            }
            string curAreaName = aCurrentArea.NameValue;
            if (curAreaName == VIEWPORT_SURFACE)
            {
                MouseClickViewPort(aCurrentX, aCurrentY, aMps);
                return;
            }
            if (curAreaName == IDENTUNIT_SURFACE)
            {
                IdentUnitSidebarClick(aCurrentX, aCurrentY);
                return;
            }
            if (curAreaName == SETUPCONVOY_SURFACE)
            {
                return;
            }
        }

        /// <summary>
        /// Acts only on the sidebar's FIRE_CLICK result (-2) as listed in the comment below: the
        /// selected unit gets depot or convoy orders depending on its type; other results are
        /// ignored.
        /// </summary>
        private void IdentUnitSidebarClick(int aCurrentX, int aCurrentY)
        {
            int retval = mIdentUnitSidebar.MouseClick(aCurrentX, aCurrentY);
            // return meanings -2=FIRE_CLICK, -3 = MOVE_CLICK, -4=DBL, -5=ERROR >=0 idx of unit with fleet
            if (retval == -2)
            {
                MainDisplayUnit mdu = Utility.mMduList.GetItem(Utility.mMduList.CurIdx);
                if (mdu == null)
                {
                    logger.Info("IdentUnitSidebarClick: Can't find unit at CurIdx=" + Utility.mMduList.CurIdx);
                    return;
                }
                if (mdu.Type == Unit.UType.DEPOT)
                {
                    DepotOrders(mdu);
                }
                else if (mdu.Type == Unit.UType.CONVOY)
                {
                    ConvoyOrders(mdu);
                }
                return;
            }
        }

        /// <summary>
        /// Gives the depot a fresh path built from its hex to the sidebar's proposed destination,
        /// using the truck convoy movement rate. The last waypoint's unit becomes the target, and
        /// the orders screen opens for the depot and that unit. Failure to build the path or to
        /// find the unit shows an error.
        /// </summary>
        private void DepotOrders(MainDisplayUnit aFromMdu)
        {
            aFromMdu.DestPathValue = new DestPath();
            if (!aFromMdu.DestPathValue.BuildHexlistFromDestination(aFromMdu.CurrentRC, mIdentUnitSidebar.ProposedDest,
                Utility.mHBrd, Utility.mMduList, aFromMdu.Name, Unit.GetMovementRate (0, Unit.UType.CONVOY, Unit.SType.V_TRUCK))) {
                ErrorBeep ("Can't build hex list destination!");
                logger.Info("DepotOrders: Can't BuildHexlistFromDestination at destination " + mIdentUnitSidebar.ProposedDest);
                return;
            }
            WaypointItem wp = aFromMdu.DestPathValue.GetLastWaypoint ();
            int toPosition = Utility.mMduList.FindUnitID (wp.UnitId);
            if (toPosition < 0) {
                ErrorBeep ("Can't find destination!");
                logger.Info("DepotOrders: Can't find unit at destination " + aFromMdu.DestPathValue);
                return;
            }
            MainDisplayUnit tgtMdu = Utility.mMduList.GetItem (toPosition);
            Utility.mCurrentScreen = Utility.GameScreen.ORDERS;
            Utility.mOrderScreen.EnterScreen (aFromMdu, tgtMdu, Utility.mMduList);
        }

        /// <summary>
        /// Resolves the convoy's last waypoint to a board point, finds the nearest unit to it with
        /// the value 10 passed to FindNearestUnit, and opens the orders screen with that unit as
        /// target.
        /// </summary>
        private void ConvoyOrders(MainDisplayUnit aFromMdu)
        {
            IntPoint concreteXY = aFromMdu.DestPathValue.GetLastWaypoint().ResolveLocation(Utility.mMduList);
            if (concreteXY == null)
            {
                ErrorBeep("Can't find destination!");
                return;
            }
            int mXLoc = concreteXY.X, mYLoc = concreteXY.Y;
            int toPosition;
            toPosition = Utility.mMduList.FindNearestUnit(false, mXLoc, mYLoc, 10);

            if (toPosition < 0)
            {
                ErrorBeep("Can't find destination!");
                logger.Info("ConvoyOrders: Can't find unit at destination " + aFromMdu.DestPathValue);
                return;
            }

            MainDisplayUnit tgtMdu = Utility.mMduList.GetItem(toPosition);

            Utility.mCurrentScreen = Utility.GameScreen.ORDERS;
            Utility.mOrderScreen.EnterScreen(aFromMdu, tgtMdu, Utility.mMduList);
        }

        /// <summary>
        /// Drops the unit selection, hides the unit sidebar and clears the priority status.
        /// </summary>
        public void ClearSelections()
        {
            if (Utility.mMduList != null)
            {
                Utility.mMduList.ClearUnitSelect();
            }
            mSidebarType = SidebarType.INVALID;
            SetDisplayStatus("", "clear");
        }

        /// <summary>
        /// Handles a click on the map. With no unit found at the clicked hex, a left click
        /// recenters the view and any other click goes to OpenAreaRightClick. With units present,
        /// SelectClickScreen lists the candidates: none plays the error sound, one is clicked
        /// directly, and more than one opens the selection screen.
        /// </summary>
        public void MouseClickViewPort(int aCurrentX, int aCurrentY, Utility.MousePressState aMps)
        {
            IntPoint boardPos = Utility.ScreenToBoardPos(new Vector2(aCurrentX, aCurrentY));
            int terrainCost;
            // The terrain value is only gathered for the log line; -1 marks a point off the board
            // or a missing hex.
            if (boardPos.X >= 0) {
                Hex h = Utility.mHBrd.GetHex (boardPos.Y, boardPos.X);
                terrainCost = (h != null) ? h.terrain : -1;
            } else {
                terrainCost = -1;
            }
            logger.Debug("MouseClickViewPort:1: aCurrentX=" + aCurrentX + ", aCurrentY=" + aCurrentY + ", boardPos=" + boardPos + ", terraincost=" 
                + terrainCost + ", aMps=" + aMps);
            int unitIdx = Utility.mMduList.FindNearestUnit(false, boardPos.X, boardPos.Y, 0);
            logger.Trace("MouseClickViewPort:2: After find, unitIdx=" + unitIdx);
            if (unitIdx < 0) {
                if (aMps == Utility.MousePressState.LEFT_DOWN) {
                    OpenAreaLeftClick(boardPos);
                } else {
                    OpenAreaRightClick(boardPos);
                }
                return;
            }
            List<MainDisplayUnit> pl = SelectClickScreen.CreatePossibleUnits(boardPos, Utility.mMduList);
            if (pl.Count < 1) {
                logger.Info("MouseClickViewPort: no unit within range");
                Utility.mErrorSound.Play();
                return;
            } else if (pl.Count == 1) {
                // With a single candidate the index found above is used, not the list entry.
                MouseClickUnit (unitIdx, aMps);
                return;
            }
            Utility.mCurrentScreen = Utility.GameScreen.SELECTCLICK;
            logger.Info("MouseClickViewPort: unitIdx=" + unitIdx + ", CurIdx=" + Utility.mMduList.CurIdx);
            Utility.mSelectClickScreen.EnterScreen(boardPos, pl, aMps);
        }

        /// <summary>
        /// Entry point for callers holding a unit rather than an index, such as the selection
        /// screen; it maps the unit ID to its list index and plays the error sound when the ID is
        /// no longer present.
        /// </summary>
        public void MouseClickUnit(MainDisplayUnit aMdu, Utility.MousePressState aMps) {
            int unitIdx = Utility.mMduList.FindUnitID (aMdu.UnitID);
            logger.Info ("MouseClickUnit:1: FindID(" + aMdu.UnitID + ") returned fIdx=" + unitIdx);
            if (unitIdx < 0) {
                logger.Info("MouseClickUnit: Can't find UnitId=" + aMdu.UnitID);
                Utility.mErrorSound.Play ();
                return;
            }
            MouseClickUnit (unitIdx, aMps);
        }

        /// <summary>
        /// A left click goes to selection handling. Any other press treats the clicked unit as a
        /// delivery target for the selected unit: the selected unit must be able to create a
        /// convoy, the clicked unit must accept deliveries and be allied. When those pass and the
        /// ident sidebar is showing, the clicked unit is loaded into the sidebar as the proposed
        /// waypoint.
        /// </summary>
        private void MouseClickUnit(int aUnitIdx, Utility.MousePressState aMps)
        {
            MainDisplayUnit tgtMdu = Utility.mMduList.GetItem(aUnitIdx);

            if (aMps == Utility.MousePressState.LEFT_DOWN)
            {
                MouseUnitLeftClick(aUnitIdx, aMps);
                return;
            }
            MainDisplayUnit mdu = null;
            if (Utility.mMduList.CurIdx < 0) {
                ErrorBeep ("No unit selected");
                return;
            }
            mdu = Utility.mMduList.GetItem(Utility.mMduList.CurIdx);
            if (!mdu.CanIssueConvoy ()) {
                ErrorBeep ("That unit cannot create a convoy");
                return;
            }
            if (!tgtMdu.CanDeliverTo ()) {
                ErrorBeep ("That cannot be a delivery destination");
                return;
            }
            if (!Utility.IsUnitAllied(tgtMdu)) {
                ErrorBeep ("Can't deliver to the enemy");
                return;
            }

            if (mSidebarType == SidebarType.IDENT_UNIT)
            {
                WaypointItem wp = new WaypointItem(Utility.mMduList, tgtMdu.UnitID);
                mIdentUnitSidebar.SetBarValues(mdu, wp);
            }
        }

        /// <summary>
        /// A right click on empty ground never sets a destination; with a unit selected it only
        /// logs and plays the error sound.
        /// </summary>
        private void OpenAreaRightClick(IntPoint boardPos) 
        {
            logger.Info("OpenAreaRightClick:1: mapPos=" + boardPos + ", CurIdx=" + Utility.mMduList.CurIdx);
            if (Utility.mMduList.CurIdx < 0) {
                return;
            }
            MainDisplayUnit mdu = Utility.mMduList.GetItem (Utility.mMduList.CurIdx);
            logger.Info("OpenAreaRightClick:2: mdu.Name=" + mdu.Name + ", DestPos=" + mdu.DestPathValue);
            if (mdu.IsCombat()) {
                // don't set destination as it is too easy to have units moving at once
            }
            Utility.mErrorSound.Play();
        }

        /// <summary>
        /// Recenters the view on the clicked hex after clearing selection. The top-left map corner
        /// is the click point minus half the view size in map pixels, clamped to 0 and to the map
        /// texture size, then snapped to an even column and the matching row. Example: a click at
        /// map x 50 with a 400-pixel-wide view gives -150, clamped to 0.
        /// </summary>
        private void OpenAreaLeftClick(IntPoint boardPos) 
        {
            ClearSelections();
            int mapViewW = (int) (Utility.mViewArea.Width * Utility.GetZoomScale(true));
            int mapViewH = (int)(Utility.mViewArea.Height * Utility.GetZoomScale(true));
            IntPoint mapP = Utility.BoardToMapPos(boardPos);
            int mapXLoc = mapP.X, mapYLoc = mapP.Y;

            int mapUpX = mapXLoc - mapViewW / 2;
            int mapUpY = mapYLoc - mapViewH / 2;

            if (mapUpX < 0)
            {
                mapUpX = 0;
            }
            if (mapUpY < 0)
            {
                mapUpY = 0;
            }
            Texture2D mapTx = Utility.mTextureList.GetTexture2D (Utility.mScenarioList.GetCurScenario ().Parameters.Map);
            if (mapUpX + mapViewW > mapTx.Width)
            {
                mapUpX = mapTx.Width - mapViewW;
                if (mapUpX < 0)
                {
                    mapUpX = 0;
                }
            }
            if (mapUpY + mapViewH > mapTx.Height)
            {
                mapUpY = mapTx.Height - mapViewH;
                if (mapUpY < 0)
                {
                    mapUpY = 0;
                }
            }
            int boardCol = Hexbrd.XToCol(mapUpX);
            // The column is forced even so the view origin always starts on an even hex column.
            if ((boardCol % 2) == 1)
            {
                boardCol--;
            }
            int boardRow = Hexbrd.YToRow(mapUpY, mapUpX);
            mapUpX = Hexbrd.ColToX(boardCol);
            mapUpY = Hexbrd.RowToY(boardRow, boardCol);
            Utility.mWorkingValues.MapPos = new Vector2(mapUpX, mapUpY);

            logger.Trace("OpenAreaLeftClick:3: new WV.MapPos=" + Utility.mWorkingValues.MapPos);
            UpdateUnitZoom ();
            Utility.mHBrd.ClearInPath();
        }

        /// <summary>
        /// Left click on a unit. Clicking the selected unit again deselects it and clears path
        /// highlights. Clicking another unit selects it, clears other path highlights unless all
        /// paths are shown, computes turns to arrive when it is moving, colors its path and opens
        /// the ident sidebar.
        /// </summary>
        private void MouseUnitLeftClick(int unitIdx, Utility.MousePressState aMps)
        {
            MainDisplayUnit mdu = Utility.mMduList.GetItem(unitIdx);
            logger.Info("MouseUnitLeftClick:1: unitIdx=" + unitIdx + ", Name=" + mdu.Name + ", CurIdx=" + Utility.mMduList.CurIdx);
            mdu.Logit(LogLevel.Debug, "  ", "MainScreen.MouseUnitLeftClick:");

            if (unitIdx == Utility.mMduList.CurIdx)
            {
                logger.Trace("MouseUnitLeftClick:2: same unit");
                if (aMps == Utility.MousePressState.RIGHT_DOWN)
                {
                    if (mSidebarType == SidebarType.IDENT_UNIT) {
                        mIdentUnitSidebar.SetBarValues(mdu, mdu.DestPathValue.GetLastWaypoint());
                    }
                    return;
                }
                else
                {
                    Utility.mMduList.ClearUnitSelect();
                    Utility.mHBrd.ClearInPath();
                    mSidebarType = SidebarType.INVALID;
                    return;
                }
            }
            else
            {
                logger.Info("MouseUnitLeftClick:3: another unit, ShowAllPaths=" + Utility.mShowAllPaths + ", mdu.UnitID='" + mdu.UnitID + "'");
                Utility.mMduList.SetUnitSelect(mdu.UnitID);
                if (!Utility.mShowAllPaths)
                {
                    Utility.mHBrd.ClearInPath();
                }
                if (mdu.IsMoving())
                {
                    mdu.TurnsToArrive();
                }
                if (mdu.DestPathValue != null) {
                    mdu.DestPathValue.ColorCodePath (Utility.mHBrd);
                }

                // A unit not on the current player's side, or any unit when there is no current
                // player, shows its existing final waypoint; a unit of the current side starts
                // with a waypoint at its own position.
                Player curPlayer = Utility.mAllList.GetCurPlayer();
                if ((curPlayer == null) || (mdu.Side != curPlayer.Side))
                {
                    mSidebarType = SidebarType.IDENT_UNIT;
                    mIdentUnitSidebar.SetBarValues(mdu, mdu.DestPathValue.GetLastWaypoint());
                }
                else
                {
                    mSidebarType = SidebarType.IDENT_UNIT;
                    mIdentUnitSidebar.SetBarValues(mdu, new WaypointItem(mdu.CurrentRC));
                }
            }
        }

        /// <summary>
        /// Returns the viewport surface and the current mouse position when the mouse is inside the
        /// map view area, otherwise null with -1 coordinates.
        /// </summary>
        public SurfaceItem GetViewPortArea(out int newX, out int newY)
        {
            if (Utility.mViewArea.Contains(Utility.mouseStateCurrent.X, Utility.mouseStateCurrent.Y)) {
                newX = Utility.mouseStateCurrent.X;
                newY = Utility.mouseStateCurrent.Y;
                return mViewportSurface;
            } else {
                newX = -1;
                newY = -1;
                return null;
            }
        }
        #endregion

        #region Mouse Entry/output methods
        /// <summary>
        /// Switches sidebars and clears both help lines.
        /// </summary>
        public void SetSidebarType(SidebarType aType)
        {
            mSidebarType = aType;
            SetHelpLine1 ("");
            SetHelpLine2 ("");
        }

        /// <summary>
        /// Finds the closest enemy of the unit's side within aRange hexes using the ring list for
        /// the unit's column; aCompetitorCounts is passed through to the search. Returns null when
        /// none is found.
        /// </summary>
        public static MainDisplayUnit GetClosestEnemyInRange(Unit aUnit, int aHighestPractical, int aRange, bool aCompetitorCounts)
        {
            int effCol = aUnit.CurrentRC.X;
            MainDisplayUnit attackMdu;
            logger.Debug("GetClosestEnemyInRange:1: Un #" + aUnit.UnitID + ", Name='" + aUnit.Name 
                + "' looking for enemies, isPractical=" + aHighestPractical);
            attackMdu = Utility.GetRingList(effCol).GetClosestEnemyInRange(aUnit.Side, aUnit.CurrentRC, Utility.mMduList,
                    Utility.mAllList, aHighestPractical, aRange, aCompetitorCounts);
            if (attackMdu != null)
            {
                logger.Debug("GetClosestEnemyInRange:2: Name='" + aUnit.Name + "' found enemy '" + attackMdu.Name + "'");
            }
            return attackMdu;
        }

        /// <summary>
        /// Same search as above but for the closest BLUE unit in range, regardless of the caller's
        /// side.
        /// </summary>
        public static MainDisplayUnit GetClosestComniternInRange(Unit aUnit, int aHighestPractical, int aRange)
        {
            int effCol = aUnit.CurrentRC.X;
            MainDisplayUnit attackMdu;
            logger.Debug("GetClosestComniternInRange:1: Un #" + aUnit.UnitID + ", Name='" + aUnit.Name 
                + "' looking for enemies, isPractical=" + aHighestPractical);
            attackMdu = Utility.GetRingList(effCol).GetClosestSideInRange(Player.SideColor.BLUE,
                    aUnit.CurrentRC, Utility.mMduList, Utility.mAllList, aHighestPractical, aRange);
            if (attackMdu != null)
            {
                logger.Debug("GetClosestComniternInRange:2: Name='" + aUnit.Name + "' found enemy '" + attackMdu.Name + "'");
            }
            return attackMdu;
        }

        /// <summary>
        /// Same search for the closest WHITE unit in range.
        /// </summary>
        public static MainDisplayUnit GetClosestWesternInRange(Unit aUnit, int aHighestPractical, int aRange)
        {
            int effCol = aUnit.CurrentRC.X;
            MainDisplayUnit attackMdu;
            logger.Debug("GetClosestWesternInRange:1: Un #" + aUnit.UnitID + ", Name='" + aUnit.Name 
                + "' looking for enemies, isPractical=" + aHighestPractical);
            attackMdu = Utility.GetRingList(effCol).GetClosestSideInRange(Player.SideColor.WHITE,
                    aUnit.CurrentRC, Utility.mMduList, Utility.mAllList, aHighestPractical, aRange);
            if (attackMdu != null)
            {
                logger.Debug("GetClosestWesternInRange:2: Name='" + aUnit.Name + "' found enemy '" + attackMdu.Name + "'");
            }
            return attackMdu;
        }

        /// <summary>
        /// Recomputes screen positions of all units after the view or zoom changes.
        /// </summary>
        public void UpdateUnitZoom()
        {
            Utility.mMduList.SetDisplayPosition();
        }

        /// <summary>
        /// Rebuilds Utility.mDarkenedMap from a fresh copy of the scenario map, scaling the red,
        /// green and blue of each hex's 10x10 pixel block by the percentage the darkness object
        /// returns for that hex's owner. Hexes for which GetPerc returns false are left untouched.
        /// Example: with perc 0.5 a channel value of 200 becomes 100. Starting from a new copy each
        /// time means repeated calls do not darken twice.
        /// </summary>
        public static void OwnerDarkenedMap()
        {
            Color curColor;
            Utility.mDarkenedMap = MyGraphics.CopyTexture2D(Utility.mTextureList.GetTexture2D(Utility.mScenarioList.GetCurScenario().Parameters.Map));
            int j, k;
            double perc = 0.5;
            // restore original pixels, then darken those owned by opponent
            logger.Warn("OwnerDarkenedMap: generating with darkness level " + Utility.mDarkness.DarknessLevel);
            Rectangle area = new Rectangle(0, 0, Utility.mDarkenedMap.Width, Utility.mDarkenedMap.Height);
            Color[] mapData = new Color[Utility.mDarkenedMap.Width * Utility.mDarkenedMap.Height];
            Utility.mDarkenedMap.GetData<Color>(0, area, mapData, 0, mapData.Length);
            for (int z = 0; z < Utility.mHBrd.dmax; z++) {
                for (int x = 0; x < Utility.mHBrd.omax; x++) {
                    Hex curHex = Utility.mHBrd.GetHex(z, x);
                    if ((curHex != null) && Utility.mDarkness.GetPerc(curHex.owner, out perc)) {
                        IntPoint mp = Utility.BoardToMapPos(new IntPoint(x, z));
                        int breakout = 0;
                        for (j = mp.Y; j < mp.Y + 10; j++) {
                            for (k = mp.X; k < mp.X + 10; k++) {
                                int arrayIdx = j * Utility.mDarkenedMap.Width + k;
                                // Stops the current hex's block once the index passes the end of
                                // the pixel array, so blocks at the bottom edge are cut short
                                // rather than overrunning.
                                if (arrayIdx >= mapData.Length) {
                                    breakout = 1;
                                    break;
                                }
                                curColor = mapData[arrayIdx];
                                curColor.R = (byte) (curColor.R * perc);
                                curColor.G = (byte) (curColor.G * perc);
                                curColor.B = (byte) (curColor.B * perc);
                                mapData[arrayIdx] = curColor;
                            }
                            if (breakout == 1) {
                                break;
                            }
                        }
                    }
                }
            }
            Utility.mDarkenedMap.SetData<Color>(mapData);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Draws in layer order: base underlay, black view background, darkened map, path hexes,
        /// depots, units, battle markers, a gray frame over everything outside the view area, the
        /// status bar, debug crosshairs, help lines, the sidebar, and finally the base surfaces on
        /// top.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
        {
            Rectangle adjustedViewArea, mapArea;
            SetAdjustedView(Utility.mDarkenedMap, out adjustedViewArea, out mapArea);

            base.DrawUnder(gameTime, aSpriteBatch, aClientArea);
            aSpriteBatch.Draw(Utility.blackTx, Utility.mViewArea, new Rectangle(Utility.mViewArea.X, Utility.mViewArea.Y,
                Utility.mViewArea.Width, Utility.mViewArea.Height), Color.White);
            aSpriteBatch.Draw(Utility.mDarkenedMap, adjustedViewArea, mapArea, Color.White);
            DrawHexes(aSpriteBatch, adjustedViewArea, mapArea);

            DrawDepots(aSpriteBatch);
            // During ATTACK convoys are drawn before combat units so combat units appear on top;
            // in other phases convoys are drawn over combat units.
            if (Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.ATTACK) {
                DrawConvoyUnits(aSpriteBatch);
                DrawCombatUnits(aSpriteBatch);
            } else {
                DrawCombatUnits (aSpriteBatch);
                DrawConvoyUnits (aSpriteBatch);
            }
            mStringLog.Record("MainScreen.Draw: mOpaque=" + mBattleMarkers.OpaquenessValue + ":", LogLevel.Trace);
            mBattleMarkers.Draw(aSpriteBatch, mStringLog);

            // Painted after the map and units so anything drawn past the view area edges is
            // covered before the status and sidebar are drawn.
            DrawAllButRect(Utility.ltgrayTx, aSpriteBatch, Utility.mViewArea, aClientArea);
            DrawStatusArea(aSpriteBatch);
            if (Utility.mDebugView) {
                DrawDestination (aSpriteBatch);
            }

            aSpriteBatch.DrawString(mHelpLine1Font, mHelpLine1, mHelpLine1Loc, Color.Black);
            aSpriteBatch.DrawString(mHelpLine2Font, mHelpLine2, mHelpLine2Loc, Color.Black);
            switch (mSidebarType)
            {
                case SidebarType.IDENT_UNIT:
                    mIdentUnitSidebar.Draw(gameTime, aSpriteBatch);
                    break;
                case SidebarType.INVALID:
                default:
                    mDeftSidebar.Draw(gameTime, aSpriteBatch);
                    break;
            }
            base.DrawSurfaces(gameTime, aSpriteBatch);
        }

        /// <summary>
        /// Debug view only: draws a centered crosshair at each waypoint of the selected unit when
        /// the unit's alliance is the current alliance and the point lies in the client area.
        /// </summary>
        private void DrawDestination(SpriteBatch aSpriteBatch) 
        {
            if (Utility.mMduList.CurIdx >= 0) {
                MainDisplayUnit mdu = Utility.mMduList.GetItem(Utility.mMduList.CurIdx);
                Alliance curAll = Utility.mAllList.GetCurAlliance();
                Alliance mduAll = Utility.mAllList.GetAllianceFromSide(mdu.Side);
                if ((mdu.DestPathValue.GetWaypointCount() > 0) && (curAll.AllNum == mduAll.AllNum)) {
                    for (int i = 0; i < mdu.DestPathValue.GetWaypointCount(); i++) {
                        Vector2 dispPos = Utility.BoardToScreenPosCentered(mdu.DestPathValue.WaypointListValue.GetItem(i).ResolveLocation(Utility.mMduList));
                        if (Utility.InClientArea (dispPos)) {
                            Texture2D crossTx = Utility.mTextureList.GetTexture2D("crosshair");
                            dispPos.X = dispPos.X - crossTx.Width / 2;
                            dispPos.Y = dispPos.Y - crossTx.Height / 2;
                            Rectangle dest = new Rectangle((int) dispPos.X, (int) dispPos.Y,
                                crossTx.Width, crossTx.Height);
                            aSpriteBatch.Draw(crossTx, dest, Color.White);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the status bar above the map: available and maintenance truck counts at x=10 and
        /// x=120, the status message, the objective counts at the right, then the weather picture
        /// 75 pixels left of the objective icon and the air superiority picture 75 pixels further
        /// left.
        /// </summary>
        private void DrawStatusArea(SpriteBatch aSpriteBatch) 
        {
            Texture2D tCntTx = Utility.mTextureList.GetTexture2D("truckcnt");
            Rectangle dest = new Rectangle(10, (int) mStatusLoc.Y, tCntTx.Width, tCntTx.Height);
            aSpriteBatch.Draw(tCntTx, dest, Color.White);
            Vector2 dPos = new Vector2(dest.X + dest.Width + 10, (int) mStatusLoc.Y - 2);
            aSpriteBatch.DrawString(Utility.mFontList.GetFont("Consolas14Bold"), Utility.mWorkingValues.TrucksAvail.ToString(), dPos, Color.Black);

            Texture2D tMaintTx = Utility.mTextureList.GetTexture2D("truckmaint");
            Rectangle dest2 = new Rectangle(120, (int)mStatusLoc.Y, tMaintTx.Width, tMaintTx.Height);
            aSpriteBatch.Draw(tMaintTx, dest2, Color.White);
            Vector2 dPos2 = new Vector2(dest2.X + dest2.Width + 10, (int)mStatusLoc.Y - 2);
            aSpriteBatch.DrawString(Utility.mFontList.GetFont("Consolas14Bold"), Utility.mWorkingValues.TrucksMaint.ToString(), dPos2, Color.Black);

            // now display message line
            aSpriteBatch.DrawString(mStatusFont, mDisplayStatus, mStatusLoc, mStatusColor);

            Rectangle rct = DrawObjectiveSection(aSpriteBatch);
            Texture2D wTx = Utility.GetWeatherPicture(Utility.mWorkingValues.WeatherValue);
            Rectangle wDest = new Rectangle(rct.X - 75, (int) mStatusLoc.Y-15, wTx.Width, wTx.Height);
            aSpriteBatch.Draw(wTx, wDest, Color.White);
            Texture2D asTx = Utility.GetAirSuperiorityPicture(Utility.mWorkingValues.SuperiorityType);
            Rectangle asDest = new Rectangle(wDest.X - 75, (int)mStatusLoc.Y - 15, asTx.Width, asTx.Height);
            aSpriteBatch.Draw(asTx, asDest, Color.White);
        }

        /// <summary>
        /// Draws the objective icon 120 pixels left of the view area's right edge and the counts as
        /// "held / opponent / total", omitting the opponent part when no opponent alliance exists.
        /// The opponent is BLUE when the human alliance number is 1 and WHITE otherwise. Returns
        /// the icon rectangle so the caller can place pictures to its left.
        /// </summary>
        private Rectangle DrawObjectiveSection(SpriteBatch aSpriteBatch) 
        {
            Texture2D objTx = Utility.mTextureList.GetTexture2D("objectivecnt");
            Rectangle oDest = new Rectangle(Utility.mViewArea.X + Utility.mViewArea.Width - 120, (int) mStatusLoc.Y-15, objTx.Width, objTx.Height);
            Rectangle retval = new Rectangle(Utility.mViewArea.X + Utility.mViewArea.Width - 120, (int) mStatusLoc.Y-15, objTx.Width, objTx.Height);

            aSpriteBatch.Draw(objTx, oDest, Color.White);
            Alliance human = Utility.mAllList.GetHumanAlliance();
            Player.SideColor humSide = Utility.mAllList.GetHumanSide();
            int curCnt = Utility.mWorkingValues.CurrentObj;
            Alliance oppAll;
            Player.SideColor oppSide = Player.SideColor.INVALID;
            int oppCnt = 0;
            if (human.AllNum == 1) {
                oppAll = Utility.mAllList.GetAllianceFromSide (Player.SideColor.BLUE);
                if (oppAll != null) {
                    oppSide = Player.SideColor.BLUE;
                }
            } else {
                oppAll = Utility.mAllList.GetAllianceFromSide (Player.SideColor.WHITE);
                if (oppAll != null) {
                    oppSide = Player.SideColor.WHITE;
                }
            }
            if (oppSide != Player.SideColor.INVALID) {
                oppCnt = Utility.mMduList.GetObjectiveCountForAlliance (oppAll);
            }
            Vector2 mPos = new Vector2(oDest.X + oDest.Width + 10, (int) mStatusLoc.Y-8);
            SpriteFont objFont = Utility.mFontList.GetFont ("Consolas18Bold");
            Color curColor = Color.Yellow;
            Color oppColor = ((oppSide == Player.SideColor.WHITE) ? Color.White : Color.Blue);
            string msg = curCnt.ToString();
            aSpriteBatch.DrawString(objFont, msg, mPos, curColor);
            mPos = new Vector2 (mStatusFont.MeasureString (msg).X + mPos.X, mPos.Y);
            if (oppSide != Player.SideColor.INVALID) {
                msg = " / ";
                aSpriteBatch.DrawString (objFont, msg, mPos, Color.Black);
                mPos = new Vector2 (mStatusFont.MeasureString (msg).X + mPos.X + 5, mPos.Y);
                msg = oppCnt.ToString ();
                aSpriteBatch.DrawString (objFont, msg, mPos, oppColor);
                mPos = new Vector2 (mStatusFont.MeasureString (msg).X + mPos.X, mPos.Y);
            }
            aSpriteBatch.DrawString(objFont, " / " + Utility.mWorkingValues.TotalObj, mPos, Color.Black);
            return retval;
        }

        /// <summary>
        /// Fills the four areas of aOuterRect that lie outside aExcludeRect: a full-height strip on
        /// each side, plus the spans above and below the excluded rectangle. Empty rectangles are
        /// skipped.
        /// </summary>
        private void DrawAllButRect(Texture2D aColorTx, SpriteBatch aSpriteBatch, Rectangle aExcludeRect, Rectangle aOuterRect) 
        {
            Rectangle oBotDest = new Rectangle(0, 0, aExcludeRect.X, aOuterRect.Height);

            int rightX = aExcludeRect.X + aExcludeRect.Width;
            Rectangle oRightDest = new Rectangle(rightX, 0, aOuterRect.Width - rightX, aOuterRect.Height);
            Rectangle oTopDest = new Rectangle(aExcludeRect.X, 0, aExcludeRect.Width, aExcludeRect.Y);
            int bottomY = aExcludeRect.Y + aExcludeRect.Height;
            Rectangle oLeftDest = new Rectangle(aExcludeRect.X, bottomY, aExcludeRect.Width, aOuterRect.Height - bottomY);

            if ((oBotDest.Width > 0) && (oBotDest.Height > 0)) {
                aSpriteBatch.Draw (aColorTx, oBotDest, Color.White);
            }
            if ((oRightDest.Width > 0) && (oRightDest.Height > 0)) {
                aSpriteBatch.Draw (aColorTx, oRightDest, Color.White);
            }
            if ((oTopDest.Width > 0) && (oTopDest.Height > 0)) {
                aSpriteBatch.Draw (aColorTx, oTopDest, Color.White);
            }
            if ((oLeftDest.Width > 0) && (oLeftDest.Height > 0)) {
                aSpriteBatch.Draw (aColorTx, oLeftDest, Color.White);
            }
        }

        /// <summary>
        /// Draws path or move-cost overlays for the hexes visible in the view. The starting column
        /// is moved up to the first one whose X is not left of the map area, and the row likewise.
        /// The hex count per axis is the view size divided by 10 times the zoom scale, plus one.
        /// Example: an 800-pixel-wide view at scale 2 gives 41 columns. Only hexes that exist and
        /// are in a path, or all of them when move costs are shown, are drawn.
        /// </summary>
        public void DrawHexes(SpriteBatch aSpriteBatch, Rectangle aViewArea, Rectangle aMapArea)
        {
            int i, j;
            int mapUpX = aMapArea.X;
            int mapUpY = aMapArea.Y;
            int mapBoardCol = Hexbrd.XToCol(mapUpX);
            if (Hexbrd.ColToX(mapBoardCol) < mapUpX)
            { // start on even cols
                mapBoardCol++;
            }
            mapUpX = Hexbrd.ColToX(mapBoardCol);
            int mapBoardRow = Hexbrd.YToRow(mapUpY, mapUpX); // in case rounding is off
            if (Hexbrd.RowToY(mapBoardRow, mapBoardCol) < mapUpY)
            {
                mapBoardRow++;
            }
            mapUpY = Hexbrd.RowToY(mapBoardRow, mapBoardCol);
            int width = (int) (Utility.mViewArea.Width / (10 * Utility.GetZoomScale(false))) + 1;
            int height = (int) (Utility.mViewArea.Height / (10 * Utility.GetZoomScale(false))) + 1;
            var start = DateTime.Now;
            for (i = mapBoardRow; i < mapBoardRow + height; i++)
            {
                for (j = mapBoardCol; j < mapBoardCol + width; j++)
                {
                    bool logFlag = false;

                    // Marks only the top-left hex for logging.
                    if ((i == mapBoardRow) && (j == mapBoardCol))
                    {
                        logFlag = true;
                    }
                    Hex bh = Utility.mHBrd.GetHex(i, j);
                    if (bh != null) {
                        // render only if there is a destination or show all paths is on
                        if (Utility.mShowMoveCosts || (bh.inPath != Hex.PathColor.NONE)) {
                            DrawHex (aSpriteBatch, aViewArea, aMapArea, i, j, logFlag, bh.inPath);
                        }
                    }
                }
            }
            var elapsed = DateTime.Now - start;
        }

        /// <summary>
        /// Draws one 10x10 map pixel block for a hex, scaled to the zoomed size, at full color for
        /// owner 1 and tinted gray for any other owner.
        /// </summary>
        public void DrawMapHex(SpriteBatch aSpriteBatch, Rectangle aViewArea, Rectangle aMapArea, int aRow, int aCol, bool logFlag, Hex.PathColor aHexColor, Hex h)
        {
            // convert hex to map pos and draw that section of map
            IntPoint mapXY = Utility.BoardToMapPos(new IntPoint(aCol, aRow));
            Vector2 viewXY = Utility.BoardToScreenPos(new IntPoint(aCol, aRow));
            int viewCurSzW = (int) (10 * Utility.GetZoomScale(false));
            int viewCurSzH = (int) (10 * Utility.GetZoomScale(false));
            Rectangle dispHex = new Rectangle(mapXY.X, mapXY.Y, 10, 10);
            Rectangle viewHex = new Rectangle((int) viewXY.X, (int) viewXY.Y, viewCurSzW, viewCurSzH);

            Texture2D mapTx = Utility.mTextureList.GetTexture2D (Utility.mScenarioList.GetCurScenario ().Parameters.Map);
            if (h.owner == 1) {
                aSpriteBatch.Draw (mapTx, viewHex, dispHex, Color.White);
            } else {
                aSpriteBatch.Draw (mapTx, viewHex, dispHex, Color.Gray);
            }
        }

        /// <summary>
        /// Draws the hex outline sheet matching the path color, black for NONE or any other value,
        /// and, when zoomed in past scale 1, writes the terrain value in it: a red "X" for values
        /// above 9, the digit otherwise, and "?" when the board has no hex there.
        /// </summary>
        public void DrawHex(SpriteBatch aSpriteBatch, Rectangle aViewArea, Rectangle aMapArea, int aRow, int aCol, bool logFlag, Hex.PathColor aHexColor)
        {
            Vector2 dispPos = Utility.BoardToScreenPos(new IntPoint(aCol, aRow));
            switch (aHexColor)
            {
                case Hex.PathColor.GREEN:
                    Utility.DrawStripSheet(aSpriteBatch, Utility.mGreenHexSheet, Utility.mTextureList.GetTexture2D("greenhex"), (int)dispPos.X, (int)dispPos.Y);
                    break;
                case Hex.PathColor.YELLOW:
                    Utility.DrawStripSheet(aSpriteBatch, Utility.mYellowHexSheet, Utility.mTextureList.GetTexture2D("yellowhex"), (int)dispPos.X, (int)dispPos.Y);
                    break;
                case Hex.PathColor.WHITE:
                    Utility.DrawStripSheet(aSpriteBatch, Utility.mWhiteHexSheet, Utility.mTextureList.GetTexture2D("whitehex"), (int)dispPos.X, (int)dispPos.Y);
                    break;
                case Hex.PathColor.RED:
                    Utility.DrawStripSheet(aSpriteBatch, Utility.mRedHexSheet, Utility.mTextureList.GetTexture2D("redhex"), (int)dispPos.X, (int)dispPos.Y);
                    break;
                default:
                    Utility.DrawStripSheet(aSpriteBatch, Utility.mBlackHexSheet, Utility.mTextureList.GetTexture2D("blackhex"), (int)dispPos.X, (int)dispPos.Y);
                    break;
            }

            // mark terrain value on each hex
            if (Utility.GetZoomScale(false) > 1) {
                Hex hex = Utility.mHBrd.GetHex(aRow, aCol);
                if (hex != null) {
                    if (hex.terrain > 9) {
                        aSpriteBatch.DrawString(Utility.mFontList.GetFont("Consolas12Bold"), "X", dispPos + new Vector2 (3, 3), Color.Red);
                    } else {
                        aSpriteBatch.DrawString(Utility.mFontList.GetFont("Consolas12Bold"), hex.terrain.ToString(), dispPos + new Vector2(3, 3), Color.Black);
                    }
                } else {
                    aSpriteBatch.DrawString(Utility.mFontList.GetFont("Consolas12Bold"), "?", dispPos + new Vector2(3, 3), Color.Black);
                }
            }
        }

        // adjustedViewArea is the area to show in our viewscreen
        // mapArea is the are on the big map to show in our viewscreen
        // image is to be cut into the adjustedViewArea
        // if image is larger, cut out the piece we want to show in our view
        private void SetAdjustedView (Texture2D map, out Rectangle adjustedViewArea, out Rectangle mapArea)
        {
            // Map pixels left to the right of and below the current map origin; the source
            // rectangle is shrunk to these so it never runs past the texture edge.
            int pixAvailY = map.Height - (int) Utility.mWorkingValues.MapPos.Y;
            int pixAvailX = map.Width - (int) Utility.mWorkingValues.MapPos.X;
            int dispAreaX = Utility.mViewArea.X;
            int dispAreaY = Utility.mViewArea.Y;
            int dispAreaW = Utility.mViewArea.Width;
            int dispAreaH = Utility.mViewArea.Height;
            adjustedViewArea = new Rectangle(dispAreaX, dispAreaY, dispAreaW, dispAreaH);
            // Source size in map pixels is the view size times GetZoomScale(true); the shown size
            // is then the clipped source size times GetZoomScale(false). Example with scales 0.5
            // and 2, a 600-pixel view, a 1000-pixel map and MapPos.X 800: 300 map pixels are
            // wanted, only 200 remain, so the source is 200 wide and the view area is narrowed to
            // 400.
            int pixReqX = (int) (Utility.GetZoomScale(true) * Utility.mViewArea.Width);
            int pixReqY = (int) (Utility.GetZoomScale(true) * Utility.mViewArea.Height);
            mapArea = new Rectangle ((int) Utility.mWorkingValues.MapPos.X, (int) Utility.mWorkingValues.MapPos.Y, pixReqX, pixReqY);
            // if mapArea too wide, adjust mapArea then adjustedViewArea. Too tall is handled same way.
            if (pixReqX > pixAvailX) {
                mapArea.Width = pixAvailX;
            }
            if (pixReqY > pixAvailY) {
                mapArea.Height = pixAvailY;
            }
            // now adjustedViewArea might be too big, do similar
            pixReqX = (int) (Utility.GetZoomScale(false) * mapArea.Width);
            pixReqY = (int) (Utility.GetZoomScale(false) * mapArea.Height);
            // The view area is only narrowed, never widened past mViewArea.
            if (pixReqX <= Utility.mViewArea.Width) {
                adjustedViewArea.Width = pixReqX;
            }
            if (pixReqY <= Utility.mViewArea.Height) {
                adjustedViewArea.Height = pixReqY;
            }
        }

        /// <summary>
        /// Draws every combat unit; the second argument is true only for the unit at the list's
        /// selected index.
        /// </summary>
        public void DrawCombatUnits(SpriteBatch aSpriteBatch)
        {
            bool dummy = false;

            for (int i = 0; i < Utility.mMduList.GetCount (); i++)
            {
                MainDisplayUnit mdu = Utility.mMduList.GetItem(i);
                if (mdu.IsCombat())
            {
                    if (i == Utility.mMduList.CurIdx)
                {
                        dummy = true;
                }
                else
                {
                        dummy = false;
                }
                    mdu.Draw(aSpriteBatch, dummy);
            }
        }
        }

        /// <summary>
        /// Draws every convoy unit, flagging the selected one the same way.
        /// </summary>
        public void DrawConvoyUnits(SpriteBatch aSpriteBatch)
        {
            bool dummy = false;

            for (int i = 0; i < Utility.mMduList.GetCount (); i++)
            {
                MainDisplayUnit mdu = Utility.mMduList.GetItem(i);
                if (mdu.Type == Unit.UType.CONVOY)
            {
                    if (i == Utility.mMduList.CurIdx)
                {
                        dummy = true;
                }
                else
                {
                        dummy = false;
                }
                    mdu.Draw(aSpriteBatch, dummy);
                }
            }
        }

        /// <summary>
        /// Draws every depot, flagging the selected one; Draw calls this before the unit layers so
        /// units appear over depots.
        /// </summary>
        public void DrawDepots(SpriteBatch aSpriteBatch)
        {
            bool dummy = false;

            for (int i = 0; i < Utility.mMduList.GetCount (); i++)
            {
                MainDisplayUnit mdu = Utility.mMduList.GetItem(i);
                if (mdu.Type == Unit.UType.DEPOT)
                {
                    if (i == Utility.mMduList.CurIdx)
                    {
                        dummy = true;
                    }
                    else
                    {
                        dummy = false;
                    }
                    mdu.Draw(aSpriteBatch, dummy);
                }
            }
        }
        #endregion
    }
}
