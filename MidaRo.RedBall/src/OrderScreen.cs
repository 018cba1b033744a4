#region using directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MidaRo.QuadaTor;
using MidaRo.BribeVan;
using NLog;

#endregion

namespace MidaRo.RedBall
{

	/// <summary>
	/// This Screen allows the user to specify whats to be transferred in this Convoy or what is to be transferred by this supply unit.
	/// </summary>
	public class OrderScreen : BaseScreen
	{
		#region Variables

		/// <summary>
		/// The type name is kept for use as a log or lookup identifier.
		/// </summary>
		public static string CLASS_NAME = typeof( OrderScreen ).Name;

		// These three button names are here to satistify the Mono Compiler that only requires constants in select statements
		public const string TITLE = "Convoy Orders";
		public const int COMMODITY_MAX = 9;    // number of items in the orders screen... Fuel, Ammo, Hotmeals, Medicine, Popcorn, Beer/Antifreeze, Generator, Truck, APC

		public const string RUSH1_SURFACE = "rush1Surface";
		public const string RUSH2_SURFACE = "rush2Surface";
		public const string RUSH3_SURFACE = "rush3Surface";

		ScreenTextItem mTruckUse;
		ScreenTextItem mFromLabel;
		ScreenTextItem mToLabel;
		ScreenTextItem mTransferLabel;
		ScreenTextItem mFromText;
		ScreenTextItem mToText;

		ScreenTextItem mAbortLabel1;   //  "Abort"
		ScreenTextItem mAbortLabel2;   //  "Delivery"
		MyButton mCurrentUnitButton;
		MyButton mCurrentDepotButton;

		int mPushLevel = 0;   //  0=none, 1=rush1, 2=rush2, 3=rush3

		MyImageButton mOkFlag;
		ScreenTextItem mOkArriveTimeLabel;
		MyImageButton mRushFlag1;
		ScreenTextItem mRush1ArriveTimeLabel;
		MyImageButton mRushFlag2;
		ScreenTextItem mRush2ArriveTimeLabel;
		MyImageButton mRushFlag3;
		ScreenTextItem mRush3ArriveTimeLabel;

		Boolean mAbortDelivery = false;
		MyImageButton mAbortDeliveryFlag;   // toggle button

		int mLeftX;
		int mRightX;

		MainDisplayUnit mFromMdu = null;
		MainDisplayUnit mToMdu = null;
		MainDisplayUnitList mMduList = null;

		MainDisplayUnit mConvoy;	// The unit or will create a convoy if the mFromMdu is a depot
		CommodityList mCommodityList;
		Vector2 mConvoyStartPos = Vector2.Zero;

		MyButton mP0Button;
		MyButton mP20Button;
		MyButton mP40Button;
		MyButton mP60Button;
		MyButton mP70Button;
		MyButton mP80Button;
		MyButton mP90Button;
		MyButton mP100Button;
		MyButton mCancelButton;
		MyButton mOkButton;
		#endregion

		#region Constructor

