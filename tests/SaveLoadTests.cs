/*
 * Tests the save and load screens and the end of the short scenario through the shared game. Save
 * types a name into the save screen's name box by key presses, and EndTurn ends a turn and runs
 * frames until the next round reaches IDLE. Dispose runs after each test and deletes every .sav
 * file in ./Scenarios, a path that resolves in the output folder the harness sets.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;
using MidaRo.QuadaTor;
using MidaRo.RedBall;
using Xunit;

namespace MidaRo.Tests
{
	public class SaveLoadTests : GameTest, IDisposable
	{

		public void Dispose()
		{
			foreach (string f in Directory.GetFiles("./Scenarios", "*.sav"))
			{
				File.Delete(f);
			}
		}

		/// <summary>File > Save Game, the name box cleared and aName typed, then Save.</summary>
		private void Save(string aName)
		{
			mH.Menu("save");
			mH.Click(mH.Find(Utility.mLoadSaveScreen, LoadSaveScreen.TEXTBOX1_SURFACE));
			MyTextBox box = GameHarness.Field<MyTextBox>(Utility.mLoadSaveScreen, "mSaveNameBox");
			// Delete is pressed until the box is empty, which clears any name already there.
			while (box.Text.Length > 0)
			{
				mH.Game.HandlePressedKey(Keys.Delete);
			}
			foreach (char c in aName)
			{
				// Only lowercase letters and digits are mapped, because Keys.A to Keys.Z and
				// Keys.D0 to Keys.D9 run in order. For example, "game7" presses G, A, M, E, D7.
				mH.Game.HandlePressedKey(char.IsDigit(c) ? Keys.D0 + (c - '0') : Keys.A + (c - 'a'));
			}
			mH.Click(mH.Find(Utility.mLoadSaveScreen, LoadSaveScreen.LOADSAVE_SURFACE));
		}

		private void EndTurn()
		{
			int round = Utility.mWorkingValues.CurrentRound;
			mH.Menu("endturn");
			// Runs frames for up to the default 90 seconds until the round number rises and the
			// phase reaches IDLE.
			Assert.True(mH.RunUntil(() => Utility.mWorkingValues.CurrentRound > round &&
				Utility.mWorkingValues.TurnPhaseValue == WorkingValues.TurnPhase.IDLE));
		}

		[Fact]
		public void SaveWritesTheGameAndRefusesAnEmptyName()
		{
			mH.StartScenario(SHORT);
			Save("");
			// An empty name keeps the save screen open with a status message, and Cancel then
			// leads to the intro screen.
			Assert.Equal(Utility.GameScreen.SAVE, Utility.mCurrentScreen);
			Assert.Equal("New Save Name is empty.", GameHarness.Field<StatusBar>(Utility.mLoadSaveScreen, "mStatusBar").Text);
			mH.Click(mH.Find(Utility.mLoadSaveScreen, LoadSaveScreen.CANCEL_SURFACE));
			Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);

			mH.StartScenario(SHORT);
			Save("game7");
			Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
			// the save is marked ORDERS_S, the running game stays in ORDERS
			Assert.Equal(WorkingValues.TurnPhase.ORDERS, Utility.mWorkingValues.TurnPhaseValue);
			Assert.True(File.Exists("./Scenarios/game7.sav"));
		}

		[Fact]
		public void LoadResumesTheNewestSave()
		{
			mH.StartScenario(SHORT);
			Save("older");
			// Backdating older.sav leaves newer.sav as the most recent file. Clicking LOADSAVE
			// without picking a row must then load it.
			File.SetLastWriteTime("./Scenarios/older.sav", DateTime.Now.AddDays(-1));
			EndTurn();
			mH.PassReport();
			int trucks = Utility.mWorkingValues.TrucksAvail;
			int units = Utility.mMduList.GetCount();
			Save("newer");

			mH.StartScenario(SHORT);
			mH.Menu("load");
			Assert.Equal(Utility.GameScreen.LOAD, Utility.mCurrentScreen);
			mH.Click(mH.Find(Utility.mLoadSaveScreen, LoadSaveScreen.CANCEL_SURFACE));
			Assert.Equal(Utility.GameScreen.INTRO, Utility.mCurrentScreen);
			mH.Menu("load");
			mH.Click(mH.Find(Utility.mLoadSaveScreen, LoadSaveScreen.LOADSAVE_SURFACE));
			mH.Game.RunOneFrame();
			Assert.Equal(Utility.GameScreen.MAIN, Utility.mCurrentScreen);
			// The loaded game must be round 2 in ORDERS, with the weather, truck count and unit
			// count it had when newer was saved.
			Assert.Equal(2, Utility.mWorkingValues.CurrentRound);
			Assert.Equal(WorkingValues.TurnPhase.ORDERS, Utility.mWorkingValues.TurnPhaseValue);
			Assert.Equal(WorkingValues.Weather.STORM, Utility.mWorkingValues.WeatherValue);
			Assert.Equal(trucks, Utility.mWorkingValues.TrucksAvail);
			Assert.Equal(units, Utility.mMduList.GetCount());
		}

		[Fact]
		public void TheEndRoundOpensTheDefeatScreen()
		{
			mH.StartScenario(SHORT);
			EndTurn();
			mH.PassReport();
			mH.Menu("endturn");
			// Ending the second and last round must open the victory screen with mVictoryType 'd'
			// and the defeat music playing.
			Assert.True(mH.RunUntil(() => Utility.mCurrentScreen == Utility.GameScreen.VICTORY));
			Assert.Equal('d', GameHarness.Field<char>(Utility.mVictoryScreen, "mVictoryType"));
			Assert.Equal(SoundState.Playing, Utility.mDefeatMusicInstance.State);
			mH.Game.RunOneFrame();
			mH.Menu("newscen");
			Assert.Equal(Utility.GameScreen.NEWSCEN, Utility.mCurrentScreen);
		}
	}
}
