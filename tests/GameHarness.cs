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
	/// </summary>
	public class GameHarness : IDisposable
	{
		public Game1 Game;
		private static readonly MethodInfo sClick = typeof(Game1).GetMethod("HandleMouseClick",
			BindingFlags.NonPublic | BindingFlags.Instance);

		public GameHarness()
		{
			Environment.CurrentDirectory = AppContext.BaseDirectory;
			Game = new Game1();
			Game.RunOneFrame();
		}

		public void Dispose()
		{
			Game.Dispose();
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
				sClick.Invoke(Game, new object[] { aMps });
			}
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

		/// <summary>The first point, scanning down column x, that the screen reports as aSurface.</summary>
		public Point Find(BaseScreen aScreen, string aSurface, int x, int aFromY = 0)
		{
			for (int y = aFromY; y < ScreenDimensions.mClientHeight; y += 2)
			{
				SurfaceItem area = aScreen.GetMouseArea(new MouseState(x, y, 0, ButtonState.Released,
					ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), out int nx, out int ny);
				if (area != null && area.NameValue == aSurface)
				{
					return new Point(x, y);
				}
			}
			throw new ArgumentException("no " + aSurface + " in column " + x);
		}

		public static string TitleOf(BaseScreen aScreen)
		{
			FieldInfo f = typeof(BaseScreen).GetField("mTitle", BindingFlags.NonPublic | BindingFlags.Instance);
			return ((Title)f.GetValue(aScreen)).TitleString;
		}
	}
}
