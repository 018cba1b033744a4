/*
 * Shows the end-of-turn messages: EnterScreen sorts incoming strings by their two-character prefix
 * into major and minor groups, rebuilds the scrolling message box and fills the summary surface
 * from the two picture summary lists. The surface list holds the OK button, the message box and
 * the summary surface, and it is rebuilt after every click. Clicking OK writes the turn phase
 * saved at entry back into the shared working values and hands control to the main screen.
 * EnterScreen must therefore run before the screen is shown, or the phase restored is the field's
 * default.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MidaRo.BribeVan;
using MidaRo.RedBall.Support;

namespace MidaRo.RedBall
{
	public class MessageScreen : BaseScreen
	{
		public const string TITLE = "Messages";
		
		private Rectangle mDescArea = new Rectangle();
		private SummarySurface mSummarySurface = null;
		private SelectBox mScenDescBox = null;
		
		private PictureSummaryList mConvoyPicSumL = null;
		private PictureSummaryList mNewTruckSumL = null;
		
		private MyButton mStartButton = null;

		private MyImageButton mUpArrow = null;
		private MyImageButton mDownArrow = null;

		/// <summary>
		/// Turn phase stored by EnterScreen and written back to the working values when OK is
		/// clicked.
		/// </summary>
		private WorkingValues.TurnPhase mReturnPhase;

		#region Constructors

		public MessageScreen (GraphicsDevice aGraphicsDevice)
		{
			mUpArrow = new MyImageButton (Vector2.Zero, Utility.mTextureList.GetTexture2D ("uparrow"), "uparrowstrip.xml");
			mDownArrow = new MyImageButton (Vector2.Zero, Utility.mTextureList.GetTexture2D ("downarrow"), "downarrowstrip.xml");

			Title tt = SetTitle (TITLE, 5, Color.Olive, Color.Black);
			
			LoadUnder (tt, Utility.mTextureList.GetTexture2D ("background"));

			mConvoyPicSumL = new PictureSummaryList();
			mNewTruckSumL = new PictureSummaryList();

			// Example: a client width of 1024 gives mDescW 974, mDescX 25 and a box width of
			// 1024-25-50 = 949. The box runs from y 400 to the bottom of the client area.
			int mDescW = ScreenDimensions.mClientWidth - 50;
			int mDescX = (ScreenDimensions.mClientWidth - mDescW) / 2;
			mDescArea = new Rectangle (mDescX, 400, ScreenDimensions.mClientWidth - mDescX - 50, ScreenDimensions.mClientHeight - 400);
			
			mScenDescBox = new SelectBox ("mesg", mUpArrow, mDownArrow, 3, null, Utility.mFontList.GetFont ("Arial24Bold"), Color.Yellow, Color.Gray, mDescArea);
			// This placeholder box is replaced by a new one on every EnterScreen.
			mScenDescBox.AddNewItem ("Placeholder", false, true);
			
			mSummarySurface = new SummarySurface ("mainSummary", new Rectangle (20, 70, ScreenDimensions.mClientWidth - 40, 300));
			mSummarySurface.CreateColorDot (aGraphicsDevice);
			mStartButton = new MyButton ("startbutton", new Vector2 (20, 20), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, 
			                             Utility.mFontList.GetFont ("Arial14Bold"), Color.Black, Color.Green, "OK");
			// The button's size is only known after it is built, so it is moved afterwards to sit
			// 10 pixels in from the bottom-right corner.
			mStartButton.MoveTo (ScreenDimensions.mClientWidth - mStartButton.ScreenAreaValue.Width - 10, 
			                     ScreenDimensions.mClientHeight - mStartButton.ScreenAreaValue.Height - 10);
		}

		public static string CLASS_NAME = typeof (MessageScreen).Name;

		public void EnterScreen (List<string> aMessageList, PictureSummaryList aConvoyPicSumL, PictureSummaryList aNewTruckSumL, WorkingValues.TurnPhase aReturnPhase)
		{
			SpriteFont mTextFont = Utility.mFontList.GetFont ("Arial24Bold");

			// The caller's lists are kept by reference and replace the empty ones made in the
			// constructor.
			mConvoyPicSumL = aConvoyPicSumL;
			mNewTruckSumL = aNewTruckSumL;

			logger.Info ("EnterScreen: MsgL Count=" + aMessageList.Count + ", ReturnPhase=" + aReturnPhase);
			mReturnPhase = aReturnPhase;
			
			mSummarySurface.FillInValues (mNewTruckSumL, mConvoyPicSumL);
			
			List<string> msgs1 = new List<string>();
			List<string> msgs2 = new List<string>();

			// The prefix check is case-sensitive. "I:Truck lost" becomes "Truck lost" under major
			// events, and "i:" lines go under minor events. Any other line stays whole, prefixed
			// with "Unknown priority: ", in the minor group.
			foreach (string msg in aMessageList) {
				if (msg.StartsWith ("i:")) {
					msgs2.Add (msg.Substring (2));
				} else if (msg.StartsWith ("I:")) {
					msgs1.Add (msg.Substring (2));
				} else {
					msgs2.Add ("Unknown priority: " + msg);
				}
			}
			// A fresh box drops the previous visit's items. With an empty message list neither
			// header is added and the box stays empty.
			mScenDescBox = new SelectBox ("mesg", mUpArrow, mDownArrow, 3, null, mTextFont, Color.Yellow, Color.LightGray, mDescArea);
			
			if (msgs1.Count > 0) {
				//MAJOR
				mScenDescBox.AddNewItem ("*** Major Events ***", false, true, Color.Red);
				foreach (string msg in msgs1) {
					mScenDescBox.AddNewItem (msg, false, true);
				}
				// The blank item separates the major group from the minor one.
				mScenDescBox.AddNewItem ("", false, true);
			}
			
			if (msgs2.Count > 0) {
				//MINOR
				mScenDescBox.AddNewItem ("*** Minor Events ***", false, true, Color.Red);
				foreach (string msg in msgs2) {
					mScenDescBox.AddNewItem (msg, false, true);
				}
			}
			
			// Called once, after every item has been added.
			mScenDescBox.PlacePieces ();
			
			SetupSurfaces ();
			
			Utility.OnlyActiveCommands (new List<string> () {"newscen", "load", "exit"}, Utility.mAllowDebugView);
		}	

		private void SetupSurfaces () {
			mSurfaces.Clear ();
			mSurfaces.Add (mStartButton);
			mSurfaces.Add (mScenDescBox);
			mSurfaces.Add (mSummarySurface);
		}

		#endregion
		
		#region Public Functions

		public override void LeaveScreen ()
		{
			// Turns "save" back on, since EnterScreen's command list leaves it out.
			Utility.mMenuBar.MakeCommandActive ("save", true);
		}

		public override void HandleMouseClick (SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
		{
			if (aCurrentArea == null) {
				return;
			}
			switch (aCurrentArea.NameValue) {
			case "startbutton":
				mStartButton.ClearExisting (aCurrentX, aCurrentY);
				// The phase is restored before the main screen's EnterScreen runs, so that screen
				// sees the restored phase.
				LeaveScreen ();
				Utility.mCurrentScreen = Utility.GameScreen.MAIN;
				Utility.mWorkingValues.TurnPhaseValue = mReturnPhase;
				Utility.mMainScreen.EnterScreen ();
				break;
			case "mesg":
				mScenDescBox.MouseClick (aCurrentX);
				break;
			}
			// Runs after every click, including clicks on names not listed above.
			SetupSurfaces ();
		}
		
		public override void Draw (GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
		{
			DrawUnder (gameTime, aSpriteBatch, aClientArea);
			DrawSurfaces (gameTime, aSpriteBatch);
			
			mSummarySurface.Draw (gameTime, aSpriteBatch);
		}

		#endregion
		
		#region Private Functions

		private Title SetTitle (string aTitle, int aRelFont, Color aColor, Color aColor2) {
			return new Title (Utility.mFontList.GetArialBoldFont (aRelFont), ScreenDimensions.mClientWidth, 350, aTitle, aColor2, aColor, aColor2);
		}

		#endregion
	}
}
