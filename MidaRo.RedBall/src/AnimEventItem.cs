using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using NLog;

using MidaRo.QuadaTor;

namespace MidaRo.RedBall
{
  /// <summary>
  /// Class to handle animated mcs's or units
  ///   Public
  ///     AnimEventItem()
  ///     AnimEventItem(AnimType aType, int aDelayMs, int aNumRepeats, string aEndingSound)
  ///     AnimEventItem(AnimType aType, int aId, int aDelayMs, int aNumRepeats, string aEndingSound, bool aIsDone,
  ///                   DateTime aLastUpdate, string aSprite1, string aSprite2, MainDisplayUnit, MultiColorString, MultiColorString);
  ///     AnimEventItem(AnimEventItem aItem)
  ///     Reset()
  ///     Set(AnimEventItem aFrom)
  ///     LoadMcs(MultiColorString aMcs1, MultiColorString aMcs2)
  ///     LoadUnit(string aTempStrip, MainDisplayUnit aUnit)
  ///     static ToStringP(AnimEventItem aValue)
  ///     ToString()
  ///     Logit(LogLevel aLevel, string aIndent, string aHeader)
  ///     LogitL(LogLevel aLevel, string aIndent, string aHeader)
  ///     string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
  ///     string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
  ///     string ToXML()
  ///     WriteFile(string fileName)
  ///     ReadFile(string fileName)
  ///     static bool Tester()
  ///     bool UpdateSample()
  ///
  ///     PerformUpdates(GameTime gameTime)
  ///     string GetCurrentStrip()
  ///     GmMultiSprite GetCurrentSprite()
  ///
  /// </summary>
  [Serializable]
  public class AnimEventItem
  {

    /// <summary>
    /// INVALID is the Reset value. PerformUpdates only refreshes the timestamp for it.
    /// </summary>
    public enum AnimType
    {
        BLINK_MCS,
        BLINK_UNIT,
        INVALID
    }

    #region Getters/Setters

    public int IdValue
    {
      get { return mId; }
      set { mId = value; }
    }

    public AnimType TypeValue
    {
      get { return mType; }
      set { mType = value; }
    }
    public int DelayMsValue
    {
      get { return mDelayMs; }
      set { mDelayMs = value; }
    }
    public int NumRepeatsValue
    {
      get { return mNumRepeats; }
      set { mNumRepeats = value; }
    }
    public string EndingSoundValue
    {
      get { return mEndingSound; }
      set { mEndingSound = value; }
    }
    public bool IsDoneValue
    {
      get { return mIsDone; }
      set { mIsDone = value; }
    }
    public DateTime LastUpdateValue
    {
      get { return mLastUpdate; }
      set { mLastUpdate = value; }
    }
    public GmMultiSprite Sprite1Value
    {
      get { return mSprite1; }
      set { mSprite1 = value; }
    }
    public String Strip1Value
    {
        get { return mStrip1; }
        set { mStrip1 = value; }
    }
    public GmMultiSprite Sprite2Value
    {
      get { return mSprite2; }
      set { mSprite2 = value; }
    }
    public String Strip2Value
    {
        get { return mStrip2; }
        set { mStrip2 = value; }
    }
    public MainDisplayUnit UnitValue
    {
      get { return mUnit; }
      set { mUnit = value; }
    }
    public MultiColorString Mcs1Value
    {
      get { return mMcs1; }
      set { mMcs1 = value; }
    }
    public MultiColorString Mcs2Value
    {
      get { return mMcs2; }
      set { mMcs2 = value; }
    }
    
    #endregion Getters/Setters
    #region Class_Members

    private AnimType mType;
    private int mId;
    private int mDelayMs;
    private int mNumRepeats;
    private string mEndingSound;
    private bool mUseValue1;
    private bool mIsDone;
    private DateTime mLastUpdate;
    private GmMultiSprite mSprite1;
    private String mStrip1;
    private GmMultiSprite mSprite2;
    private String mStrip2;
    private MainDisplayUnit mUnit;
    private MultiColorString mMcs1;
    private MultiColorString mMcs2;

