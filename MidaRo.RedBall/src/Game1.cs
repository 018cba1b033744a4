/*
 * Sets up and runs the game on the XNA Game base class. The constructor sizes the window and the
 * view rectangle. LoadContent fills static fields on Utility with textures, sprite sheets, sounds,
 * fonts, screens, the drop-down menu bar and the XML definition lists. Each frame, Update reads
 * the mouse and then the keyboard, and Draw draws whichever screen Utility.mCurrentScreen names.
 * Input handling shares the hovered area and position through Utility.mCurrentArea, mCurrentX and
 * mCurrentY; menu commands change mCurrentScreen. Load order matters: images and fonts must exist
 * before the menu bar and screens are built, and the XML lists are read last.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NLog;
using NLog.Targets;
using System.IO;
using MidaRo.QuadaTor;
using MidaRo.BribeVan;

namespace MidaRo.RedBall
{

	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class Game1 : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// typeof(...).ToString() gives the namespace-qualified type name, so this holds
		/// "MidaRo.RedBall.Game1".
		/// </summary>
		public static  string CLASS_NAME = typeof(Game1).ToString();
		/// <summary>
		/// GetCurrentClassLogger names the NLog logger after this class, so every message below is
		/// tagged with it.
		/// </summary>
		private static Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Created in the constructor; its preferred back buffer size is set there and applied at
		/// once.
		/// </summary>
		GraphicsDeviceManager graphics;
		/// <summary>
		/// Stays null until LoadContent creates it; InitImages and Draw both depend on it.
		/// </summary>
		SpriteBatch spriteBatch;
		
		/// <summary>
		/// Works out the client size, the view rectangle and the back buffer size before the game
		/// loop starts.
		/// </summary>
		public Game1()
		{
			// Any exception during setup is logged and turns into an Exit request instead of
			// escaping the constructor, so fields after the failing step may stay unset.
			try
			{
				graphics = new GraphicsDeviceManager(this);
				// Every Content.Load call and TextureItem below resolves its asset names under
				// this folder.
				Content.RootDirectory = "Content";
			
				// Fills ScreenDimensions.mClientWidth and mClientHeight, which every size computed
				// below reads, so it must come first.
				ScreenDimensions.InitDisplay(graphics);
			
				// The view is 77% of the client width, truncated; a 1366-wide client gives
				// 1051.82, which becomes 1051.
				Utility.mViewWidth = (int)(ScreenDimensions.mClientWidth * 0.77);
			
				// Odd widths lose one pixel, so the 1051 above becomes 1050 and the view width is
				// always even.
				if (Utility.mViewWidth % 2 == 1) {
					Utility.mViewWidth--;
				}
			
				// Not sure why width seems to be too short, but height is fine
				Utility.mViewHeight = (int)(ScreenDimensions.mClientHeight * 0.87);
			
				// Same rule for height: a 1080-high client gives 939.6, truncated to 939, then
				// made even as 938.
				if (Utility.mViewHeight % 2 == 1) {
					Utility.mViewHeight--;
				}
			
				// The view origin is fixed at x 10, y 72 whatever the client size; with a
				// 1600-wide client the view spans x 10 to 1242.
				Utility.mViewArea = new Rectangle (10,
				                             72,
				                             Utility.mViewWidth,
				                             Utility.mViewHeight);

				// Logs client size and derived view size together so the 0.77 and 0.87 scaling can
				// be checked.
				logger.Info ("Game1:1: client (" + ScreenDimensions.mClientWidth + "," + ScreenDimensions.mClientHeight + 
				             "), view (" + Utility.mViewWidth + "," + Utility.mViewHeight + ")");
				// The window bounds are logged before and after ApplyChanges so the effect of the
				// new back buffer size shows in the log.
				logger.Info ("Game1:2: GameWindow= " + Window.ClientBounds);

				// The back buffer takes the full client size, not the smaller view size computed
				// above.
				graphics.PreferredBackBufferWidth = ScreenDimensions.mClientWidth;
				graphics.PreferredBackBufferHeight = ScreenDimensions.mClientHeight;

				// Applies the preferred back buffer sizes now, rather than waiting for the device
				// to be created later.
				graphics.ApplyChanges ();

				logger.Info ("Game1:3: (After) GameWindow= " + Window.ClientBounds);
			}
			catch (Exception e)
			{
				logger.Error ("Game1: Got exception '" + e + "'");
				// Exit asks the game to shut down; the constructor itself still returns normally.
				Exit ();
			}
		}
		
		
		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			// Runs after the constructor and before LoadContent.
			logger.Info ("Game1.Initialize: start");
			// Keeps the system cursor drawn, since no cursor sprite is drawn in Draw.
			IsMouseVisible = true;
			
			// Seeds previous and current mouse states with the same snapshot, so the first
			// GetInput measures wheel movement from this value rather than from a default state.
			Utility.mouseStateCurrent = Mouse.GetState();
			Utility.mouseStatePrevious = Utility.mouseStateCurrent;
		
			// Keys already held at startup sit in both snapshots, so the first HandlePressedKeys
			// finds them down in the previous state and does not report them as new presses.
			Utility.keyboardStateCurrent = Keyboard.GetState();
			Utility.keyboardStatePrevious = Utility.keyboardStateCurrent;

			// The window is only moved after base.Initialize, once the graphics
			// device has created the window.
			base.Initialize();
			// Logged before the move, for comparison with the log line after it.
			logger.Info ("Initialize:2: GameWindow= " + Window.ClientBounds);

			// The window is moved to 4,3, near the top-left corner, so the full-client-size back
			// buffer fits on screen.
			Window.Position = new Point(4,3);
			
			// Confirms the window position after the move.
			logger.Info ("Initialize:3: (After) GameWindow= " + Window.ClientBounds);
		}
		
		/// <summary>
		/// Reads the ring, help and terrain definition files in that order and stops at the first
		/// failure, returning false without reading the rest; returns true only when all three
		/// succeed.
		/// </summary>
		private bool ReadListsFromXml()
		{
			// ReadRingFile fills Utility.eringl and Utility.oringl by reference and signals
			// failure with a negative return value.
			if (RingList.ReadRingFile (ref Utility.eringl, ref Utility.oringl) < 0) {
				logger.Error ("ReadListsFromXml: Read ReadRingFile failed, returning false");
				return false;
			}
			
			// A fresh HelpList replaces any earlier one before reading.
			Utility.mHelpList = new HelpList();
			
			// The help file is read against the font and texture lists, so the font count is
			// logged beforehand; both lists must already be loaded, which LoadContent ensures by
			// calling this last.
			logger.Info ("ReadListsFromXml: mFontList cnt=" + Utility.mFontList.GetCount());

			// The help file reads the font and texture lists; a false return stops the remaining
			// reads.
			if (!Utility.mHelpList.ReadFile ("XML/help.xml", Utility.mFontList, Utility.mTextureList)) {
				logger.Error ("ReadListsFromXml: Read help.xml failed, returning false");
				return false;
			}
			
			// Like the help list, the terrain list is replaced before its file is read.
			Utility.mPtList = new PixelTerrainList();
			
			if (!Utility.mPtList.ReadFile ("XML/terraindefs.xml")) {
				logger.Info("ReadListsFromXml: Read terraindefs.xml failed, returning false");
				return false;
			}
			// Dumps the whole terrain list at Debug level, so it only appears when Debug logging
			// is on.
			Utility.mPtList.Logit (LogLevel.Debug, "", "ReadListsFromXml: Read TerrainList:");
			
			logger.Info ("ReadListsFromXml: returning success");
			// Reached only when all three files were read.
			return true;
		}

		/// <summary>
		/// Builds the drop-down menu bar into Utility.mMenuBar. Each DropMenuItem takes display
		/// text, a command string and a flag. The command strings are the keys HandleMenuBarClick
		/// switches on, so renaming one here needs the matching case changed there.
		/// </summary>
		public void LoadMenuBar()
		{	
			// Needs the fonts loaded by InitFonts, which LoadContent calls before this method.
			SpriteFont font = Utility.mFontList.GetFont ("Consolas12Bold");
			// Reused for every item below; each AddItem receives a new instance.
			DropMenuItem menuItem;
			
			// Black background for the bar, with the black and white solid textures built in
			// InitImages, so InitImages must run first.
			Color backColor = Color.Black;
			// The bar is as wide as the whole client area, not the view rectangle.
			Utility.mMenuBar = new DropMenuBar (Utility.blackTx, Utility.whiteTx, font, backColor, MidaRo.BribeVan.ScreenDimensions.mClientWidth);
				
			// File
			DropMenuList menuList = new DropMenuList (new DropMenuItem ("File", "", true));
			// Item flags start false for Save Game, Alliances, Messages, Show Move Costs, Show
			// Strategic Supplies and Downgrade Source, and true for the rest of the entries in
			// these lists.
			menuItem = new DropMenuItem ("New Scenario", "newscen", true);
			menuList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Load Game", "load", true);
			menuList.AddItem (menuItem);	
			// Save Game is one of the items created with its flag false.
			menuItem = new DropMenuItem ("Save Game", "save", false);
			menuList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Exit", "exit", true);
			menuList.AddItem (menuItem);	
			// Lists are added to the bar in the order they are built here: File, Command, Help, a
			// separator, Build, Show, a second separator, End Turn.
			Utility.mMenuBar.AddItem (menuList);

			// Command
			DropMenuList cmdList = new DropMenuList (new DropMenuItem ("Command", "", true));
			menuItem = new DropMenuItem ("Zoom In (or mouse wheel)", "zoomin", true);
			cmdList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Zoom Out (or mouse wheel)", "zoomout", true);
			cmdList.AddItem (menuItem);	
			// Alliances is created with its flag false; its "alliance" command leaves the current
			// screen for the alliance screen.
			menuItem = new DropMenuItem ("Alliances", "alliance", false);
			cmdList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Messages", "messages", false);
			cmdList.AddItem (menuItem);	
			// Debug View's flag follows Utility.mAllowDebugView, the same switch
			// HandleMenuBarClick checks before toggling Utility.mDebugView.
			menuItem = new DropMenuItem ("Debug View", "debugview", Utility.mAllowDebugView);
			cmdList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Show Move Costs", "movecost", false);
			cmdList.AddItem (menuItem);	
			// The "movecost" and "stratsupply" commands toggle Utility.mShowMoveCosts and
			// Utility.mShowStrategicSupply respectively.
			menuItem = new DropMenuItem ("Show Strategic Supplies", "stratsupply", false);
			cmdList.AddItem (menuItem);	
			// The "downgrade" command only has an effect when the main screen is current.
			menuItem = new DropMenuItem ("Downgrade Source", "downgrade", false);
			cmdList.AddItem (menuItem);	
			// The Command list is added to the bar only after all its items are in place.
			Utility.mMenuBar.AddItem (cmdList);
				
			// Help
			DropMenuList helpList = new DropMenuList (new DropMenuItem ("Help", "", true));
			menuItem = new DropMenuItem ("About", "about", true);
			helpList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Instructions", "instruc", true);
			helpList.AddItem (menuItem);	
			// About and Instructions each switch to their own screen.
			Utility.mMenuBar.AddItem (helpList);

			// Sep
			DropMenuList sepList = new DropMenuList (new DropMenuItem ("---", "", false));
			// Separator headers have an empty command string and hold no items.
			Utility.mMenuBar.AddItem (sepList);

			// Build
			DropMenuList buildList = new DropMenuList (new DropMenuItem ("Build", "build", false));
			// Build and End Turn are bare headers with no items; their own command strings,
			// "build" and "endturn", are handled directly in HandleMenuBarClick and only act on
			// the main screen.
			Utility.mMenuBar.AddItem (buildList);

			// Show
			DropMenuList showList = new DropMenuList (new DropMenuItem ("Show", "", true));
			// The Show items set which fill bar units display; "showNone" matches the NONE value
			// given to WorkingValues in LoadContent.
			menuItem = new DropMenuItem ("None", "showNone", true);
			showList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Tank Level", "showTank", true);
			showList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Infantry", "showInf", true);
			showList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Artillery", "showArty", true);
			showList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Food", "showFood", true);
			showList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Fuel", "showFuel", true);
			showList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Medicine", "showMed", true);
			showList.AddItem (menuItem);	
			menuItem = new DropMenuItem ("Ammunition", "showAmmo", true);
			showList.AddItem (menuItem);	
			// "showEnt" selects the entertainment fill bar, the last of the nine Show options.
			menuItem = new DropMenuItem ("Entertainment", "showEnt", true);
			showList.AddItem (menuItem);	
			// The Show list joins the bar after Build, before the second separator.
			Utility.mMenuBar.AddItem (showList);
			
			// Sep
			DropMenuList sepList2 = new DropMenuList (new DropMenuItem ("---", "", false));
			// A second separator with an empty command, separating Show from End Turn.
			Utility.mMenuBar.AddItem (sepList2);

			// EndTurn
			DropMenuList endturnList = new DropMenuList (new DropMenuItem ("End Turn", "endturn", false));
			// End Turn closes the bar as its last header.
			Utility.mMenuBar.AddItem (endturnList);

			// Propagate
			Utility.mMenuBar.Propagate ();
			// Writes an empty line to the log.
			logger.Info ("");
		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			// Called once by the framework after Initialize; everything the screens and input
			// handlers read from Utility is created here.
			logger.Info ("LoadContent: start");

			// Create a new SpriteBatch, which can be used to draw textures.
			spriteBatch = new SpriteBatch(GraphicsDevice);
			// The font list exists before InitImages but is only filled by InitFonts after images,
			// sprite sheets and sounds are loaded.
			Utility.mFontList = new SpriteFontList ();
		
			// Needs the sprite batch just created, because the solid color textures are made from
			// it.
			InitImages (spriteBatch);
			// Throws if any sprite sheet XML fails to read; nothing here catches it.
			InitSpriteSheets ();
			InitSounds ();
			// Must run before GetItem(0) below, which assumes at least one font was loaded.
			Utility.mFontList.InitFonts (Content);
			
			// The first loaded font is the template: its SpriteFont is passed to each of the four
			// Arial bold entries, at 10, 16, 28 and 64 points.
			SpriteFontItem ctrFont = Utility.mFontList.GetItem (0);
			Utility.mFontList.AddItem (new SpriteFontItem (Content, "Arial10Bold", "Arial", 10, true, ctrFont.SpriteFontValue));
			Utility.mFontList.AddItem (new SpriteFontItem (Content, "Arial16Bold", "Arial", 16, true, ctrFont.SpriteFontValue));
			Utility.mFontList.AddItem (new SpriteFontItem (Content, "Arial28Bold", "Arial", 28, true, ctrFont.SpriteFontValue));
			Utility.mFontList.AddItem (new SpriteFontItem (Content, "Arial64Bold", "Arial", 64, true, ctrFont.SpriteFontValue));
			
			// Empty containers for later scenario, unit class and summary data.
			Utility.mScenarioList = new ScenarioList ();
			Utility.mClassList = new UnitClassList ();
			// The hex board starts at 20 by 20.
			Utility.mHBrd = new Hexbrd (20, 20);
			Utility.mBattleSummaryList = new BattleSummaryList ();
			// Delivery summaries reuse the battle summary list type.
			Utility.mDeliverySummaryList = new BattleSummaryList ();
		
			// The starting working values: the START turn phase, Strategic zoom, clear weather,
			// the white side, an empty squadron list, path display off and NONE as the fill bar
			// type, which matches the "None" Show item.
			Utility.mWorkingValues = new WorkingValues (1, 2, WorkingValues.TurnPhase.START, 2, 
			                                            WorkingValues.ZoomLevel.Strategic,
			                                            new Vector2 (1f, 10f), 	// mMapLoc
				50, 50,	// mNumCenterCols, mNumCenterRows
				25, 25,	// mMapDblCols, mMapDblRows
				100, 101, // mDisplayRadius, mHexLineFirst
				WorkingValues.Weather.CLEAR, 
				new SquadronList (),
				Player.SideColor.WHITE,
				WorkingValues.AirSuperiority.STRONG,
				false,	// mShowPath
				2, Unit.FillBarType.NONE);

			// Every screen is built before LoadMenuBar and before the intro screen is entered.
			Utility.mIntroScreen = new IntroScreen();
			Utility.mMainScreen = new MainScreen();
			// The message screen is the one that takes the graphics device.
			Utility.mMessageScreen = new MessageScreen(GraphicsDevice);
			Utility.mLoadSaveScreen = new LoadSaveScreen();
			
			// The "background" texture comes from the Content/Textures files loaded in InitImages.
			Texture2D bkTx = Utility.mTextureList.GetTexture2D ("background");
			// Title and body text on the instructions screen use the same Arial bold font.
			SpriteFont titleFontValue = Utility.mFontList.GetArialBoldFont(5);
			SpriteFont normalFontValue = Utility.mFontList.GetArialBoldFont(5);
			// Olive, black and white colors plus the white solid texture style the instructions
			// screen.
			Utility.mInstrucScreen = new InstrucScreen (bkTx, 
			                                                 "Red Ball Express Instructions",
			                                                 titleFontValue, normalFontValue,
			                                                 Color.Olive,
			                                                 Color.Black, Color.White,
			                                                 Utility.whiteTx);
			
			// The About screen gets the same background texture.
			Texture2D bkTx2 = Utility.mTextureList.GetTexture2D ("background");
			// The About screen's main font uses a different GetArialBoldFont argument from its
			// body font.
			SpriteFont mainFontValue = Utility.mFontList.GetArialBoldFont(6);
			SpriteFont bodyFontValue = Utility.mFontList.GetArialBoldFont(5);
			string copyStr = "Copyright 2012-2024 by Jordan Example";
			Utility.mAboutScreen = new AboutScreen (bkTx2, "About Red Ball Express",
			                                             copyStr,
			                                             mainFontValue, bodyFontValue,
			                                             Color.Olive, Color.Black, Color.White);
			
			Utility.mVictoryScreen = new VictoryScreen ();
			Utility.mNewScenarioScreen = new NewScenarioScreen ();
			Utility.mAllianceScreen = new AllianceScreen ();
			Utility.mOrderScreen = new OrderScreen ();
			Utility.mSelectClickScreen = new SelectClickScreen ();
			// The game opens on the intro screen with nothing hovered; -1 is the "no position"
			// value that GetMouseArea also returns.
			Utility.mCurrentScreen = Utility.GameScreen.INTRO;
			Utility.mCurrentArea = null;
			Utility.mCurrentX = -1;
			Utility.mCurrentY = -1;
			// Built here because it needs the fonts and solid textures loaded above.
			LoadMenuBar ();
			// The intro screen is entered here, before the XML lists are read.
			Utility.mIntroScreen.EnterScreen ();
			
			// Read last because the help file needs both the font and texture lists; on failure
			// Exit is requested and LoadContent still returns normally.
			if (!ReadListsFromXml ()) {
				logger.Error ("LoadContent: failed to read in at least 1 definition file");
				Exit ();
			}
		}
		
		/// <summary>
		/// Fills Utility.mTextureList from every .xnb file under Content/Textures, then builds nine
		/// solid color textures and logs how long they took.
		/// </summary>
		private void InitImages(SpriteBatch aSpriteBatch)
		{
			logger.Info ("InitImages:1:");
			// The first texture that loads becomes the fallback passed to each later TextureItem.
			Texture2D        defaultTx = null;
			Utility.mTextureList = new TextureList ();
			// "error" is loaded first, so if it loads it becomes the fallback for every texture
			// after it.
			AddTexture (Utility.mTextureList, "error", ref defaultTx);
			// The folder path is relative to the process working directory, not to
			// Content.RootDirectory.
			foreach (string fn in Directory.GetFiles("./Content/Textures", "*.xnb"))
			{
				// StripFrontBack turns the file path into the name passed to AddTexture as the
				// content name.
				string 		nameS = Utility.StripFrontBack(fn);
				logger.Debug ("InitImages: AddImages(" + nameS + ")");
				AddTexture (Utility.mTextureList, nameS, ref defaultTx);
			}
			
			// Start time for measuring how long the solid textures take to build.
			DateTime aTime = System.DateTime.Now;
			// Each solid texture is 1920 by 1600 pixels, whatever the client size.
			const int MAP_WIDTH = 1920;
			const int MAP_HEIGHT = 1600;
			Utility.blackTx = MyGraphics.ColorToTexture (aSpriteBatch, Color.Black, MAP_WIDTH, MAP_HEIGHT);
			Utility.whiteTx = MyGraphics.ColorToTexture (aSpriteBatch, Color.White, MAP_WIDTH, MAP_HEIGHT);
			Utility.redTx = MyGraphics.ColorToTexture (aSpriteBatch, Color.Red, MAP_WIDTH, MAP_HEIGHT);
			// Colors without a named constant are given as explicit RGB values.
			Utility.ltgrayTx = MyGraphics.ColorToTexture (aSpriteBatch, new Color (195, 195, 195), MAP_WIDTH, MAP_HEIGHT);
			Utility.yellowTx = MyGraphics.ColorToTexture (aSpriteBatch, new Color (255, 242, 0), MAP_WIDTH, MAP_HEIGHT);
			Utility.ltyellowTx = MyGraphics.ColorToTexture (aSpriteBatch, new Color (240, 230, 140), MAP_WIDTH, MAP_HEIGHT);
			Utility.pinkTx = MyGraphics.ColorToTexture (aSpriteBatch, new Color (255, 174, 201), MAP_WIDTH, MAP_HEIGHT);
			Utility.orangeTx = MyGraphics.ColorToTexture (aSpriteBatch, new Color (255, 165, 0), MAP_WIDTH, MAP_HEIGHT);
			Utility.greenTx = MyGraphics.ColorToTexture (aSpriteBatch, Color.Green, MAP_WIDTH, MAP_HEIGHT);

			// The ss\.fff format prints only the seconds component with milliseconds, so 1.25
			// seconds prints "01.250" and whole minutes are not shown.
			TimeSpan  useTime = System.DateTime.Now - aTime;
			logger.Info ("InitImages: Creating solid images took " + useTime.ToString(@"ss\.fff") + " sec");
			// The count includes the "error" entry and every file found, whether or not its
			// texture loaded.
			logger.Info ("InitImages: mTextureList has " + Utility.mTextureList.GetCount() + " images");
		}

		/// <summary>
		/// Loads twenty sprite sheets into Utility fields, each pairing an image name with its XML
		/// layout file; the first failure throws and aborts the remaining sheets and LoadContent.
		/// </summary>
		private void InitSpriteSheets()
		{
			LoadSheet ("playerabackstrip.png", out Utility.mPlayerABackSheet, "playerabackstrip.xml");
			LoadSheet ("playerbackstrip.png", out Utility.mPlayerBackSheet, "playerbackstrip.xml");
			LoadSheet ("playeraforwstrip.png", out Utility.mPlayerAForwSheet, "playeraforwstrip.xml");
			LoadSheet ("playerforwstrip.png", out Utility.mPlayerForwSheet, "playerforwstrip.xml");
			LoadSheet ("infantrystrip.png", out Utility.mInfantrySheet, "infantrystrip.xml");
			LoadSheet ("depotstrip.png", out Utility.mDepotSheet, "depotstrip.xml");
			LoadSheet ("maxstrip.png", out Utility.mMaxSheet, "maxstrip.xml");
			LoadSheet ("goldstrip.png", out Utility.mGoldSheet, "goldstrip.xml");
			LoadSheet ("silverstrip.png", out Utility.mSilverSheet, "silverstrip.xml");
			// Here the XML name differs from the image name: "fillbars.png" pairs with
			// "fillbarsstrip.xml".
			LoadSheet ("fillbars.png", out Utility.mFillBarsSheet, "fillbarsstrip.xml");
			LoadSheet ("crossstrip.png", out Utility.mCrossSheet, "crossstrip.xml");
			LoadSheet ("redhex.png", out Utility.mRedHexSheet, "redhexstrip.xml");
			LoadSheet ("blackhex.png", out Utility.mBlackHexSheet, "blackhexstrip.xml");
			LoadSheet ("greenhex.png", out Utility.mGreenHexSheet, "greenhexstrip.xml");
			LoadSheet ("yellowhex.png", out Utility.mYellowHexSheet, "yellowhexstrip.xml");
			LoadSheet ("whitehex.png", out Utility.mWhiteHexSheet, "whitehexstrip.xml");
			// The flag sheets are loaded last.
			LoadSheet ("emptyflag", out Utility.mEmptyFlagSheet, "emptyflagstrip.xml");
			LoadSheet ("redflag1.png", out Utility.mRedFlag1Sheet, "redflag1strip.xml");
			LoadSheet ("redflag2.png", out Utility.mRedFlag2Sheet, "redflag2strip.xml");
			LoadSheet ("redflag3.png", out Utility.mRedFlag3Sheet, "redflag3strip.xml");
		}
		
		/// <summary>
		/// Because aSsl is an out parameter bound to a Utility field, that field already holds the
		/// new list when the read fails and the exception is thrown.
		/// </summary>
		private void LoadSheet(string aPngName, out SpriteSheetList aSsl, string aXmlFile)
		{
			aSsl = new SpriteSheetList (aPngName);
			// The layout file is looked up under the "XML/" folder.
			if (!(aSsl.ReadFile ("XML/" + aXmlFile))) {
				logger.Error ("LoadSheet: Failed to load " + aXmlFile);
				// A failed read becomes an exception so loading cannot continue with a missing
				// sheet.
				throw new Exception ("Failed to load " + aXmlFile);
			}
		}

		/// <summary>
		/// Wraps one content texture in a TextureItem with the current fallback, and records its
		/// texture as the fallback if none exists yet.
		/// </summary>
		private void AddTexture (TextureList aList, string aContentName, ref Texture2D defaultTx)
		{
			// The TextureItem loads from the "Textures" subfolder of Content and is given the
			// current fallback, which may still be null.
			TextureItem texture = new TextureItem (Content, "Textures", aContentName, defaultTx);
			
			// The fallback is set once, from the first item whose TextureValue is not null, and
			// never replaced after that.
			if (defaultTx == null && (texture.TextureValue != null)) {
				defaultTx = texture.TextureValue;
			}
			// Every item is added to the list, including ones whose TextureValue is null.
			aList.AddItem (texture);
		}
		
		/// <summary>
		/// Loads the songs and sound effects into Utility fields and starts the army song through
		/// MediaPlayer.
		/// </summary>
		private void InitSounds()
		{
			logger.Info ("InitSounds:1:");
			// Songs play through MediaPlayer; the other sounds below are SoundEffects.
			Utility.mArmySong = Content.Load<Song> ("Sounds/usarmy");
			Utility.mStarsStripes = Content.Load<Song> ("Sounds/StarsStripesShort");
			
			Utility.mBoom = Content.Load<SoundEffect> ("Sounds/boom");
			// Boom, machine gun and defeat sounds each get one reusable instance at full volume.
			Utility.mBoomInstance = Utility.mBoom.CreateInstance ();
			Utility.mBoomInstance.Volume = 1.0f;
			
			Utility.mMgSound = Content.Load<SoundEffect> ("Sounds/MG");
			Utility.mMgSoundInstance = Utility.mMgSound.CreateInstance ();
			Utility.mMgSoundInstance.Volume = 1.0f;
			
			Utility.mDefeatMusic = Content.Load<SoundEffect> ("Sounds/DEFEAT");
			Utility.mDefeatMusicInstance = Utility.mDefeatMusic.CreateInstance ();
			Utility.mDefeatMusicInstance.Volume = 1.0f;
			
			// These effects are kept without a stored instance.
			Utility.mClickSound = Content.Load<SoundEffect>("Sounds/typekey");
			Utility.mErrorSound = Content.Load<SoundEffect>("Sounds/beeprobo");
			Utility.mBuildSound = Content.Load<SoundEffect>("Sounds/BUILD");
			Utility.mTkMoveAllied = Content.Load<SoundEffect>("Sounds/TKMOVE1");
			Utility.mTkMoveAxis = Content.Load<SoundEffect>("Sounds/TKMOVE2");
			// The move, fire and truck instance fields start null.
			Utility.mTkMoveInstance = null;
			Utility.mAirMoveAllied = Content.Load<SoundEffect>("Sounds/AIRMOVE");
			Utility.mAirFireAllied = Content.Load<SoundEffect>("Sounds/AIRFIRE");
			Utility.mTkMoveInstance = null;
			Utility.mTkFireAllied = Content.Load<SoundEffect>("Sounds/TKFIRE1");
			Utility.mTkFireAxis = Content.Load<SoundEffect>("Sounds/TKFIRE2");
			Utility.mTkFireInstance = null;
			Utility.mTruckMove1 = Content.Load<SoundEffect>("Sounds/TRUCK1");
			Utility.mTruckMove2 = Content.Load<SoundEffect>("Sounds/TRUCK2");

			// Starts with no truck move instance.
			Utility.mTruckMoveInstance = null;

			// The army song starts as soon as content loads, so it plays during the intro screen.
			MediaPlayer.Play (Utility.mArmySong);
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update (GameTime gameTime)
		{
			// Allows the game to exit
			if (GamePad.GetState (PlayerIndex.One).Buttons.Back == ButtonState.Pressed ||
						Keyboard.GetState().IsKeyDown(Keys.Escape))
				this.Exit();
			
			// Mouse input is handled before keyboard input, and both before the per-screen
			// updates, so screen updates see this frame's clicks and key presses.
			GetInput ();
			GetKeyboardInput ();
			// Only the main and victory screens do per-frame work.
			PerformUpdates (gameTime);

			// Lets the base Game update any registered components.
			base.Update(gameTime);
		}
		
		/// <summary>
		/// Moves the current keyboard snapshot to previous before taking a new one;
		/// HandlePressedKeys needs both to find new presses.
		/// </summary>
		public void GetKeyboardInput()
		{
			// Must come before the new read, otherwise previous and current would hold the same
			// snapshot.
			Utility.keyboardStatePrevious = Utility.keyboardStateCurrent;
			Utility.keyboardStateCurrent = Keyboard.GetState ();
			
			// Runs on every frame, even when no key is down.
			HandlePressedKeys ();
		}

		/// <summary>
		/// GetInput will show the location of the cursor
		/// and the target of the mouse 
		/// </summary>
		public void GetInput()
		{
			// The old current state becomes previous, so the wheel and click checks compare
			// against the last frame.
			Utility.mouseStatePrevious = Utility.mouseStateCurrent;

			// scroll
			int mouseWheelPrev = Utility.mouseStatePrevious.ScrollWheelValue;
			// ScrollWheelValue is cumulative, so the difference from the previous value is this
			// frame's movement: 240 then 360 gives +120.
			Utility.mouseStateCurrent = Mouse.GetState();
			// Wheel movement is handled before the MouseStateChanged check below, so an early
			// return cannot skip it.
			if (Utility.mouseStateCurrent.ScrollWheelValue != mouseWheelPrev) {
				int scrollWheelAdj = Utility.mouseStateCurrent.ScrollWheelValue - mouseWheelPrev;
				// Only the sign of the difference matters in HandleMouseWheel.
				HandleMouseWheel (scrollWheelAdj);
			}
			
			// rest
			if (!Utility.MouseStateChanged ()) {
				// When Utility.MouseStateChanged reports no change, hover and click handling are
				// skipped for this frame.
				return;
			}
			
			SurfaceItem newArea;
			int newX, newY;
			// Finds the area under the cursor, with the menu bar taking priority over the screen.
			GetMouseArea (out newArea, out newX, out newY);
			
			// see if mouse moved
			if (Utility.mCurrentArea != newArea || Utility.mCurrentX != newX || Utility.mCurrentY != newY) {
				// Only a change of area or position triggers the clear and highlight calls, so a
				// stationary cursor does not redraw hover state.
				HandleMouseMove(newArea, newX, newY);
			}

			// check clicks
			Utility.MousePressState mps = Utility.MouseWasClicked ();	
			// Clicks go to HandleMouseClick after the hover position has been updated, so they act
			// on the area under the cursor now.
			if (mps != Utility.MousePressState.NONE) {
				HandleMouseClick (mps);
			}
		}
		
		/// <summary>
		/// Zooms one step in for a positive wheel change and one step out for a negative one, but
		/// only during the ORDERS phase; +120 and +480 both give a single AdjustZoom(1).
		/// </summary>
		private void HandleMouseWheel(int scrollWheelAdj)
		{
			// Zoom by wheel is ignored in every phase but ORDERS.
			WorkingValues.TurnPhase curPhase = Utility.mWorkingValues.TurnPhaseValue;		
			if (scrollWheelAdj > 0 && curPhase == WorkingValues.TurnPhase.ORDERS) {
				Utility.AdjustZoom(1);
			} else if (scrollWheelAdj < 0 && curPhase == WorkingValues.TurnPhase.ORDERS) {
				// Negative movement zooms out by one step.
				Utility.AdjustZoom(-1);
			}
		}
		
		/// <summary>
		/// Edge detection: a key is passed on only in the frame it goes down, so holding a key
		/// produces a single call.
		/// </summary>
		private void HandlePressedKeys()
		{
			// GetPressedKeys lists every key currently down.
			Keys[] pressedkeys = Utility.keyboardStateCurrent.GetPressedKeys ();
			
			// A null array is logged and ends the check for this frame.
			if (pressedkeys == null) {
				logger.Info ("HandlePressedKeys: Got null pressed_Key, returning");
				return;
			}
			
			for (int ii = 0; ii < pressedkeys.Length; ii++) {
				Keys aKey = pressedkeys [ii];
				// Keys already down in the previous snapshot are skipped.
				if (!Utility.keyboardStatePrevious.IsKeyDown (aKey)) {
					logger.Debug ("HandlePressedKeys: Got keyItem=" + (int)aKey);
					// Each new press is passed on separately, in the order GetPressedKeys lists
					// them.
					HandlePressedKey (aKey);
				}
			}
		}
		
		/// <summary>
		/// Only the load/save screen and the orders screen take key presses; on every other screen
		/// a key press is ignored.
		/// </summary>
		public void HandlePressedKey(Keys aKey)
		{
			// The current screen decides where the key goes.
			Utility.GameScreen	screen = Utility.mCurrentScreen;
			
			if (screen == Utility.GameScreen.LOAD || 
			           screen == Utility.GameScreen.SAVE) {
				// The whole current keyboard state goes with the key.
				Utility.mLoadSaveScreen.HandlePressedKey (Utility.keyboardStateCurrent, aKey);				           
			} else if (screen == Utility.GameScreen.ORDERS) {
				Utility.mOrderScreen.HandlePressedKey (Utility.keyboardStateCurrent, aKey);	
			}
		}

		/// <summary>
		/// Reports the area under the mouse and the position within it. The menu bar is asked first
		/// and wins whenever it returns an x other than -1; otherwise the current screen answers.
		/// </summary>
		public void GetMouseArea(out SurfaceItem newArea, out int newX, out int newY)
		{
			// see if over the menu
			Utility.mMenuBar.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
			// An x of -1 from the menu bar means the cursor is not over it.
			if (newX != -1) {
				newArea = Utility.mMenuBar;
				return;
			}
			
			// Only reached when the cursor is not over the menu bar.
			Utility.GameScreen	screen = Utility.mCurrentScreen;
			
			switch (screen) {
				case Utility.GameScreen.ABOUT:
					newArea = Utility.mAboutScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.INTRO:
					newArea = Utility.mIntroScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.ALLIANCE:
					newArea = Utility.mAllianceScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.VICTORY:
					newArea = Utility.mVictoryScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.INSTRUC:
					newArea = Utility.mInstrucScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.LOAD:
				// Load and save share one screen object.
				case Utility.GameScreen.SAVE:
					newArea = Utility.mLoadSaveScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.MAIN:
					newArea = Utility.mMainScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.MESSAGE:
					newArea = Utility.mMessageScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.NEWSCEN:
					newArea = Utility.mNewScenarioScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.ORDERS:
					newArea = Utility.mOrderScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;
				
				case Utility.GameScreen.SELECTCLICK:
					newArea = Utility.mSelectClickScreen.GetMouseArea (Utility.mouseStateCurrent, out newX, out newY);
					break;

				// Screens not listed report no area and -1 for both positions.
				default:
					newArea = null;
					newX = -1;
					newY = -1;
					break;
			}
			
			// Logged at Debug level each time the mouse state changes.
			logger.Debug ("GetMouseArea: mouse at newX=" + newX + ", newY=" + newY);
		}
		
		/// <summary>
		/// HandleMouseMove will erase the old item and draw the new one
		/// </summary>
		public void HandleMouseMove(SurfaceItem aNewArea, int aNewX, int aNewY)
		{
			// The screen is read once, so the clear and highlight steps both go to the same
			// screen.
			Utility.GameScreen	screen = Utility.mCurrentScreen;
			
			// mCurrentArea/mCurrentX/mCurrentY     - Old values
			// aNewArea   /aNewX   /aNewY       - New values
			if (Utility.mCurrentArea != null && Utility.mCurrentArea.GetDerivedType () == "DropMenuBar") {
				// When the old area was the menu bar, the bar clears its own previous highlight
				// instead of the screen doing it.
				DropMenuBar oldMenu = (DropMenuBar)Utility.mCurrentArea;
				
				// menu bar
				oldMenu.ClearExisting (Utility.mCurrentX, Utility.mCurrentY);
				
			} else {
				
				// Otherwise the current screen clears whatever it drew for the old area, which may
				// be null; screens missing from this switch do nothing.
				switch (screen) {
				case Utility.GameScreen.ABOUT:
					Utility.mAboutScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.INTRO:
					Utility.mIntroScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.ALLIANCE:
					Utility.mAllianceScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.VICTORY:
					Utility.mVictoryScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.INSTRUC:
					Utility.mInstrucScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.LOAD:
				case Utility.GameScreen.SAVE:
					// Load and save share one ClearExisting handler.
					Utility.mLoadSaveScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
					
				case Utility.GameScreen.MAIN:
					Utility.mMainScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
					
				case Utility.GameScreen.MESSAGE:
					Utility.mMessageScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
					
				case Utility.GameScreen.NEWSCEN:
					Utility.mNewScenarioScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
					
				case Utility.GameScreen.ORDERS:
					Utility.mOrderScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
					
				case Utility.GameScreen.SELECTCLICK:
					Utility.mSelectClickScreen.ClearExisting (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;

				}
			}
			
			// Set the mouse areaX/Y to new spot
			Utility.mCurrentArea = aNewArea;
			// The hover position is stored before the new highlight is drawn, so the calls below
			// read the new values.
			Utility.mCurrentX = aNewX;
			Utility.mCurrentY = aNewY;
			
			// Prep the new spot
			if (Utility.mCurrentArea != null && Utility.mCurrentArea.GetDerivedType () == "DropMenuBar") {
				// When the new area is the menu bar, the bar highlights the new position itself.
				DropMenuBar menu = (DropMenuBar)Utility.mCurrentArea;
				
				// menu bar
				menu.NewMouseLoc (Utility.mCurrentX, Utility.mCurrentY);
				
			} else {
				
				// Otherwise the current screen prepares the new spot; the same screen list as
				// above applies.
				switch (screen) {
				case Utility.GameScreen.ABOUT:
					Utility.mAboutScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
					
				case Utility.GameScreen.INTRO:
					Utility.mIntroScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.ALLIANCE:
					Utility.mAllianceScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.VICTORY:
					Utility.mVictoryScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.INSTRUC:
					Utility.mInstrucScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.LOAD:
				case Utility.GameScreen.SAVE:
					// Load and save share one NewMouseLoc handler.
					Utility.mLoadSaveScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.MAIN:
					// The main screen handles the new position the same way as the others.
					Utility.mMainScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					
					break;
				
				case Utility.GameScreen.MESSAGE:
					Utility.mMessageScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.NEWSCEN:
					Utility.mNewScenarioScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.ORDERS:
					Utility.mOrderScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;
				
				case Utility.GameScreen.SELECTCLICK:
					Utility.mSelectClickScreen.NewMouseLoc (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
					break;

				}
			}
		}

		/// <summary>
		/// HandleMouseClick passes a click to the menu bar or the current screen
		/// </summary>
		private void HandleMouseClick(Utility.MousePressState aMps)
		{
			// Logs screen, area, position and press state for each click.
			logger.Debug ("HandleMouseClick:1: Current Screen=" + Utility.mCurrentScreen + 
					", Area=" + Utility.mCurrentArea + ", X=" + Utility.mCurrentX + ", Y=" + Utility.mCurrentY +
					", mps=" + aMps);

			// Every click, on the menu bar or a screen, plays the click sound at half volume with
			// no pitch or pan change.
			Utility.mClickSound.Play (0.5f, 0,0);

			// MenuBar is NOT a screen
			if (Utility.mCurrentArea != null && Utility.mCurrentArea.GetDerivedType () == "DropMenuBar") {
				// The hovered area is the menu bar, so it is cast back to DropMenuBar.
				DropMenuBar menu = (DropMenuBar)Utility.mCurrentArea;
				// Menu bar clicks are handled on their own and never reach the current screen.
				HandleMenuBarClick (menu);
				// Returns so the screen dispatch below does not also see the click.
				return;
			}
			
			// Reached only for clicks outside the menu bar.
			Utility.GameScreen	screen = Utility.mCurrentScreen;

			switch (screen) {
			case Utility.GameScreen.ABOUT:
				Utility.mAboutScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;

			case Utility.GameScreen.INTRO:
				Utility.mIntroScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;

			case Utility.GameScreen.ALLIANCE:
				Utility.mAllianceScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;

			case Utility.GameScreen.VICTORY:
				Utility.mVictoryScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;
				
			case Utility.GameScreen.INSTRUC:
				Utility.mInstrucScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;
				
			case Utility.GameScreen.LOAD:
			case Utility.GameScreen.SAVE:
				Utility.mLoadSaveScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;
				
			case Utility.GameScreen.MAIN:
				// The main screen is the only one that also receives the press state.
				Utility.mMainScreen.HandleMouseClick (Utility.mCurrentArea, 
				                                      Utility.mCurrentX, 
				                                      Utility.mCurrentY, 
				                                      aMps);
				break;
				
			case Utility.GameScreen.MESSAGE:
				Utility.mMessageScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;
				
			case Utility.GameScreen.NEWSCEN:
				Utility.mNewScenarioScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;

			case Utility.GameScreen.ORDERS:
				Utility.mOrderScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;

			case Utility.GameScreen.SELECTCLICK:
				Utility.mSelectClickScreen.HandleMouseClick (Utility.mCurrentArea, Utility.mCurrentX, Utility.mCurrentY);
				break;

			// Clicks on screens not listed are ignored.
			default:
				break;
			}

		}

		/// <summary>
		/// Turns a menu bar click into a command and acts on it; most screen changes also reset the
		/// hover state so the next mouse move starts fresh.
		/// </summary>
		public void HandleMenuBarClick(DropMenuBar menu)
		{
			// The command comes from the stored hover position, as set by the last
			// HandleMouseMove.
			string 	cmd = menu.GetCommand (Utility.mCurrentX, Utility.mCurrentY);
			// Every open menu is cleared before the command runs, whatever the command turns out
			// to be.
			menu.ClearAllExisting ();
			logger.Info ("HandleMenuBarClick: Got cmd '" + cmd + "'");
	
			// A null command, such as a click on an empty spot, ends here.
			if (cmd == null) {
				return;
			}
			
			switch (cmd) {
			case "about":
				// Remove old selection
				Utility.mCurrentScreen = Utility.GameScreen.ABOUT;
				// Limits the active menu commands to the ABOUT_ACTIVECMD list, with the debug view
				// flag passed along.
				Utility.OnlyActiveCommands (Utility.ABOUT_ACTIVECMD, Utility.mAllowDebugView);
				Utility.mAboutScreen.EnterScreen ();
				// Clearing the hover values means the next mouse movement is seen as a change and
				// redraws hover state on the new screen.
				Utility.mCurrentArea = null;
				Utility.mCurrentX = -1;
				Utility.mCurrentY = -1;
				break;

			case "debugview":
				// The toggle is ignored unless debug view is allowed.
				if (Utility.mAllowDebugView) {
					Utility.mDebugView = !Utility.mDebugView;
				}
				break;
			case "exit":
				Exit ();
				break;
			case "instruc":
				// Remove old selection
				Utility.mCurrentScreen = Utility.GameScreen.INSTRUC;
				// Instructions allows only load, new scenario, exit, about and instructions; the
				// debug view flag is passed as well.
				Utility.OnlyActiveCommands (Globals.CreateStringList ("load", "newscen", "exit", "about", "instruc"), Utility.mAllowDebugView);
				// The instructions screen shows the help list read in ReadListsFromXml.
				Utility.mInstrucScreen.EnterScreen (Utility.mHelpList);
				Utility.mCurrentArea = null;
				Utility.mCurrentX = -1;
				Utility.mCurrentY = -1;
				break;
			case "load":
				// Remove old selection
				Utility.LeaveCurrentScreen ();

				// Unlike About and Instructions, load and save first leave the current screen.
				Utility.mCurrentScreen = Utility.GameScreen.LOAD;
				Utility.mLoadSaveScreen.EnterScreen ();
				Utility.mCurrentArea = null;
				Utility.mCurrentX = -1;
				Utility.mCurrentY = -1;
				break;
			case "movecost":
				// These toggles flip a flag and do not change screens.
				Utility.mShowMoveCosts = !Utility.mShowMoveCosts;
				break;
			case "save":
				// Remove old selection
				Utility.LeaveCurrentScreen ();

				Utility.mCurrentScreen = Utility.GameScreen.SAVE;
				Utility.mLoadSaveScreen.EnterScreen ();
				Utility.mCurrentArea = null;
				Utility.mCurrentX = -1;
				Utility.mCurrentY = -1;
				break;
			case "stratsupply":
				Utility.mShowStrategicSupply = !Utility.mShowStrategicSupply;
				break;
			case "newscen":
				// Remove old selection
				Utility.LeaveCurrentScreen ();
				// Here the new scenario screen is entered before mCurrentScreen changes, the
				// reverse of the load and save order.
				Utility.mNewScenarioScreen.EnterScreen ();
				Utility.mCurrentScreen = Utility.GameScreen.NEWSCEN;
				Utility.mCurrentArea = null;
				Utility.mCurrentX = -1;
				Utility.mCurrentY = -1;
				break;

			case "alliance":
				Utility.LeaveCurrentScreen ();
				// The alliance screen is entered after LeaveCurrentScreen, like load and save.
				Utility.mCurrentScreen = Utility.GameScreen.ALLIANCE;
				Utility.mAllianceScreen.EnterScreen ();
				Utility.mCurrentArea = null;
				Utility.mCurrentX = -1;
				Utility.mCurrentY = -1;
				break;

			case "messages":
				// With no current player the screen does not change, though the hover state below
				// is still cleared.
				Player 	p = Utility.mAllList.GetCurPlayer ();
				
				if (p != null) {
					
					Utility.LeaveCurrentScreen ();
					Utility.mCurrentScreen = Utility.GameScreen.MESSAGE;
					// The message screen gets the player's messages, convoy picture summaries and
					// new truck summaries, with the ORDERS phase.
					Utility.mMessageScreen.EnterScreen (p.MessageL, p.ConvoyPicSumL, p.NewTruckSumL, WorkingValues.TurnPhase.ORDERS);
				}
				
				Utility.mCurrentArea = null;
				Utility.mCurrentX = -1;
				Utility.mCurrentY = -1;
				break;
				
			case "endturn":
				// End turn, build and downgrade act only when the main screen is current;
				// otherwise the click does nothing.
				if (Utility.mCurrentScreen == Utility.GameScreen.MAIN) {
					Utility.mMainScreen.EndTurn ();
				}
				break;
				
			case "build":
				if (Utility.mCurrentScreen == Utility.GameScreen.MAIN) {
					Utility.mMainScreen.BuildSite ();
				}
				break;
				
			case "downgrade":
				if (Utility.mCurrentScreen == Utility.GameScreen.MAIN) {
					Utility.mMainScreen.DowngradeSite ();
				}
				break;
				
			case "showNone":
				// Each Show command stores the fill bar type and then calls SetFillBarLevel on
				// Utility.mMduList so the new choice is applied.
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.NONE;
				Utility.mMduList.SetFillBarLevel ();
				break;
				
			case "showTank":
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.ARMOR;
				Utility.mMduList.SetFillBarLevel ();
				break;
				
			case "showInf":
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.INFANTRY;
				Utility.mMduList.SetFillBarLevel ();
				break;
				
			case "showArty":
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.ARTILLERY;
				Utility.mMduList.SetFillBarLevel ();
				break;
				
			case "showFood":
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.FOOD;
				Utility.mMduList.SetFillBarLevel ();
				break;
				
			case "showFuel":
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.FUEL;
				Utility.mMduList.SetFillBarLevel ();
				break;
				
			case "showMed":
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.MEDICINE;
				Utility.mMduList.SetFillBarLevel ();
				break;
				
			case "showAmmo":
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.AMMO;
				Utility.mMduList.SetFillBarLevel ();
				break;
				
			case "showEnt":
				Utility.mWorkingValues.FillBarTypeValue = Unit.FillBarType.ENTERTAINMENT;
				Utility.mMduList.SetFillBarLevel ();
				break;

			case "zoomin":
				// Zooming from the menu has no turn phase check, unlike the mouse wheel.
				Utility.AdjustZoom (1);
				break;

			case "zoomout":
				Utility.AdjustZoom (-1);
				break;


			// Unknown commands, including the separators' empty string, fall through with no
			// effect.
			default:
				break;
			}

		}
		
		/// <summary>
		/// Per-frame game logic runs only for the main and victory screens; other screens change
		/// only in response to input.
		/// </summary>
		public void PerformUpdates(GameTime gameTime)
		{
			Utility.GameScreen	screen = Utility.mCurrentScreen;
			
			switch (screen) {
			
			case Utility.GameScreen.MAIN:
				Utility.mMainScreen.PerformUpdates (gameTime);
				break;
				
			case Utility.GameScreen.VICTORY:
				Utility.mVictoryScreen.PerformUpdates (gameTime);
				break;
				
			}
		}
		
		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			// The frame starts by clearing to black, so any area not drawn by a screen stays
			// black.
			GraphicsDevice.Clear(Color.Black);

			// Alpha blending is on top
			// - Need this for translucency of terrain, etc.
			spriteBatch.Begin (SpriteSortMode.Immediate, BlendState.AlphaBlend);

			// Exactly one screen is drawn each frame, chosen by the current screen value.
			Utility.GameScreen	screen = Utility.mCurrentScreen;
			
			switch (screen) {
			case Utility.GameScreen.ABOUT:
				// Every screen is given the full client area, not the smaller view rectangle.
				Utility.mAboutScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.INSTRUC:
				Utility.mInstrucScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.INTRO:
				Utility.mIntroScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.ALLIANCE:
				Utility.mAllianceScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.VICTORY:
				Utility.mVictoryScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.LOAD:
			case Utility.GameScreen.SAVE:
				// Load and save draw through the same screen object.
				Utility.mLoadSaveScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.MAIN:
				Utility.mMainScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.MESSAGE:
				Utility.mMessageScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.NEWSCEN:
				Utility.mNewScenarioScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.ORDERS:
				Utility.mOrderScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			case Utility.GameScreen.SELECTCLICK:
				Utility.mSelectClickScreen.Draw (gameTime, spriteBatch, ScreenDimensions.mClientArea);
				break;
			// An unknown screen draws nothing, leaving only the menu bar over black.
			default:
				break;
			}
			
			// With Immediate sort mode, sprites draw in call order, so drawing the menu bar after
			// the screen keeps it on top.
			Utility.mMenuBar.Draw (gameTime, spriteBatch);

			// Ends the single batch shared by the screen and the menu bar.
			spriteBatch.End ();
			
			// Lets the base Game draw any registered components after the batch.
			base.Draw(gameTime);
		}
		
		/// <summary>
		/// Called when the owner game closes
		/// </summary>
		protected override void OnExiting (Object sender, EventArgs args)
		{
			// Called when the game is closing, including after an Exit call.
			logger.Info ("OnExiting: start");
			// Sounds are stopped before the base class finishes shutting down.
			Utility.StopAllSounds ();
			base.OnExiting (sender, args);
		}
	}
}
