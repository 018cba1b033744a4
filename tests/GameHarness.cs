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
	public class GameHarness : IDisposable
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

		public void Dispose()
		{
		}

		/// <summary>Moves the mouse to x,y; with a press state other than NONE, clicks there.</summary>
		public void Mouse(int x, int y, Utility.MousePressState aMps = Utility.MousePressState.NONE)
		{
			Utility.mouseStatePrevious = Utility.mouseStateCurrent;
			Utility.mouseStateCurrent = new MouseState(x, y, Utility.mouseStatePrevious.ScrollWheelValue,
				ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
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

		/// <summary>Opens the drop-down that holds aCommand, as a hover on its header, and clicks it.</summary>
		public void Menu(string aCommand)
		{
			for (int i = 0; i < Utility.mMenuBar.GetCount(); i++)
			{
				DropMenuList list = Utility.mMenuBar.GetItem(i);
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
			for (int y = 0; y < ScreenDimensions.mClientHeight; y += 3)
			{
				for (int x = 0; x < ScreenDimensions.mClientWidth; x += 3)
				{
					SurfaceItem area = aScreen.GetMouseArea(new MouseState(x, y, 0, ButtonState.Released,
						ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), out int nx, out int ny);
					if (area != null && area.NameValue == aSurface && (aIndex == int.MinValue || nx == aIndex))
					{
						return new Point(x, y);
					}
				}
			}
			throw new ArgumentException("no " + aSurface + " " + aIndex);
		}

		/// <summary>Where unit aName is drawn on the map.</summary>
		public static Point At(string aName)
		{
			Vector2 v = Utility.BoardToScreenPosCentered(Utility.mMduList.GetUnitName(aName).CurrentRC);
			return new Point((int)v.X, (int)v.Y);
		}

		/// <summary>File > New Scenario, tick the scenario titled aTitle, Start, and OK on the turn report.</summary>
		public void StartScenario(string aTitle)
		{
			Menu("newscen");
			int row = Utility.mScenarioList.TheList.FindIndex(sc => sc.Parameters.Title == aTitle);
			Click(Find(Utility.mNewScenarioScreen, "choosescenario", row));
			Click(Find(Utility.mNewScenarioScreen, "startbutton"));
			Game.RunOneFrame();
			Click(Find(Utility.mMessageScreen, "startbutton"));
			Game.RunOneFrame();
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
}