    #endregion Class_Members

    #region Constructors/Destructors

    // Static Members
    private static int nextId = 0;
    static public string CLASS_NAME = typeof(AnimEventItem).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The parameterless constructor is what XmlSerializer uses when FromXML builds an item. It
    /// leaves mId 0 and the type INVALID.
    /// </summary>
    public AnimEventItem()
    {
        Reset();
    }

    public AnimEventItem(AnimType aType, int aDelayMs, int aNumRepeats, string aEndingSound)
    {
        Reset();
        // Ids come from a static counter incremented before use, so the first is 1. The other
        // constructors do not draw from it, so copies and reloaded items can share an id.
        mId = GetNextId();
        mType = aType;
        mDelayMs = aDelayMs;
        mNumRepeats = aNumRepeats;
        mEndingSound = aEndingSound;
    }

    public AnimEventItem(AnimType aType, int aId, int aDelayMs, int aNumRepeats, string aEndingSound,
                         bool aIsDone, DateTime aLastUpdate, string aSprite1, string aSprite2,
                         MainDisplayUnit aUnit, MultiColorString aMcs1, MultiColorString aMcs2)
    {
        Set(aType, aId, aDelayMs, aNumRepeats, aEndingSound, aIsDone, aLastUpdate,
            aSprite1, aSprite2, aUnit, aMcs1, aMcs2);
    }

    public AnimEventItem(AnimEventItem aItem)
    {
        Set(aItem);
    }


    /// <summary>
    /// Reset members to default values
    /// </summary>
    public void Reset()
    {
        mType = AnimType.INVALID;
        mId = 0;
        // With delay -1 the first tick never waits, and a BLINK_MCS item left at -1 repeats never
        // finishes.
        mDelayMs = -1;
        mNumRepeats = -1;
        mEndingSound = "unused";
        mUseValue1 = true;
        mIsDone = false;
        // Ten minutes back, so any delay up to 600000 ms has already passed on the first tick.
        mLastUpdate = DateTime.Now - (new TimeSpan(0, 10, 0));
        mSprite1 = null;
        mSprite2 = null;
        mUnit = null;
        mMcs1 = new MultiColorString();
        mMcs2 = new MultiColorString();
        mStrip1 = "";
        mStrip2 = "";
    }


    public void Set(AnimType aType, int aId, int aDelayMs, int aNumRepeats, string aEndingSound,
                         bool aIsDone, DateTime aLastUpdate, string aStrip1, string aStrip2,
                         MainDisplayUnit aUnit, MultiColorString aMcs1, MultiColorString aMcs2)
    {
        mType = aType;
        mId = aId;
        mDelayMs = aDelayMs;
        mNumRepeats = aNumRepeats;
        mEndingSound = aEndingSound;
        // Both Set overloads start on value 2, so the first tick shows value 1; Reset starts on
        // value 1 instead. This flag is private and XmlSerializer does not write it, so a reloaded
        // item always restarts from value 2.
        mUseValue1 = false;
        mIsDone = aIsDone;
        mLastUpdate = aLastUpdate;
        mStrip1 = aStrip1;
        mStrip2 = aStrip2;
        mUnit = new MainDisplayUnit(aUnit);
        // Sprites are dropped and only the strip names are kept, so GetCurrentSprite returns null
        // until LoadUnit runs.
        mSprite1 = null;
        mSprite2 = null;
        mMcs1 = new MultiColorString(aMcs1);
        mMcs2 = new MultiColorString(aMcs2);
    }

