/*
 * Lays out and draws a fixed two-line title inside a rectangle, and saves or loads the sidebar's
 * settings as XML. The constructor that takes a font, colour and box goes straight on to
 * PlacePieces, which measures each title with the font and builds the two strings that Draw
 * renders. ToXML and FromXML wrap XmlSerializer, and WriteFile and ReadFile add file I/O that
 * turns any failure into false. ReadFile copies the loaded object into this one through Set, and
 * that copy includes the loaded object's null font.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using MidaRo.QuadaTor;
using MidaRo.BribeVan;

using NLog;

namespace MidaRo.RedBall
{
 /// <summary>
 /// Sidebar that shows the two-line game title centred in BorderBox. Only font, text colour and box
 /// are copied, and only text colour and box are serialized. The title strings are built by
 /// PlacePieces, and Draw needs them.
 /// </summary>
 [Serializable]
 public class DeftSidebar
 {
  /// <summary>
  /// PlacePieces centres each title line separately, using that line's own measured width.
  /// </summary>
  public const string TITLE1						= "Red Ball";
  public const string TITLE2						= "Express";

  private Rectangle			mBorderBox;
  private MultiColorString	mTitle1;
  private MultiColorString	mTitle2;
  private SpriteFont			mFont;
  private Color				mTextColor;

  public Rectangle BorderBox
  {
   get {
    return mBorderBox;
   }
   set {
    mBorderBox = value;
   }
  }

  /// <summary>
  /// Because this is left out of XML, a sidebar loaded from file has no font until one is assigned.
  /// PlacePieces cannot run until then, because it measures the text with this font.
  /// </summary>
  [XmlIgnore]
  public SpriteFont FontValue
  {
   get {
    return mFont;
   }
   set {
    mFont = value;
   }
  }

  public Color TextColor
  {
   get {
    return mTextColor;
   }
   set {
    mTextColor = value;
   }
  }


  /// <summary>
  /// XmlSerializer uses this constructor too. It sets Reset's defaults but builds no titles, so
  /// Draw cannot run until PlacePieces has.
  /// </summary>
  public DeftSidebar()
  {
   Reset();
  }


  public DeftSidebar(SpriteFont aFont, Color aTextColor, Rectangle aBorderBox)
  {
   Reset();
   mFont = aFont;
   mTextColor = aTextColor;
   mBorderBox = aBorderBox;
   PlacePieces();
  }


  /// <summary>
  /// Centres each title across BorderBox with x = X + (Width - text width) / 2, truncated to int.
  /// With X 50, Width 300 and a title 100 pixels wide, x = 50 + 100 = 150. The first line sits 50
  /// pixels below the box top. The second sits 20 pixels plus its own text height lower, so with a
  /// 16-pixel height it lands at Y + 86. Nothing else here rebuilds the strings, so call this again
  /// after changing FontValue or BorderBox.
  /// </summary>
  public void PlacePieces()
  {
   int		myx;
   int		myy;

   myx = mBorderBox.X + (int) ((mBorderBox.Width - mFont.MeasureString(TITLE1).X) / 2.0f);
   myy = mBorderBox.Y + 50;
   mTitle1 = new MultiColorString(new Vector2(myx, myy), TITLE1,
     Color.Black, Color.Olive, Color.Black, mFont);
   myx = mBorderBox.X + (int) ((mBorderBox.Width - mFont.MeasureString(TITLE2).X) / 2.0f);
   myy += 20 + (int) (mFont.MeasureString(TITLE2).Y);
   mTitle2 = new MultiColorString(new Vector2(myx, myy), TITLE2,
     Color.Black, Color.Olive, Color.Black, mFont);
  }


  /// <summary>
  /// Copies the settings through Set only and builds no title strings.
  /// </summary>
  public DeftSidebar(DeftSidebar aBar)
  {
   Set(aBar);
  }


  public void Reset()
  {
   mFont = null;
   mTextColor = Color.Black;
   // The font is null here, so PlacePieces would throw until FontValue is set.
   mBorderBox = new Rectangle(10, 10, 300, 50);
  }




  public void Set(DeftSidebar from)
  {
   // Copies the font reference rather than the font. The title strings are not copied, so the copy
   // needs PlacePieces before Draw. A null argument throws.
   mFont = from.mFont;
   mTextColor = from.mTextColor;
   mBorderBox = from.mBorderBox;
  }


  public override String ToString()
  {
   String	out_str;
   String	font_desc;

   font_desc = "(null)";
   // The font is reported only as set or null, never by name.
   if (mFont != null) {
    font_desc = "(set)";
   }
   out_str =  "DeftSidebar: Font=" + font_desc + ", TextColor=" + mTextColor
    + ", BorderBox=" + mBorderBox + "\r\n";

   return out_str;
  }


  public void Logit(LogLevel lvl, String indent, String hdr)
  {
   String	font_desc;

   font_desc = "(null)";
   if (mFont != null) {
    font_desc = "(set)";
   }
   logger.Log(lvl, indent + hdr + "  BorderBox="
    + mBorderBox + ", Font=" + font_desc + ", TextColor=" + mTextColor);
  }


  public void LogitL(LogLevel lvl, String indent, String hdr)
  {
   // Short form that logs only the box.
   logger.Log(lvl, indent + hdr + " DeftSidebar: BorderBox=" + mBorderBox);
  }





  // Serialization Support
  public String ToXML()
  {
   // Writes indented UTF-8 without a byte-order mark into memory, so the decoded string has no
   // leading mark. Only BorderBox and TextColor are public read/write members without XmlIgnore,
   // so only they are written. Any failure is logged and rethrown, wrapped and tagged with
   // CLASS_NAME.
   try
   {
    System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

    XmlSerializer xs = new XmlSerializer(typeof(DeftSidebar));
    System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream,
     new UTF8Encoding(false));
    xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
    xmlTextWriter.Indentation = 2;

    xs.Serialize(xmlTextWriter, this);

    return UTF8ByteArrayToString(((System.IO.MemoryStream)xmlTextWriter.BaseStream).ToArray());
   }
   catch (Exception ex)
   {
    logger.Error("ToXML: Exception '" + ex + "'");
    throw new Exception(CLASS_NAME + ".ToXML", ex);
   }
  }


  static String UTF8ByteArrayToString(byte[] characters)
  {
   UTF8Encoding encoding = new UTF8Encoding();

   String constructedString = encoding.GetString(characters);

   return (constructedString);
  }


  public DeftSidebar FromXML(String xml)
  {
   // Returns a new object and leaves this one unchanged. Null or empty text returns null.
   // Deserializing runs the parameterless constructor, so every member not in the XML keeps
   // Reset's value.
   DeftSidebar ret_val = null;

   if (xml != null && xml.Length > 0)
   {
    try
    {
     XmlSerializer xs = new XmlSerializer(typeof(DeftSidebar));
     ret_val = (DeftSidebar) xs.Deserialize(new System.IO.StringReader(xml));
    }
    catch (Exception ex)
    {
     logger.Error("FromXML: Got exception '" + ex + "'");
     throw new Exception(CLASS_NAME + ".FromXML", ex);
    }
   }

   return ret_val;
  }


  public Boolean WriteFile(String fileName)
  {
   // Any exception, whether from opening the file or from ToXML, is logged and reported as false.
   try {
    System.IO.StreamWriter		writer;
    String						xml;

    writer = new System.IO.StreamWriter(fileName);
    xml = ToXML();
    writer.Write(xml);
    writer.Close();
   }
   catch (Exception ex)
   {
    logger.Error("WriteFile: Got exception '" + ex + "'");
    return false;
   }

   return true;
  }


  public Boolean ReadFile(String fileName)
  {
   // An empty file makes FromXML return null, Set then throws on it, and the catch returns false.
   // On success the font becomes null, because Set copies it from the loaded object.
   try
   {
    System.IO.StreamReader	reader;
    reader = new System.IO.StreamReader(fileName);
    String		xml = reader.ReadToEnd();
    reader.Close();

    Set(FromXML(xml));
   }
   catch (Exception ex)
   {
    logger.Error("ReadFile: Got exception '" + ex + "'");
    return false;
   }

   return true;
  }






  public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
  {
   // Both strings exist only after PlacePieces. A sidebar made by the parameterless or copy
   // constructor, or filled by ReadFile, has none yet.
   mTitle1.Draw(gameTime, aSpriteBatch);
   mTitle2.Draw(gameTime, aSpriteBatch);
  }


  public static void Tester()
  {
   // Needs the font list to hold the named font. The constructor already places the titles, so the
   // explicit PlacePieces rebuilds them at the same positions.
   logger.Info("");
   DeftSidebar orig1 = new DeftSidebar();
   logger.Info("Tester: empty DeftSidebar='" + orig1.ToString() + "'");
   DeftSidebar gui1 = new DeftSidebar(
     Utility.mFontList.GetFont("Consolas10"),
     Color.Yellow,
     new Rectangle(50, 50, 300, 600));
   logger.Info("");
   gui1.PlacePieces();
   gui1.Logit(LogLevel.Info, "", "Tester: placed:");
   logger.Info("");
   logger.Info("Tester: End");
   logger.Info("");
  }

  /// <summary>
  /// Tags the exceptions rethrown by ToXML and FromXML.
  /// </summary>
  public static string CLASS_NAME = typeof(DeftSidebar).ToString();
  static Logger logger = LogManager.GetCurrentClassLogger();
 }
}
