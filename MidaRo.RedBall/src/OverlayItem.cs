/*
 * Describes one drawable overlay made of two ID strings, a sprite, an angle and a name, with
 * copying, text and log dumps, XML round trips to strings and files, and sample builders for a
 * self-test. Every constructor goes through Reset or Set, and both Set overloads build a new
 * GmMultiSprite from the given one instead of keeping the caller's object. ReadFile chains reading
 * the file, FromXML and Set, so the file contents replace every field. Tester needs a live
 * GraphicsDevice because BuildSample creates textures.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.QuadaTor;


namespace MidaRo.RedBall
{
/// <summary>
/// XmlSerializer writes the five public read/write properties as elements and skips the static
/// CLASS_NAME and logger.
/// </summary>
[Serializable]
public class OverlayItem
  {
  #region class data...

  public static string CLASS_NAME = (typeof(OverlayItem)).ToString();
  static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

  private string mUpperID;
  public string UpperIDValue
    { get { return mUpperID; } set { mUpperID = value; } }
  private string mLowerID;
  public string LowerIDValue
    { get { return mLowerID; } set { mLowerID = value; } }
  private GmMultiSprite mSprite;
  public GmMultiSprite SpriteValue
    { get { return mSprite; } set { mSprite = value; } }
  private int mAngle;
  public int AngleValue
    { get { return mAngle; } set { mAngle = value; } }
  private string mName;
  public string NameValue
    { get { return mName; } set { mName = value; } }


  #endregion Data

  #region Constructor

  public OverlayItem()
    {
    Reset();
    }//con>
  public OverlayItem(string aUpperID, string aLowerID, 
            GmMultiSprite aSprit, int aAngle, string aName)
    {
    Set(aUpperID, aLowerID, aSprit, aAngle, aName);
    }//con>
  public OverlayItem(OverlayItem aItem)
    {
    Set(aItem);
    }//con>
  #endregion Constructor

  #region Methods

  /// <summary>
  /// This is the state the parameterless constructor gives, and XmlSerializer calls that
  /// constructor before filling properties, so fields missing from the XML keep these values.
  /// </summary>
  public void Reset()
    {
    mUpperID  = "00000000-0000-0000-0000-000000000000";
    mLowerID  = "00000000-0000-0000-0000-000000000000";
    mSprite   = new GmMultiSprite();
    mAngle    = 0;
    mName     = "unused";
    }//Reset>

  public void Set(string aUpperID, string aLowerID, 
          GmMultiSprite aSprit, int aAngle, string aName)
    {
    mUpperID = aUpperID;
    mLowerID = aLowerID;
    // The item ends up holding a different sprite object than aSprit, built from it by
    // GmMultiSprite's constructor.
    mSprite  = new GmMultiSprite(aSprit);
    mAngle   = aAngle;
    mName    = aName;
    }//Set5>
  /// <summary>
  /// Used by the copy constructor and ReadFile; a null aFrom throws NullReferenceException before
  /// any field changes, and ReadFile turns that into a false result.
  /// </summary>
  public void Set(OverlayItem aFrom)
    {
    mUpperID = aFrom.mUpperID;
    mLowerID = aFrom.mLowerID;
    mSprite  = new GmMultiSprite(aFrom.mSprite);
    mAngle   = aFrom.mAngle;
    mName    = aFrom.mName;
    }//Set.OverlayItem>

  public static string ToStringP(OverlayItem aValue)
    {
    if (aValue == null) return "null";
    return aValue.ToString();
    }//ToStringP>
  /// <summary>
  /// Leaves out both IDs, as the Logit forms do; only the XML output carries them.
  /// </summary>
  public override string ToString()
    {
    return 
    "mSprite='" + mSprite.ShortString() + "', "
      + "mAngle=" + mAngle + ", "
      + "mName='" + mName + "'";
    }//ToString>
  public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader)
    {
    string s = LogitToString(aLevel, aIndent, aHeader);
    logger.Log(aLevel, s);
    }//Logit>
  public void LogitL(NLog.LogLevel aLevel, string aIndent, string aHeader)
    {
    string s = LogitLToString(aLevel, aIndent, aHeader);
    logger.Log(aLevel, s);
    }//LogitL>
  /// <summary>
  /// Returns an empty string when IdLibrary.WithinLoggerLevel rejects aLevel, so no text is built
  /// for filtered levels; otherwise it gives a five-line block headed by aHeader and indented by
  /// aIndent, which OverlayList nests once per item.
  /// </summary>
  public string LogitToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
    {
    if (!IdLibrary.WithinLoggerLevel(aLevel)) return "";
    StringBuilder sb = new StringBuilder();
    sb.AppendLine(aIndent + aHeader);
    sb.AppendLine(aIndent + "    OverlayItem:");
    sb.AppendLine(aIndent + "        mSprite='" + mSprite.ShortString() + "'");
    sb.AppendLine(aIndent + "        mAngle=" + mAngle + ", mName='" + mName + "'");
    sb.Append(aIndent + "    End of OverlayItem");
    return sb.ToString();
    }//LogitToString>
  /// <summary>
  /// Same layout as LogitToString without the angle and name line.
  /// </summary>
  public string LogitLToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
    {
    if (!IdLibrary.WithinLoggerLevel(aLevel)) return "";
    StringBuilder sb = new StringBuilder();
    sb.AppendLine(aIndent + aHeader);
    sb.AppendLine(aIndent + "    OverlayItem:");
    sb.AppendLine(aIndent + "        mSprite='" + mSprite.ShortString() + "'");
    sb.Append(aIndent + "    End of OverlayItem");
    return sb.ToString();
    }//LogitLToString>

  #region Read/Write

  /// <summary>
  /// Any serializer failure is logged and rethrown wrapped in an Exception with message "ToXML",
  /// keeping the cause as InnerException.
  /// </summary>
  public string ToXML()
    {
    try
      {
      XmlSerializer x = new XmlSerializer(typeof(OverlayItem));
      using (StringWriter w = new IdLibrary.Utf8StringWriter())
        {
        x.Serialize(w, this);
        string r = w.ToString(); 
        return (r);
        }//using>
      }//try>
    catch (Exception e)
      {
      logger.Error("ToXML: Exception '" + e + "'");
      throw (new Exception("ToXML", e));
      }//catch>
    }//ToXML>
  /// <summary>
  /// Leaves this instance alone and returns a new object, or null for a null or empty string. DTDs
  /// are prohibited and the resolver cleared, so input with a DOCTYPE fails and no external
  /// entities are fetched; failures are rethrown wrapped as "FromXML".
  /// </summary>
  public OverlayItem FromXML(string xml)
    {
    OverlayItem r = null;
    if (xml != null && xml.Length > 0)
      {
      try
        {
        XmlSerializer x = new XmlSerializer(typeof(OverlayItem));
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        r = (OverlayItem)(x.Deserialize(XmlReader.Create(new StringReader(xml), settings)));
        }//try>
      catch (Exception e)
        {
        logger.Error("FromXML: Got exception '" + e + "'");
        throw (new Exception("FromXML", e));
        }//catch>
      }//if anything>
    return r;
    }//FromXML>
  /// <summary>
  /// StreamWriter creates or overwrites fileName; any failure, including a wrapped ToXML exception,
  /// is logged at Info and reported as false instead of thrown.
  /// </summary>
  public bool WriteFile(string fileName)
    {
    try
      {
      StreamWriter x = new StreamWriter(fileName);
      x.Write(this.ToXML());
      x.Close();
      }//try>
    catch (Exception e)
      {
      logger.Info("WriteFile: Got exception '" + e + "'");
      return false;
      }//catch>
    return true;
    }//WriteFile>
  /// <summary>
  /// An empty file makes FromXML return null, Set(null) then throws, and the method returns false
  /// with the old values kept; a successful read replaces all five fields.
  /// </summary>
  public bool ReadFile(string fileName)
    {
    try
      {
      StreamReader x = new StreamReader(fileName);
      String reader = x.ReadToEnd();
      x.Close();
      OverlayItem o = this.FromXML(reader);
      Set(o);
      }//try>
    catch (Exception e)
      {
      logger.Info("ReadFile: Got exception '" + e + "'");
      return false;
      }//catch>
    return true;
    }//ReadFile>
  /// <summary>
  /// Returns false at the first phase that throws or fails, after logging which phase it was; the
  /// round trip writes testOverlay.xml in the current directory and reads it back into the default
  /// item.
  /// </summary>
  public static bool Tester(GraphicsDevice aDevice)
    {
    string outXmlName = "testOverlay.xml";

    logger.Info("");
    logger.Info("Tester:1:");
    OverlayItem olDflt;
    OverlayItem ol1;
    OverlayItem ol2;
    Boolean b;

    try
      {
      olDflt = new OverlayItem();
      string x = System.Guid.NewGuid().ToString();
      ol1 = OverlayItem.BuildSample(x, 1, aDevice);
      ol2 = new OverlayItem(ol1); 
      ol2.UpperIDValue = "32cc14ae-b06e-42d5-9cde-267fb42328ce";
      }//try>
    catch (Exception e)
      {
      logger.Error("Tester: Constructor test got ex: " + e);
      return (false);
      }//catch>
    try
      {
      logger.Info("Tester: ToStringP(fi2)=[" + OverlayItem.ToStringP(ol1) + "]");
      logger.Info("");
      ol1.Logit(NLog.LogLevel.Info, "", "Tester: Logit without indent:");
      ol2.LogitL(NLog.LogLevel.Info, "   ", "Tester: LogitL with indent:");
      }//try>
    catch (Exception e)
      {
      logger.Error("Tester: Logit test got ex: " + e);
      return (false);
      }//catch>
    try
      {
      logger.Info("");
      b = ol1.WriteFile(outXmlName);
      if (!b)
        {
        logger.Info("Tester: WriteFile(" + outXmlName + ") failed, returning false");
        return (false);
        }//if write failed>
      // Only the success of the read is checked; the values are logged, not compared with ol1.
      b = olDflt.ReadFile(outXmlName);
      if (!b)
        {
        logger.Info("Tester: Read " + outXmlName + " failed, returning false");
        return (false);
        }//if read failed>
      olDflt.Logit(NLog.LogLevel.Info, "", "Tester: Read " + outXmlName + ":");
      }//try>
    catch (Exception e)
      {
      logger.Error("Tester: Read/Write test got ex: " + e);
      return (false);
      }//catch>

    logger.Info("Tester: tests completed successfully");
    return (true);
    }//Tester>
  /// <summary>
  /// Values 1, 2 and 3 pick sprite position, texture size, angle and name; for example 2 gives a
  /// sprite at (7,7) with an 8x8 texture, angle 2 and name "bbb". The fixed IDs passed to the
  /// constructor are then replaced, the upper by aUpperValue and the lower by a fresh GUID. Any
  /// other value returns the Reset-like item with angle -1, ignoring aUpperValue.
  /// </summary>
  public static OverlayItem BuildSample(string aUpperValue, int aValue, 
                GraphicsDevice aDevice)
    {
    logger.Info("BuildSample: aUpperValue='" + aUpperValue + "'");
    string lowerID;
    GmMultiSprite gms;
    int c;
    string name;
    OverlayItem rv;

    string uniqueId = System.Guid.NewGuid().ToString();

    if (aValue == 1)
      {
      string upperID = "a39d999d-4e9c-4fa6-b214-131e70354b0e";
      lowerID = "36c05dae-c6b7-4192-86ff-2d0d2d75fb91";
      gms = new GmMultiSprite(new Vector2(5.0f, 5.0f), true, 
                new Texture2D(aDevice, 6, 6), new SpriteSheetList());
      c = 1;
      name = "aaa";  
      rv = new OverlayItem(upperID, lowerID, gms, c, name);
      rv.UpperIDValue = aUpperValue;
      rv.LowerIDValue = uniqueId;
      }//if given value=1>
    else if (aValue == 2)
      {
      string upperID = "d3462c23-8ca5-440b-a65a-fd1f85738614";
      lowerID = "46589b06-442b-49d3-9634-17cb598f6130";
      gms = new GmMultiSprite(new Vector2(7.0f, 7.0f), true, 
                new Texture2D(aDevice, 8, 8), new SpriteSheetList());
      c = 2;
      name = "bbb";  
      rv = new OverlayItem(upperID, lowerID, gms, c, name);
      rv.UpperIDValue = aUpperValue;
      rv.LowerIDValue = uniqueId;
      }//if given value=2>
    else if (aValue == 3)
      {
      string upperID = "91b52406-e2fd-42fb-a538-c302301786df";
      lowerID = "87b42b40-0892-4d02-985e-5ff390cf5af1";
      gms = new GmMultiSprite(new Vector2(10.0f, 10.0f), true, 
                new Texture2D(aDevice, 15, 15), new SpriteSheetList());
      c = 3;
      name = "ccc";  
      rv = new OverlayItem(upperID, lowerID, gms, c, name);
      rv.UpperIDValue = aUpperValue;
      rv.LowerIDValue = uniqueId;
      }//if given value=3>
    else
      {
      rv = new OverlayItem("00000000-0000-0000-0000-000000000000", 
              "00000000-0000-0000-0000-000000000000",
             new GmMultiSprite(), -1, "unused");
      }//if value not found>
    return rv;
    }//BuildSample>
  public bool UpdateSample()
    {
    // Moves the sprite by (+5, +5) from its current center, so (5,5) becomes (10,10); it always
    // reports success.
    mSprite.MoveSprite(new Vector2(mSprite.CenterPoint.X + 5, mSprite.CenterPoint.Y + 5));
    return true;
    }//UpdateSample>
  /// <summary>
  /// Draws the sprite through DrawTransparent with the opaqueness the owning OverlayList supplies.
  /// </summary>
  public void Draw(SpriteBatch aSpriteBatch, int aOpaqueness, NlogStringLog mStringLog)
    {
    mSprite.DrawTransparent(aSpriteBatch, aOpaqueness);
    }//Draw>
  #endregion ReadWrite


  #endregion Methods
  }//OverlayItem>
}
