/*
 * SummarySurface is a surface item that shows convoy tallies in three columns: losses, gains, and
 * miscellaneous events. FillInValues reads amounts from two picture summary lists into the count
 * properties, and Draw then lays out each column through DrawLossSide, DrawGainSide and
 * DrawMiscSide. Each row is an icon followed by shadowed text from DrawImageTextPair, and DrawLine
 * draws the divider above each column total. CreateColorDot must run with a graphics device before
 * any DrawLine call, because DrawLine draws with the 1x1 textures it creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.BribeVan;

namespace MidaRo.RedBall.Support
{
	//-----------------------------------------------------------------------------------
	public class SummarySurface : SurfaceItem
	{
		/// <summary>
		/// Single-pixel textures built by CreateColorDot; DrawLine stretches one of them over a
		/// rectangle to draw a solid bar.
		/// </summary>
		private Texture2D	mDarkRedDotTexture;
		private Texture2D	mRedDotTexture;
		private Texture2D	mBlueDotTexture;
		private Texture2D	mOliveDrabDotTexture;
		private Texture2D	mLightGreenDotTexture;
		private Texture2D	mBlackDotTexture;

		/// <summary>
		/// Counts shown by the three column helpers, normally set by FillInValues.
		/// </summary>
		public int DestroyedTrucks { get; set; }
		public int NeedRepairTrucks { get; set; }
		public int RepairedTrucks { get; set; }
		public int NewTrucks { get; set; }
		public int Accidents { get; set; }
		public int SuppliesDestroyed { get; set; }
		/// <summary>
		/// Reset does not touch this one, so it stays at the int default of 0 until FillInValues
		/// sets it.
		/// </summary>
		public int EnemiesDestroyed { get; set; }
		
		public SummarySurface()
		{
			Reset();
		}
		
		public SummarySurface( string aName, Rectangle aScreenArea )
		{
			Reset();
			NameValue = aName;
			ScreenAreaValue = aScreenArea;
		}
		
		/// <summary>
		/// Sets six of the counters to -1, so an unfilled summary shows negative values, for
		/// example "-2 Trucks lost" when both loss counts are still -1.
		/// </summary>
		private void Reset()
		{
			DestroyedTrucks		= -1;
			NeedRepairTrucks 	= -1;
			RepairedTrucks 		= -1;
			NewTrucks 			= -1;
			Accidents 			= -1;
			SuppliesDestroyed 	= -1;
		}
        
        /// <summary>
        /// Each texture holds one pixel of its named color. Calling this again replaces the fields
        /// with new textures.
        /// </summary>
        public void CreateColorDot( GraphicsDevice aGraphicsDevice )
        {
			mDarkRedDotTexture =  new Texture2D( aGraphicsDevice, 1, 1, false, SurfaceFormat.Color );
			mDarkRedDotTexture.SetData( new[] { Color.DarkRed } );

			mRedDotTexture =  new Texture2D( aGraphicsDevice, 1, 1, false, SurfaceFormat.Color );
			mRedDotTexture.SetData( new[] { Color.Red } );
			
			mBlueDotTexture =  new Texture2D( aGraphicsDevice, 1, 1, false, SurfaceFormat.Color );
			mBlueDotTexture.SetData( new[] { Color.Blue } );

			mOliveDrabDotTexture =  new Texture2D( aGraphicsDevice, 1, 1, false, SurfaceFormat.Color );
			mOliveDrabDotTexture.SetData( new[] { Color.OliveDrab } );

			mLightGreenDotTexture =  new Texture2D( aGraphicsDevice, 1, 1, false, SurfaceFormat.Color );
			mLightGreenDotTexture.SetData( new[] { Color.LightGreen } );
			
			mBlackDotTexture =  new Texture2D( aGraphicsDevice, 1, 1, false, SurfaceFormat.Color );
			mBlackDotTexture.SetData( new[] { Color.Black } );
        }
        
        /// <summary>
        /// Maps a color name to its texture and tint. Any name not matched, including null, falls
        /// back to black.
        /// </summary>
        public void DrawLine(	SpriteBatch	aSpriteBatch,
        						int			aX,
        						int			aY,
		                      	int			aWidth,
		                      	int			aHeight,
		                      	string		aColorString,
		                      	bool		aBackgroundLine )
        {
			Texture2D	lTexture;
			Color		lColor;
			
			switch ( aColorString )
			{
				case "DarkRed":
					lTexture = mDarkRedDotTexture;
					lColor = Color.DarkRed;
					break;
				case "Red":
					lTexture = mRedDotTexture;
					lColor = Color.Red;
					break;
				case "Blue":
					lTexture = mBlueDotTexture;
					lColor = Color.Blue;
					break;
				case "OliveDrab":
					lTexture = mOliveDrabDotTexture;
					lColor = Color.OliveDrab;
					break;
				case "LightGreen":
					lTexture = mLightGreenDotTexture;
					lColor = Color.LightGreen;
					break;
				default:
					lTexture = mBlackDotTexture;
					lColor = Color.Black;
					break;
			}
			// The black shadow is drawn first, shifted 2 right and 1 down, so the colored bar
			// drawn next covers all of it but a thin dark edge.
			if ( aBackgroundLine )
			{
				aSpriteBatch.Draw( mBlackDotTexture,
				                   new Rectangle( aX + 2, aY + 1, aWidth, aHeight ), Color.Black );
			}
			aSpriteBatch.Draw( lTexture,
			                   new Rectangle( aX, aY, aWidth, aHeight ), lColor );
        }
		
		/// <summary>
		/// Each column gets an x that marks the right edge of its title; all columns start 10
		/// pixels below the top of the area.
		/// </summary>
		public void Draw( GameTime gameTime, SpriteBatch aSpriteBatch )
        {
        	Texture2D	lTruckSignTx;
			SpriteFont	lTitleFont	= Utility.mFontList.GetFont("Arial36Bold");
			SpriteFont	lItemFont	= Utility.mFontList.GetFont("Arial24Bold");
			
			// The loss column uses the absolute x 400, while the other two follow the screen area.
			// For Left 0 and Width 1280, the gain column gets 740 and the misc column gets 980.
			DrawLossSide( aSpriteBatch, lTitleFont, lItemFont, 400, ScreenAreaValue.Y + 10 );
			DrawGainSide( aSpriteBatch, lTitleFont, lItemFont, ScreenAreaValue.Left + (ScreenAreaValue.Width / 2 ) + 100, ScreenAreaValue.Y + 10 );
			DrawMiscSide( aSpriteBatch, lTitleFont, lItemFont, ScreenAreaValue.Left + ScreenAreaValue.Width - 300 , ScreenAreaValue.Y + 10 );
			
			lTruckSignTx = Utility.mTextureList.GetTexture2D("trkaccident");
        }
        
        /// <summary>
        /// Each value comes from the first item whose RightStrValue matches exactly, or 0 when no
        /// item matches. The truck list supplies arrivals and repairs; the convoy list supplies the
        /// rest.
        /// </summary>
        internal void FillInValues( PictureSummaryList mNewTruckSumL, PictureSummaryList mConvoyPicSumL )
        {
        	PictureSummaryItem	lPictureItem;
        	PictureSummaryItem	lScavengedItem;
			
			lPictureItem = mNewTruckSumL.TheListValue.Find( x => x.RightStrValue == "arrived" );
			NewTrucks = ( lPictureItem == null ? 0 : lPictureItem.AmountValue );
			
			lPictureItem = mNewTruckSumL.TheListValue.Find( x => x.RightStrValue == "repaired" );
			RepairedTrucks = ( lPictureItem == null ? 0 : lPictureItem.AmountValue );

			// Scavenged trucks count as repaired, so "repaired" 3 plus "scavenged" 2 gives
			// RepairedTrucks 5.
			lScavengedItem = mNewTruckSumL.TheListValue.Find( x => x.RightStrValue == "scavenged" );
			RepairedTrucks = RepairedTrucks + ( lScavengedItem == null ? 0 : lScavengedItem.AmountValue );
			
			lPictureItem = mConvoyPicSumL.TheListValue.Find( x => x.RightStrValue == "trucks destroyed" );
			// A "trucks destroyed" item wins when present. Without one, the value is twice the
			// scavenged amount, so scavenged 2 gives 4, and it is 0 when both items are missing.
			DestroyedTrucks = ( lPictureItem == null ? ( lScavengedItem == null ? 0 : lScavengedItem.AmountValue ) * 2 : lPictureItem.AmountValue );
			
			lPictureItem = mConvoyPicSumL.TheListValue.Find( x => x.RightStrValue == "supplies destroyed" );
			SuppliesDestroyed = ( lPictureItem == null ? 0 : lPictureItem.AmountValue );
			
			// Both the singular and the plural label are accepted.
			lPictureItem = mConvoyPicSumL.TheListValue.Find( x => x.RightStrValue == "accidents" || x.RightStrValue == "accident" );
			Accidents = ( lPictureItem == null ? 0 : lPictureItem.AmountValue );
			
			lPictureItem = mConvoyPicSumL.TheListValue.Find( x => x.RightStrValue == "under repair" );
			// Repair need is "under repair" plus "sent maint", each counted as 0 when absent.
			NeedRepairTrucks = ( lPictureItem == null ? 0 : lPictureItem.AmountValue );
			
			lPictureItem = mConvoyPicSumL.TheListValue.Find( x => x.RightStrValue == "sent maint" );
			NeedRepairTrucks = NeedRepairTrucks + ( lPictureItem == null ? 0 : lPictureItem.AmountValue );				
			
			lPictureItem = mConvoyPicSumL.TheListValue.Find( x => x.RightStrValue == "enemies killed" );
			EnemiesDestroyed = ( lPictureItem == null ? 0 : lPictureItem.AmountValue );				
        }
        
        /// <summary>
        /// The title is right-aligned on aX: its left edge is aX minus its measured width. The rows
        /// start 100 pixels further left. If the title is 200 wide and aX is 400, the title starts
        /// at 200 and the rows at 100. The rows are placed at 70, 110 and 170 below aY, with a 400
        /// by 5 divider at 150.
        /// </summary>
        private void DrawLossSide(	SpriteBatch	aSpriteBatch,
        							SpriteFont	titleFont,
        							SpriteFont	itemFont,
        							int 		aX,
        							int			aY )
        {
			Texture2D	lTruckNeedMaintTx = Utility.mTextureList.GetTexture2D("truckMaintMsg");
        	Texture2D	lTruckDestTx = Utility.mTextureList.GetTexture2D("truckDestMsg");
        	Texture2D	lTruckLossTx = Utility.mTextureList.GetTexture2D("truckLossMsg");
			string 		title = "Truck Loss";
			Vector2		lTitleSize = titleFont.MeasureString( title );
			int			lXRalativeRightSide;
			Vector2 	lWordPosition;
			Vector2		lWordPosition2;
			
			lXRalativeRightSide = aX;
			
			lWordPosition = new Vector2( lXRalativeRightSide - lTitleSize.X, aY );

			lWordPosition2 = new Vector2( lWordPosition.X + 2, lWordPosition.Y + 1 );
			
			// The black copy offset by (2,1) is drawn before the colored title so it reads as a
			// shadow.
			aSpriteBatch.DrawString( titleFont, title, lWordPosition2, Color.Black );
			aSpriteBatch.DrawString( titleFont, title, lWordPosition, Color.DarkRed );
			
			//set up positions for rows
			int lLeft = (int)lWordPosition.X - 100;
			
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 70,
								100,
								lTruckDestTx,
								DestroyedTrucks + " Destroyed",
								Color.Red
							);
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 110,
								100,
								lTruckNeedMaintTx,
								NeedRepairTrucks + " Need Repair",
								Color.Red
							);

			DrawLine( aSpriteBatch,
			          lLeft,
			          aY + 150,
			          400,
			          5,
			          "Red",
			          true );
			
			// The total is computed at draw time, so it also shows the -1 defaults summed when
			// FillInValues has not run.
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 170,
								100,
								lTruckLossTx,
								(DestroyedTrucks+NeedRepairTrucks) + " Trucks lost",
								Color.Red
							);
		}
        
        /// <summary>
        /// Uses the same layout as the loss column, with an OliveDrab title, LightGreen rows and
        /// divider, and new plus repaired trucks as the total.
        /// </summary>
        private void DrawGainSide(	SpriteBatch	aSpriteBatch,
        							SpriteFont	titleFont,
        							SpriteFont	itemFont,
        							int 		aX,
        							int			aY )
        {
			Texture2D	lTruckRepairedTx = Utility.mTextureList.GetTexture2D("truckRepairMsg");
			Texture2D	lTruckReturnsTx = Utility.mTextureList.GetTexture2D("truckOkMsg");
        	Texture2D	lTruckNewTx = Utility.mTextureList.GetTexture2D("truckNewMsg");
			string 		title = "Truck Gain";
			Vector2		lTitleSize = titleFont.MeasureString( title );
			int			lXRalativeRightSide;
			Vector2 	lWordPosition;
			Vector2		lWordPosition2;
			
			lXRalativeRightSide = aX;
			
			lWordPosition = new Vector2( lXRalativeRightSide - lTitleSize.X, aY );

			lWordPosition2 = new Vector2( lWordPosition.X + 2, lWordPosition.Y + 1 );
			
			aSpriteBatch.DrawString( titleFont, title, lWordPosition2, Color.Black );
			aSpriteBatch.DrawString( titleFont, title, lWordPosition, Color.OliveDrab );
			
			//set up positions for rows
			int lLeft = (int)lWordPosition.X - 100;
			
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 70,
								100,
								lTruckNewTx,
								NewTrucks + " New trucks",
								Color.LightGreen
							);
						
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 110,
								100,
								lTruckRepairedTx,
								RepairedTrucks + " Repaired",
								Color.LightGreen
							);

			DrawLine( aSpriteBatch,
			          lLeft,
			          aY + 150,
			          400,
			          5,
			          "LightGreen",
			          true );
			
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 170,
								100,
								lTruckReturnsTx,
								(NewTrucks+RepairedTrucks) + " Trucks gained",
								Color.LightGreen
			                 );
			
        }
        
        /// <summary>
        /// No title is drawn here. The "Truck Gain" string is measured only to place the rows, so
        /// with the same font their left edge lies the same distance from aX as in the gain column.
        /// The rows sit at 30, 70 and 120 below aY, with no divider or total.
        /// </summary>
        private void DrawMiscSide(	SpriteBatch	aSpriteBatch,
        							SpriteFont	titleFont,
        							SpriteFont	itemFont,
        							int 		aX,
        							int			aY )
        {
        	Texture2D	lTruckSignTx = Utility.mTextureList.GetTexture2D("trkaccident");
        	Texture2D	lSupplyDestTx = Utility.mTextureList.GetTexture2D("supplyDestMsg");
			Texture2D	lAxisDestTx = Utility.mTextureList.GetTexture2D("axisDest");
			string 		title = "Truck Gain";
			Vector2		lTitleSize = titleFont.MeasureString( title );
			int			lXRalativeRightSide;
			Vector2 	lWordPosition;
			int 		lLeft;
			
			lXRalativeRightSide = aX;
			
			lWordPosition = new Vector2( lXRalativeRightSide - lTitleSize.X, aY );
			
			lLeft = (int)lWordPosition.X - 100;
			
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 30,
								100,
								lTruckSignTx,
								Accidents + " Accident(s)",
								Color.SkyBlue
							);
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 70,
								100,
								lSupplyDestTx,
								SuppliesDestroyed + " Supplies Destroyed",
								Color.SkyBlue
							);
			DrawImageTextPair(	aSpriteBatch,
								itemFont,
								lLeft,
								aY + 120,
								100,
								lAxisDestTx,
								EnemiesDestroyed + " Enemy Destroyed",
								Color.SkyBlue
			                 );
		}
		
		/// <summary>
		/// Draws the icon at its own size at (aX, aY) and places the text aTextInset pixels to its
		/// right, centered vertically on the icon. With an icon 40 high and text 28 high, the text
		/// top sits 6 below aY. The callers pass the item font into titleFont.
		/// </summary>
		private void DrawImageTextPair(	SpriteBatch	aSpriteBatch,
										SpriteFont titleFont,
										int aX,
										int aY,
										int aTextInset,
										Texture2D truckTx,
										string aText,
										Color aForeColor )
		{
			Rectangle	lRect;
			Vector2 	lWordPosition;
			Vector2		lWordPosition2;
			Vector2		lWordSize;
		
			lRect = new Rectangle( aX, aY, truckTx.Width, truckTx.Height );
			aSpriteBatch.Draw( truckTx, lRect, Color.White );
			lWordSize = titleFont.MeasureString( aText ); 
			// Because of float division, the centering offset can be fractional; a negative offset
			// means the text is taller than the icon and rises above aY.
			lWordPosition = new Vector2( aX + aTextInset, aY + ( truckTx.Height - lWordSize.Y) / 2 );
			lWordPosition2 = new Vector2( lWordPosition.X + 2, lWordPosition.Y + 1 );

			//draw a shadow of the character first
			aSpriteBatch.DrawString( titleFont, aText, lWordPosition2, Color.Black );
			aSpriteBatch.DrawString( titleFont, aText, lWordPosition, aForeColor );
		}
	}
	//-----------------------------------------------------------------------------------
}
