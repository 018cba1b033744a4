/*
 * Displays a HelpList as a screen: the current HelpPage's items are laid out and drawn, and items
 * with a non-empty Link work as buttons that jump to the page whose Name equals that link.
 * EnterScreen must get a non-empty list before any page shows; it copies the first page and lays
 * it out with FillOutPage, which turns each item's negative Down and Over codes into screen
 * coordinates. On a mouse event, GetMouseArea returns a LINKS_SURFACE area carrying the hit item's
 * index in newX, and HandleMouseClick reads that index back as aCurrentX. Draw renders the base
 * layer, then each item of the current page.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using MidaRo.QuadaTor;
using NLog;

namespace MidaRo.BribeVan {
   //  This is a typical screen to use as a custom screen reference.
   public class InstrucScreen : BaseScreen {
      public static string CLASS_NAME = typeof(InstrucScreen).Name;
      /// <summary>
      /// Surface name that GetMouseArea hands out and HandleMouseClick checks for.
      /// </summary>
      public const string LINKS_SURFACE = "linkSurface";

      private string mTitleText;
      private HelpList mHelpList;
      private HelpPage mCurHelpPage;
      private SurfaceItem mLinksSurface;
      private SpriteFont mMainFont;
      private Color mTextColor;
      private SpriteFont mTitleFont;
      private Color mTitleColor;
      private Texture2D mWhiteTexture;

      public InstrucScreen( 
               Texture2D    aBackTexture, 
               string       aTitle,
               SpriteFont   aTitleFont,
               SpriteFont   aMainFont,
               Color        aTitleColor,
               Color        aTextColor,
               Texture2D    aWhite) {
         mTitleText    = aTitle;
         mMainFont     = aMainFont;
         mTextColor    = aTextColor;
         mTitleFont    = aTitleFont;
         mTitleColor   = aTitleColor;
         mHelpList     = null;
         mWhiteTexture = aWhite;

         Title title = new Title( aTitleFont, ScreenDimensions.mClientWidth, 100, mTitleText, mTitleColor );
         LoadUnder( title, aBackTexture );
         // The rectangle is off-screen and 1x1, so the surface only carries the name; hits are
         // found by MouseInLinks against item rectangles.
         mLinksSurface = new SurfaceItem( LINKS_SURFACE, new Rectangle( -1000, -1000, 1, 1 ) );
         
      }

      public InstrucScreen( 
               Texture2D    aBackTexture, 
               string       aTitle,
               SpriteFont   aTitleFont,
               SpriteFont   aMainFont,
               Color        aTitleColor,
               Color        aTitle2Color,
               Color        aTextColor,
               Texture2D    aWhite) {
         mTitleText    = aTitle;
         mMainFont     = aMainFont;
         mTextColor    = aTextColor;
         mTitleFont    = aTitleFont;
         mTitleColor   = aTitleColor;
         mHelpList     = null;
         mWhiteTexture = aWhite;

         // Same as the first constructor, except that the Title is built with the extra
         // aTitle2Color.
         Title title = new Title( aTitleFont, ScreenDimensions.mClientWidth, 100, mTitleText, aTitle2Color, mTitleColor, aTitle2Color );
         LoadUnder( title, aBackTexture );
         mLinksSurface = new SurfaceItem( LINKS_SURFACE, new Rectangle( -1000, -1000, 1, 1 ) );
      }

      public void EnterScreen( HelpList aHelpList ) {
         string cnt = "(null)";
         if( aHelpList!=null ) {
            cnt = "("+aHelpList.GetCount()+")";
         }
         logger.Info( CLASS_NAME+".EnterScreen:1: helplist cnt="+cnt );
         // A null or empty list returns early and keeps any earlier list and page.
         if( aHelpList==null || aHelpList.GetCount()<1 ) {
            return;
         }
         mHelpList = aHelpList;
         mHelpList.CurIdx = 0;
         // A copy with new PageItem objects, so FillOutPage's rewriting of Down and Over does not
         // touch the HelpList's own first page.
         mCurHelpPage = new HelpPage( mHelpList.GetItem( mHelpList.CurIdx ) );
         FillOutPage();
         // Only the links surface stays for mouse handling.
         mSurfaces.Clear();
         mSurfaces.Add( mLinksSurface );
      }

      public override SurfaceItem GetMouseArea( MouseState aMouseState, out int newX, out int newY ) {
         // Areas found by the base class take priority over links.
         SurfaceItem area = base.GetMouseArea( aMouseState, out newX, out newY );
         if( area!=null ) {
            return area;
         }

         newX = -1;
         newY = -1;
         // newX carries the index of the item under the mouse, not a coordinate.
         newX = MouseInLinks( aMouseState );
         if( newX>=0 ) {
            area = new SurfaceItem( LINKS_SURFACE, new Rectangle( -1000, -1000, 1, 1 ) );
            newY = -1;
            return area;
         }
         newX = -1;
         newY = -1;
         return null;
      }

      private int MouseInLinks( MouseState aMouseState ) {
         int i;
         PageItem gi;
         if( mCurHelpPage==null ) {
            return -1;
         }
         for( i=0; i<mCurHelpPage.GetCount(); i++ ){
            gi = mCurHelpPage.GetItem( i );
            // The first item in list order whose rectangle holds the mouse and that has a link
            // wins; items without a link are ignored.
            if( gi.ItemRect.Contains( aMouseState.X, aMouseState.Y ) && gi.Link.Length>0 ) {
               return i;
            }
         }
         return -1;
      }

      public override void HandleMouseClick( SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY ) {
         if( aCurrentArea==null ) {
            return;
         }
         int fndIdx;
         string name = aCurrentArea.NameValue;
         if( name==LINKS_SURFACE ) {
            // aCurrentX is the item index from GetMouseArea, so the page must not have changed
            // since then.
            string link = mCurHelpPage.GetItem( aCurrentX ).Link;
            logger.Info(CLASS_NAME+".HandleMouseClick: Clicked on link '" + link + "'");
            fndIdx = mHelpList.FindLink( link );
            if( fndIdx>=0) {
               // This page is not copied, so FillOutPage writes the resolved coordinates into the
               // HelpList's own items.
               mCurHelpPage = mHelpList.GetItem( fndIdx );
               FillOutPage();
            } else {
               logger.Info(CLASS_NAME+".HandleMouseClick: Can't find link '" + link + "'");
            }
         } 
      }

      //***********  Screen Specific Processing
      public override void Draw(  GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea ) {
         // The background and title layer is drawn first, so items appear on top of it.
         DrawUnder( gameTime, aSpriteBatch, aClientArea );

         if( mCurHelpPage==null ) {
            return;
         }
         for( int i=0; i<mCurHelpPage.GetCount(); i++ ) {
            mCurHelpPage.GetItem( i ).Draw(gameTime, aSpriteBatch, mWhiteTexture);
         }
      }

      /// <summary>
      /// Lays items out in list order. Relative codes depend on the items before them, through
      /// running Down and Over values that start at 100.
      /// </summary>
      private void FillOutPage() {
         int prevOver = 100;
         int prevDown = 100;
         foreach( PageItem gi in mCurHelpPage.TheList ) {
            SetDownCoord( gi, ref prevDown );
            SetOverCoord( gi, ref prevOver );
            gi.SetItemLoc(gi.Over, gi.Down);
            // Down or Over -6 marks the item whose text becomes the screen title, drawn at height
            // 50.
            if( gi.Down==-6 || gi.Over==-6 ) {          // page title
               mTitle.LoadSingleTitle( mTitleFont, ScreenDimensions.mClientWidth, 50, gi.Text, mTitleColor );
            }
         }
         mCurHelpPage.Logit( "", "FillOutPage: finish", LogLevel.Debug );
      }

      /// <summary>
      /// Codes: -1 is 30 below the running value, -2 keeps the running value, -4 is 50, -5 is
      /// bottom-aligned and -3 becomes 300. For example, three items with -1, -1, -2 get 130, 160,
      /// 160.
      /// </summary>
      private void SetDownCoord( PageItem aPi, ref int aCurDown ) {
         switch( aPi.Down ) {
         case -3:                               // center, strictly a horizontal thing (over)
            logger.Info( CLASS_NAME+".SetDownCoord: CENTER_COORD invalid on down, set to 300" );
            aPi.Down = 300;
            break;
         case -2:                               // use the PreviousValue
            aPi.Down = aCurDown;
            break;
         case -1:                               // +30, then update PreviousValue
            aPi.Down = aCurDown + 30;
            aCurDown = aPi.Down;
            break;
         case -6:                               // page title
            aPi.Down = -6;
            break;
         case -4:                               // top
            aPi.Down = 50;
            break;
         case -5:                               // bottom
            Vector2 sz1 = aPi.Font.MeasureString( aPi.Text );
            // Bottom-aligned: with a client height of 600 and text 20 high, Down is 600 - 20 - 50
            // = 530.
            aPi.Down = ScreenDimensions.mClientHeight - (int) sz1.Y - 50;
            break;
         default:
             // Other negative codes are left as they are, and the running value does not change.
             if( aPi.Down<0 ) {
                logger.Warn( CLASS_NAME+".SetDownCoord: invalid down coord "+aPi.Down+", skipping..." );
                return;
             }
             // A non-negative Down becomes the base for later -1 and -2 items.
             aCurDown = aPi.Down;
             break;
         }
      }

      /// <summary>
      /// Codes: -3 centers, -2 keeps the running value, -1 sets 0 and resets the running value, -4
      /// is 100 and -5 is right-aligned. -4 and -5 leave the running value alone.
      /// </summary>
      private void SetOverCoord( PageItem aPi, ref int aCurOver ) {
         switch( aPi.Over ) {
         case -3:                               // center
            // A non-empty Image name makes centering use the texture's width instead of the text
            // width.
            if( aPi.Image!=null && aPi.Image.Length>0 ) {
               aPi.Over = CenterImageInClient( aPi.ImageTx );
            } else {
               aPi.Over = CenterTextInClient( aPi.Font, aPi.Text );
            }
            break;
         case -2:                               // use the PreviousValue
            aPi.Over = aCurOver;
            break;
         case -1:                               // 0, then update PreviousValue
            aPi.Over = 0;
            aCurOver = aPi.Over;
            break;
         case -6:                               // Set this only for title
            aPi.Over = -6;
            break;
         case -4:
            aPi.Over = 100;
            break;
         case -5:
            Vector2 sz1 = aPi.Font.MeasureString( aPi.Text );
            // Right-aligned: with a client width of 800 and text 150 wide, Over is 800 - 150 - 100
            // = 550.
            aPi.Over = ScreenDimensions.mClientWidth - (int) sz1.X - 100;
            break;
         default:
             // Other negative codes are left as they are, and the running value does not change.
             if( aPi.Over<0 ) {
                logger.Warn( CLASS_NAME+".SetOverCoord: invalid down coord "+aPi.Over+", skipping..." );
                return;
             }
             aCurOver = aPi.Over;
             break;
         }
      }

      // This just places the image so that the "anchor point" (center x) is in the center of
      //    the client area.  Also, it doesn't special case no image, those are treated as "zero
      //    wide", i.e. their center is the center of the client.
      internal static int CenterImageInClient( Texture2D aValue ) {
         int cwidth;
         if( aValue==null || aValue.Width<1 ) {
            cwidth = 0;
         } else {
            cwidth = aValue.Width;
         }
         // Integer division; with a client width of 800 and a texture 200 wide, the result is (800
         // - 200) / 2 = 300.
         return ( ScreenDimensions.mClientWidth - cwidth ) / 2;
      }


      // If text doesn't exist (is blank or null), then it is treated as "zero wide",
      //    i.e. the ( client / 2 ) is returned.
      public static int CenterTextInClient( SpriteFont aFont, string aValue ) {
         int cwidth;
         if( aValue==null || aValue.Length<1 ) {
            cwidth = 0;
         } else {
            // The measured width is truncated to int; with a client width of 800 and text 101.5
            // wide, the result is (800 - 101) / 2 = 349.
            cwidth = (int) aFont.MeasureString( aValue ).X;
         }
         return ( ScreenDimensions.mClientWidth - cwidth ) / 2;
      }
   }
}
