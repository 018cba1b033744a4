using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NLog;
using MidaRo.QuadaTor;

namespace MidaRo.BribeVan
{
  /// <summary>The base class for all classes that work as screens (yes, things like Lists, Menus, and options are classes called screens)</summary>
  /// <remarks>Most functions are virtual and can be overridden by the derived class.
  /// The balance of the functions are the base interfaces and must retain the definition.
  /// Use the Base drop and re-derive if you need anything special.</remarks>
  public class BaseScreen
  {
    /// <summary>
    /// One logger is shared by every derived screen and surface, so log lines carry this class's
    /// name.
    /// </summary>
    protected static Logger logger = LogManager.GetCurrentClassLogger();
    protected List<SurfaceItem> mSurfaces;
    protected Title mTitle;
    protected Texture2D mBackImage;

    //---------------------------------------------------
    // Public data
    //---------------------------------------------------
    public static String CLASS_NAME = typeof(BaseScreen).Name;

    /// <summary>Constructor</summary>
    public BaseScreen()
    {
      try
      {
        // mSurfaces is never null after construction, which lets the loops below skip a null
        // check.
        mSurfaces = new List<SurfaceItem>();
        // An empty Title stands in so DrawUnder can always call mTitle.Draw without a null check.
        mTitle = new Title();
        mBackImage = null;
      }
      catch (Exception ex)
      {
        logger.Info("BaseScreen: got ex: " + ex);
        // Only the message is carried over, so the original exception's type and stack trace are
        // left out of the thrown one.
        throw new Exception(ex.Message);
      }
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Stores what is normally the common background stuff that is underneath most screens.</summary>
    /// <param name="aTitle">The title to be placed at the top of the screen.</param>
    /// <param name="aBackImage">The background image.</param>
    //---------------------------------------------------
    public void LoadUnder(Title aTitle, Texture2D aBackImage)
    {
      try
      {
        // A null title is replaced by an empty one, keeping mTitle non-null for DrawUnder.
        if (aTitle == null) { mTitle = new Title(); }
        else { mTitle = aTitle; }
        mBackImage = aBackImage;
      }
      catch (Exception ex)
      {
        logger.Info("LoadUnder: got ex: " + ex);
        throw new Exception(ex.Message);
      }
    }
    //---------------------------------------------------
    /// <summary>Loads a list of surfaces.</summary>
    /// <param name="aSurfaces">The original list of surfaces.</param>
    /// <remarks>This makes a copy so the original values can be used in the future to reset
    /// the transient areas of this screen.</remarks>
    //---------------------------------------------------
    public void LoadSurfaces(List<SurfaceItem> aSurfaces)
    {
      // The list is rebuilt from the argument. The items themselves are the same references, so
      // changes to an item affect the caller's list too.
      mSurfaces.Clear();
      // A null aSurfaces throws here, after mSurfaces has already been cleared.
      foreach (SurfaceItem item in aSurfaces) { mSurfaces.Add(item); }
      SurfaceItem.ListLogit(mSurfaces, LogLevel.Info, "", "LoadSurfaces:",
                        MidaRo.QuadaTor.IdLibrary.LogDocDepth.DROP_MENU_BAR);
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Called when the screen is first entered</summary>
    /// <remarks>The derived class should override this to do the various things
    /// that need to be initialized.</remarks>
    //---------------------------------------------------
    public virtual void EnterScreen()
    {
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Called when the screen is exited</summary>
    /// <remarks>The derived class should override this to do the various things
    /// that need to be reset to their initial state.</remarks>
    //---------------------------------------------------
    public virtual void LeaveScreen()
    {
    }
    //---------------------------------------------------
    
    //---------------------------------------------------
    /// <summary>Returns the item that owns the x,y coordinates specified</summary>
    /// <remarks>This can be overridden but typically this is fine</remarks>
    //---------------------------------------------------
    public virtual SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
    {
      newX = 0;
      newY = 0;
      // The first surface in list order whose area holds the point wins, so earlier surfaces take
      // priority where areas overlap.
      foreach (SurfaceItem item in mSurfaces)
      {
        if (item.CoordinatesWithinArea(aMouseState.X, aMouseState.Y))
        {
          // Only SelectBox and DropMenuBar report a sub-position. Every other type returns with
          // newX and newY both 0.
          switch (item.GetDerivedType())
          {
            //-----------------------------------------
            case "SelectBox":
              SelectBox theSelectBox = (SelectBox)item;
              theSelectBox.GetMouseArea(aMouseState, out newX);
              break;
            //-----------------------------------------
            case "DropMenuBar":
              DropMenuBar theDrop = (DropMenuBar)item;
              theDrop.GetMouseArea(aMouseState, out newX, out newY);
              break;
            //------------------------------------------
          }
          // The item is returned even when its own lookup reports INVALID for the sub-position.
          return item;
        }
      }
      return null;
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Clears the current selection state of the area specified</summary>
    //---------------------------------------------------
    public virtual void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      // nothing?
      if (aCurrentArea == null) { return; }

      // Dispatch is by the GetDerivedType string, so a new surface type needs a case here, or it
      // is silently ignored.
      switch (aCurrentArea.GetDerivedType())
      {
        //---------------------------------------------------
        case "MyButton":
          MyButton theButton = (MyButton)aCurrentArea;
          theButton.ClearExisting(aCurrentX, aCurrentY);
          break;
        //---------------------------------------------------
        case "MyImageButton":
          MyImageButton theImageButton = (MyImageButton)aCurrentArea;
          theImageButton.ClearExisting(aCurrentX, aCurrentY);
          break;
        //---------------------------------------------------
        case "SelectBox":
          SelectBox theSelectBox = (SelectBox)aCurrentArea;
          theSelectBox.ClearExisting(aCurrentX);
          break;
        //---------------------------------------------------
        case "DropMenuBar":
          DropMenuBar theBar = (DropMenuBar)aCurrentArea;
          theBar.ClearExisting(aCurrentX, aCurrentY);
          break;
          //---------------------------------------------------
      }
    }
    //---------------------------------------------------

    //---------------------------------------------------
    // Passes the new mouse location on to the area it is over
    public virtual void NewMouseLoc(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
      // nothing?
      if (aCurrentArea == null) { return; }

      // The same string dispatch as ClearExisting. Buttons and select boxes take only x, and the
      // drop menu bar takes both.
      switch (aCurrentArea.GetDerivedType())
      {
        //---------------------------------------------------
        case "MyButton":
          MyButton theButton = (MyButton)aCurrentArea;
          theButton.NewMouseLoc(aCurrentX);
          break;
        //---------------------------------------------------
        case "MyImageButton":
          MyImageButton theImageButton = (MyImageButton)aCurrentArea;
          theImageButton.NewMouseLoc(aCurrentX);
          break;
        //---------------------------------------------------
        case "SelectBox":
          SelectBox theSelectBox = (SelectBox)aCurrentArea;
          theSelectBox.NewMouseLoc(aCurrentX);
          break;
        //---------------------------------------------------
        case "DropMenuBar":
          DropMenuBar theBar = (DropMenuBar)aCurrentArea;
          theBar.NewMouseLoc(aCurrentX, aCurrentY);
          break;
        //---------------------------------------------------
      }
    }
    //---------------------------------------------------
    
    //---------------------------------------------------
    /// <summary>Called when the mouse is clicked on an area in the client area</summary>
    /// <param name="aCurrentArea">The area that the mouse was clicked in, or null</param>
    /// <param name="aCurrentX">The x value</param>
    /// <param name="aCurrentY">The y value</param>
    //---------------------------------------------------
    public virtual void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
    {
    }
    //---------------------------------------------------
    
    //---------------------------------------------------
    /// <summary>Draws the under stuff and then the actual surfaces.</summary>
    /// <param name="gameTime">The game time.</param>
    /// <param name="aSpriteBatch">The sprite batch.</param>
    /// <param name="aClientArea">The client area of the screen.</param>
    //---------------------------------------------------
    public virtual void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
    {
      DrawUnder(gameTime, aSpriteBatch, aClientArea);
      DrawSurfaces(gameTime, aSpriteBatch);
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Draws the background image, if any, and the title.</summary>
    /// <param name="gameTime">The game time.</param>
    /// <param name="aSpriteBatch">The sprite batch.</param>
    /// <param name="aClientArea">The client area of the screen.</param>
    //---------------------------------------------------
    protected void DrawUnder(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
    {
      // first, draw the background if it exists
      if (mBackImage != null)
      {
        // The background is stretched to fill the whole client area.
        aSpriteBatch.Draw(mBackImage, aClientArea, Color.White);
      }
      // always draw the title
      mTitle.Draw(gameTime, aSpriteBatch);
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Draws the all surfaces.</summary>
    /// <param name="gameTime">The game time.</param>
    /// <param name="aSpriteBatch">The sprite batch.</param>
    //---------------------------------------------------
    protected void DrawSurfaces(GameTime gameTime, SpriteBatch aSpriteBatch)
    {
      foreach (SurfaceItem item in mSurfaces)
      {
        // Surfaces are drawn in list order, so later items paint over earlier ones. Types without
        // a case here are not drawn.
        switch (item.GetDerivedType())
        {
          //------------------------------------------
          case "MyButton":
            MyButton theButton = (MyButton)item;
            theButton.Draw(gameTime, aSpriteBatch);
            break;
          //------------------------------------------
          case "MyImageButton":
            MyImageButton theImageButton = (MyImageButton)item;
            theImageButton.Draw(gameTime, aSpriteBatch);
            break;
          //------------------------------------------
          case "SelectBox":
            SelectBox theSelectBox = (SelectBox)item;
            theSelectBox.Draw(gameTime, aSpriteBatch);
            break;
          //------------------------------------------
          case "DropMenuBar":
            DropMenuBar theDropMenu = (DropMenuBar)item;
            theDropMenu.Draw(gameTime, aSpriteBatch);
            break;
          //------------------------------------------
          case "StatusBar":
            StatusBar theStatusBar = (StatusBar)item;
            theStatusBar.Draw(gameTime, aSpriteBatch);
            break;
          //------------------------------------------
        }
      }
    }
    //---------------------------------------------------
  }
}
