/*
 * Holds one labelled option of an on-screen selection: a description string, an optional check-box
 * button, a bounding rectangle, and the font and colour used to draw the text. AlignTo or
 * PropagateItem does the layout. Both fill the rectangle and compute ULText, the upper-left point
 * where Draw places the text, so one of them must run before Draw. The font is kept out of XML, so
 * an item read back by FromXML needs its font set again before it is measured or drawn. Copying
 * through Set(SelectItem) or the copy constructor builds a new check box from the source's, rather
 * than sharing it.
 */
using System;
using System.Xml.Serialization;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using NLog;


namespace MidaRo.BribeVan {
  //class to hold items for a selection for a game
  [Serializable]
  public class SelectItem
  {
    /// <summary>
    /// The Set overloads turn a null description into an empty string, so MeasureString and the log
    /// text get a string.
    /// </summary>
    private string mDesc;
    private MyImageButton mCheckBox;
    private Microsoft.Xna.Framework.Rectangle mRect;
    /// <summary>
    /// Upper-left point of the description text; AlignTo or PropagateItem computes it, and Draw
    /// uses it as-is.
    /// </summary>
    private Vector2 mULText;
    /// <summary>
    /// Not written to XML because FontValue is XmlIgnore, so it is null on an item built by
    /// deserialization.
    /// </summary>
    private SpriteFont mFont;
    private Color mTextColor;

    public static string CLASS_NAME = typeof(SelectItem).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    public string Desc {
      get { return mDesc; }
      set { mDesc = value; }
    }

    public MyImageButton CheckBox {
      get { return mCheckBox; }
      set { mCheckBox = value; }
    }

    public Microsoft.Xna.Framework.Rectangle Rect {
      get { return mRect; }
      set { mRect = value; }
    }

    [XmlIgnore]
    public SpriteFont FontValue {
      get { return mFont; }
      set { mFont = value; }
    }

    public Color TextColor {
      get { return mTextColor; }
      set { mTextColor = value; }
    }

    public Vector2 ULText {
      get { return mULText; }
      set { mULText = value; }
    }

    public SelectItem() {
      Reset();
    }

    public SelectItem(string aDesc, MyImageButton aCheckBox, Rectangle aRect, 
      SpriteFont aFont, Microsoft.Xna.Framework.Color aTextColor) {
      Set(aDesc, aCheckBox, aRect, aFont, aTextColor);
    }

    /// <summary>
    /// Keeps the given check box itself, unlike the five-argument constructor, which builds a new
    /// one from it.
    /// </summary>
    public SelectItem(string aDesc, MyImageButton aCheckBox) {
      Set(aDesc, aCheckBox);
    }

    /// <summary>
    /// If aItem is null, Set does nothing, so every field keeps its default and Desc stays null
    /// rather than empty.
    /// </summary>
    public SelectItem(SelectItem aItem) {
      Set(aItem);
    }

    public void Reset() {
      mDesc = "";
      mCheckBox = null;
      mRect = new Rectangle(0, 0, 0, 0);
      mULText = Vector2.Zero;
      mFont = null;
      mTextColor = Microsoft.Xna.Framework.Color.Black;
    }

    /// <summary>
    /// Unlike the two-argument overload, this does not call Reset, so ULText keeps its previous
    /// value until AlignTo or PropagateItem recomputes it.
    /// </summary>
    public void Set(string aDesc, MyImageButton aCheckBox, Rectangle aRect, 
      SpriteFont aFont, Microsoft.Xna.Framework.Color aTextColor) {
      mDesc = aDesc;
      if (mDesc == null) mDesc = "";
      if (aCheckBox != null) {
        mCheckBox = new MyImageButton(aCheckBox);
      }
      else {
        mCheckBox = null;
      }
      mRect = aRect;
      mFont = aFont;
      mTextColor = aTextColor;
    }

    public void Set(string aDesc, MyImageButton aCheckBox) {
      // Reset runs first so the rectangle, text position, font and colour go back to defaults
      // (black text, no font) before the description and check box are stored.
      Reset();
      mDesc = aDesc;
      if (mDesc == null) mDesc = "";
      // The caller's button is kept by reference, so moving it through this item also moves the
      // caller's object.
      mCheckBox = aCheckBox;
    }

    public void Set(SelectItem from) {
      // A null source is ignored and leaves this item unchanged.
      if (from != null) {
        mDesc = from.mDesc;
        if (mDesc == null) mDesc = "";
        if (from.mCheckBox != null) {
          mCheckBox = new MyImageButton(from.mCheckBox);
        }
        else {
          mCheckBox = null;
        }
        mRect = from.mRect;
        mULText = from.mULText;
        mFont = from.mFont;
        mTextColor = from.mTextColor;
      }
    }

    /// <summary>
    /// The check box sits 5 pixels in from the left and is centred vertically. The text starts 10
    /// pixels plus the check box width from the left and is centred on its measured height.
    /// Example: box (100,100,200,40), check box 20x20, text 16 high puts the check box at (105,110)
    /// and the text at (130,112).
    /// </summary>
    public void AlignTo(int aX, int aY, int aWidth, int aHeight) {
      mRect = new Rectangle(aX, aY, aWidth, aHeight);
      int lTextX, lTextY;
      if (mCheckBox != null) {
        lTextX = aX + 5;
        lTextY = aY + (aHeight - mCheckBox.ImSprite.ScreenArea.Height) / 2;
        mCheckBox.MoveTo(lTextX, lTextY);
      }
      Vector2 lvSize;
      if (mFont != null) {
        lvSize = mFont.MeasureString(mDesc);
      }
      else {
        logger.Warn(CLASS_NAME + ".AlignTo: mFont is null!");
        // Without a font, a placeholder size of 5 by 10 keeps the centring arithmetic defined.
        lvSize = new Vector2(5, 10);
      }
      if (mCheckBox != null) {
        lTextX = mRect.X + 10 + mCheckBox.ImSprite.ScreenArea.Width;
      }
      else {
        lTextX = mRect.X + 10;
      }
      // The centred position is a float and is truncated by the int cast.
      lTextY = (int)(mRect.Y + (mRect.Height - lvSize.Y) / 2);
      mULText = new Vector2(lTextX, lTextY);
    }

