/*
 * Represents one drop-menu entry, either a bar header or a list item, holding its label, command
 * string, hit rectangle, font, colour and active flag. After the entry is built or loaded, a
 * propagate call measures the label with the font and fixes both the rectangle and the private
 * text position. Draw and MouseInRect then rely on those two values, so propagation has to run
 * before either is used. XML round trips keep the public properties but not the font or the text
 * position, so a loaded item needs propagating again before it is drawn.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using NLog;

using MidaRo.QuadaTor;

namespace MidaRo.BribeVan
{
  [Serializable]
  public class DropMenuItem
  {
    // static class info
    public static string CLASS_NAME = typeof(DropMenuItem).ToString();
    static Logger logger = LogManager.GetCurrentClassLogger();

    #region Constructors ................

    // do-nothing constructor
    public DropMenuItem()
    {
      // Gives empty strings, a zero rectangle, a zero text position, no font, black text and an
      // inactive state.
      Reset();
    }

    // full constructor
    public DropMenuItem(string aDesc, string aCommand,
      Rectangle aRect, SpriteFont aFont, Color aTextColor, bool aIsActive)
    {
      Set(aDesc, aCommand, aRect, aFont, aTextColor, aIsActive);
    }

    // a medium constructor
    public DropMenuItem(string aDesc, string aCommand, bool aIsActive)
    {
      Set(aDesc, aCommand, aIsActive);
    }

    // copy constructor
    public DropMenuItem(DropMenuItem aItem)
    {
      // A null source copies nothing, so Desc and Command stay null here rather than the empty
      // strings that Reset would give.
      Set(aItem);
    }

    #endregion

    #region Accessors & Mutators.............
    // Desc
    private string mDesc;
    public string Desc
    {
      get { return mDesc; }
      set { mDesc = value; }
    }
    // Command
    private string mCommand;
    public string Command
    {
      get { return mCommand; }
      set { mCommand = value; }
    }
    // Rect
    private Rectangle mRect;
    public Rectangle Rect
    {
      get { return mRect; }
      set { mRect = value; }
    }
    // FontValue
    private SpriteFont mFont;
    [XmlIgnore]
    public SpriteFont FontValue
    {
      get { return mFont; }
      set { mFont = value; }
    }
    // TextColor
    private Color mTextColor;
    public Color TextColor
    {
      get { return mTextColor; }
      set { mTextColor = value; }
    }
    // IsActive
    private bool mIsActive;
    public bool IsActive
    {
      get { return mIsActive; }
      set { mIsActive = value; }
    }
    #endregion

    //-----------------------------------------------------------------------
    #region Overloaded Methods ..............

    // to set all at once
    public void Set(string aDesc, string aCommand,
        Rectangle aRect, SpriteFont aFont, Color aTextColor, bool aIsActive)
    {
      mDesc = aDesc;
      mCommand = aCommand;
      mRect = aRect;
      mFont = aFont;
      mTextColor = aTextColor;
      mIsActive = aIsActive;
    }

    // to set the basics for our uses
    public void Set(string aDesc, string aCommand, bool aIsActive)
    {
      // Resets first so the rectangle, font, colour and text position go back to defaults instead
      // of keeping stale values.
      Reset();
      mDesc = aDesc;
      mCommand = aCommand;
      mIsActive = aIsActive;
    }

    // to copy an existing one
    public void Set(DropMenuItem from)
    {
      // A null source leaves this item unchanged. The font reference is shared, and the text
      // position is not copied, so a copy draws at its own text position until it is propagated.
      if (from != null)
      {
        mDesc = from.mDesc;
        mCommand = from.mCommand;
        mRect = from.mRect;
        mFont = from.mFont;
        mTextColor = from.mTextColor;
        mIsActive = from.mIsActive;
      }
    }

    // in case of debug requirements
    public override string ToString()
    {
      return "Desc='" + mDesc + "', Command='" + mCommand + "', Rect=" + mRect +
        ", Font=" + mFont + ", TextColor=" + mTextColor +
        ", IsActive=" + mIsActive;
    }

    // print contents out to NLog output file
    public void Logit(string indent, string hdr, LogLevel lvl)
    {
      // Writes two log lines, the second holding colour and active state; LogitL writes one line
      // without the rectangle, font or colour.
      logger.Log(lvl, indent + hdr +
        " Desc='" + mDesc + "', Command='" + mCommand + "', Rect=" + mRect +
        ", Font=" + mFont);
      logger.Log(lvl, indent + "  TextColor=" + mTextColor +
        ", IsActive=" + mIsActive);
    }

    // print contents out to NLog output file in one line
    public void LogitL(string indent, string hdr, LogLevel lvl)
    {
      logger.Log(lvl, indent + hdr +
        " Desc='" + mDesc + "', Command='" + mCommand +
        "', IsActive=" + mIsActive);
    }

    #endregion
    //-----------------------------------------------------------------------
    #region Reset used for basic initialization
    public void Reset()
    {
      mDesc = "";
      mCommand = "";
      mRect = new Rectangle(0, 0, 0, 0);
      // The text position is kept in a private field declared further down, next to the propagate
      // methods.
      mULText = Vector2.Zero;
      mFont = null;
      mTextColor = Color.Black;
      mIsActive = false;
    }
    #endregion
    //-----------------------------------------------------------------------
    #region XML & File Loading/Saving ....

    public string ToXML()
    {
      try
      {
        // XmlSerializer writes the public read/write properties; FontValue is left out by
        // XmlIgnore. Any failure is logged and rethrown wrapped, so callers must catch it.
        XmlSerializer xmlser = new XmlSerializer(typeof(DropMenuItem));
        StringWriter stringwriter = new StringWriter();

        xmlser.Serialize(stringwriter, this);

        return (stringwriter.ToString());
      }
      catch (Exception e)
      {
        logger.Error("DropMenuItem.ToXML: Exception '" + e + "'");
        throw new Exception("DropMenuItem_ToXML", e);
      }
    }

    /// <summary>
    /// Returns a new item and leaves this one untouched; a null or empty string yields null. DTDs
    /// are rejected and no external resources are resolved while reading.
    /// </summary>
    public DropMenuItem FromXML(string xml)
    {
      DropMenuItem deswl = null;

      if ((xml != null) && (xml.Length > 0))
      {
        try
        {
          XmlSerializer xmlser = new XmlSerializer(typeof(DropMenuItem));
          StringReader stringreader = new StringReader(xml);
          XmlReaderSettings settings = new XmlReaderSettings();
          settings.DtdProcessing = DtdProcessing.Prohibit;
          settings.XmlResolver = null;
          XmlReader xmlreader = XmlReader.Create(stringreader, settings);
          deswl = ((DropMenuItem)xmlser.Deserialize(xmlreader));
        }
        catch (Exception e)
        {
          logger.Error("DropMenuItem.FromXML: Got exception '" + e + "'");
          throw new Exception("DropMenuItem_FromXML", e);
        }
      }
      return (deswl);
    }

    #endregion
    //-----------------------------------------------------------------------
    #region Propagate - after items have been loaded .....
    private Vector2 mULText;
    /// <summary>
    /// Example: the font measures Desc as 60x20, the bar is 30 high and the start is (100,0),
    /// giving Rect (100,0,80,30) and text at (110, 0+(30-20)/2+2 = 7), so the text is centred
    /// vertically and nudged down by 2.
    /// </summary>
    public void PropagateHeader(Rectangle aBarBox, Vector2 aStartPos, SpriteFont aFont, Color aTextColor)
    {
      // set the position starting point and apply size restrictions
      int SPACER = 10;

      // save the font and text color for this list
      mFont = aFont;
      mTextColor = aTextColor;
      Vector2 aSize;
      if (mFont != null)
        aSize = mFont.MeasureString(mDesc);
      else
      {
        logger.Error(CLASS_NAME + ".PropagateHeader: mFont is null!");
        // With no font, a small placeholder size lets the layout still produce a rectangle; the
        // error is only logged.
        aSize = new Vector2(5,10);
      }
      int aHeight = aBarBox.Height;
      // The height comes from the bar rather than the text, and the width is the text width plus
      // one spacer on each side.
      mRect = new Rectangle((int)aStartPos.X, (int)aStartPos.Y, (int)aSize.X + (2 * SPACER), aHeight);

      // save the text positions too so we don't have to adjust the text by things like height
      mULText = new Vector2((int)aStartPos.X + SPACER, (int)(aStartPos.Y + (aHeight - aSize.Y) / 2) + 2);
    }
    // update the area
    public void PropagateItem(Rectangle aBarBox, Vector2 aStartPos, SpriteFont aFont, Color aTextColor)
    {
      // set the position starting point and apply size restrictions
      int SPACER = 10;

      // save the font and text color for this list
      mFont = aFont;
      mTextColor = aTextColor;
      Vector2 aSize;
      if (mFont != null)
        aSize = mFont.MeasureString(mDesc);
      else
      {
        logger.Error(CLASS_NAME + ".PropagateItem: mFont is null!");
        aSize = new Vector2(5, 10);
      }
      int aHeight = aBarBox.Height;
      // Uses the same layout as PropagateHeader; DropMenuList.Propagate later stretches every item
      // to the widest one with SetWidth.
      mRect = new Rectangle((int)aStartPos.X, (int)aStartPos.Y, (int)aSize.X + (2 * SPACER), aHeight);

      // save the text positions too so we don't have to adjust the text by things like height
      mULText = new Vector2((int)aStartPos.X + SPACER, (int)(aStartPos.Y + (aHeight - aSize.Y) / 2) + 2);
    }
    #endregion
    //-----------------------------------------------------------------------
    #region Draw

    public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
    {
      // adjust the color if not current
      Color aTextColor = mTextColor;
      // An inactive item is always drawn gray, whatever its TextColor, and the text goes at the
      // stored text position, not at Rect.
      if (!mIsActive)
        aTextColor = Color.Gray;

      // draw the text
      aSpriteBatch.DrawString(mFont, mDesc, mULText, aTextColor);
    }
    #endregion
    //-----------------------------------------------------------------------
    #region SetWidth
    public void SetWidth(int aWidth)
    {
      // Only the hit area widens; the text position stays put, so labels stay left-aligned.
      this.mRect.Width = aWidth;
    }
    #endregion
    //-----------------------------------------------------------------------
    #region MouseInRect
    public bool MouseInRect(MouseState aMouseState)
    {
      // just use the mouse state to call the Contain's method
      return (mRect.Contains(aMouseState.X, aMouseState.Y))? true:false;
    }


    #endregion
  }
}