    /// <summary>
    /// Set members from a 'good' data object
    /// </summary>
    /// <param name="aFrom">data object</param>
    public void Set(AnimEventItem aFrom)
    {
        // A null aFrom throws here before any member changes; ReadFile's catch turns that into
        // false.
        mType = aFrom.mType;
        mId = aFrom.mId;
        mDelayMs = aFrom.mDelayMs;
        mNumRepeats = aFrom.mNumRepeats;
        mEndingSound = aFrom.mEndingSound;
        mUseValue1 = false;
        mIsDone = aFrom.mIsDone;
        mLastUpdate = aFrom.mLastUpdate;
        // Sprites are shared with aFrom, while the unit and both strings are rebuilt with new.
        mSprite1 = aFrom.mSprite1;
        mSprite2 = aFrom.mSprite2;
        mUnit = new MainDisplayUnit(aFrom.mUnit);
        mStrip1 = aFrom.mStrip1;
        mStrip2 = aFrom.mStrip2;
        mMcs1 = new MultiColorString(aFrom.mMcs1);
        mMcs2 = new MultiColorString(aFrom.mMcs2);
    }

    #endregion Constructors/Destructors
    #region Display/Logging

    /// <summary>
    /// Internal method to allow nulls in a string
    /// </summary>
    /// <param name="aValue">an AnimEventItem value</param>
    /// <returns>[null] or ToString()</returns>
    static public string ToStringP(AnimEventItem aValue)
    {
        if (aValue == null)
        {
            return "null";
        }
        return aValue.ToString();
    }


    /// <summary>
    /// Dump instance members in a single line, names = values
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Image goes to string (help avoid circularity)
        string xImageC = "null";
        if (mSprite1 != null)
        {
            xImageC = "(" + mSprite1.Width + "," + mSprite1.Height + ")";
        }
        String xSprite2String = "null";
        if (mSprite2 != null)
        {
            xSprite2String = "(" + mSprite2.Width + "," + mSprite2.Height + ")";
        }
        String xUnitString = "null";
        if (mUnit != null)
        {
            xUnitString = mUnit.ToString();
        }
        String xMcs1String = "null";
        if (mMcs1 != null)
        {
            xMcs1String = mMcs1.ToString();
        }
        String xMcs2String = "null";
        if (mMcs2 != null)
        {
            xMcs2String = mMcs2.ToString();
        }

        return ("mType="+mType+", mId=" + mId + ", mDelayMs=" + mDelayMs + ", mNumRepeats="
            + mNumRepeats + ", mEndingSound='" + mEndingSound + "', mUseValue1=" + mUseValue1 + ""
            + ", mIsDone=" + mIsDone + ", mLastUpdate=" + mLastUpdate
            + ", mImage1='" + xImageC + "'"
            + ", mImage2='" + xSprite2String + "'"
            + ", mUnit='" + xUnitString + "'"
            + ", mMcs1='" + xMcs1String + "'"
            + ", mMcs2='" + xMcs2String + "'");
    }


    /// <summary>
    /// Display/log the instance members  - Header is displayed before instance members.
    /// </summary>
    /// <param name="aLevel">NLog logging level</param>
    /// <param name="aIndent">indent to start each line with</param>
    /// <param name="aHeader">first line of display explaining the origin</param>
    public void Logit(LogLevel aLevel, string aIndent, string aHeader)
    {
        string xString = LogitToString(aLevel, aIndent, aHeader);
        logger.Log(aLevel, xString);
    }

    /// <summary>
    /// Display/log the instance short-style.
    /// </summary>
    /// <param name="aLevel">NLog logging level</param>
    /// <param name="aIndent">indent to start each line with</param>
    /// <param name="aHeader">first line of display explaining the origin</param>
    public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
    {
        string xString = LogitLToString(aLevel, aIndent, aHeader);
        logger.Log(aLevel, xString);
    }

