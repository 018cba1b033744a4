/*
 * Static hub of shared game state and helpers for a hex-board war game built on XNA and NLog.
 * Public static fields hold the current screen, screen objects, loaded textures, sprite sheets,
 * sounds, input snapshots and the scenario lists, and other code reads and writes them directly.
 * LoadScenario fills the lists, working values and hex board from a Scenario, and SaveToScenario
 * writes them back into one. Most helpers dereference mWorkingValues, mAllList, mTextureList or
 * mMenuBar, so those need to be set before the helpers are called. Positions move between board
 * (hex column and row), map (unscaled map pixels via Hexbrd) and screen (offset by mViewArea and
 * the scroll position MapPos, and scaled by the zoom factor).
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

using System.Drawing.Drawing2D;
using Bitmap = System.Drawing.Bitmap;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;
using PointF = System.Drawing.PointF;

using NLog;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using MidaRo.QuadaTor;
using MidaRo.BribeVan;
using System.IO;

namespace MidaRo.RedBall
{
	public static class Utility
	{
		public static String CLASS_NAME = typeof(Utility).ToString();
		/// <summary>
		/// IsASmallScreen treats a client area at or below either of these two limits as small.
		/// </summary>
		public const int SMALL_WIDTH = 1600;
		public const int SMALL_HEIGHT = 900;
		/// <summary>
		/// A list of menu command names, the form of list that OnlyActiveCommands turns on.
		/// </summary>
		public static List<string> ABOUT_ACTIVECMD = new List<string> { "load", "newscen", "exit",
				   "about", "instruc" };
		public const string ABOUT_TITLE = "About Red Ball Express";
        public const string ABOUT_COPYRIGHT = "Copyright 2012-2024 by Jordan Ellery";
		public const string ABOUT_BACKTEXTURE = "background";
		public const int ABOUT_TITLE_FONT_SIZE = 6;
		public const int ABOUT_MAIN_FONT_SIZE = 5;

		public const string INSTRUC_TITLE = "Red Ball Express Instructions";
		public const string INSTRUC_BACKTEXTURE = "background";
		public const int INSTRUC_TITLE_FONT_SIZE = 5;
		public const int INSTRUC_MAIN_FONT_SIZE = 5;
		/// <summary>
		/// Sentinel that GetNextId returns when there are no working values to draw an id from.
		/// </summary>
		public const int INVALID = -1;

		private static Logger logger = LogManager.GetCurrentClassLogger();
		public static Random random = new Random();

		/// <summary>
		/// mCurrentScreen holds one of these values; LeaveCurrentScreen runs a leave hook only for
		/// NEWSCEN, MAIN and VICTORY.
		/// </summary>
		public enum GameScreen
		{
			INTRO, LOAD, SAVE, NEWSCEN, NEWGAME,
			MAIN, ABOUT, INSTRUC, ALLIANCE, VICTORY,
			ORDERS, MESSAGE, SELECTCLICK
		}
		public enum MousePressState
		{
			LEFT_DOWN, RIGHT_DOWN, NONE
		}
		/// <summary>
		/// INVALID is also the value StopPhaseSound takes to stop the tank move, tank fire and
		/// truck sounds together.
		/// </summary>
		public enum SidePhase
		{
			AIR_MOVE, AIR_FIRE, ALLIED_MOVE, ALLIED_FIRE,
			AXIS_MOVE, AXIS_FIRE, TRANSPORT_MOVE, INVALID
		}

		public static GameScreen mCurrentScreen = GameScreen.INTRO;
		public static SurfaceItem mCurrentArea = null;  // holds the cell latest hit by the mouse
		public static int mCurrentX = 0;               // columns
		public static int mCurrentY = 0;               // rows
		/// <summary>
		/// Its X and Y are added in MapToScreenPos and subtracted in ScreenToMapPos, so both
		/// conversions share this origin.
		/// </summary>
		public static Rectangle mViewArea; // hold the screen area that is assigned to the hexes
		public static int mViewWidth = 800;
		public static int mViewHeight = 800;
		public static TextureList mTextureList;
		public static Texture2D blackTx = null;
		public static Texture2D whiteTx = null;
		public static Texture2D redTx = null;
		public static Texture2D ltgrayTx = null;
		public static Texture2D yellowTx = null;
		public static Texture2D pinkTx = null;
		public static Texture2D greenTx = null;
		public static Texture2D ltyellowTx = null;
		public static Texture2D orangeTx = null;
		public static Texture2D mDarkenedMap = null;
		public static SpriteSheetList mInfantrySheet = null;
		public static SpriteSheetList mDepotSheet = null;
		public static SpriteSheetList mMaxSheet = null;
		public static SpriteSheetList mGoldSheet = null;
		public static SpriteSheetList mSilverSheet = null;
		public static SpriteSheetList mFillBarsSheet = null;
		public static SpriteSheetList mCrossSheet = null;
		public static SpriteSheetList mYellowHexSheet = null;
		public static SpriteSheetList mWhiteHexSheet = null;
		public static SpriteSheetList mGreenHexSheet = null;
		public static SpriteSheetList mRedHexSheet = null;
		public static SpriteSheetList mBlackHexSheet = null;
		public static SpriteSheetList mEmptyFlagSheet = null;
		public static SpriteSheetList mRedFlag1Sheet = null;
		public static SpriteSheetList mRedFlag2Sheet = null;
		public static SpriteSheetList mRedFlag3Sheet = null;
		public static SpriteSheetList mPlayerABackSheet = null;
		public static SpriteSheetList mPlayerBackSheet = null;
		public static SpriteSheetList mPlayerAForwSheet = null;
		public static SpriteSheetList mPlayerForwSheet = null;
		public static SoundEffect mTkMoveAllied = null;
		public static SoundEffect mTkMoveAxis = null;
		/// <summary>
		/// Holds whichever move sound StartPhaseSound started last, allied or axis; StopPhaseSound
		/// stops it and sets it to null.
		/// </summary>
		public static SoundEffectInstance mTkMoveInstance = null;
		public static SoundEffect mTkFireAllied = null;
		public static SoundEffect mTkFireAxis = null;
		public static SoundEffectInstance mTkFireInstance = null;
		public static SoundEffect mAirMoveAllied = null;
		public static SoundEffect mAirFireAllied = null;
		/// <summary>
		/// Holds the air move or air fire instance, whichever StartPhaseSound created last.
		/// </summary>
		public static SoundEffectInstance mAirMoveInstance = null;
		public static SoundEffect mTruckMove1 = null;
		public static SoundEffect mTruckMove2 = null;
		public static SoundEffectInstance mTruckMoveInstance = null;
		public static SoundEffect mClickSound = null;
		public static SoundEffect mErrorSound = null;
		public static SoundEffect mBuildSound = null;
		public static SoundEffect mBoom = null;
		public static SoundEffectInstance mBoomInstance = null;
		public static SoundEffect mDefeatMusic = null;
		public static SoundEffectInstance mDefeatMusicInstance = null;
		public static SoundEffect mMgSound = null;
		public static SoundEffectInstance mMgSoundInstance = null;
        public static Song mArmySong = null;
		public static Song mStarsStripes = null;
		public static SpriteFontList mFontList = null;
		/// <summary>
		/// MouseStateChanged and MouseWasClicked compare these two snapshots, so the previous one
		/// has to hold the earlier poll for press edges to show up.
		/// </summary>
		public static MouseState mouseStateCurrent, mouseStatePrevious;
		public static KeyboardState keyboardStateCurrent, keyboardStatePrevious;
		public static IntroScreen mIntroScreen;
		public static LoadSaveScreen mLoadSaveScreen;
		public static InstrucScreen mInstrucScreen;
		public static MainScreen mMainScreen;
		public static MessageScreen mMessageScreen;
		public static NewScenarioScreen mNewScenarioScreen;
		public static AboutScreen mAboutScreen;
		public static VictoryScreen mVictoryScreen;
		public static AllianceScreen mAllianceScreen;
		public static OrderScreen mOrderScreen;
		public static SelectClickScreen mSelectClickScreen;
		public static MainDisplayUnitList mMduList;
		public static UnitClassList mClassList;
		public static AllianceList mAllList;
		public static ScenarioList mScenarioList;
		public static HelpList mHelpList;
		public static WorkingValues mWorkingValues;
		public static PixelTerrainList mPtList;
		public static Hexbrd mHBrd;
		public static bool mAllowDebugView = true;
		public static bool mDebugView = false;
		public static bool mShowAllPaths = true;
		public static bool mShowMoveCosts = false;
		public static bool mShowStrategicSupply = false;
		public static bool mUsSovietWar = false;
		public static BattleSummaryList mBattleSummaryList;
		public static BattleSummaryList mDeliverySummaryList;
		public static Darkness mDarkness;
		public static DropMenuBar mMenuBar;
		public static double mAirplaneAngle = 1.5;  // radians

		/// <summary>
		/// Returns a new bitmap of the same size as img, with img drawn turned by rotationAngle
		/// degrees (GDI+ takes degrees) around its center. Corners that turn past the edges are cut
		/// off, and areas the rotated image no longer covers stay empty. The caller owns the
		/// returned bitmap; only the Graphics object is disposed here.
		/// </summary>
		public static Image RotateImage(Image img, float rotationAngle)
		{
			//create an empty Bitmap image
			Bitmap bmp = new Bitmap(img.Width, img.Height);

			//turn the Bitmap into a Graphics object
			Graphics gfx = Graphics.FromImage(bmp);

			//now we set the rotation point to the center of our image
			gfx.TranslateTransform((float)bmp.Width / 2, (float)bmp.Height / 2);

			//now rotate the image
			gfx.RotateTransform(rotationAngle);

			// With the move to the center and the rotation, this move back makes the rotation
			// pivot on the image center instead of its top-left corner.
			gfx.TranslateTransform(-(float)bmp.Width / 2, -(float)bmp.Height / 2);

			//set the InterpolationMode to HighQualityBicubic so to ensure a high
			//quality image once it is transformed to the specified size
			gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

			//now draw our new image onto the graphics object
			gfx.DrawImage(img, new PointF(0, 0));

			//dispose of our Graphics object
			gfx.Dispose();

			//return the image
			return bmp;
		}
		/// <summary>
		/// Returns the direction from point 1 to point 2 in radians, in the range [0, 2π), and 0
		/// for equal points. Examples: dx=1, dy=1 gives atan(1)=π/4; dx=-1, dy=1 gives
		/// atan(-1)+π=3π/4; dx=1, dy=-1 gives atan(-1)+2π=7π/4. With y growing downward as on
		/// screen, the angle grows clockwise.
		/// </summary>
		public static double Angle(double px1, double py1, double px2, double py2)
		{
			double dx = px2 - px1;
			double dy = py2 - py1;
			double angle = 0.0;

			// Both axis cases are settled here so that dy/dx below never divides by zero.
			if (dx == 0.0)
			{
				if (dy == 0.0)
					angle = 0.0;
				else if (dy > 0.0)
					angle = Math.PI / 2.0;
				else
					angle = 3.0 * Math.PI / 2.0;
			}
			else if (dy == 0.0)
			{
				if (dx > 0.0)
					angle = 0.0;
				else
					angle = Math.PI;
			}
			else
			{
				// Atan only returns values in (-π/2, π/2), so the left half-plane adds π and the
				// lower right quadrant adds 2π to bring the result into [0, 2π).
				if (dx < 0.0)
					angle = Math.Atan(dy / dx) + Math.PI;

				else if (dy < 0.0)
					angle = Math.Atan(dy / dx) + 2.0 * Math.PI;

				else
					angle = Math.Atan(dy / dx);
			}


			return (angle);
		}
		/// <summary>
		/// Example: π gives 180.
		/// </summary>
		public static double RadiansToDegrees(double aRadians)
		{
			return aRadians * 180.0 / Math.PI;
		}
		/// <summary>
		/// Example: a client of 1920 by 900 counts as small, because its height equals
		/// SMALL_HEIGHT.
		/// </summary>
		public static bool IsASmallScreen()
		{
			if (ScreenDimensions.mClientWidth <= Utility.SMALL_WIDTH
				  || ScreenDimensions.mClientHeight <= Utility.SMALL_HEIGHT)
				return true;

			return false;
		}
		/// <summary>
		/// Picks the ring list for the center column's parity, takes ring number aDist from it and
		/// converts each ring offset into board coordinates around aCenter with getBoardXY. Returns
		/// null when there is no ring list, when aDist lies outside [0, Count), or when the ring
		/// yields no hexes, so callers need a null check.
		/// </summary>
		public static List<IntPoint> GetHexesInRing(IntPoint aCenter, int aDist)
		{
			int loop;
			RingList rs = GetRingList(aCenter.X);
			if (rs == null)
			{
				logger.Error("GetHexesInRing: Can't get ringlist, returning null");
				return null;
			}
			if (aDist < 0 || aDist >= rs.Count())
			{
				logger.Error("GetHexesInRing: Invalid distance out ("
				+ aDist + "), returning null");
				return null;
			}

			Ring ring = rs.GetItem(aDist);
			int x = 0, y = 0;
			List<IntPoint> hexes = new List<IntPoint>();
			for (loop = 0; loop < ring.size(); loop++)
			{
				rs.getBoardXY(aCenter, ring.get(loop), ref x, ref y);
				hexes.Add(new IntPoint(x, y));
			}
			logger.Trace("GetHexesInRing: Center="+aCenter+", aDist="+aDist+", hexes in ring="+hexes.Count);
			if (hexes.Count < 1)
			{
				logger.Error("GetHexesInRing: Empty hex list, returning null");
				return null;
			}
			return hexes;
		}


		/// <summary>
		/// GetRingList returns eringl for even columns and oringl for odd ones; both stay null
		/// until assigned elsewhere.
		/// </summary>
		public static RingList eringl = null;
		public static RingList oringl = null;

		public static RingList GetRingList(int col)
		{
			// A negative odd column gives -1 here, not 0, so it also falls to oringl.
			if (col % 2 == 0)
				return eringl;
			return oringl;
		}
		/// <summary>
		/// Reads lines with readLine and skips those that start with '#'. An empty line is returned
		/// as it is, not skipped, and null means the end of the stream.
		/// </summary>
		public static string readRealLine(FileStream fs)
		{
			string readString = null;
			while ((readString = readLine(fs)) != null)
			{
				if (readString.Length < 1)
					return readString;
				if (readString[0] != '#')
					return readString;
			}
			return null;
		}
		/// <summary>
		/// Reads one line byte by byte up to '\n' and returns it without the '\n'. A '\r' is
		/// written into the buffer but form is not advanced, so the next byte overwrites it and it
		/// never reaches the result. After 1023 kept characters reading stops, and the rest of that
		/// line is left in the stream for the next call. Bytes are decoded as ASCII, so bytes above
		/// 127 come back as '?'.
		/// </summary>
		public static string readLine(FileStream fs)
		{
			Byte[] abyte = new byte[1];
			int n = -1;
			Byte[] abyte2 = new byte[1024];
			int form = 0;

			ASCIIEncoding encoding = new ASCIIEncoding();

			while ((n = fs.ReadByte()) != -1)
			{
				abyte2[form] = Convert.ToByte(n);
				switch (n)
				{
					case '\n':
						goto escape;
					case '\r':
						break;

					default:
						form++;
						if (form >= 1023)
							goto escape;
						break;
				}
			}

		escape:;
			// Null only when the stream ended before any character was kept, so an empty line
			// gives "" and a last line with no '\n' is still returned.
			if (n == -1 && form < 1)
				return null;
			abyte2[form] = 0;

			string sbuf = encoding.GetString(abyte2, 0, form);
			return sbuf;
		}
		public static bool IsAlliedAlliance()
		{
			return Utility.IsAlliedAlliance(Utility.mAllList.GetCurAlliance());
		}
		/// <summary>
		/// Only the WESTERN alliance number counts here; a null alliance gives false.
		/// </summary>
		public static bool IsAlliedAlliance(Alliance aAll)
		{
			if (aAll == null)
				return false;
			if (aAll.AllNum == (int)Alliance.NumType.WESTERN)
				return true;
			return false;
		}
		/// <summary>
		/// True only when the unit's side maps to the WESTERN alliance; a side with no alliance
		/// gives false.
		/// </summary>
		public static bool IsUnitWestern(Unit aUnit)
		{
			Alliance alli;

			alli = Utility.mAllList.GetAllianceFromSide(aUnit.Side);
			if (alli == null)
				return false;
			return alli.AllNum == (int)Alliance.NumType.WESTERN;
		}
		public static bool IsUnitComnitern(Unit aUnit)
		{
			Alliance alli;

			alli = Utility.mAllList.GetAllianceFromSide(aUnit.Side);
			if (alli == null)
				return false;
			return alli.AllNum == (int)Alliance.NumType.COMNITERN;
		}
		/// <summary>
		/// Here "allied" means the unit is in the same alliance as the human player, whichever that
		/// is, unlike the WESTERN test above. A null unit, a missing alliance or any exception
		/// gives false, and the exception is logged.
		/// </summary>
		public static bool IsUnitAllied(Unit aUnit)
		{
			try
			{
				if (aUnit == null)
					return false;

				Alliance unitAli = Utility.mAllList.GetAllianceFromSide(aUnit.Side);
				Player pl = Utility.mAllList.GetHumanPlayer();
				Alliance myAli = Utility.mAllList.GetHumanAlliance();

				if (unitAli == null || myAli == null || unitAli.AllNum != myAli.AllNum)
					return false;
				return true;
			}
			catch (Exception ex)
			{
				logger.Error("IsUnitAllied: got ex: "+ex);
			}
			return false;
		}
		/// <summary>
		/// The first character of aMessage is a tag and the second is skipped, so the text is
		/// expected as "X:text" with at least two characters. Each non-empty line becomes its own
		/// "X:" message for the human player. Example: "W:One\r\nTwo" gives "W:One" and "W:Two";
		/// the empty piece between '\r' and '\n' is dropped. With no human player nothing is added.
		/// </summary>
		public static void HumanPlayerMessage(string aMessage, bool aBlankBefore = false)
		{
			char ch = aMessage[0];
			String[] strLines;
			Player hPl;

			hPl = Utility.mAllList.GetHumanPlayer();
			if (hPl == null)
				return;

			// The optional blank entry carries the same tag, with no text after the colon.
			if (aBlankBefore == true)
				hPl.AddMessage(ch.ToString() + ":");

			strLines = aMessage.Substring(2).Split(new char[] { '\r', '\n' });
			foreach (String strLine in strLines)
			{
				if (strLine.Length > 0)
					hPl.AddMessage(ch.ToString() + ":" + strLine);
			}
		}
		/// <summary>
		/// Creates a fresh instance at full volume for the phase, stores it in the matching shared
		/// field and plays it. Allied and axis phases share the tank move and tank fire fields,
		/// both air phases share mAirMoveInstance, and transport always uses mTruckMove1. INVALID
		/// plays nothing and returns false.
		/// </summary>
		public static bool StartPhaseSound(SidePhase aSp)
		{
			switch (aSp)
			{
				case SidePhase.AIR_MOVE:
					mAirMoveInstance = mAirMoveAllied.CreateInstance();
					mAirMoveInstance.Volume = 1.0f;
					mAirMoveInstance.Play();
					break;
				case SidePhase.AIR_FIRE:
					mAirMoveInstance = mAirFireAllied.CreateInstance();
					mAirMoveInstance.Volume = 1.0f;
					mAirMoveInstance.Play();
					break;
				case SidePhase.ALLIED_MOVE:
					mTkMoveInstance = mTkMoveAllied.CreateInstance();
					mTkMoveInstance.Volume = 1.0f;
					mTkMoveInstance.Play();
					break;
				case SidePhase.ALLIED_FIRE:
					mTkFireInstance = mTkFireAllied.CreateInstance();
					mTkFireInstance.Volume = 1.0f;
					mTkFireInstance.Play();
					break;
				case SidePhase.AXIS_MOVE:
					mTkMoveInstance = mTkMoveAxis.CreateInstance();
					mTkMoveInstance.Volume = 1.0F;
					mTkMoveInstance.Play();
					break;
				case SidePhase.AXIS_FIRE:
					mTkFireInstance = mTkFireAxis.CreateInstance();
					mTkFireInstance.Volume = 1.0F;
					mTkFireInstance.Play();
					break;
				case SidePhase.TRANSPORT_MOVE:
					mTruckMoveInstance = mTruckMove1.CreateInstance();
					mTruckMoveInstance.Volume = 1.0f;
					mTruckMoveInstance.Play();
					break;
				default:
					return false;
			}
			return true;
		}
		public static void StopPhaseSound(SidePhase aSp)
		{
			try
			{
				// INVALID matches all three groups, which is how StopAllSounds clears every one of
				// them.
				if (aSp == SidePhase.ALLIED_MOVE || aSp == SidePhase.AXIS_MOVE || aSp == SidePhase.INVALID)
				{
					if (mTkMoveInstance != null)
						mTkMoveInstance.Stop();
					mTkMoveInstance = null;
				}

				if (aSp == SidePhase.ALLIED_FIRE || aSp == SidePhase.AXIS_FIRE || aSp == SidePhase.INVALID)
				{
					if (mTkFireInstance != null)
						mTkFireInstance.Stop();
					mTkFireInstance = null;
				}

				if (aSp == SidePhase.TRANSPORT_MOVE || aSp == SidePhase.INVALID)
				{
					if (mTruckMoveInstance != null)
						mTruckMoveInstance.Stop();
					mTruckMoveInstance = null;
				}
			}
			catch (Exception ex)
			{
				logger.Error("StopPhaseSound: aSp="+aSp+", got ex: "+ex);
			}
		}
		/// <summary>
		/// Stops phase sounds, then the defeat music and machine-gun instances, then any
		/// MediaPlayer song. A null instance throws inside the try, so the later stops in the list
		/// are skipped and only a log entry is written.
		/// </summary>
		public static void StopAllSounds()
		{
			try
			{
				StopPhaseSound(SidePhase.INVALID);
				mDefeatMusicInstance.Stop();
				mMgSoundInstance.Stop();

				MediaPlayer.Stop();
			}
			catch (Exception ex)
			{
				logger.Error("StopAllSounds: got ex: " + ex);
			}
		}
		/// <summary>
		/// Storm or no superiority gives 0 rounds; otherwise strong gives 4 (2 in cloud) and weak
		/// gives 2 (1 in cloud). Example: STRONG in CLEAR gives 4.
		/// </summary>
		public static int AirCombatRounds()
		{
			int rounds = 0;

			if (mWorkingValues.WeatherValue == WorkingValues.Weather.STORM
					   || mWorkingValues.SuperiorityType == WorkingValues.AirSuperiority.NONE)
				return 0;
			if (mWorkingValues.SuperiorityType == WorkingValues.AirSuperiority.STRONG)
			{
				if (mWorkingValues.WeatherValue == WorkingValues.Weather.CLOUD)
					rounds = 2;
				else
					rounds = 4;
			}
			else if (mWorkingValues.SuperiorityType == WorkingValues.AirSuperiority.WEAK)
			{
				if (mWorkingValues.WeatherValue == WorkingValues.Weather.CLOUD)
					rounds = 1;
				else
					rounds = 2;
			}
			return rounds;
		}
		/// <summary>
		/// Maps each weather value to a texture by name, and uses the "error" texture when the
		/// value has no case or the name has no texture.
		/// </summary>
		public static Texture2D GetWeatherPicture(WorkingValues.Weather aWeather)
		{
			Texture2D txFound = null;
			switch (aWeather)
			{
				case WorkingValues.Weather.CLEAR:
					txFound = mTextureList.GetTexture2D("CLEAR");
					break;
				case WorkingValues.Weather.CLOUD:
					txFound = mTextureList.GetTexture2D("CLOUD");
					break;
				case WorkingValues.Weather.STORM:
					txFound = mTextureList.GetTexture2D("STORM");
					break;
			}

			if (txFound == null)
				txFound = mTextureList.GetTexture2D("error");

			return txFound;
		}
		/// <summary>
		/// Same lookup as GetWeatherPicture, with the "error" texture as fallback.
		/// </summary>
		public static Texture2D GetAirSuperiorityPicture(WorkingValues.AirSuperiority aSuperiority)
		{
			Texture2D txFound = null;
			switch (aSuperiority)
			{
				case WorkingValues.AirSuperiority.STRONG:
					txFound = mTextureList.GetTexture2D("airstrong");
					break;
				case WorkingValues.AirSuperiority.WEAK:
					txFound = mTextureList.GetTexture2D("airweak");
					break;
				case WorkingValues.AirSuperiority.NONE:
					txFound = mTextureList.GetTexture2D("airnone");
					break;
			}

			if (txFound == null)
				txFound = mTextureList.GetTexture2D("error");

			return txFound;
		}
		public static Player GetCurrentPlayer()
		{
			return Utility.mAllList.GetCurAlliance().GetCurPlayer();
		}
		/// <summary>
		/// Plays a one-shot effect at centered pitch and pan only when an effect is given, the
		/// volume is not negative, aDisplay is true and, if aOnlyHuman is set, aColor is the human
		/// player's side.
		/// </summary>
		public static void PlayProvisional(Player.SideColor aColor,
			bool aOnlyHuman, SoundEffect aEffect, float aVolume, bool aDisplay)
		{
			if (aEffect == null || aVolume < 0.0f)
				return;
			if (aDisplay == false)
				return;
			if (aOnlyHuman && Utility.mAllList.GetHumanSide() != aColor)
				return;
			aEffect.Play(aVolume, 0.0f, 0.0f);
		}
		/// <summary>
		/// Only the new-scenario, main and victory screens have a leave hook; any other screen is
		/// left without a call.
		/// </summary>
		public static void LeaveCurrentScreen()
		{
			switch (Utility.mCurrentScreen)
			{
				case Utility.GameScreen.NEWSCEN:
					mNewScenarioScreen.LeaveScreen();
					break;
				case Utility.GameScreen.MAIN:
					mMainScreen.LeaveScreen();
					break;
				case Utility.GameScreen.VICTORY:
					mVictoryScreen.LeaveScreen();
					break;
				default:
					break;
			}
		}
		public static bool LoadScenario(Scenario aScenario)
		{
			aScenario.Logit(LogLevel.Info, "", "LoadScenario:");

			// player must be loaded first, because the miscVariable has a dependency
			// on it (showing only allied units)
			// miscVariables should be loaded before AllianceList. Use defaults, get
			//    the file, then assign it
			mWorkingValues = new WorkingValues(aScenario.MiscVarsValue);

			// Alliances, units and unit classes come next; SetDerived gets the infantry sprite
			// sheet to fill values the class list derives.
			mWorkingValues.Logit(LogLevel.Trace, "", "Util.LoadScenario:");
			mAllList = new AllianceList(aScenario.AllianceListValue);
			mMduList = new MainDisplayUnitList(aScenario.MduListValue);
			mClassList = new UnitClassList(aScenario.UnitClassListValue);
			mClassList.SetDerived(mInfantrySheet);
			mClassList.Logit(LogLevel.Trace, "", "Util.LoadScenario");
			aScenario.EventListValue.Logit(LogLevel.Trace, "",
				 "EventList for '" + aScenario.Parameters.Title + "'");

			// Load the hex board
			ScenParam sp = aScenario.Parameters;
			// The map texture comes from the scenario that mScenarioList reports as current, not
			// from aScenario's own parameters.
			Hexbrd.BuildBoard(mTextureList.GetTexture2D(mScenarioList.GetCurScenario().Parameters.Map), out mHBrd);
			mHBrd.PartialLogit(LogLevel.Debug, "LoadScenario: After BuildBoard");

			mDarkness = new Darkness();
			// The starting darkness level is the integer value of the weather enum.
			mDarkness.mStartingDarknessLevel = (int)mWorkingValues.WeatherValue;
			MainScreen.OwnerDarkenedMap();
			// Supply, movement and combat state and objective counts are set up once the board and
			// darkened map exist. The method returns true on every path that reaches the end.
			mMduList.DetermineSupplyMoveFight();
			mMduList.SetObjectiveCounts(mWorkingValues);
			logger.Info("\r\n");
			mMduList.Logit(LogLevel.Trace, "    ", "Util.LoadScenario, after mUnitList completed:");
			logger.Info("LoadScenario: returning success");
			return true;
		}
		/// <summary>
		/// Without a current scenario the threshold comes from a default ScenParam.
		/// </summary>
		public static int GetSmallThreshold()
		{
			ScenParam sp;
			if (mScenarioList.GetCurScenario() != null)
				sp = mScenarioList.GetCurScenario().Parameters;
			else
				sp = new ScenParam();
			return sp.SmallThreshold;
		}
		/// <summary>
		/// Puts the live game state into aScenario for writing. The working values are built anew
		/// from the live ones, and an ORDERS phase is stored as ORDERS_S on that new object, so the
		/// live phase stays ORDERS.
		/// </summary>
		public static void SaveToScenario(ScenParam sp, EventList evl, Scenario aScenario)
		{
			logger.Info("SaveToScenario:1: start");
			aScenario.MiscVarsValue = new WorkingValues(mWorkingValues);
			if (aScenario.MiscVarsValue.TurnPhaseValue == WorkingValues.TurnPhase.ORDERS)
				aScenario.MiscVarsValue.TurnPhaseValue = WorkingValues.TurnPhase.ORDERS_S;
			aScenario.AllianceListValue = mAllList;
			aScenario.MduListValue = mMduList;
			aScenario.UnitClassListValue = mClassList;
			aScenario.EventListValue = evl;
			aScenario.Parameters = sp;
			aScenario.Logit(LogLevel.Debug, "", "Scenario to write:");
			logger.Info("SaveToScenario: returning success");
		}
		public static WorkingValues.ZoomLevel GetZoom()
		{
			return mWorkingValues.Zoom;
		}
		/// <summary>
		/// Factor between map pixels and screen pixels: Tactical 4, Operational 2, Strategic 1, and
		/// any other value is treated as Tactical. aMakeSmaller gives the reciprocal (0.25, 0.5, 1)
		/// for going from screen to map.
		/// </summary>
		public static double GetZoomScale(bool aMakeSmaller)
		{
			switch (mWorkingValues.Zoom)
			{
				case WorkingValues.ZoomLevel.Tactical:
					if (aMakeSmaller == false)
						return 4.0;
					return 0.25;
				case WorkingValues.ZoomLevel.Operational:
					if (aMakeSmaller == false)
						return 2.0;
					return 0.5;
				case WorkingValues.ZoomLevel.Strategic:
					return 1.0;
				default:
					if (aMakeSmaller == false)
						return 4.0;
					return 0.25;
			}
		}
		/// <summary>
		/// Only position and the left and right buttons count; the scroll wheel and other buttons
		/// are ignored.
		/// </summary>
		public static bool MouseStateChanged()
		{
			bool retN = false;
			if (mouseStateCurrent.X != mouseStatePrevious.X)
				retN = true;
			if (mouseStateCurrent.Y != mouseStatePrevious.Y)
				retN = true;
			if (mouseStateCurrent.LeftButton != mouseStatePrevious.LeftButton)
				retN = true;
			if (mouseStateCurrent.RightButton != mouseStatePrevious.RightButton)
				retN = true;
			return retN;
		}
		/// <summary>
		/// Reports a press edge only, so a held button gives LEFT_DOWN or RIGHT_DOWN just on the
		/// first poll. If both buttons go down in the same poll, left wins.
		/// </summary>
		public static MousePressState MouseWasClicked()
		{
			if (mouseStateCurrent.LeftButton == ButtonState.Pressed
					   && mouseStatePrevious.LeftButton == ButtonState.Released)
				return MousePressState.LEFT_DOWN;
			if (mouseStateCurrent.RightButton == ButtonState.Pressed
					   && mouseStatePrevious.RightButton == ButtonState.Released)
				return MousePressState.RIGHT_DOWN;
			return MousePressState.NONE;
		}
		/// <summary>
		/// Draws the same text three times; the aLoc copy goes last so it sits above the two
		/// others, which can serve as a shadow or outline.
		/// </summary>
		public static void TripleDraw(SpriteBatch aSpriteBatch, String aTitle, SpriteFont aFont,
			Vector2 aLocL, Color aColorL, Vector2 aLocR, Color aColorR,
			Vector2 aLoc, Color aColor)
		{
			aSpriteBatch.DrawString(aFont, aTitle, aLocL, aColorL);
			aSpriteBatch.DrawString(aFont, aTitle, aLocR, aColorR);
			aSpriteBatch.DrawString(aFont, aTitle, aLoc, aColor);
		}
		public static Vector2 BoardToScreenPosCentered(Vector2 aHexRC)
		{
			return Utility.BoardToScreenPosCentered(new IntPoint(aHexRC));
		}
		/// <summary>
		/// Adds half of a 10-pixel tile scaled by the zoom to the top-left position. Example:
		/// Tactical zoom 4 gives a 40-pixel tile and an offset of (20, 20); Strategic gives (5, 5).
		/// </summary>
		public static Vector2 BoardToScreenPosCentered(IntPoint aHexRC)
		{
			Vector2 result = MapToScreenPos(BoardToMapPos(aHexRC));
			int zoomIn = (int)GetZoomScale(false);
			int tileW = 10 * zoomIn;
			int tileH = 10 * zoomIn;
			int spanX = tileW / 2;
			int spanY = tileH / 2;
			Vector2 delta = new Vector2(spanX, spanY);

			return delta + result;
		}
		public static Vector2 BoardToScreenPos(IntPoint aHexRC)
		{
			return MapToScreenPos(BoardToMapPos(aHexRC));
		}
		/// <summary>
		/// A null position or any exception gives (0, 0) with an Info log entry, so a failure here
		/// looks like the map origin.
		/// </summary>
		public static IntPoint BoardToMapPos(IntPoint aHexRC)
		{
			try
			{
				if (aHexRC == null)
				{
					logger.Info("BoardToMapPos: Got null aHexRC, returning 0,0!");
					return new IntPoint(0, 0);
				}
				int mapX = Hexbrd.ColToX(aHexRC.X);
				// The row needs the column too, because RowToY takes both values.
				int mapY = Hexbrd.RowToY(aHexRC.Y, aHexRC.X);
				return new IntPoint(mapX, mapY);
			}
			catch (Exception ex)
			{
				logger.Info("BoardToMapPos: Got ex: "+ex);
				return new IntPoint(0, 0);
			}
		}
		/// <summary>
		/// Screen = view origin + (map - scroll position) × zoom. Example: view X 100, MapPos.X 50,
		/// map x 60, Tactical: 100 + (60 - 50) × 4 = 140.
		/// </summary>
		public static Vector2 MapToScreenPos(IntPoint aMapPos)
		{
			int scrX = mViewArea.X + ((int)(aMapPos.X - mWorkingValues.MapPos.X)
					* ((int)GetZoomScale(false)));
			int scrY = mViewArea.Y + ((int)(aMapPos.Y - mWorkingValues.MapPos.Y)
					* ((int)GetZoomScale(false)));
			return new Vector2(scrX, scrY);
		}
		public static IntPoint ScreenToBoardPos(Vector2 aScreenPos)
		{
			return MapToBoardPos(ScreenToMapPos(aScreenPos));
		}
		/// <summary>
		/// Reverses MapToScreenPos. Example with the same values: (140 - 100) × 0.25 = 10, plus 50
		/// gives 60. The int cast cuts off the fraction, so 141 also maps to 60, and several screen
		/// pixels share one map pixel at higher zoom.
		/// </summary>
		public static IntPoint ScreenToMapPos(Vector2 aScreenPos)
		{
			int mapHoz, mapVt;

			// translate screen to view
			int vewX = (int)(aScreenPos.X - mViewArea.X);
			int vewY = (int)(aScreenPos.Y - mViewArea.Y);

			// Scale it
			int szX = (int)(vewX * GetZoomScale(true));
			int szY = (int)(vewY * GetZoomScale(true));

			// Scroll the map to the left when we need to move things to the left - follow the mouse
			mapHoz = (int)(szX + mWorkingValues.MapPos.X);
			mapVt = (int)(szY + mWorkingValues.MapPos.Y);
			return new IntPoint(mapHoz, mapVt);
		}
		/// <summary>
		/// The column is found first because YToRow also takes the x position.
		/// </summary>
		public static IntPoint MapToBoardPos(IntPoint aMapPos)
		{
			int aCol = Hexbrd.XToCol(aMapPos.X);
			int aRow = Hexbrd.YToRow(aMapPos.Y, aMapPos.X);
			return new IntPoint(aCol, aRow);
		}
		public static void LogStringList(LogLevel aLevel, String aIndent,
			String aHeader, List<string> aString)
		{
			string logS = LogStringListToString(aLevel, aIndent, aHeader, aString);
			logger.Log(aLevel, logS);
		}
		/// <summary>
		/// Returns "" when the level is turned off, so no text is built. Example: indent "  ",
		/// header "Names", list ["ab"] gives "  Names (Cnt=1)" and "      [0]: 'ab' (2)", each
		/// ending in CRLF.
		/// </summary>
		public static string LogStringListToString(LogLevel aLevel, String aIndent,
			String aHeader, List<string> aString)
		{
			if (!WithinLoggerLevel(logger, aLevel))
				return "";

			StringBuilder sb = new StringBuilder();
			sb.Append(aIndent + aHeader + " (Cnt=" + aString.Count + ")\r\n");
			for (int loop = 0; loop < aString.Count; loop++)
			{
				sb.Append(aIndent + "    [" + loop + "]: '" + aString[loop]
						  + "' (" + aString[loop].Length + ")\r\n");
			}
			return sb.ToString();
		}
		/// <summary>
		/// Error always counts as enabled whatever the configuration, and Fatal when the logger has
		/// it enabled. Any other level counts as disabled.
		/// </summary>
		public static bool WithinLoggerLevel(Logger aLogger, LogLevel aLevel)
		{
			if (aLevel == LogLevel.Trace)
			{
				if (aLogger.IsTraceEnabled)
					return true;
			}
			else if (aLevel == LogLevel.Debug)
			{
				if (aLogger.IsDebugEnabled)
					return true;
			}
			else if (aLevel == LogLevel.Info)
			{
				if (aLogger.IsInfoEnabled)
					return true;
			}
			else if (aLevel == LogLevel.Warn)
			{
				if (aLogger.IsWarnEnabled)
					return true;
			}
			else if (aLevel == LogLevel.Error)
				return true;
			else if (aLevel == LogLevel.Fatal)
			{
				if (aLogger.IsFatalEnabled)
					return true;
			}
			return false;
		}
		/// <summary>
		/// The position is cut to whole pixels first; Rectangle.Contains includes the left and top
		/// edges and excludes the right and bottom ones.
		/// </summary>
		public static bool InClientArea(Vector2 aPos)
		{
			Point pt = new Point((int)(aPos.X), (int)(aPos.Y));
			if (ScreenDimensions.mClientArea.Contains(pt))
				return true;
			return false;
		}
		public static bool InClientArea(IntPoint aPos)
		{
			Point pt = new Point((aPos.X), (aPos.Y));
			if (ScreenDimensions.mClientArea.Contains(pt))
				return true;
			return false;
		}
		/// <summary>
		/// Draws the rush flag when asked and moves the text 50 pixels right to clear it. The text
		/// reads "1 turn" or "N turns", with 0 giving "0 turns". It is centered vertically on the
		/// height of the "redflag1" texture whatever flag is drawn; example: 40-pixel flag and
		/// 20-pixel text give an offset of 10.
		/// </summary>
		public static void DrawRushFlagArrive(bool aDisplayFlag, int aPushFlags, int aArrive,
			SpriteFont aFont, Color aTextColor, Vector2 aLoc, SpriteBatch aSpriteBatch)
		{
			String str;
			int adjustFlag = 0;

			if (aDisplayFlag == true)
			{
				DrawRushFlag(aPushFlags, aLoc, aSpriteBatch);
				adjustFlag = 50;
			}

			if (aArrive == 1)
				str = "" + aArrive + " turn";
			else
				str = "" + aArrive + " turns";

			Vector2 origV2 = aFont.MeasureString(str);
			Vector2 newLoc = new Vector2(aLoc.X + adjustFlag,
				aLoc.Y + (mTextureList.GetTexture2D("redflag1").Height - origV2.Y) / 2.0f);
			aSpriteBatch.DrawString(aFont, str, newLoc, aTextColor);
		}
		/// <summary>
		/// Draws only the first item of the chosen sheet, at its own size, with the top-left corner
		/// at aLoc cut to whole pixels.
		/// </summary>
		public static void DrawRushFlag(int aPushFlags, Vector2 aLoc, SpriteBatch aSpriteBatch)
		{
			int picX = (int)(aLoc.X);   // sheet only
			int picY = (int)(aLoc.Y);

			Texture2D rushFlagTx;
			SpriteSheetList rushFlagSheet;
			SelectRushFlag(aPushFlags, out rushFlagTx, out rushFlagSheet);
			SpriteSheetItem srct = rushFlagSheet.GetItem(0);

			Rectangle destRe = new Rectangle(picX, picY, srct.Rect.Width, srct.Rect.Height);
			aSpriteBatch.Draw(rushFlagTx, destRe, srct.Rect, Color.White);
		}
		/// <summary>
		/// 1, 2 and 3 choose the matching red flag texture and sheet; any other count, including 0
		/// or a negative one, chooses the empty flag.
		/// </summary>
		public static void SelectRushFlag(int aPushFlags, out Texture2D aFlagTx, out SpriteSheetList aSheetList)
		{
			switch (aPushFlags)
			{
				case 1:
					aFlagTx = mTextureList.GetTexture2D("redflag1");
					aSheetList = mRedFlag1Sheet;
					break;
				case 2:
					aFlagTx = mTextureList.GetTexture2D("redflag2");
					aSheetList = mRedFlag2Sheet;
					break;
				case 3:
					aFlagTx = mTextureList.GetTexture2D("redflag3");
					aSheetList = mRedFlag3Sheet;
					break;
				default:
					aFlagTx = mTextureList.GetTexture2D("emptyflag");
					aSheetList = mEmptyFlagSheet;
					break;
			}
		}
		/// <summary>
		/// Trims the destination to aClipRegion and removes the same number of pixels from the
		/// source, so the two stay lined up only when both rectangles have the same size. Example:
		/// dest X 90 width 40, clip X 100: 10 is cut, dest becomes X 100 width 30, source X + 10
		/// width 30.
		/// </summary>
		public static void DrawClipped(SpriteBatch aSpriteBatch, Texture2D aTx,
			Rectangle aSrcRect, Rectangle aDestRect, Rectangle aClipRegion, Color aTinge)
		{
			Rectangle srcRect = new Rectangle(aSrcRect.X, aSrcRect.Y, aSrcRect.Width, aSrcRect.Height);
			Rectangle destRect = new Rectangle(aDestRect.X, aDestRect.Y, aDestRect.Width, aDestRect.Height);

			// Chop off the part that is left of the client area
			if (destRect.X < aClipRegion.X)
			{
				int newX = aClipRegion.X - destRect.X;
				destRect.X += newX;
				destRect.Width -= newX;
				srcRect.X += newX;
				srcRect.Width -= newX;
			}
			if (destRect.X + destRect.Width > aClipRegion.X + aClipRegion.Width)
			{
				int delX = (destRect.X + destRect.Width) - (aClipRegion.X + aClipRegion.Width);
				destRect.Width -= delX;
				srcRect.Width -= delX;
			}
			if (destRect.Y < aClipRegion.Y)
			{
				int newY = aClipRegion.Y - destRect.Y;
				destRect.Y += newY;
				destRect.Height -= newY;
				srcRect.Y += newY;
				srcRect.Height -= newY;
			}
			if (destRect.Y + destRect.Height > aClipRegion.Y + aClipRegion.Height)
			{
				int delY = (destRect.Y + destRect.Height) - (aClipRegion.Y + aClipRegion.Height);
				destRect.Height -= delY;
				srcRect.Height -= delY;
			}
			// If after all the clipping, still in the client area, draw it
			if (destRect.X < aClipRegion.X || destRect.X >= aClipRegion.X + aClipRegion.Width)
				return;
			if (destRect.Y < aClipRegion.Y || destRect.Y >= aClipRegion.Y + aClipRegion.Height)
				return;
			// A sprite fully to the left or above the clip is moved onto the clip edge but ends
			// with a negative size, so it is dropped here.
			if (srcRect.Width < 0 || srcRect.Height < 0 || destRect.Width < 0 || destRect.Height < 0)
				return;
			aSpriteBatch.Draw(aTx, destRect, srcRect, aTinge);
		}
		/// <summary>
		/// Picks the strip sprite named for the current zoom ("tac", "oper" or "strat", with "oper"
		/// for other values) and draws it at its own size at (aX, aY). A negative index from
		/// FindName falls back to the first item.
		/// </summary>
		public static void DrawStripSheet(SpriteBatch aSpriteBatch, SpriteSheetList aSsl,
			Texture2D aTx, int aX, int aY)
		{
			int indx;

			WorkingValues.ZoomLevel zoom = Utility.GetZoom();
			switch (zoom)
			{
				case WorkingValues.ZoomLevel.Tactical:
					indx = aSsl.FindName("tac");
					break;
				case WorkingValues.ZoomLevel.Operational:
					indx = aSsl.FindName("oper");
					break;
				case WorkingValues.ZoomLevel.Strategic:
					indx = aSsl.FindName("strat");
					break;
				default:
					indx = aSsl.FindName("oper");
					break;
			}

			if (indx < 0)
				indx = 0;
			SpriteSheetItem srct = aSsl.GetItem(indx);

			Rectangle destRe = new Rectangle(aX, aY, srct.Rect.Width, srct.Rect.Height);
			aSpriteBatch.Draw(aTx, destRe, srct.Rect, Color.White);
		}
		/// <summary>
		/// Returns the longest prefix of aText whose measured width fits in aPixels, trying from
		/// the full length down one character at a time. Example: if "Panz" is 28 pixels wide and
		/// "Panze" 34, a 30-pixel limit gives "Panz". Null, empty text, a limit under 2 or a first
		/// character that is already too wide give "".
		/// </summary>
		public static String SetPixelFit(String aText, SpriteFont aFont, int aPixels)
		{
			String testS;

			if (aText == null || aText.Length < 1 || aPixels < 2)
				return "";

			for (int loop = (aText.Length); loop >= 1; loop--)
			{
				testS = aText.Substring(0, loop);
				Vector2 dim2 = aFont.MeasureString(testS);
				if (dim2.X <= aPixels)
					return testS;
			}
			return "";
		}
		/// <summary>
		/// Keeps the last part after a backslash or slash, up to its first dot. Example:
		/// "maps\west.v2.xml" gives "west".
		/// </summary>
		public static string StripFrontBack(String aInput)
		{
			String[] words = aInput.Split(new Char[] { '\\', '/' });
			// A last part with no dot is returned whole, and one that starts with a dot gives "".
			String[] words2 = words[words.Length - 1].Split(new Char[] { '.' });
			return words2[0];
		}
		/// <summary>
		/// Decodes the whole array as UTF-8.
		/// </summary>
		private static String UTF8ByteArrayToString(Byte[] characters)
		{
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			String constructedString = encoding.GetString(characters);
			return (constructedString);
		}
		/// <summary>
		/// Hands out the counter's current value, then advances it, so two calls in a row give n
		/// and n+1.
		/// </summary>
		public static int GetNextId()
		{
			int ret;

			if (mWorkingValues == null)
				return Utility.INVALID;
			ret = mWorkingValues.NextId;
			mWorkingValues.NextId++;
			return ret;
		}
		/// <summary>
		/// Asks the unit list for candidate ids and keeps the first one that the event list does
		/// not already use. After 200 tries without a free id it gives -1.
		/// </summary>
		public static int GetNextUniqueID(MainDisplayUnitList aMduL, EventList aEventList)
		{
			int loop;
			int newID = -1;

			for (loop = 0; loop < 200; loop++)
			{
				newID = aMduL.GetNextUniqueID();
				if (aEventList.FindUnitId(newID) == -1)
					break;
			}
			if (loop >= 200)
				return -1;
			return newID;
		}
		/// <summary>
		/// Returns the left x that centers the text in the client width. Example: a 400-pixel
		/// string in a 1600-pixel client gives 600. Null or empty text gives half the width, and
		/// text wider than the client gives a negative x.
		/// </summary>
		public static int CenterTextInClient(SpriteFont aFont, String aValue)
		{
			int wide;

			if (aValue == null || aValue.Length < 1)
				wide = 0;
			else
			{
				Vector2 titleVect = aFont.MeasureString(aValue);
				wide = (int)(titleVect.X);
			}
			return (ScreenDimensions.mClientWidth - wide) / 2;
		}
		/// <summary>
		/// Turns off all named items, sets "endturn" off and "debugview" from the flag, then turns
		/// on each listed command. The list comes last, so an entry such as "endturn" turns that
		/// command back on.
		/// </summary>
		public static void OnlyActiveCommands(List<string> aActiveList, bool aAllowDebugView)
		{
			mMenuBar.DeactivateNamedItems();
			Utility.mMenuBar.MakeCommandActive("endturn", false);
			Utility.mMenuBar.MakeCommandActive("debugview", aAllowDebugView);
			foreach (String aStr in aActiveList)
			{
				Utility.mMenuBar.MakeCommandActive(aStr, true);
			}
		}
		/// <summary>
		/// A positive p zooms in one step (Strategic to Operational to Tactical), and zero or a
		/// negative p zooms out one step. The ends stay where they are, and an unknown level resets
		/// to Tactical. The main screen then updates its units for the new zoom, so mMainScreen has
		/// to be set.
		/// </summary>
		public static void AdjustZoom(int p)
		{
			switch (mWorkingValues.Zoom)
			{
				case WorkingValues.ZoomLevel.Tactical:
					if (p > 0)
						mWorkingValues.Zoom = WorkingValues.ZoomLevel.Tactical;
					else
						mWorkingValues.Zoom = WorkingValues.ZoomLevel.Operational;
					break;
				case WorkingValues.ZoomLevel.Operational:
					if (p > 0)
						mWorkingValues.Zoom = WorkingValues.ZoomLevel.Tactical;
					else
						mWorkingValues.Zoom = WorkingValues.ZoomLevel.Strategic;
					break;
				case WorkingValues.ZoomLevel.Strategic:
					if (p > 0)
						mWorkingValues.Zoom = WorkingValues.ZoomLevel.Operational;
					else
						mWorkingValues.Zoom = WorkingValues.ZoomLevel.Strategic;
					break;
				default:
					mWorkingValues.Zoom = WorkingValues.ZoomLevel.Tactical;
					break;
			}    // switch
			Utility.mMainScreen.UpdateUnitZoom();

		}
	}
}
