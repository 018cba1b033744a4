/*
 * Drives the shared game through the map screen as a player would, using menu commands, mouse
 * moves and clicks, and the mouse wheel through GameHarness, then checks the state kept in
 * Utility. Every test but the first opens the two-round scenario with StartScenario, which leaves
 * the main map in the ORDERS phase. CentreColour reads sprite pixels straight from a unit's
 * texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.BribeVan;
using MidaRo.RedBall;
using Xunit;

namespace MidaRo.Tests
{
	public class MapTests : GameTest
	{
		[Fact]
		public void NewScenarioListsChoosesStartsAndCancels()
		{
			// The harness leaves the game on the intro screen, so Cancel on the scenario list is
			// expected to go back there rather than to the map.
			mH.Menu("newscen");
			Assert.Equal(Utility.GameScreen.NEWSCEN, Utility.mCurrentScreen);
			Assert.Equal(2, Utility.mScenarioList.GetCount());
			mH.Click(mH.Find(Utility.mNewScenarioScreen, "cancelbutton"));
			Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);

			mH.StartScenario(SHORT);
			Assert.Equal(SHORT, Utility.mScenarioList.GetCurScenario().Parameters.Title);
			Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
			Assert.Equal(WorkingValues.TurnPhase.ORDERS, Utility.mWorkingValues.TurnPhaseValue);
			Assert.Equal(1, Utility.mWorkingValues.CurrentRound);
			Assert.Equal(40, Utility.mHBrd.omax);
			// units are drawn in their side's colour, not the strips' key colour
			Assert.Equal(Color.White, CentreColour(Utility.mMduList.GetUnitName("5th Infantry Division")));
			Assert.NotEqual(new Color(0, 128, 255), CentreColour(Utility.mMduList.GetUnitName("Le Mans Railhead")));
			mH.Game.RunOneFrame();
		}

		[Fact]
		public void MapHoverRecentreSelectAndStack()
		{
			mH.StartScenario(SHORT);
			mH.Mouse(GameHarness.At("5th Infantry Division").X, GameHarness.At("5th Infantry Division").Y);
			// Hovering over the division puts its short name in the main screen's first help line,
			// which is read by reflection.
			Assert.Contains("5 Inf", GameHarness.Field<string>(Utility.mMainScreen, "mHelpLine1"));

			// Two zoom-ins step from Strategic to Tactical, as ZoomChangesLevelAndSprites checks,
			// before the click that must move MapPos.
			mH.Menu("zoomin");
			mH.Menu("zoomin");
			Vector2 before = Utility.mWorkingValues.MapPos;
			mH.Click(Utility.mViewArea.X + 900, Utility.mViewArea.Y + 780);
			Assert.NotEqual(before, Utility.mWorkingValues.MapPos);

			mH.Click(GameHarness.At("5th Infantry Division"));
			Assert.Equal("5th Infantry Division", Utility.mMduList.GetItem(Utility.mMduList.CurIdx).Name);
			// Selecting the division marks hex (12, 20) GREEN in the board's path overlay.
			Assert.Equal(Hex.PathColor.GREEN, Utility.mHBrd.GetHex(12, 20).inPath);

			// Clicking XX Corps Rear opens the select-click screen rather than selecting at once.
			// Row 1 of its list is chosen and confirmed, and the selection must then be at
			// CurrentRC (18, 16).
			mH.Click(GameHarness.At("XX Corps Rear"));
			Assert.Equal(Utility.GameScreen.SELECTCLICK, Utility.mCurrentScreen);
			mH.Click(mH.Find(Utility.mSelectClickScreen, "chooseunit", 1));
			mH.Click(mH.Find(Utility.mSelectClickScreen, "okbutton"));
			Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
			Assert.Equal(18, Utility.mMduList.GetItem(Utility.mMduList.CurIdx).CurrentRC.X);
			Assert.Equal(16, Utility.mMduList.GetItem(Utility.mMduList.CurIdx).CurrentRC.Y);

			// a unit leaving the list before the selected one leaves the selection where it was
			MainDisplayUnit chosen = Utility.mMduList.GetItem(Utility.mMduList.CurIdx);
			Utility.mMduList.RemoveId(Utility.mMduList.GetItem(0).UnitID);
			// Assert.Same compares references, so CurIdx has to follow the chosen unit after the
			// removal.
			Assert.Same(chosen, Utility.mMduList.GetItem(Utility.mMduList.CurIdx));
		}

		[Fact]
		public void ZoomChangesLevelAndSprites()
		{
			mH.StartScenario(SHORT);
			MainDisplayUnit inf = Utility.mMduList.GetUnitName("5th Infantry Division");
			int strat = inf.SpriteValue.ScreenArea.Width;
			mH.Menu("zoomin");
			Assert.Equal(WorkingValues.ZoomLevel.Operational, Utility.GetZoom());
			mH.Menu("zoomin");
			Assert.Equal(WorkingValues.ZoomLevel.Tactical, Utility.GetZoom());
			// A frame runs before the width is read again, so the check sees the sprite after a
			// frame at Tactical zoom.
			mH.Game.RunOneFrame();
			Assert.True(Utility.mMduList.GetUnitName("5th Infantry Division").SpriteValue.ScreenArea.Width > strat);
			mH.Menu("zoomout");
			Assert.Equal(WorkingValues.ZoomLevel.Operational, Utility.GetZoom());
			// A wheel delta of -120 zooms out one level and +120 zooms in one, matching the menu
			// steps.
			mH.Call("HandleMouseWheel", -120);
			Assert.Equal(WorkingValues.ZoomLevel.Strategic, Utility.GetZoom());
			mH.Call("HandleMouseWheel", 120);
			Assert.Equal(WorkingValues.ZoomLevel.Operational, Utility.GetZoom());
		}

		[Fact]
		public void ShowItemsSetTheFillBars()
		{
			mH.StartScenario(SHORT);
			string[] cmds = { "showTank", "showInf", "showArty", "showFood", "showFuel", "showMed", "showAmmo", "showEnt", "showNone" };
			Unit.FillBarType[] types = { Unit.FillBarType.ARMOR, Unit.FillBarType.INFANTRY, Unit.FillBarType.ARTILLERY,
				Unit.FillBarType.FOOD, Unit.FillBarType.FUEL, Unit.FillBarType.MEDICINE, Unit.FillBarType.AMMO,
				Unit.FillBarType.ENTERTAINMENT, Unit.FillBarType.NONE };
			for (int i = 0; i < cmds.Length; i++)
			{
				mH.Menu(cmds[i]);
				Assert.Equal(types[i], Utility.mWorkingValues.FillBarTypeValue);
				int depotBar = Utility.mMduList.GetUnitName("Le Mans Railhead").FillBar;
				// With NONE the depot's bar must be below 1. For the first three commands (armour,
				// infantry, artillery) any bar passes, and for the supply commands the depot must
				// show a bar above 0.
				Assert.True(types[i] == Unit.FillBarType.NONE ? depotBar < 1 : (i < 3 || depotBar > 0), cmds[i]);
			}
		}

		[Fact]
		public void OverlaysToggle()
		{
			mH.StartScenario(SHORT);
			mH.Menu("debugview");
			// After the command mDebugView must equal mAllowDebugView, so the view stays off where
			// it is not allowed.
			Assert.Equal(Utility.mAllowDebugView, Utility.mDebugView);
			mH.Menu("movecost");
			Assert.True(Utility.mShowMoveCosts);
			mH.Menu("stratsupply");
			Assert.True(Utility.mShowStrategicSupply);
			mH.Game.RunOneFrame();
			mH.Menu("movecost");
			mH.Menu("stratsupply");
			Assert.False(Utility.mShowMoveCosts);
			Assert.False(Utility.mShowStrategicSupply);
		}

		[Fact]
		public void AlliancesShowAndGoBack()
		{
			mH.StartScenario(SHORT);
			mH.Menu("alliance");
			Assert.Equal(Utility.GameScreen.ALLIANCE, Utility.mCurrentScreen);
			mH.Game.RunOneFrame();
			mH.Click(mH.Find(Utility.mAllianceScreen, AllianceScreen.GOBACK_SURFACE));
			Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
		}

		/// <summary>
		/// Reads the texture pixel one step right and down from the top-left corner of the unit's
		/// current sheet frame. For a frame at (32, 0) in a texture 256 pixels wide, that is index
		/// 1 * 256 + 33 = 289.
		/// </summary>
		private static Color CentreColour(MainDisplayUnit aUnit)
		{
			Texture2D tx = aUnit.SpriteValue.Tx;
			Color[] px = new Color[tx.Width * tx.Height];
			tx.GetData(px);
			Rectangle r = aUnit.SpriteValue.Sheet.GetItem(aUnit.SpriteValue.CurIdx).Rect;
			return px[(r.Y + 1) * tx.Width + r.X + 1];
		}
	}
}
