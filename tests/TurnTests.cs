/*
 * Plays turns of the short scenario through the shared game: convoy orders on the order screen, a
 * full end of turn, the turn report and the engineer commands. Convoy returns the first unit of
 * type CONVOY, or null when there is none. Amount reads a commodity's current amount from a list
 * and gives 0 when the class is absent, so cargo can be compared before and after an action.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;
using MidaRo.RedBall;
using MidaRo.RedBall.Support;
using Xunit;

namespace MidaRo.Tests
{
	public class TurnTests : GameTest
	{
		private static MainDisplayUnit Convoy()
		{
			return Utility.mMduList.TheList.Find(u => u.Type == Unit.UType.CONVOY);
		}

		private static int Amount(SquadronList aList, string aClass)
		{
			Squadron sq = aList.GetUnitClass(aClass);
			return sq == null ? 0 : sq.CurAmt;
		}

		[Fact]
		public void ConvoyOrdersLoadRushCancelAndAbort()
		{
			mH.StartScenario(SHORT);
			MainDisplayUnit depot = Utility.mMduList.GetUnitName("Chartres Dump");
			int food = Amount(depot.CargoList, "Food");
			int trucks = Utility.mWorkingValues.TrucksAvail;

			mH.Orders("Chartres Dump", "5th Infantry Division");
			Assert.Equal(Utility.GameScreen.ORDERS, Utility.mCurrentScreen);
			CommodityList lines = GameHarness.Field<CommodityList>(Utility.mOrderScreen, "mCommodityList");
			Assert.Equal("Food", lines.GetItem(0).ComName);
			// Cancel must leave no convoy and the dump's food untouched.
			mH.Click(mH.Find(Utility.mOrderScreen, "cancelbutton"));
			Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
			Assert.Null(Convoy());
			Assert.Equal(food, Amount(depot.CargoList, "Food"));

			mH.Orders("Chartres Dump", "5th Infantry Division");
			lines = GameHarness.Field<CommodityList>(Utility.mOrderScreen, "mCommodityList");
			mH.Click(mH.Find(Utility.mOrderScreen, "p0button"));
			mH.Click(mH.Find(Utility.mOrderScreen, "aforwbutton", 0));
			mH.Click(mH.Find(Utility.mOrderScreen, CommodityLine.TRANSFER_SURFACE, 1));
			// Clears row 1's transfer box and types 25, which becomes the convoy's fuel load.
			foreach (Keys k in new[] { Keys.Delete, Keys.D2, Keys.D5 })
			{
				mH.Game.HandlePressedKey(k);
			}
			mH.Click(mH.Find(Utility.mOrderScreen, OrderScreen.RUSH2_SURFACE));
			// The trucks the order will use are read before OK, so the check can require the truck
			// pool to drop by exactly that many.
			int used = lines.GetTotalTrucks();
			mH.Click(mH.Find(Utility.mOrderScreen, "okbutton"));

			MainDisplayUnit convoy = Convoy();
			Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
			// The convoy must carry 40 food taken from the dump and the 25 fuel typed, with
			// PushFlags 2 after RUSH2 was chosen.
			Assert.Equal(40, Amount(convoy.CargoList, "Food"));
			Assert.Equal(25, Amount(convoy.CargoList, "Fuel"));
			Assert.Equal(2, convoy.PushFlags);
			Assert.Equal(trucks - used, Utility.mWorkingValues.TrucksAvail);
			Assert.Equal(food - 40, Amount(depot.CargoList, "Food"));

			mH.Click(GameHarness.At(convoy.Name));
			mH.Click(mH.Find(Utility.mMainScreen, MainScreen.IDENTUNIT_SURFACE, IdentUnitSidebar.B_ORDERS));
			Assert.Equal(Utility.GameScreen.ORDERS, Utility.mCurrentScreen);
			// Aborting the delivery from the convoy's own order screen must turn its destination
			// into a unit of type DEPOT.
			mH.Click(mH.Find(Utility.mOrderScreen, "abortdeliverybutton"));
			mH.Click(mH.Find(Utility.mOrderScreen, "okbutton"));
			Assert.Equal(Unit.UType.DEPOT, Utility.mMduList.GetUnitID(convoy.GetCurrentDestination().UnitId).Type);
		}

		[Fact]
		public void EndTurnRunsEverySideAndTheNextRound()
		{
			mH.StartScenario(SHORT);
			mH.Orders("Chartres Dump", "5th Infantry Division");
			// Gives a p100 order from the dump to the division, so the division's fuel can be
			// compared after the turn.
			mH.Click(mH.Find(Utility.mOrderScreen, "p100button"));
			mH.Click(mH.Find(Utility.mOrderScreen, "okbutton"));
			MainDisplayUnit inf = Utility.mMduList.GetUnitName("5th Infantry Division");
			int fuel = Amount(inf.EquipmentList, "Fuel");

			mH.Menu("endturn");
			HashSet<WorkingValues.TurnPhase> phases = new HashSet<WorkingValues.TurnPhase>();
			HashSet<Player.SideColor> sides = new HashSet<Player.SideColor>();
			// Each check records the current phase and side, once per frame, so a phase shows up
			// only if it is still current at some check.
			Assert.True(mH.RunUntil(() =>
			{
				phases.Add(Utility.mWorkingValues.TurnPhaseValue);
				sides.Add(Utility.mAllList.GetCurPlayer().Side);
				return Utility.mWorkingValues.CurrentRound == 2 && Utility.mCurrentScreen == Utility.GameScreen.MESSAGE;
			}));
			Assert.Contains(WorkingValues.TurnPhase.MOVEMENT, phases);
			Assert.Contains(WorkingValues.TurnPhase.ATTACK, phases);
			Assert.Contains(WorkingValues.TurnPhase.AIR_MOVEMENT1, phases);
			Assert.Contains(WorkingValues.TurnPhase.AIR_ATTACK, phases);
			Assert.Contains(Player.SideColor.WHITE, sides);
			Assert.Contains(Player.SideColor.RED, sides);
			Assert.Equal(WorkingValues.Weather.STORM, Utility.mWorkingValues.WeatherValue);
			// By round 2 the weather is STORM, the convoy is gone, the division holds more fuel
			// than before and a message reports an attack.
			Assert.Null(Convoy());
			Assert.True(Amount(inf.EquipmentList, "Fuel") > fuel);
			Assert.Contains(Utility.mAllList.GetCurPlayer().MessageL, m => m.Contains(" attacks "));
		}

		[Fact]
		public void TurnReportShowsAndMessagesReopensIt()
		{
			// Passing false stops before the turn report, so the report is still on screen here.
			mH.StartScenario(SHORT, false);
			Assert.Equal(Utility.GameScreen.MESSAGE, Utility.mCurrentScreen);
			Player human = Utility.mAllList.GetCurPlayer();
			Assert.Contains(human.MessageL, m => m.Contains("Only two rounds"));
			Assert.Contains(human.MessageL, m => m.Contains("new trucks arrived"));
			mH.PassReport();
			Assert.Equal(WorkingValues.TurnPhase.ORDERS, Utility.mWorkingValues.TurnPhaseValue);

			// one convoy accident is counted in the report's summary
			Utility.mBattleSummaryList.AddItem(new BattleSummaryItem("Convoy", "accident", 1, 2, 3, false, false, 0, 0, false, false, false));
			// AppendEvents adds the summary to the human player's messages. The Messages command
			// then reopens the report, whose summary must count one accident.
			Utility.mBattleSummaryList.AppendEvents(human);
			mH.Menu("messages");
			Assert.Equal(Utility.GameScreen.MESSAGE, Utility.mCurrentScreen);
			Assert.Equal(1, GameHarness.Field<SummarySurface>(Utility.mMessageScreen, "mSummarySurface").Accidents);
			mH.Click(mH.Find(Utility.mMessageScreen, "startbutton"));
			Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
		}

		/// <summary>
		/// Each case selects a depot and issues the engineer command, which must set EngineerUsed
		/// and make the Build header inactive. It then runs frames for up to 20 seconds until the
		/// depot's subtype changes.
		/// </summary>
		[Theory]
		[InlineData("build", "Chartres Dump", Unit.SType.D_SOURCE)]
		[InlineData("downgrade", "Le Mans Railhead", Unit.SType.D_DEPOT)]
		public void BuildAndDowngradeChangeTheDepotOncePerTurn(string aCommand, string aDepot, Unit.SType aBecomes)
		{
			mH.StartScenario(SHORT);
			MainDisplayUnit depot = Utility.mMduList.GetUnitName(aDepot);
			mH.Click(GameHarness.At(aDepot));
			mH.Menu(aCommand);
			Assert.True(Utility.mWorkingValues.EngineerUsed);
			Assert.False(Utility.mMenuBar.GetHeader("Build").Header.IsActive);
			Assert.True(mH.RunUntil(() => depot.SubType == aBecomes, 20));
		}
	}
}