    /// <summary>
    /// Display the instance members  - Header is displayed before instance members.
    /// </summary>
    /// <param name="aLevel">NLog logging level</param>
    /// <param name="aIndent">indent to start each line with</param>
    /// <param name="aHeader">first line of display explaining the origin</param>
    public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
    {
        // Returns an empty string when the level is not enabled, so nothing is formatted. Logit
        // still passes that empty string to the logger.
        if (!IdLibrary.WithinLoggerLevel(aLevel))
        {
            return "";
        }
        StringBuilder xBuilder = new StringBuilder();

        // Image goes to string (help avoid circularity)
        String xImageC = "null";
        if (mSprite1 != null)
        {
            xImageC = "(" + mSprite1.Width + "," + mSprite1.Height + ")";
        }
        String xSprite2String = "null";
        if (mSprite2 != null)
        {
            xSprite2String = "(" + mSprite2.Width + "," + mSprite2.Height + ")";
        }
        String xUnitString = "null";
        if (mUnit != null)
        {
            xUnitString = mUnit.ToString();
        }
        String xMcs1String = "null";
        if (mMcs1 != null)
        {
            // Mcs1 is shown only by its ScreenTextLoc, while Mcs2 uses its full ToString.
            xMcs1String = "(" + mMcs1.ScreenTextLoc + ")";
        }
        String xMcs2String = "null";
        if (mMcs2 != null)
        {
            xMcs2String = mMcs2.ToString();
        }

        // First line = header
        xBuilder.AppendLine(aIndent + aHeader);
        xBuilder.AppendLine(aIndent + "    AnimEventItem:");

        xBuilder.AppendLine(aIndent + "        mType=" + mType + ", mId=" + mId + ", mDelayMs=" + mDelayMs + ", mNumRepeats="
            + mNumRepeats);

        xBuilder.AppendLine(aIndent + "        mEndingSound='" + mEndingSound + "', mUseValue1=" + mUseValue1 + ""
            + ", mIsDone=" + mIsDone + ", mLastUpdate=" + mLastUpdate);

        xBuilder.AppendLine(aIndent + "        mImage1='" + xImageC + "', mStrip1='" + mStrip1 + "'");
        xBuilder.AppendLine(aIndent + "        mImage2='" + xSprite2String + "', mStrip2='" + mStrip2 + "'");
        xBuilder.AppendLine(aIndent + "        mUnit='" + xUnitString + "'");
        xBuilder.AppendLine(aIndent + "        mMcs1='" + xMcs1String + "'");
        xBuilder.AppendLine(aIndent + "        mMcs2='" + xMcs2String + "'");
        // Append rather than AppendLine, so the block ends without a trailing line break.
        xBuilder.Append(aIndent + "    End of AnimEventItem");

        return xBuilder.ToString();
    }


    /// <summary>
    /// Display the instance members  - Header is displayed before instance members.
    /// </summary>
    /// <param name="aLevel">NLog logging level</param>
    /// <param name="aIndent">indent to start each line with</param>
    /// <param name="aHeader">first line of display explaining the origin</param>
    public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
    {
        if (!IdLibrary.WithinLoggerLevel(aLevel))
        {
            return "";
        }
        StringBuilder xBuilder = new StringBuilder();

        // Image goes to string (help avoid circularity)
        String xSprite1String = "null";
        if (mSprite1 != null)
        {
            xSprite1String = "(" + mSprite1.Width + "," + mSprite1.Height + ")";
        }
        String xSprite2String = "null";
        if (mSprite2 != null)
        {
            xSprite2String = "(" + mSprite2.Width + "," + mSprite2.Height + ")";
        }

        // First line = header
        xBuilder.AppendLine(aIndent + aHeader);
        xBuilder.AppendLine(aIndent + "    AnimEventItem:");

        xBuilder.AppendLine(aIndent + "        mType=" + mType + ", mId=" + mId + ", mDelayMs=" + mDelayMs + ", mNumRepeats="
            + mNumRepeats + ", img1=" + xSprite1String + ", img2='" + xSprite2String + "', mUseValue1=" + mUseValue1 + ""
            + ", IsDone=" + mIsDone);

        xBuilder.Append(aIndent + "    End of AnimEventItem");

        return xBuilder.ToString();
    }


    #endregion Display/Logging
    #region XML Methods

