using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;
using MidaRo.RedBall;

namespace MidaRo.Tests
{
	/// <summary>
	/// Starts the real Game1 for one frame (Initialize and LoadContent) in the output folder, and
	/// plays the mouse through the same calls as Game1.GetInput, with the state set by the test.
	/// One game serves the whole run, as one process runs one game; each test starts from a fresh
	/// LoadContent, which rebuilds every screen and puts the game back on the intro screen.
	/// </summary>
	public class GameHarness
	{
		public Game1 Game;
		private static Game1 sGame;
		private static readonly MethodInfo sLoadContent = typeof(Game1).GetMethod("LoadContent",
			BindingFlags.NonPublic | BindingFlags.Instance);

		public GameHarness()
		{
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			if (sGame == null)
			{
				sGame = new Game1();
				sGame.RunOneFrame();
			}
			else
			{
				sLoadContent.Invoke(sGame, null);
			}
			Game = sGame;
		}

		/// <summary>Moves the mouse to x,y; with a press state other than NONE, clicks there.</summary>
		public void Mouse(int x, int y, Utility.MousePressState aMps = Utility.MousePressState.NONE)
		{
			Utility.mouseStatePrevious = Utility.mouseStateCurrent;
			Utility.mouseStateCurrent = Released(x, y, Utility.mouseStatePrevious.ScrollWheelValue);
			Game.GetMouseArea(out SurfaceItem area, out int newX, out int newY);
			if (Utility.mCurrentArea != area || Utility.mCurrentX != newX || Utility.mCurrentY != newY)
			{
				Game.HandleMouseMove(area, newX, newY);
			}
			if (aMps != Utility.MousePressState.NONE)
			{
				Call("HandleMouseClick", aMps);
			}
		}

		/// <summary>The mouse at x,y with no button held.</summary>
		private static MouseState Released(int x, int y, int aWheel)
		{
			return new MouseState(x, y, aWheel, ButtonState.Released, ButtonState.Released,
				ButtonState.Released, ButtonState.Released, ButtonState.Released);
		}

		/// <summary>Calls one of Game1's private input handlers, as its Update does.</summary>
		public void Call(string aMethod, params object[] aArgs)
		{
			typeof(Game1).GetMethod(aMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, aArgs);
		}

		public void Click(int x, int y)
		{
			Mouse(x, y, Utility.MousePressState.LEFT_DOWN);
		}

		public void Click(Point aPoint)
		{
			Click(aPoint.X, aPoint.Y);
		}

		/// <summary>Clicks the menu command: a header, or an item after a hover on its header opens its list.</summary>
		public void Menu(string aCommand)
		{
			for (int i = 0; i < Utility.mMenuBar.GetCount(); i++)
			{
				DropMenuList list = Utility.mMenuBar.GetItem(i);
				if (list.Header.Command == aCommand)
				{
					Click(list.Header.Rect.Center);
					return;
				}
				for (int j = 0; j < list.GetCount(); j++)
				{
					if (list.GetItem(j).Command == aCommand)
					{
						Mouse(list.Header.Rect.Center.X, list.Header.Rect.Center.Y);
						Click(list.GetItem(j).Rect.Center);
						return;
					}
				}
			}
			throw new ArgumentException("no menu command " + aCommand);
		}

		/// <summary>The first point, scanning the client area, that the screen reports as aSurface (and row aIndex).</summary>
		public Point Find(BaseScreen aScreen, string aSurface, int aIndex = int.MinValue)
		{
			MouseState live = Utility.mouseStateCurrent;
			for (int y = 0; y < ScreenDimensions.mClientHeight; y += 3)
			{
				for (int x = 0; x < ScreenDimensions.mClientWidth; x += 3)
				{
					// the main screen reads the map area from the live state
					Utility.mouseStateCurrent = Released(x, y, 0);
					SurfaceItem area = aScreen.GetMouseArea(Utility.mouseStateCurrent, out int nx, out int ny);
					if (area != null && area.NameValue == aSurface && (aIndex == int.MinValue || nx == aIndex))
					{
						Utility.mouseStateCurrent = live;
						return new Point(x, y);
					}
				}
			}
			Utility.mouseStateCurrent = live;
			throw new ArgumentException("no " + aSurface + " " + aIndex);
		}

		/// <summary>Where unit aName is drawn on the map.</summary>
		public static Point At(string aName)
		{
			Vector2 v = Utility.BoardToScreenPosCentered(Utility.mMduList.GetUnitName(aName).CurrentRC);
			return new Point((int)v.X, (int)v.Y);
		}

		/// <summary>File > New Scenario, tick the scenario titled aTitle, Start, and OK on the turn report.</summary>
		public void StartScenario(string aTitle, bool aPastReport = true)
		{
			Menu("newscen");
			int row = Utility.mScenarioList.TheList.FindIndex(sc => sc.Parameters.Title == aTitle);
			Click(Find(Utility.mNewScenarioScreen, "choosescenario", row));
			Click(Find(Utility.mNewScenarioScreen, "startbutton"));
			Game.RunOneFrame();
			if (aPastReport)
			{
				PassReport();
			}
		}

		/// <summary>OK on the turn report, and one frame for the map to take over.</summary>
		public void PassReport()
		{
			Click(Find(Utility.mMessageScreen, "startbutton"));
			Game.RunOneFrame();
		}

		/// <summary>Runs frames until aDone holds or aSeconds pass; returns aDone.</summary>
		public bool RunUntil(Func<bool> aDone, int aSeconds = 90)
		{
			DateTime end = DateTime.Now.AddSeconds(aSeconds);
			while (!aDone() && DateTime.Now < end)
			{
				Game.RunOneFrame();
			}
			return aDone();
		}

		/// <summary>Selects aFrom, right-clicks aTo as the destination and presses Orders in the sidebar.</summary>
		public void Orders(string aFrom, string aTo)
		{
			MainDisplayUnit from = Utility.mMduList.GetUnitName(aFrom);
			if (Utility.mMduList.CurIdx < 0 || Utility.mMduList.GetItem(Utility.mMduList.CurIdx) != from)
			{
				Click(At(aFrom));
			}
			Mouse(At(aTo).X, At(aTo).Y, Utility.MousePressState.RIGHT_DOWN);
			Click(Find(Utility.mMainScreen, MainScreen.IDENTUNIT_SURFACE, IdentUnitSidebar.B_ORDERS));
		}

		public static T Field<T>(object aObject, string aName)
		{
			Type t = aObject.GetType();
			FieldInfo f = null;
			for (; f == null; t = t.BaseType)
			{
				f = t.GetField(aName, BindingFlags.NonPublic | BindingFlags.Instance);
			}
			return (T)f.GetValue(aObject);
		}

		public static string TitleOf(BaseScreen aScreen)
		{
			return Field<Title>(aScreen, "mTitle").TitleString;
		}
	}

	/// <summary>A test class on the shared game; SHORT is the two-round scenario.</summary>
	public abstract class GameTest
	{
		protected const string SHORT = "Short Haul to Chartres";
		protected readonly GameHarness mH = new GameHarness();
	}
}
