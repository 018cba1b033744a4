using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MidaRo.BribeVan
{
  public class AboutScreen : BaseScreen
  {
    // data members
    private string mTitleText;
    /// <summary>
    /// Computed once in the constructor from the client width of that moment, so a later width
    /// change leaves the text where it was.
    /// </summary>
    private Vector2 mVersionLoc;
    private string mVersionString;
    private string mCopyrightText;
    private Vector2 mCopyrightLoc;
    private SpriteFont mMainFont;
    private Color mTextColor;
    private SpriteFont mTitleFont;
    private Color mTitleColor;

    // the class name
    public static String CLASS_NAME = typeof(AboutScreen).Name;

    /// <summary>Constructor</summary>
    public AboutScreen(Texture2D aBackTexture, String aTitle, String aCopyright, SpriteFont aTitleFont, SpriteFont aMainFont,
                       Color aTitleColor, Color aTextColor)
    {
      // get the entry version
      Version aVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
      mVersionString = "Version " + aVersion.ToString();

      mMainFont = aMainFont;
      mTextColor = aTextColor;
      mTitleFont = aTitleFont;
      mTitleColor = aTitleColor;
      mTitleText = aTitle;
      mCopyrightText = aCopyright;
      
      // set the title
      Title theTitle = new Title(aTitleFont, ScreenDimensions.mClientWidth, 50, mTitleText, mTitleColor);
      LoadUnder(theTitle, aBackTexture);
      // Centres the text, e.g. client width 1024 and text width 200 give (1024 - 200) / 2 = 412;
      // text wider than the client gives a negative x.
      int size = (int)((ScreenDimensions.mClientWidth - mMainFont.MeasureString(mVersionString).X) / 2);
      mVersionLoc = new Vector2(size, 200);
      size = (int)((ScreenDimensions.mClientWidth - mMainFont.MeasureString(mCopyrightText).X) / 2);
      mCopyrightLoc = new Vector2(size, 600);
    }

    /// <summary>Constructor</summary>
    public AboutScreen(Texture2D aBackTexture, String aTitle, String aCopyright, SpriteFont aTitleFont, SpriteFont aMainFont,
                       Color aTitleColor, Color aTitle2Color, Color aTextColor)
    {
      // get the entry version
      Version aVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
      mVersionString = "Version " + aVersion.ToString();

      mMainFont = aMainFont;
      mTextColor = aTextColor;
      mTitleFont = aTitleFont;
      mTitleColor = aTitleColor;
      mTitleText = aTitle;
      mCopyrightText = aCopyright;

      // set the title
      Title theTitle = new Title(aTitleFont, ScreenDimensions.mClientWidth, 100, mTitleText, aTitle2Color, mTitleColor, aTitle2Color);
      // The only difference from the first constructor: the Title takes 100 in place of 50 and
      // gets aTitle2Color as well as mTitleColor.
      LoadUnder(theTitle, aBackTexture);
      int size = (int)((ScreenDimensions.mClientWidth - mMainFont.MeasureString(mVersionString).X) / 2);
      mVersionLoc = new Vector2(size, 200);
      size = (int)((ScreenDimensions.mClientWidth - mMainFont.MeasureString(mCopyrightText).X) / 2);
      mCopyrightLoc = new Vector2(size, 600);
    }

    /// <summary>Draws the under stuff, the version and copyright text, and then the actual surfaces.</summary>
    /// <param name="gameTime">The game time.</param>
    /// <param name="aSpriteBatch">The sprite batch.</param>
    /// <param name="aClientArea">The client area of the screen.</param>
    public override void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, Rectangle aClientArea)
    {
      // Background and title go first so the text and surfaces drawn afterwards appear on top of
      // them.
      DrawUnder(gameTime, aSpriteBatch, aClientArea);
      aSpriteBatch.DrawString(mMainFont, mVersionString, mVersionLoc, mTextColor);
      aSpriteBatch.DrawString(mMainFont, mCopyrightText, mCopyrightLoc, mTextColor);
      DrawSurfaces(gameTime, aSpriteBatch);
    }
  }
}