    /// <summary>
    /// Convert myself to an XML string
    /// </summary>
    /// <returns></returns>
    public string ToXML()
    {
        try
        {
            // Only public read/write properties are written, so the current blink state is not
            // saved. Errors are logged and rethrown inside an Exception with message "ToXML".
            XmlSerializer xSerializer = new XmlSerializer(typeof(AnimEventItem));
            using (StringWriter xWriter = new IdLibrary.Utf8StringWriter())
            {
                xSerializer.Serialize(xWriter, this);
                return xWriter.ToString();
            }
        }
        catch (Exception e)
        {
            logger.Error("ToXML: Exception '" + e + "'");
            throw new Exception("ToXML", e);
        }
    }


    /// <summary>
    /// Reload myself from an XML string
    /// </summary>
    /// <param name="xml"></param>
    /// <returns></returns>
    public AnimEventItem FromXML(string xml)
    {
        AnimEventItem xValue = null;

        // Null or empty input returns null instead of throwing. The result is a new object; this
        // instance is not changed.
        if ((xml != null) && (xml.Length > 0))
        {
            try
            {
                XmlSerializer xSerializer = new XmlSerializer(typeof(AnimEventItem));
                XmlReaderSettings xSettings = new XmlReaderSettings();
                // A DTD makes the reader throw, and with no resolver no external resource is
                // fetched. Any failure is logged and rethrown wrapped.
                xSettings.DtdProcessing = DtdProcessing.Prohibit;
                xSettings.XmlResolver = null;
                using (XmlReader xReader = XmlReader.Create(new StringReader(xml), xSettings))
                {
                    xValue = (AnimEventItem)xSerializer.Deserialize(xReader);
                }
            }
            catch (Exception e)
            {
                logger.Error("FromXML: Got exception '" + e + "'");
                throw new Exception("FromXML", e);
            }
        }
        return xValue;
    }