    public override string ToString() {
      string lStrFont = "(null)";
      if (mFont != null) lStrFont = "(set)";

      string lStrCheckBox = "(null)";
      if (mCheckBox != null) lStrCheckBox = mCheckBox.ToString();

      string buf = "Desc='" + mDesc + "', CheckBox='" + lStrCheckBox + "', Rect=" + mRect +
        ", Font=" + lStrFont + ", TextColor=" + mTextColor;
      return buf;
    }

    /// <summary>
    /// Logs over two lines and, unlike ToString, includes ULText; the font shows only as set or
    /// null.
    /// </summary>
    public void Logit(string indent, string hdr, LogLevel lvl) {
      string lStrFont = "(null)";
      if (mFont != null) lStrFont = "(set)";

      string lStrCheckBox = "(null)";
      if (mCheckBox != null) lStrCheckBox = mCheckBox.ToString();

      logger.Log(lvl, indent + hdr + " Desc='" + mDesc + "', CheckBox='" + 
        lStrCheckBox + "', Rect=" + mRect + ", Font=" + lStrFont);
      logger.Log(lvl, indent + "  TextColor=" + mTextColor + ", ULText=" + this.mULText);
    }

    /// <summary>
    /// Short form that logs only the description and the check box.
    /// </summary>
    public void LogitL(string indent, string hdr, LogLevel lvl) {
      string lStrCheckBox = "(null)";
      if (mCheckBox != null) lStrCheckBox = mCheckBox.ToString();

      logger.Log(lvl, indent + hdr + " Desc='" + mDesc + "', CheckBox='" +
        lStrCheckBox + "'");
    }

    //for serialization
    public string ToXML() {
      // Any serializer failure is logged and rethrown wrapped, so callers see a plain Exception
      // whose inner exception holds the cause.
      try {
        XmlSerializer lSerializer = new XmlSerializer(typeof(SelectItem));
        StringWriter lStringWriter = new StringWriter();
        lSerializer.Serialize(lStringWriter, this);
        return lStringWriter.ToString();
      }
      catch (Exception lException) {
        logger.Error("SelectItem.ToXML: Exception '" + lException + "'");
        throw new Exception("SelectItem_ToXML", lException);
      }
    }

    //for deserialization
    public SelectItem FromXML(string xml) {
      // Returns a new item and leaves this one untouched; null or empty XML gives null, and the
      // result has no font.
      SelectItem lSelectItem = null;
      if (xml != null && xml.Length > 0) {
        try {
          XmlSerializer lSerializer = new XmlSerializer(typeof(SelectItem));
          StringReader lStringReader = new StringReader(xml);
          lSelectItem = (SelectItem)lSerializer.Deserialize(lStringReader);
        }
        catch (Exception lException) {
          logger.Error("SelectItem.FromXML: Got exception '" + lException + "'");
          throw new Exception("SelectItem_FromXML", lException);
        }
      }
      return lSelectItem;
    } //end FromXML

    //aStartPos is the upper left corner of the bounding box
    public void PropagateItem(Rectangle aBarBox, Vector2 aStartPos,
      SpriteFont aFont, Color aTextColor) {

      // Unlike AlignTo, this sizes the item to its text and replaces the font and colour. Width is
      // the text width plus a 10-pixel margin on each side, and height comes from aBarBox. The
      // text is centred, then moved 2 pixels down. Example: start (50,50), bar height 30, text
      // 80x18 gives rect (50,50,100,30) and text at (60,58).
      int lMargin = 10;
      mFont = aFont;
      mTextColor = aTextColor;
      Vector2 lvSize;
      if (mFont != null) {
        lvSize = mFont.MeasureString(mDesc);
      }
      else {
        logger.Error(CLASS_NAME + ".PropagateItem: mFont is null!");
        lvSize = new Vector2(5, 10);
      }

      int lItemHeight = aBarBox.Height;
      mRect = new Rectangle((int)aStartPos.X, (int)aStartPos.Y,
        (int)lvSize.X + 2 * lMargin, lItemHeight);

      mULText = new Vector2((int)aStartPos.X + lMargin, 
        (int)(aStartPos.Y + (lItemHeight - lvSize.Y) / 2) + 2);
    } //end PropagateItem

    public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch) {
      Color savedCol = this.mTextColor;

      // The check box is drawn before the text, so the text lands on top where they overlap.
      if (mCheckBox != null) mCheckBox.Draw(gameTime, aSpriteBatch);
      aSpriteBatch.DrawString(mFont, mDesc, mULText, savedCol);
    }

    public void SetWidth(int aWidth) {
      // Changes only the width; the text position is not recomputed.
      mRect.Width = aWidth;
    }

    public bool MouseInRect(MouseState aMouseState) {
      // Hit testing uses only the check box area, not Rect, so an item without a check box always
      // reports false.
      if (mCheckBox == null) return false;
      else {
        return mCheckBox.LocInButton(aMouseState.X, aMouseState.Y);
      }
    }
  } //end class SelectItem
} //end MidaRo.BribeVan