		/// <summary>
		/// Create a new OrderScreen.
		/// </summary>
		public OrderScreen( )
		{
			// global variables already set
			SpriteFont smallFont = Utility.mFontList.GetArialBoldFont( 2 );
			SpriteFont overallLabelFont = Utility.mFontList.GetArialBoldFont( 3 );
			SpriteFont lblFont = Utility.mFontList.GetArialBoldFont( 4 );
			SpriteFont mediumFont = Utility.mFontList.GetArialBoldFont( 5 );
			SpriteFont _label = overallLabelFont;
			SpriteFont _lblFont = lblFont;
			SpriteFont _mediumFont = mediumFont;

			mLeftX = 110;
			mRightX = 1080;
			mFromMdu = null;
			mToMdu = null;
			mMduList = null;

			if ( Utility.IsASmallScreen() )
			{
				mLeftX = 50;
				mRightX = 600;
			}

			Title locTitle = new Title( mediumFont, ScreenDimensions.mClientWidth, 50, TITLE, Color.Black, Color.Olive, Color.Black );
			base.LoadUnder( locTitle, Utility.mTextureList.GetTexture2D( "ltbackground" ) );

			mSurfaces = new List<SurfaceItem>();

			mTruckUse = TruckSummaryItem();
			mFromLabel = new ScreenTextItem( _lblFont, "From", new Vector2( mLeftX, 150 ), Color.Blue, "lbl" );
			mToLabel = new ScreenTextItem( _lblFont, "To", new Vector2( mRightX, 150 ), Color.Blue, "lbl" );
			mFromText = new ScreenTextItem( _mediumFont, "Cherbourg", new Vector2( mLeftX, 190 ), Color.Blue, "lbl" );
			string _xfer = "Transfer";
			Vector2 _size = _mediumFont.MeasureString( _xfer );
			int _xfix = ( int ) ( ( ScreenDimensions.mClientWidth - _size.X ) / 2 );
			mTransferLabel = new ScreenTextItem( _mediumFont, _xfer, new Vector2( _xfix, 190 ), Color.Blue, "lbl" );
			mToText = new ScreenTextItem( _mediumFont, "Unit", new Vector2( mRightX, 190 ), Color.Blue, "lbl" );
			mAbortLabel1 = new ScreenTextItem( _mediumFont, "Abort", new Vector2( mTransferLabel.TextLoc.X + 25, mTransferLabel.TextLoc.Y + 120 ), Color.DarkRed, "lbl" );
			mAbortLabel2 = new ScreenTextItem( _mediumFont, "Delivery", new Vector2( mTransferLabel.TextLoc.X, mAbortLabel1.TextLoc.Y + 50 ), Color.DarkRed, "lbl" );
			mP0Button = new MyButton( "p0button", new Vector2( 20, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, "  0%" );
			mP20Button = new MyButton( "p20button", new Vector2( 20, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, " 20%" );
			mP40Button = new MyButton( "p40button", new Vector2( 20, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, " 40%" );
			mP60Button = new MyButton( "p60button", new Vector2( 20, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, " 60%" );
			mP70Button = new MyButton( "p70button", new Vector2( 20, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, " 70%" );
			mP80Button = new MyButton( "p80button", new Vector2( 20, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, " 80%" );
			mP90Button = new MyButton( "p90button", new Vector2( 20, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, " 90%" );
			mP100Button = new MyButton( "p100button", new Vector2( 20, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, "100%" );
			SetCurrentPercentButton( mP100Button );
			mCancelButton = new MyButton( "cancelbutton", new Vector2( 30, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, "Cancel" );
			mOkButton = new MyButton( "okbutton", new Vector2( 40, 20 ), Utility.ltgrayTx, Utility.redTx, Utility.ltgrayTx, _label, Color.Black, Color.Green, "OK" );

			//     NOTE: up to 4 rush flags now... so the order is OKFlag (rush level 0) followed by mRush1Flag .. mRush3Flag (rush levels 1 to 3)
			mPushLevel = 0;

			mConvoyStartPos = Vector2.Zero;
			CreateFlagButtons();
			SetAbortDelivery();
			CreateAbortButton();
		}
		#endregion

		private void SetCurrentPercentButton( MyButton aPButton )
		{
			// Both previously current buttons are reset to the normal colour before the new one is
			// highlighted. This means at most one percent button shows the highlight at a time,
			// even when the unit and depot selections point at different buttons.
			if ( mCurrentUnitButton != null )
			{
				mCurrentUnitButton.InnerColor = Utility.redTx;
			}
			if ( mCurrentDepotButton != null )
			{
				mCurrentDepotButton.InnerColor = Utility.redTx;
			}
			// With no destination yet, the same button becomes both the unit and the depot
			// selection. This means that whichever kind of destination arrives later, a fill level
			// is already chosen. Only the depot button is highlighted here.
			if ( mToMdu == null )
			{
				mCurrentUnitButton = aPButton;
				mCurrentDepotButton = aPButton;
				mCurrentDepotButton.InnerColor = Utility.yellowTx;
			}
			else if ( mToMdu.IsCombat() )
			{
				mCurrentUnitButton = aPButton;
				mCurrentUnitButton.InnerColor = Utility.yellowTx;
			}
			else
			{
				mCurrentDepotButton = aPButton;
				mCurrentDepotButton.InnerColor = Utility.yellowTx;
			}
		}

		/// <summary>
		/// Assemble the text item used for displaying turns to arrive
		/// </summary>
		/// <param name="aRushLevel"></param>
		/// <param name="aLoc"></param>
		/// <returns></returns>
		private ScreenTextItem SetTurnsToArriveLabel( int aRushLevel, Vector2 aLoc )
		{
			String _label;
			int _turnsToArrive;
			SpriteFont _font = Utility.mFontList.GetFont( "Arial28Bold" );
			if ( Utility.IsASmallScreen() )
			{
				_font = Utility.mFontList.GetFont( "Arial18Bold" );
			}
			if ( mConvoy == null )
			{
				// 99 is shown when there is no convoy to ask for an arrival time.
				_turnsToArrive = 99;
			}
			else
			{
				_turnsToArrive = mConvoy.TurnsToArrive( aRushLevel );
			}
			// Singular "turn" is used only for exactly one turn.
			if ( _turnsToArrive == 1 )
			{
				_label = _turnsToArrive + " turn";
			}
			else
			{
				_label = _turnsToArrive + " turns";
			}
			return new ScreenTextItem( _font, _label, new Vector2( ( int ) aLoc.X, ( int ) aLoc.Y ), Color.Black, "lbl" );
		}

		/// <summary>
		/// Create the "Rush Delivery" flag buttons at the bottom of the screen
		/// </summary>
		public void CreateFlagButtons()
		{
			bool SmallScreen = Utility.IsASmallScreen();
			Vector2 _pos;
			int _x = 30;
			int _x2 = 250;
			int _y = ScreenDimensions.mClientHeight - 120;

			int _ycorrect = -4;

			if ( SmallScreen )
			{
				_x = 10;
				_x2 = 170;
				// On small screens the turn labels move down relative to the flag instead of up.
				_ycorrect = 4;   // text adjustment relative to flag
			}

			//      OK flag
			_pos = new Vector2( _x, _y );
			Texture2D _normalTx;
			SpriteSheetList _imgXmlList;
			Utility.SelectRushFlag( 0, out _normalTx, out _imgXmlList );

			// The flags are rebuilt on every rush change. Each call creates new buttons, so
			// SetupSurfaces must run again if the hit-test list is to refer to the current
			// instances.
			mOkFlag = new MyImageButton( "okflagbutton", _pos, _normalTx, _imgXmlList );
			//      Turns to arrive label
			mOkArriveTimeLabel = SetTurnsToArriveLabel( 0, new Vector2( mOkFlag.Loc.X + 50, mOkFlag.Loc.Y + _ycorrect ) );

			//      "Rush Flag 1"
			_y = ScreenDimensions.mClientHeight - 60;
			_pos = new Vector2( _x, _y );
			Utility.SelectRushFlag( 1, out _normalTx, out _imgXmlList );

			mRushFlag1 = new MyImageButton( RUSH1_SURFACE, _pos, _normalTx, _imgXmlList );
			mRush1ArriveTimeLabel = SetTurnsToArriveLabel( 1, new Vector2( mRushFlag1.Loc.X + 50, mRushFlag1.Loc.Y + _ycorrect ) );

			//      Rush Delivery flag 2
			_x = _x2;
			_y = ScreenDimensions.mClientHeight - 120;
			_pos = new Vector2( _x, _y );
			Utility.SelectRushFlag( 2, out _normalTx, out _imgXmlList );

			mRushFlag2 = new MyImageButton( RUSH2_SURFACE, _pos, _normalTx, _imgXmlList );
			//      Turns to arrive label
			mRush2ArriveTimeLabel = SetTurnsToArriveLabel( 2, new Vector2( mRushFlag2.Loc.X + 50, mRushFlag2.Loc.Y + _ycorrect ) );

			//      "Rush Flag 3"
			_y = ScreenDimensions.mClientHeight - 60;
			_pos = new Vector2( _x, _y );
			Utility.SelectRushFlag( 3, out _normalTx, out _imgXmlList );

			mRushFlag3 = new MyImageButton( RUSH3_SURFACE, _pos, _normalTx, _imgXmlList );
			mRush3ArriveTimeLabel = SetTurnsToArriveLabel( 3, new Vector2( mRushFlag3.Loc.X + 50, mRushFlag3.Loc.Y + _ycorrect ) );
		}

		/// <summary>
		/// Turn on or off the "abort delivery" flag
		/// </summary>
		public void SetAbortDelivery()
		{
			if ( mFromMdu == null )
			{
				mAbortDelivery = false;
			}
			else
			{
				// The abort flag starts on only for a convoy with empty cargo. Depots, other unit
				// types and loaded convoys start with it off, and the player can toggle it
				// afterwards.
				if ( mFromMdu.Type == Unit.UType.CONVOY )
				{
					if ( mFromMdu.IsCargoEmpty() )
					{
						mAbortDelivery = true;
					}
					else
					{
						mAbortDelivery = false;
					}
				}
				else
				{
					mAbortDelivery = false;
				}
			}
		}

		/// <summary>
		/// Create the "Abort Delivery" Button at the bottom of the screen
		/// </summary>
		public void CreateAbortButton()
		{
			Vector2 _pos = new Vector2( mAbortLabel2.TextLoc.X + 70, mAbortLabel2.TextLoc.Y + 80 );

			if ( mAbortDelivery )
			{
				mAbortDeliveryFlag = new MyImageButton( "abortdeliverybutton", _pos, Utility.mTextureList.GetTexture2D( "redflag1" ), "redflag1strip.xml" );
			}
			else
			{
				mAbortDeliveryFlag = new MyImageButton( "abortdeliverybutton", _pos, Utility.mTextureList.GetTexture2D( "emptyflag" ), "emptyflagstrip.xml" );
			}
		}

		public void EnterScreen( MainDisplayUnit aFromMdu, MainDisplayUnit aToMdu, MainDisplayUnitList aMduList )
		{
			mFromMdu = aFromMdu;
			mToMdu = aToMdu;
			mMduList = aMduList;

			List<string> _enabledList = new List<string>{ "load", "newscen", "exit" };
			Utility.OnlyActiveCommands( _enabledList, Utility.mAllowDebugView );

			// aFromMdu and aToMdu must not be null; their names are read straight away.
			mFromText.Text = aFromMdu.Name;
			mToText.Text = aToMdu.Name;
			if ( aFromMdu.Type == Unit.UType.DEPOT )
			{
				CreateEmptyConvoy();
			}
			else
			{
				mConvoy = aFromMdu;
			}

			LineUpColumns( aFromMdu, aToMdu );
			mTruckUse = TruckSummaryItem();

			int _pX1;
			int _pX2;
			// Place buttons...
			if ( mCommodityList.GetCount() > 0 )
			{
				CommodityLine _item = mCommodityList.GetItem( 0 );
				// The percent buttons are spread out from the first commodity row's arrow buttons,
				// or from the column edges when there are no rows. The first four run right from
				// _pX1 in 110 pixel steps, and the last four run left from _pX2.
				_pX1 = _item.ABackRect.X - 300;
				_pX2 = _item.AForwRect.X + _item.AForwRect.Width - mP100Button.ScreenAreaValue.Width + 320;
			}
			else
			{
				_pX1 = mLeftX;
				_pX2 = mRightX;
			}

			mOkButton.MoveTo( ScreenDimensions.mClientWidth - mOkButton.ScreenAreaValue.Width - 50, ScreenDimensions.mClientHeight - mOkButton.ScreenAreaValue.Height - 50 );
			mCancelButton.MoveTo( mOkButton.ScreenAreaValue.X - 200, mOkButton.ScreenAreaValue.Y );

			if ( mFromMdu.Type == Unit.UType.DEPOT )
			{
				mPushLevel = 0;
				CreateFlagButtons();
				// The abort flag and percent buttons are hidden by moving them off screen rather
				// than removing them. They stay in mSurfaces, and Draw picks which set to show
				// from the source type.
				mAbortDeliveryFlag.MoveTo( -500, -500 );
				mP0Button.MoveTo( _pX1, mOkButton.ScreenAreaValue.Y );
				mP20Button.MoveTo( _pX1 + 110, mOkButton.ScreenAreaValue.Y );
				mP40Button.MoveTo( _pX1 + 220, mOkButton.ScreenAreaValue.Y );
				mP60Button.MoveTo( _pX1 + 330, mOkButton.ScreenAreaValue.Y );

				mP70Button.MoveTo( _pX2 - 330, mOkButton.ScreenAreaValue.Y );
				mP80Button.MoveTo( _pX2 - 220, mOkButton.ScreenAreaValue.Y );
				mP90Button.MoveTo( _pX2 - 110, mOkButton.ScreenAreaValue.Y );
				mP100Button.MoveTo( _pX2, mOkButton.ScreenAreaValue.Y );
			}
			else
			{
				mPushLevel = mFromMdu.PushFlags;
				CreateFlagButtons();
				SetAbortDelivery();
				CreateAbortButton();
				mP0Button.MoveTo( -500, -500 );
				mP20Button.MoveTo( -500, -500 );
				mP40Button.MoveTo( -500, -500 );
				mP60Button.MoveTo( -500, -500 );
				mP70Button.MoveTo( -500, -500 );
				mP80Button.MoveTo( -500, -500 );
				mP90Button.MoveTo( -500, -500 );
				mP100Button.MoveTo( -500, -500 );
			}

			if ( mToMdu != null )
			{
				if ( mToMdu.IsCombat() )
				{
					// Re-selecting the stored button re-highlights the fill level remembered for
					// this kind of destination.
					SetCurrentPercentButton( mCurrentUnitButton );
				}
				else
				{
					SetCurrentPercentButton( mCurrentDepotButton );
				}
			}
			SetupSurfaces();
		}

		private void SetupSurfaces()
		{
			mSurfaces.Clear();
			mSurfaces.Add( mOkButton );
			mSurfaces.Add( mCancelButton );
			if ( mP0Button != null )
			{
				mSurfaces.Add( mP0Button );
			}
			if ( mP20Button != null )
			{
				mSurfaces.Add( mP20Button );
			}
			if ( mP40Button != null )
			{
				mSurfaces.Add( mP40Button );
			}
			if ( mP60Button != null )
			{
				mSurfaces.Add( mP60Button );
			}
			if ( mP70Button != null )
			{
				mSurfaces.Add( mP70Button );
			}
			if ( mP80Button != null )
			{
				mSurfaces.Add( mP80Button );
			}
			if ( mP90Button != null )
			{
				mSurfaces.Add( mP90Button );
			}
			if ( mP100Button != null )
			{
				mSurfaces.Add( mP100Button );
			}
			mSurfaces.Add( mOkFlag );
			mSurfaces.Add( mRushFlag1 );
			mSurfaces.Add( mRushFlag2 );
			mSurfaces.Add( mRushFlag3 );
			if ( mAbortDeliveryFlag != null )
			{
				mSurfaces.Add( mAbortDeliveryFlag );
			}
		}

		/// <summary>
		/// line up the commodity boxes above and below the FROM and TO columns
		/// </summary>
		private void LineUpColumns( Unit fromUnit, Unit toUnit )
		{
			SpriteFont _largestFont;
			SpriteFont _smallFont;
			SpriteFont _largeGenFnt = Utility.mFontList.GetFont( "Arial36Bold" );
			SpriteFont _mediumFnt = Utility.mFontList.GetFont( "Arial28Bold" );
			SpriteFont _someFnt = Utility.mFontList.GetFont( "Arial24Bold" );
			SpriteFont _smalFnt = Utility.mFontList.GetFont( "Arial18Bold" );
			SpriteFont _lessFnt = Utility.mFontList.GetFont( "Arial14Bold" );
			SpriteFont _lilSmallFnt = Utility.mFontList.GetFont( "Arial10Bold" );
			SpriteFont _rowFnt = _mediumFnt;

			SpriteFont _GenFnt = _largeGenFnt;
			if ( Utility.IsASmallScreen() )
			{
				_rowFnt = _someFnt;
				_GenFnt = _mediumFnt;
			}
			int _percent = GetPercentFillFromButton();
			// The list is built twice. This first pass, with default fonts, only measures the
			// centre edges and the longest item so a best-fit font can be chosen. The second pass
			// below rebuilds it with that font and the new column positions.
			mCommodityList = new CommodityList();
			mCommodityList.LoadFromUnits( _GenFnt, _rowFnt, fromUnit, toUnit, 250, 60, mLeftX, mRightX, _percent );

			// calc the smaller width from what we got...
			int _ltix;
			int _rtix;
			// GetItem(0) assumes at least one commodity line, even though EnterScreen allows for
			// an empty list.
			mCommodityList.GetItem( 0 ).GetCenterEdges( out _ltix, out _rtix );

			int _width = CalcSmallerWidth( _ltix, _rtix, 20 );

			// find the longest item we're looking at and place that item at the edge of the screen
			String _longItem;
			String _longItem1;
			int _len1;
			mCommodityList.GetLongestItem( true, out _len1, out _longItem, _GenFnt );
			int _len2;
			mCommodityList.GetLongestItem( false, out _len2, out _longItem1, _GenFnt );
			String _longItem2 = _longItem;
			// The longer of the two sides' longest items decides the font; on a tie, the second
			// side's item is used.
			if ( _len1 <= _len2 )
			{
				_longItem2 = _longItem1;
			}
			// The height limit is one eighth of half the client height. Example: 800 pixels high
			// gives 800/2/8 = 50 pixels per row.
			int _hgt = ScreenDimensions.mClientArea.Height / 2 / 8;
			_largestFont = mCommodityList.DetermineLargestFont( _longItem2, _hgt, _width, _largeGenFnt, _mediumFnt, _someFnt, _smalFnt );
			_smallFont = GetNext2SmallerFont( _largestFont, new SpriteFont[] { _largeGenFnt, _mediumFnt, _someFnt, _smalFnt, _lessFnt, _lilSmallFnt } );
			mCommodityList.GetLongestItem( true, out _len1, out _longItem, _largestFont );

			// The left column starts the longest item's width plus a 20 pixel gap to the left of
			// the centre area, so left-side text ends just before the centre boxes.
			mLeftX = _ltix - 20 - ( _len1 );
			mRightX = _rtix + 20;

			mCommodityList = new CommodityList();
			mCommodityList.LoadFromUnits( _largestFont, _smallFont, fromUnit, toUnit, 250, _largestFont.LineSpacing, mLeftX, mRightX, _percent );

			//     aim FROM and TO with above _label and _text
			mFromText.SetX( mLeftX );
			int _temp = CenterAbove( mFromText, mFromLabel );
			mFromLabel.SetX( _temp );
			mToText.SetX( mRightX );
			_temp = CenterAbove( mToText, mToLabel );
			mToLabel.SetX( _temp );
		}

		private SpriteFont GetNext2SmallerFont( SpriteFont useLineFont, SpriteFont[ ] spriteFont )
		{
			int i;
			int _index = -1;
			for ( i = 0; i < spriteFont.Length; i++ )
			{
				if ( spriteFont[ i ].LineSpacing == useLineFont.LineSpacing )
				{
					_index = i;
					break;
				}
			}
			// The result is the font two steps smaller in the ordered array, or the smallest one
			// if the match is within the last two entries or not found at all. Example: for the
			// 28pt medium font at index 1, index 3 (18pt) is returned. Fonts are matched by
			// LineSpacing, so two fonts with equal spacing count as the same.
			if ( _index == -1 || _index >= spriteFont.Length - 2 )
			{
				return spriteFont[ spriteFont.Length - 1 ];
			}
			return spriteFont[ _index + 2 ];
		}

		/// <summary>
		/// determine what the percent fill was - used when recreating the commodity list
		/// </summary>
		/// <returns></returns>
		private int GetPercentFillFromButton()
		{
			int _retn = 100;
			MyButton _clickedButton = mCurrentUnitButton;
			// GetPercentFillFromButton dereferences mToMdu, so it is only valid after EnterScreen
			// has set the destination. It reads the depot button when the destination is a depot
			// and the unit button otherwise, so each kind of destination keeps its own remembered
			// fill level.
			if ( mToMdu.Type == Unit.UType.DEPOT )
			{
				_clickedButton = mCurrentDepotButton;
			}
			if ( _clickedButton == mP0Button )
			{
				_retn = 0;
			}
			else if ( _clickedButton == mP20Button )
			{
				_retn = 20;
			}
			else if ( _clickedButton == mP40Button )
			{
				_retn = 40;
			}
			else if ( _clickedButton == mP60Button )
			{
				_retn = 60;
			}
			else if ( _clickedButton == mP70Button )
			{
				_retn = 70;
			}
			else if ( _clickedButton == mP80Button )
			{
				_retn = 80;
			}
			else if ( _clickedButton == mP90Button )
			{
				_retn = 90;
			}
			return _retn;    // default is 100 percent
		}

		/// <summary>
		/// returns the smaller of the free widths left of the left edge and right of the right edge
		/// </summary>
		/// <param name="leftEdgeX"></param>
		/// <param name="rightEdgeX"></param>
		/// <param name="innerMargin"></param>
		/// <returns></returns>
		private int CalcSmallerWidth( int leftEdgeX, int rightEdgeX, int innerMargin )
		{
			// Each side loses the inner margin plus 10 pixels and is clamped to at least 10.
			// Example: leftEdgeX 300 with margin 20 gives 270 pixels. The smaller side is returned
			// so the same font fits both columns.
			int _rz1 = leftEdgeX - innerMargin - 10;
			// important - ensure a min of 10 pixels
			if ( _rz1 < 10 )
			{
				_rz1 = 10;
			}
			int _rz2 = ScreenDimensions.mClientWidth - rightEdgeX - innerMargin - 10;
			if ( _rz2 < 10 )
			{
				_rz2 = 10;
			}
			if ( _rz1 < _rz2 )
			{
				return _rz1;
			}
			return _rz2;
		}

		/// <summary>
		///     This event returns the rectangle or null of the boxes/buttons that this Convoy is using...
		/// </summary>
		/// <param name="aMouseState"></param>
		/// <returns></returns>
		public override SurfaceItem GetMouseArea( MouseState aMouseState, out int newX, out int newY )
		{
			SurfaceItem _retn = base.GetMouseArea( aMouseState, out newX, out newY );
			if ( _retn != null )
			{
				// must have used one of the title or bottom buttons OR one of the commodity buttons
				return _retn;
			}

			// The last argument tells the commodity list whether the source is a depot, which
			// controls which of its controls respond.
			_retn = mCommodityList.GetMouseArea( aMouseState, out newX, out newY, ( mFromMdu.Type == Unit.UType.DEPOT ) );
			if ( _retn != null )
			{
				return _retn;
			}
			// If we are here then we didn't press anyone... so unhilight the previous present item
			newX = -1;
			newY = -1;
			return null;
		}

		/// <summary>
		/// if the screen area has changed, unlight buttons high or low
		/// </summary>
		/// <param name="aCurrentArea"></param>
		public override void ClearExisting( SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY )
		{
			if ( aCurrentArea == null )
			{
				return;
			}
			base.ClearExisting( aCurrentArea, aCurrentX, aCurrentY );

			String _value = aCurrentArea.NameValue;
			switch ( _value )
			{
				case "aforwbutton":
				case "abackbutton":
				case "sforwbutton":
				case "forwbutton":
				case "sbackbutton":
				case "backbutton":
					mCommodityList.ClearExisting( aCurrentArea, aCurrentX );
					break;
			}
		}

		/// <summary>
		/// something else has been pressed... so manage box transfer boxes for effect
		/// </summary>
		/// <param name="aCurrentArea">what button/textbox is depressed</param>
		/// <param name="aCurrentX">where they dragged the mouse to</param>
		public override void NewMouseLoc( SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY )
		{
			if ( aCurrentArea == null )
			{
				return;
			}
			base.NewMouseLoc( aCurrentArea, aCurrentX, aCurrentY );

			String _value = aCurrentArea.NameValue;
			switch ( _value )
			{
				case "aforwbutton":
				case "abackbutton":
				case "sforwbutton":
				case "forwbutton":
				case "sbackbutton":
				case "backbutton":
					mCommodityList.NewMouseLoc( aCurrentArea, aCurrentX );
					break;
			}
		}

		/// <summary>
		/// mouse button just released. Perform the button action or op-code event.
		/// </summary>
		public void HandleMouseClick( SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY )
		{
			// The truck total is captured before the click is handled. This lets the summary line
			// be rebuilt only when the click actually changed how many trucks are needed.
			int _pretotalTrucks = mCommodityList.GetTotalTrucks();
			OrderScreen.logger.Debug( "HandleMouseClick: Start, CurrentArea=" + aCurrentArea );
			// The log line above runs even for a null area. No transfer box is unselected when
			// nothing was hit.
			if ( aCurrentArea == null )
			{
				return;
			}
			if ( aCurrentArea != null )
			{
				mCommodityList.UnselectAllTransferBoxes();
			}

			switch ( aCurrentArea.NameValue )
			{
				case "okflagbutton":
					HandlePushClick( 0 );
					break;
				case RUSH1_SURFACE:
					HandlePushClick( 1 );
					break;
				case RUSH2_SURFACE:
					HandlePushClick( 2 );
					break;
				case RUSH3_SURFACE:
					HandlePushClick( 3 );
					break;
				case "backbutton":
				case "sbackbutton":
				case "abackbutton":
				case "forwbutton":
				case "sforwbutton":
				case "aforwbutton":
					mCommodityList.HandleMouseClick( aCurrentArea, aCurrentX, aCurrentY );
					break;
				case CommodityLine.TRANSFER_SURFACE:
					mCommodityList.HandleMouseClick( aCurrentArea, aCurrentX, aCurrentY );
					break;
				case "abortdeliverybutton":
					mAbortDeliveryFlag.ClearExisting( aCurrentX, aCurrentY );
					// Each click toggles the abort flag and swaps the flag image. The new button
					// keeps the same name, so the click handling still matches it.
					mAbortDelivery = !mAbortDelivery;
					CreateAbortButton();
					break;
				case "p0button":
					mP0Button.ClearExisting( aCurrentX, aCurrentY );
					SetCurrentPercentButton( mP0Button );
					mCommodityList.SetAllTransferBoxes( 0 );
					break;
				case "p20button":
					mP20Button.ClearExisting( aCurrentX, aCurrentY );
					SetCurrentPercentButton( mP20Button );
					mCommodityList.SetAllTransferBoxes( -20 );
					break;
				case "p40button":
					mP40Button.ClearExisting( aCurrentX, aCurrentY );
					SetCurrentPercentButton( mP40Button );
					mCommodityList.SetAllTransferBoxes( -40 );
					break;
				case "p60button":
					mP60Button.ClearExisting( aCurrentX, aCurrentY );
					SetCurrentPercentButton( mP60Button );
					mCommodityList.SetAllTransferBoxes( -60 );
					break;
				case "p70button":
					mP70Button.ClearExisting( aCurrentX, aCurrentY );
					SetCurrentPercentButton( mP70Button );
					mCommodityList.SetAllTransferBoxes( -70 );
					break;
				case "p80button":
					mP80Button.ClearExisting( aCurrentX, aCurrentY );
					SetCurrentPercentButton( mP80Button );
					mCommodityList.SetAllTransferBoxes( -80 );
					break;
				case "p90button":
					mP90Button.ClearExisting( aCurrentX, aCurrentY );
					SetCurrentPercentButton( mP90Button );
					mCommodityList.SetAllTransferBoxes( -90 );
					break;
				case "p100button":
					mP100Button.ClearExisting( aCurrentX, aCurrentY );
					SetCurrentPercentButton( mP100Button );
					// 9999 asks for the maximum transfer, while 0 empties it. The other presets
					// pass negative numbers, which SetAllTransferBoxes apparently reads as a
					// percentage fill rather than an absolute amount, so their sign must stay
					// negative.
					mCommodityList.SetAllTransferBoxes( 9999 );
					break;
				case "okbutton":
					RollTheConvoy( aCurrentX, aCurrentY );
					break;
				case "cancelbutton":
					mCancelButton.ClearExisting( aCurrentX, aCurrentY );
					Utility.mHBrd.ClearInPath();
					ReturnToMain();
					break;
				default:
					break;
			}

			// regenerate the "Trucks" since have incremental effect on trucks avail
			int _afttotalTrucks = mCommodityList.GetTotalTrucks();
			if ( _pretotalTrucks != _afttotalTrucks )
			{
				mTruckUse = TruckSummaryItem();
			}
		}

		/// <summary>
		/// Loads a new convoy from a depot or updates the flags of an existing convoy, sets its rush level and movement,
		/// updates the destination's status and returns to the main screen
		/// </summary>
		private void RollTheConvoy( int aCurrentX, int aCurrentY )
		{
			mOkButton.ClearExisting( aCurrentX, aCurrentY );

			//     Create a convoy if the from unit is a depot or use the unit is if it's a unit
			if ( mFromMdu.Type == Unit.UType.DEPOT )
			{
				LoadConvoy();
				mFromMdu.DestPathValue.Reset();
			}
			else
			{
				UpdateConvoyFlags();
				if ( mConvoy == null )
				{
					mConvoy = mFromMdu;
					logger.Error( "RollTheConvoy: Unable to find a depot for Convoy '" + mConvoy.Name + "'" );
					return;
				}
			}
			// The rush level and movement are applied after loading or flag updates. Movement
			// comes from GetMovementRate, so it must follow the PushFlags assignment to reflect
			// the chosen rush level.
			mConvoy.PushFlags = mPushLevel;
			mConvoy.Movement = mConvoy.GetMovementRate();

			WaypointItem _wp = mConvoy.GetCurrentDestination();
			// Without a current waypoint the screen stays open and the error is only logged. The
			// convoy may already be loaded and its trucks already deducted at this point.
			if ( _wp == null )
			{
				logger.Error( "RollTheConvoy: Unable to get last waypoint for Convoy '" + mConvoy.Name + "'" );
				return;
			}

			MainDisplayUnit _destUnit = Utility.mMduList.GetUnitID( _wp.UnitId );
			if ( _destUnit == null )
			{
				logger.Error( "RollTheConvoy: Unable to get destination for Convoy '" + mConvoy.Name + "'" );
				return;
			}
			_destUnit.SetOverallStatus( true );
			Utility.mHBrd.ClearInPath();
			ReturnToMain();
		}

		private void UpdateConvoyFlags()
		{
			// A convoy with no cargo keeps its current destination regardless of the abort flag.
			if ( mConvoy.IsCargoEmpty() )
			{
				// don't need to do anything...
				return;
			}
			if ( mAbortDelivery )
			{
				if ( !mConvoy.SetDestNearestDepot( mMduList ) )
				{
					// If no depot can be found for an aborted delivery, mConvoy becomes null, and
					// RollTheConvoy checks for that right after this returns.
					mConvoy = null;
				}
			}
		}

		/// <summary>
		/// sets the rush level when a flag button is pressed and recreates the flag buttons
		/// </summary>
		/// <param name="aButtonNum"></param>
		private void HandlePushClick( int aButtonNum )
		{
			mPushLevel = aButtonNum;
			CreateFlagButtons();
		}

		/// <summary>
		/// leave this screen and return to the main screen
		/// </summary>
		private void ReturnToMain()
		{
			LeaveScreen();
			Utility.mMainScreen.ClearSelections();
			Utility.mCurrentScreen = Utility.GameScreen.MAIN;
			Utility.mMainScreen.EnterScreen();
			Utility.mCurrentArea = null;
			Utility.mCurrentX = -1;
			Utility.mCurrentY = -1;
		}

		/// <summary>
		/// returns the x position that centers the top text above the bottom text
		/// </summary>
		/// <param name="aBottomText"></param>
		/// <param name="aTopText"></param>
		/// <returns></returns>
		public int CenterAbove( ScreenTextItem aBottomText, ScreenTextItem aTopText )
		{
			// measure the width of the bottom text
			int _topWidth = aBottomText.GetTextWidth();
			// measure the width of the top text
			int _botWidth = aTopText.GetTextWidth();
			// center the top text over the bottom text
			int _retn = ( int ) ( aBottomText.TextLoc.X + ( _topWidth / 2 ) ) - ( _botWidth / 2 );
			return _retn;
		}
		/// <summary>
		/// Place the unit at the first empty adjacent hex to the depot or at the depot location if all other adjacent hexes are occupied or on the ocean
		/// </summary>
		/// <returns></returns>
		private IntPoint GetConvoyStartPosition()
		{
			int i;
			Hex _hex;
			IntPoint _retn = null;
			// The start value of 999 means any land hex in the ring wins the first comparison. The
			// strict less-than keeps the earliest hex among those with equally few units.
			int _nearestCount = 999;
			List<IntPoint> _ring = Utility.GetHexesInRing( mFromMdu.CurrentRC, 1 );   // ignore 0 ring since the unit is in that position already and findable
			for ( i = 0; i < _ring.Count; i++ )
			{
				// GetHex takes row then column (Y, X), while GetUnitsAt takes X, Y. The argument
				// order differs on purpose between the two calls.
				_hex = Utility.mHBrd.GetHex( _ring[ i ].Y, _ring[ i ].X );
				if ( _hex != null && !_hex.IsOcean() )
				{
					MainDisplayUnitList _list = Utility.mMduList.GetUnitsAt( _ring[ i ].X, _ring[ i ].Y );
					int _count;
					if ( _list == null )
					{
						_count = 0;
					}
					else
					{
						_count = _list.GetCount();   // arbitrarily get the grid position that has the fewest number of units at that position
					}
					if ( _count < _nearestCount )
					{
						_nearestCount = _count;
						_retn = _ring[ i ];
					}
				}
			}
			// If every neighbouring hex is ocean or off the board, the convoy starts on the
			// depot's own hex.
			if ( _retn == null )
			{
				// nowhere to move to so start where we are
				return new IntPoint( mFromMdu.CurrentRC.X, mFromMdu.CurrentRC.Y );
			}
			return _retn;
		}

		/// <summary>
		/// MainDisplayUnit: The Convoy that doesn't exist yet but whose parameters are were entered earlier
		/// </summary>
		private void CreateEmptyConvoy()
		{
			logger.Trace( "CreateEmptyConvoy:1:" );
			DestPath _dpath = new DestPath();
			WaypointItem _waypoint;
			IntPoint _pos = GetConvoyStartPosition();

			// establish a path to the destination unit
			_waypoint = new WaypointItem( mMduList, mToMdu.UnitID );

			Scenario _cscen = Utility.mScenarioList.GetCurScenario();
			int _newUnitID = Utility.GetNextUniqueID( Utility.mMduList, _cscen.EventListValue );
			SquadronList _slist = new SquadronList();
			// The convoy is given a single squad in the second squadron list. Its cargo list
			// starts empty and is filled by LoadConvoy.
			_slist.AddItem( new Squadron( 1, 1, "Infantry Squad", Player.SideColor.YELLOW, 1 ) );

			mConvoy = new MainDisplayUnit( Unit.UType.CONVOY, Unit.SType.V_TRUCK, Unit.SType.D_LOC, _pos, _dpath,
					_newUnitID, Player.SideColor.YELLOW, "Convoy " + _newUnitID, "C#" + _newUnitID,
					new SquadronList(), _slist, true, false, 0, 0,
					Unit.GetMovementRate( 0, Unit.UType.CONVOY, Unit.SType.V_TRUCK ), new Vector2( 10, 10 ), new Vector2( 20, 20 ), 0, false );
			// The path is created before SetDisplayPosition so the display position can be worked
			// out from the start hex.
			mConvoy.CreatePathToDestination( Utility.mHBrd, Utility.mMduList, _waypoint );
			mConvoy.SetDisplayPosition();

			mConvoy.Logit( NLog.LogLevel.Trace, "", "CreateEmptyConvoy done:" );
		}

		/// <summary>
		/// Load the Convoy with the amounts clicked on the Orders Sreen
		/// </summary>
		private void LoadConvoy()
		{
			// Trucks are deducted from the shared pool as soon as the convoy is loaded.
			// TruckSummaryItem then compares later orders against the reduced figure.
			Utility.mWorkingValues.TrucksAvail -= mCommodityList.GetTotalTrucks();

			SquadronList _firstlist = new SquadronList();
			mCommodityList.LoadCargoList( ref _firstlist, Player.SideColor.YELLOW );

			// create the negative list and from the depot or unit
			SquadronList _nlist = _firstlist.CreateNegativeList();
			mFromMdu.CargoList.AdjustListItems( _nlist );
			mConvoy.SetCargoList( _firstlist );
			mFromMdu.SetFillBarLevel();

			mConvoy.CargoList.Logit( NLog.LogLevel.Info, "", "LoadConvoy: '" + mConvoy.Name + "' delivering supplies:" );

			// The convoy only joins the global unit list here, when the order is confirmed. A
			// cancelled order leaves the convoy built by CreateEmptyConvoy unregistered.
			Utility.mMduList.AddItem( mConvoy );
		}

		private ScreenTextItem TruckSummaryItem()
		{
			int totalTrucks;
			String _str;
			int _len;
			int _availTrucks;
			Vector2 _size;
			SpriteFont _font = Utility.mFontList.GetFont( "Arial28Bold" );

			// don't have a commodity list yet
			if ( mCommodityList != null )
			{
				totalTrucks = mCommodityList.GetTotalTrucks();
			}
			else
			{
				totalTrucks = 0;
			}
			if ( Utility.mWorkingValues != null )
			{
				_availTrucks = Utility.mWorkingValues.TrucksAvail;
			}
			else
			{
				_availTrucks = 0;
			}

			_str = "Trucks: " + totalTrucks + " (avail " + _availTrucks + ")";
			_size = _font.MeasureString( _str );
			_len = ( int ) ( ( ScreenDimensions.mClientWidth - _size.X ) / 2 );
			Color _fontColor;
			// The OK button is disabled only when ordering from a depot needs more trucks than are
			// available. Units that already exist don't draw on the pool, so their orders are
			// never blocked here.
			if ( mFromMdu != null && mFromMdu.Type == Unit.UType.DEPOT && totalTrucks > _availTrucks )
			{
				if ( mOkButton != null )
				{
					mOkButton.IsDisabled = true;
				}
				_fontColor = Color.DarkRed;
			}
			else
			{
				if ( mOkButton != null )
				{
					mOkButton.IsDisabled = false;
				}
				_fontColor = Color.Black;
			}
			return new ScreenTextItem( _font, _str, new Vector2( _len, 110 ), _fontColor, "use" );
		}

		public void HandlePressedKey( KeyboardState aKeyboardStateCurrent, Keys aKey )
		{
			mCommodityList.HandlePressedKey( aKeyboardStateCurrent, aKey );
		}

		#region Update and Draw

		/// <summary>
		/// This is called when the screen should draw itself.
		/// </summary>
		/// <param name="gameTime"></param>
		public override void Draw( GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea )
		{
			base.DrawUnder( gameTime, aSpriteBatch, aClientArea );
			mFromLabel.Draw( aSpriteBatch );
			mToLabel.Draw( aSpriteBatch );
			mFromText.Draw( aSpriteBatch );
			mTransferLabel.Draw( aSpriteBatch );
			mToText.Draw( aSpriteBatch );
			mTruckUse.Draw( aSpriteBatch );

			//     if depot, show telescoping options
			bool _showTeleState = false;
			if ( mFromMdu.Type == Unit.UType.DEPOT )
			{
				_showTeleState = true;

				//     Draw the telescoping percent buttons
				mP0Button.Draw( gameTime, aSpriteBatch );
				mP20Button.Draw( gameTime, aSpriteBatch );
				mP40Button.Draw( gameTime, aSpriteBatch );
				mP60Button.Draw( gameTime, aSpriteBatch );
				mP70Button.Draw( gameTime, aSpriteBatch );
				mP80Button.Draw( gameTime, aSpriteBatch );
				mP90Button.Draw( gameTime, aSpriteBatch );
				mP100Button.Draw( gameTime, aSpriteBatch );
			}
			else
			{
				mAbortLabel1.Draw( aSpriteBatch );
				mAbortLabel2.Draw( aSpriteBatch );
				//     "Abort Delivery" flag
				mAbortDeliveryFlag.Draw( gameTime, aSpriteBatch );
			}

			mCommodityList.Draw( gameTime, aSpriteBatch, _showTeleState );

			//     Cancel and OK
			mCancelButton.Draw( gameTime, aSpriteBatch );
			mOkButton.Draw( gameTime, aSpriteBatch );

			//     Flag buttons along bottom of screen
			DrawCluster( 0, gameTime, aSpriteBatch, mOkFlag, mOkArriveTimeLabel );
			DrawCluster( 1, gameTime, aSpriteBatch, mRushFlag1, mRush1ArriveTimeLabel );
			DrawCluster( 2, gameTime, aSpriteBatch, mRushFlag2, mRush2ArriveTimeLabel );
			DrawCluster( 3, gameTime, aSpriteBatch, mRushFlag3, mRush3ArriveTimeLabel );
		}

		private void DrawCluster( int aRush, GameTime gameTime, SpriteBatch aSpriteBatch, MyImageButton aFlagButton, ScreenTextItem aTextItem )
		{
			// Only the flag for the current rush level gets a green backing, 200 pixels wide, or
			// 150 on small screens, padded 5 pixels around the flag.
			if ( mPushLevel == aRush )
			{
				Rectangle _rect = new Rectangle( ( int ) aFlagButton.Loc.X - 5, ( int ) aFlagButton.Loc.Y - 5, 200, aFlagButton.Height + 10 );
				if ( Utility.IsASmallScreen() )
				{
					_rect.Width = 150;
				}
				aSpriteBatch.Draw( Utility.greenTx, _rect, _rect, Color.White );
			}
			aFlagButton.Draw( gameTime, aSpriteBatch );
			aTextItem.Draw( aSpriteBatch );
		}

		#endregion
	}
}