    /// <summary>
    /// Write myself to named file in XML format
    /// </summary>
    /// <param name="fileName">file to store XML text</param>
    /// <returns>success</returns>
    public bool WriteFile(string fileName)
    {
        // The named file is overwritten. Exceptions, including ToXML's rethrow, become a false
        // return.
        try
        {
            // Write to file
            StreamWriter xWriter = new StreamWriter(fileName);
            xWriter.Write(ToXML());
            xWriter.Close();
        }
        catch (Exception e)
        {
            logger.Info("WriteFile: Got exception '" + e + "'");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reload myself from file in XML format
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public bool ReadFile(string fileName)
    {
        try
        {
            // An empty file makes FromXML return null and Set throw, so this returns false with
            // members unchanged. Failures are logged at Info, not Error.
            StreamReader xReader = new StreamReader(fileName);
            string xXml = xReader.ReadToEnd();
            xReader.Close();
            // Reconstitute from string we read from the file
            AnimEventItem xResult = FromXML(xXml);
            // Replace our members on success
            Set(xResult);
        }
        catch (Exception e)
        {
            logger.Info("ReadFile: Got exception '" + e + "'");
            return false;
        }
        return true;
    }


    #endregion XML Methods
    #region Public Methods

    /// <summary>
    /// Check few basic functions: Constructor, ToStringP junk, then Write/Read test
    /// </summary>
    /// <returns>success</returns>
    static public bool Tester()
    {
        // A relative name, so the file lands in the current working directory and is overwritten
        // on each run.
        string xFileName = "testAnimEvent.xml";

        logger.Info("");
        logger.Info("Tester:1:");

        // Allocate test object (all 0's)
        AnimEventItem xPerson1 = null;
        AnimEventItem xSample2 = null;
        AnimEventItem xSample3 = null;
        try
        {
            xPerson1 = new AnimEventItem();
            xSample2 = BuildSample(1);                                  // Has some data
            xSample3 = new AnimEventItem(xSample2);
            xSample3.TypeValue = AnimType.BLINK_MCS;
        }
        catch (Exception e)
        {
            logger.Error("Tester: Constructor test got ex: " + e);
            return false;
        }

        // Ad hoc display for sanity check
        try
        {
            logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(xSample2) + "]");
            logger.Info("");
            xSample2.Logit(LogLevel.Info, "", "Tester: Logit without indent:");
            xSample3.LogitL(LogLevel.Info, "   ", "Tester: LogitL with indent:");
        }
        catch (Exception e)
        {
            logger.Error("Tester: Logit test got ex: " + e);
            return false;
        }

        // Simple Read/Write test
        try
        {
            logger.Info("");
            if (!xSample2.WriteFile(xFileName))
            {
                logger.Info("Tester: WriteFile(" + xFileName + ") failed, returning false");
                return false;
            }
            // The sample is read back into the default-built item. Success only means write and
            // read did not fail; values are not compared.
            if (!xPerson1.ReadFile(xFileName))
            {
                logger.Info("Tester: Read " + xFileName + " failed, returning false");
                return false;
            }
            xPerson1.Logit(LogLevel.Info, "", "Tester: Read " + xFileName + ":");
        }
        catch (Exception e)
        {
            logger.Error("Tester: Read/Write test got ex: " + e);
            return false;
        }

        logger.Info("Tester: tests completed successfully");
        return true;
    }

    /// <summary>
    /// Create sample data object
    /// </summary>
    /// <param name="aValue">0=empty, 1=...</param>
    /// <returns>filled object</returns>
    static public AnimEventItem BuildSample(int aValue)
    {
        logger.Info("BuildSample: aValue='" + aValue + "'");
        int xId, xDelayMs, xNumRepeats;
        String xEndingSound;
        bool xIsDone;
        DateTime xLastUpdate;
        MainDisplayUnit xMDU;
        MultiColorString xMcs1, xMcs2;
        string xSpriteString1, xSpriteString2;
        AnimEventItem xItem = null;
        // 1 gives BLINK_MCS and 2 or 3 give BLINK_UNIT, each with id, delay and repeats equal to
        // aValue. Any other value gives the INVALID defaults with null strips.
        if (aValue == 1)
        {
            xId = 1;
            int xType = (int)AnimType.BLINK_MCS;                          
            xDelayMs = 1;
            xNumRepeats = 1;
            xEndingSound = "aaa";
            xIsDone = true;
            xLastUpdate = new DateTime(2001, 1, 3, 0, 0, 1, 0);
            xMDU = new MainDisplayUnit();
            xMcs1 = new MultiColorString();
            xMcs2 = new MultiColorString();
            xSpriteString1 = "";
            xSpriteString2 = "";

            xItem = new AnimEventItem((AnimType)xType, xId, xDelayMs, xNumRepeats, xEndingSound, xIsDone, xLastUpdate,
                                       xSpriteString1, xSpriteString2, xMDU, xMcs1, xMcs2);
        }
        else if (aValue == 2)
        {
            xId = 2;
            int xType = (int)AnimType.BLINK_UNIT;                          
            xDelayMs = 2;
            xNumRepeats = 2;
            xEndingSound = "bbb";
            xIsDone = false;
            xLastUpdate = new DateTime(2002, 1, 3, 0, 0, 1, 0);
            xMDU = new MainDisplayUnit();
            xMcs1 = new MultiColorString();
            xMcs2 = new MultiColorString();
            xSpriteString1 = "";
            xSpriteString2 = "";

            xItem = new AnimEventItem((AnimType)xType, xId, xDelayMs, xNumRepeats, xEndingSound, xIsDone, xLastUpdate,
                                       xSpriteString1, xSpriteString2, xMDU, xMcs1, xMcs2);
        }
        else if (aValue == 3)
        {
            xId = 3;
            int xType = (int)AnimType.BLINK_UNIT;                          
            xDelayMs = 3;
            xNumRepeats = 3;
            xEndingSound = "ccc";
            xIsDone = false;
            xLastUpdate = new DateTime(2003, 1, 3, 0, 0, 1, 0);
            xMDU = new MainDisplayUnit();
            xMcs1 = new MultiColorString();
            xMcs2 = new MultiColorString();
            xSpriteString1 = "";
            xSpriteString2 = "";

            xItem = new AnimEventItem((AnimType)xType, xId, xDelayMs, xNumRepeats, xEndingSound, xIsDone, xLastUpdate,
                                       xSpriteString1, xSpriteString2, xMDU, xMcs1, xMcs2);
        }
        else
        {
            xItem = new AnimEventItem(AnimType.INVALID, 0, -1, -1, "unused", false, new DateTime(1999, 1, 9, 0, 0, 1, 0),
                                       null, null, new MainDisplayUnit(), new MultiColorString(), new MultiColorString());
        }
        return xItem;
    }

    /// <summary>
    /// Simple Update demo
    /// </summary>
    /// <returns>success</returns>
    public bool UpdateSample()
    {
        logger.Info("UpdateSample:1: mType = AnimType.BLINK_UNIT");

        mType = AnimType.BLINK_UNIT;

        return true;
    }


    #endregion Public Methods
    #region Private Methods
    private int GetNextId()
    {
        nextId++;
        return nextId;
    }
    #endregion Private Methods

    /// <summary>
    /// Initialize instance for MCS processing
    /// </summary>
    /// <param name="aMcs1">pre</param>
    /// <param name="aMcs2">post</param>
    public void LoadMcs(MultiColorString aMcs1, MultiColorString aMcs2)
    {
        // Both strings are held as passed in, whereas Set builds new MultiColorString objects. The
        // current blink state is left as it is.
        mType = AnimType.BLINK_MCS;
        mMcs1 = aMcs1;
        mMcs2 = aMcs2;
    }

    /// <summary>
    /// Init instance for unit processing
    /// </summary>
    /// <param name="aTempStrip"></param>
    /// <param name="aUnit"></param>
    public void LoadUnit(string aTempStrip, MainDisplayUnit aUnit)
    {
        // mType is not set here, so the unit only blinks if BLINK_UNIT was set elsewhere. aUnit
        // needs a SpriteValue with a Sheet. Strip1 is that sheet's file name without extension; a
        // sheet "a/b.png" gives "b".
        mStrip2 = aTempStrip;
        mStrip1 = System.IO.Path.GetFileNameWithoutExtension(aUnit.SpriteValue.Sheet.FileName);
        mSprite1 = aUnit.SpriteValue;
        // The second sprite is generated on a separate MainDisplayUnit built from aUnit. aUnit
        // itself is then kept as mUnit, so later lookups use aUnit's UnitID.
        mUnit = new MainDisplayUnit(aUnit);
        mUnit.GenerateSpriteForUnit(aTempStrip);
        mSprite2 = mUnit.SpriteValue;
        mUnit = aUnit;
    }

    /// <summary>
    /// Handle state switching on a time basis - MCS or Unit
    /// </summary>
    /// <param name="gameTime"></param>
    public void PerformUpdates(GameTime gameTime)
    {
        // Timing runs on wall-clock DateTime.Now. A tick is skipped until at least mDelayMs have
        // passed since the last switch. For example, with mDelayMs 500 a call 300 ms after the
        // last switch returns, and one at 600 ms goes on. A negative delay, as left by Reset,
        // never skips.
        if ((DateTime.Now - mLastUpdate).TotalMilliseconds < mDelayMs)
        {
            // Skip rapid switches
            return;
        }
        // Update last to now, then sort out who's next
        mLastUpdate = DateTime.Now;

        // mLastUpdate has already moved to now here, even for INVALID or a spent repeat count. So
        // every call that gets past the delay restarts the wait.
        switch (mType)
        {
        case AnimType.BLINK_MCS:
            {
                UpdateMcs();
                break;
            }
        case AnimType.BLINK_UNIT:
            {
                UpdateUnit();
                break;
            }

        default:
            {
                break;
            }
        }
    }


    /// <summary>
    /// Perform MCS update
    /// </summary>
    private void UpdateMcs()
    {
        // A count of zero freezes the current state. A negative count toggles forever, because it
        // is never decremented and mIsDone is never set.
        if (mNumRepeats == 0)
        {
            // Fail quickly
            return;
        }

        // Change state
        mUseValue1 = !mUseValue1;

        // End condition
        if (mUseValue1 && mNumRepeats > 0)
        {
            // Count m1..,m2..,repeat
            mNumRepeats--;
            // A repeat is counted each time the state lands back on value 1, so a finished MCS
            // blink always ends showing Mcs1. With mNumRepeats 2 after Set (flag false), the ticks
            // show 1, 2, 1 and finish on the third. After Reset (flag true) they show 2, 1, 2, 1
            // and finish on the fourth.
            if (mNumRepeats == 0)
            {
                // Now completed
                mIsDone = true;
                // The ending sound is only logged. The "unused" value from Reset is non-empty, so
                // it still triggers the log.
                if ((mEndingSound != null) && (mEndingSound.Length > 0))
                {
                    logger.Info("UpdateMcs: Would play ending sound");
                }
            }
        }
    }


    /// <summary>
    /// Determine whether to use Mcs1 or Mcs2
    /// </summary>
    /// <returns></returns>
    public MultiColorString GetCurrentMcs()
    {
        // Value 1 right after Reset, value 2 after either Set until the first tick.
        if (mUseValue1)
        {
            return mMcs1;
        }
        return mMcs2;
    }


    /// <summary>
    /// Perform Unit update
    /// </summary>
    private void UpdateUnit()
    {
        // Zero also ends the animation for all later ticks after the removed-unit path below.
        if (mNumRepeats == 0)
        {
            // Fail quickly
            return;
        }

        // Move from m1 to m2 or reverse
        mUseValue1 = !mUseValue1;

        // The first part of the first sample, odd changes are the ones to animate
        if (mUseValue1)
        {
            // A negative count is not decremented, yet mIsDone is set at the first landing on
            // value 1 while the strips keep alternating, since only zero stops toggling. UpdateMcs
            // never marks such an item done.
            if (mNumRepeats > 0)
            {
                mNumRepeats--;
                // With 2 repeats after Set, the unit shows strip1, strip2, strip1 and completes on
                // the third tick.
                if ((mNumRepeats == 0) && (mEndingSound != null)&& (mEndingSound.Length > 0))
                {
                    logger.Info("UpdateUnit: Would play ending sound");
                }
            }

            // Done with repeats, indicate machine completed
            if (mNumRepeats < 1)
            {
                mIsDone = true;
            }
        }

        // Check if the unit dissappeared while we were doing this, if so, kill the sample
        MainDisplayUnit xMdu = Utility.mMduList.GetUnitID(mUnit.UnitID);
        // The sprite is regenerated on the unit found in the list by ID, not on mUnit.
        if (xMdu == null)
        {
            logger.Info("UnitID " + mUnit.UnitID + " (" + mUnit.Name + ") removed, cancelling animation");
            // Forcing the count to zero makes every later tick return at the top of UpdateUnit.
            mNumRepeats = 0;
            mIsDone = true;
            return;
        }
        // Show blinking units
        xMdu.GenerateSpriteForUnit(GetCurrentStrip());
        xMdu.SpriteValue.Logit(LogLevel.Trace, "", "UpdateUnit: updated sprite:");
    }

    /// <summary>
    /// Determine whether to use Strip1 or Strip2
    /// </summary>
    /// <returns></returns>
    public String GetCurrentStrip()
    {
        // Can be empty after Reset, or null for the default BuildSample item.
        if (mUseValue1)
        {
            return mStrip1;
        }
        return mStrip2;
    }

    /// <summary>
    /// Determine whether to use Sprite1 or Sprite2
    /// </summary>
    /// <returns></returns>
    public GmMultiSprite GetCurrentSprite()
    {
        if (mUseValue1)
        {
            return mSprite1;
        }
        return mSprite2;
    }
  }
}
