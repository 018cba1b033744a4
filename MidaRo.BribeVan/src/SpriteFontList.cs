/*
 * Keeps a catalogue of sprite fonts. Each SpriteFontItem pairs descriptive data (family name,
 * content asset name, point size, bold flag) with the SpriteFont loaded for it from the content
 * pipeline's Fonts folder. When that asset can't be loaded, the item falls back to a supplied
 * default. SpriteFontList holds the items in order, fills itself with the Consolas and Arial sets
 * in InitFonts, and answers lookups by content name, where the first match wins. Both classes
 * round-trip through XML, but only the descriptive fields are written, and FromXML on the list
 * reloads fonts through SetDerived. GetConsolasBoldFont and GetArialBoldFont pick a size step
 * adjusted by the screen-size class from ScreenDimensions.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using NLog;


namespace MidaRo.BribeVan {
  /// <summary>
  /// One font entry; the content manager is a private field with no property, so XmlSerializer does
  /// not write it.
  /// </summary>
  [Serializable]
  public class SpriteFontItem {
    private ContentManager mCM;
    private string mFontName;
    private string mContentName;
    private int mSize;
    private bool mIsBold;
    /// <summary>
    /// Either the loaded font or the fallback default; null when the load fails and the fallback is
    /// null too.
    /// </summary>
    private SpriteFont mSpriteFont;

    public static string CLASS_NAME = typeof(SpriteFontItem).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The names, size and weight are written to XML; the SpriteFont is not.
    /// </summary>
    public string FontName {
      get { return mFontName; }
      set { mFontName = value; }
    }

    public string ContentName {
      get { return mContentName; }
      set { mContentName = value; }
    }

    /// <summary>
    /// The point size is only recorded; loading uses the content name alone, so this value does not
    /// choose the asset.
    /// </summary>
    public int SizeValue {
      get { return mSize; }
      set { mSize = value; }
    }

    public bool IsBold {
      get { return mIsBold; }
      set { mIsBold = value; }
    }

    [XmlIgnoreAttribute()]
    public SpriteFont SpriteFontValue {
      get { return mSpriteFont; }
      set { mSpriteFont = value; }
    }

    /// <summary>
    /// Used by XmlSerializer; starts with the name black, size 10 and no font.
    /// </summary>
    public SpriteFontItem() {
      Reset();
    }

    public SpriteFontItem(ContentManager aCM, string aContentName, string aName, int aSize,
      bool aIsBold, SpriteFont aDefaultFont) {
      Set(aCM, aContentName, aName, aSize, aIsBold, aDefaultFont);
    }

    public SpriteFontItem(SpriteFontItem aItem) {
      Set(aItem);
    }

    /// <summary>
    /// mCM is null here, so the load inside SetDerived throws and is caught, which leaves
    /// mSpriteFont null.
    /// </summary>
    public void Reset() {
      mCM = null;
      mFontName = "black";
      mContentName = "";
      mSize = 10;
      mIsBold = false;
      this.SetDerived(null);
    }

    //the derived item is different for every platform
    public void Set(ContentManager aCM, string aContentName, string aName, int aSize,
      bool aIsBold, SpriteFont aDefaultFont) {
      // The content manager is stored before SetDerived runs because SetDerived loads through it;
      // if that load fails, aDefaultFont is used.
      mCM = aCM;
      mFontName = aName;
      mContentName = aContentName;
      mSize = aSize;
      mIsBold = aIsBold;
      SetDerived(aDefaultFont);
    }

    /// <summary>
    /// Reloads through the source's content manager instead of only copying the font. The source's
    /// font is passed as the fallback, so the copy has a font whenever the source had one. from
    /// must not be null, since its fields are read directly.
    /// </summary>
    public void Set(SpriteFontItem from) {
      mCM = from.mCM;
      mFontName = from.mFontName;
      mContentName = from.mContentName;
      mSize = from.mSize;
      mIsBold = from.mIsBold;
      SetDerived(from.mSpriteFont);
    }

    //create the spritefont for this item -- the may be different files
    //for each platform, or for different screen dpi
    public void SetDerived(SpriteFont aDefaultFont) {
      // The asset path is the Fonts folder prefix plus the content name, so Consolas10 loads
      // Fonts\Consolas10. Any exception, including a missing asset or no content manager, is
      // logged at Info and replaced by the default rather than passed on.
      try {
        mSpriteFont = mCM.Load<SpriteFont>("Fonts\\" + mContentName);
      }
      catch (System.Exception) {
        logger.Info(CLASS_NAME + ".SetDerived: Can't load '" + mContentName + "', setting mSpriteFont to default");
        mSpriteFont = aDefaultFont;
      }
    }

    public override string ToString() {
      string lStrFont = "(null)";
      if (mSpriteFont != null) lStrFont = "(set)";
      string buf = "Name='" + mFontName + "', Content='" + mContentName + "', F.Size=" + mSize +
        ", IsBold=" + mIsBold + ", SpriteFont=" + lStrFont;
      return buf;
    }

    /// <summary>
    /// The font shows only as set or null; LogitL also leaves out the bold flag.
    /// </summary>
    public void Logit(string indent, string hdr, LogLevel lvl) {
      string lStrFont = "(null)";
      if (mSpriteFont != null) lStrFont = "(set)";
      logger.Log(lvl, indent + hdr + " Name='" + mFontName + "', Content='" + mContentName + "', Size=" + mSize +
        ", IsBold=" + mIsBold + ", SpriteFont=" + lStrFont);
    }

    public void LogitL(string indent, string hdr, LogLevel lvl) {
      logger.Log(lvl, indent + hdr + " Name='" + mFontName + "', Content='" + mContentName + "', Size=" + mSize);
    }

    //for serialization
    public string ToXML() {
      // Failures are logged and rethrown wrapped in an Exception whose message is the class and
      // method name.
      try {
        XmlSerializer lSerializer = new XmlSerializer(typeof(SpriteFontItem));
        StringWriter lStringWriter = new StringWriter();
        lSerializer.Serialize(lStringWriter, this);
        return lStringWriter.ToString();
      }
      catch (Exception lException) {
        logger.Error(CLASS_NAME + ".ToXML: Exception '" + lException + "'");
        throw new Exception(CLASS_NAME + ".ToXML", lException);
      }
    } //end ToXml

    //for deserialization
    public SpriteFontItem FromXML(string xml) {
      // Returns a new item and leaves this one as is; null or empty input gives null. The result
      // has no content manager and no font.
      SpriteFontItem lSpriteFontItem = null;
      if (xml != null && xml.Length > 0) {
        try {
          XmlSerializer lSerializer = new XmlSerializer(typeof(SpriteFontItem));
          StringReader lStringReader = new StringReader(xml);
          lSpriteFontItem = (SpriteFontItem)lSerializer.Deserialize(lStringReader);
        }
        catch (Exception lException) {
          logger.Error(CLASS_NAME + ".FromXML: Got exception '" + lException + "'");
          throw new Exception(CLASS_NAME + ".FromXML", lException);
        }
      }
      return lSpriteFontItem;
    } //end FromXML
  } //end SpriteFontItem

  /// <summary>
  /// Ordered collection of SpriteFontItem with XML file persistence and lookups by content name.
  /// </summary>
  [Serializable]
  public class SpriteFontList {
    /// <summary>
    /// Reset and Set replace this list as a whole; the TheList property hands the same list object
    /// to callers and to XmlSerializer.
    /// </summary>
    List<SpriteFontItem> mTheList;

    public static string CLASS_NAME = typeof(SpriteFontList).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    public List<SpriteFontItem> TheList {
      get { return mTheList; }
      set { mTheList = value; }
    }

    public SpriteFontList() {
      Reset();
    }

    public SpriteFontList(SpriteFontList aList) {
      Set(aList);
    }

    public void Reset() {
      mTheList = new List<SpriteFontItem>();
    }

    /// <summary>
    /// Each item is copied through the SpriteFontItem copy constructor, so the new list holds its
    /// own item objects; from must not be null.
    /// </summary>
    public void Set(SpriteFontList from) {
      mTheList = new List<SpriteFontItem>();
      for (int i = 0; i < from.mTheList.Count; i++) {
        mTheList.Add(new SpriteFontItem(from.mTheList[i]));
      }
    }

    /// <summary>
    /// Appends without checking for a repeated content name; the name lookups then return only the
    /// first entry.
    /// </summary>
    public void AddItem(SpriteFontItem item) {
      mTheList.Add(item);
    }

    public int GetCount() { return mTheList.Count; }
    public SpriteFontItem GetItem(int idx) {
      // An index at or past the count gives null instead of an exception.
      if (idx >= mTheList.Count) return null;
      return mTheList[idx];
    }

    public bool RemoveAt(int aIdx) {
      // Out-of-range indexes are refused with false, and the list is left unchanged.
      if (aIdx < 0 || aIdx >= mTheList.Count) return false;
      mTheList.RemoveAt(aIdx);
      return true;
    }

    public int FindContentName(string aName) {
      // Returns the index of the first item whose content name matches exactly, or -1 when none
      // does.
      for (int i = 0; i < mTheList.Count; i++) {
        if (mTheList[i].ContentName == aName) return i;
      }
      return -1;
    }

    public override string ToString() {
      string buf = "SpriteFontList item count=" + mTheList.Count + "\r\n";
      for (int i = 0; i < mTheList.Count; i++) {
        buf += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
      }
      buf += "End of SpriteFontList";
      return buf;
    }

    public void Logit(string indent, string hdr, LogLevel lvl) {
      // An empty header drops the leading header text; each item is logged two spaces deeper, with
      // its index as its header.
      if (hdr == "") {
        logger.Log(lvl, indent + "SpriteFontList: item count=" + mTheList.Count + ":");
      }
      else {
        logger.Log(lvl, indent + hdr + " SpriteFontList: item count=" + mTheList.Count + ":");
      }

      for (int i = 0; i < mTheList.Count; i++) {
        this.mTheList[i].Logit(indent + "  ", "[" + i + "]:", lvl);
      }
      logger.Log(lvl, indent + "End of SpriteFontList");
    }

    public void LogitL(string indent, string hdr, LogLevel lvl) {
      if (hdr == "") {
        logger.Log(lvl, indent + "SpriteFontList: item count=" + mTheList.Count + ":");
      }
      else {
        logger.Log(lvl, indent + hdr + " SpriteFontList: item count=" + mTheList.Count + ":");
      }

      for (int i = 0; i < mTheList.Count; i++) {
        this.mTheList[i].LogitL(indent + "  ", "[" + i + "]:", lvl);
      }
      logger.Log(lvl, indent + "End of SpriteFontList");
    }

    //for serialization
    public string ToXML() {
      // Writing through an XmlTextWriter indents the output by two spaces; UTF8Encoding(false)
      // keeps a byte-order mark out of the bytes.
      try {
        MemoryStream baseStream = new MemoryStream();
        XmlSerializer lSerializer = new XmlSerializer(typeof(SpriteFontList));

        XmlTextWriter xmlWriter = new XmlTextWriter(baseStream, new UTF8Encoding(false));
        xmlWriter.Formatting = Formatting.Indented;
        xmlWriter.Indentation = 2;

        lSerializer.Serialize(xmlWriter, this);

        // The bytes are taken from the writer's MemoryStream after serialization and decoded back
        // into a string.
        return UTF8ByteArrayToString(((MemoryStream)xmlWriter.BaseStream).ToArray());
      }
      catch (Exception lException) {
        logger.Error("SpriteFontList.ToXML: Exception '" + lException + "'");
        throw new Exception("SpriteFontList_ToXML", lException);
      }
    } //end ToXml

    //source help:
    //http://www.codeproject.com/Articles/15276/Serializing-structures-to-an-XML-file-the-hard-wa
    static string UTF8ByteArrayToString(byte[] characters) {
      // Decodes with a default UTF8Encoding; ToXML wrote no byte-order mark, so none reaches the
      // string.
      UTF8Encoding encoding = new UTF8Encoding();
      string constructedString = encoding.GetString(characters);
      return constructedString;
    }

    //for deserialization
    public SpriteFontList FromXML(string xml) {
      // Returns a new list and leaves this one unchanged; null or empty XML gives null. After
      // reading, SetDerived reloads each item's font with a null fallback, so any item whose load
      // fails keeps a null font.
      SpriteFontList lSpriteFontList = null;
      if (xml != null && xml.Length > 0) {
        try {
          XmlSerializer lSerializer = new XmlSerializer(typeof(SpriteFontList));
          StringReader lStringReader = new StringReader(xml);
          lSpriteFontList = (SpriteFontList)lSerializer.Deserialize(lStringReader);
          lSpriteFontList.SetDerived();
        }
        catch (Exception lException) {
          logger.Error("SpriteFontList.FromXML: Got exception '" + lException + "'");
          throw new Exception("SpriteFontList_FromXML", lException);
        }
      }
      return lSpriteFontList;
    } //end FromXml

    /// <summary>
    /// Overwrites the file and returns false instead of throwing on any failure, including the
    /// wrapped exception from ToXML.
    /// </summary>
    public bool WriteFile(string fileName) {
      try {
        StreamWriter sw = new StreamWriter(fileName);
        string outString = this.ToXML();
        sw.Write(outString);
        sw.Close();
      }
      catch (Exception lException) {
        logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + lException + "'");
        return false;
      }
      return true;
    } //end WriteFile

    public bool ReadFile(string fileName) {
      try {
        // A parse error throws before Set, so the list stays unchanged. For an empty file, FromXML
        // returns null and Set throws after it has already replaced the list with a new empty one,
        // so the method returns false with the list empty.
        StreamReader sr = new StreamReader(fileName);
        string inString = sr.ReadToEnd();
        sr.Close();
        Set(this.FromXML(inString));
      }
      catch (Exception lException) {
        logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + lException + "'");
        return false;
      }
      return true;
    } //end ReadFile

    /// <summary>
    /// Appends the fixed Consolas and Arial entries in order, so calling this twice adds each entry
    /// twice.
    /// </summary>
    public void InitFonts(ContentManager Content) {
      SpriteFontItem lItem;
      SpriteFont lDefaultFont = null;
      logger.Info(CLASS_NAME + ".InitFonts:1:");

      lItem = new SpriteFontItem(Content, "Consolas10", "Consolas", 10, false, lDefaultFont);
      // lDefaultFont starts null and takes the first font that loads, and the null check stops
      // later fonts from replacing it. Every later entry falls back to it, so only entries before
      // the first successful load keep a null font.
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas10Bold", "Consolas", 10, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas12Bold", "Consolas", 12, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas14Bold", "Consolas", 14, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas18Bold", "Consolas", 18, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas22Bold", "Consolas", 22, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas24Bold", "Consolas", 24, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas36Bold", "Consolas", 36, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas48Bold", "Consolas", 48, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Consolas72Bold", "Consolas", 72, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial10", "Arial", 10, false, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial12", "Arial", 12, false, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial12Bold", "Arial", 12, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial14Bold", "Arial", 14, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial18Bold", "Arial", 18, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial24Bold", "Arial", 24, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial36Bold", "Arial", 36, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial36", "Arial", 36, false, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial48Bold", "Arial", 48, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      lItem = new SpriteFontItem(Content, "Arial72Bold", "Arial", 72, true, lDefaultFont);
      if (lDefaultFont == null && lItem.SpriteFontValue != null) lDefaultFont = lItem.SpriteFontValue;
      this.AddItem(lItem);

      Logit("", CLASS_NAME + ".InitFonts:", LogLevel.Debug);
    } //end InitFonts

    public SpriteFont GetConsolasBoldFont(int aSize) {
      // Size index 0 to 7 picks Consolas bold at 10, 12, 14, 18, 24, 36, 48 or 72. The screen-size
      // class shifts the index by -2 for SML, -1 for LAP or +1 for LRG; other classes leave it as
      // is. Example: index 3 on SML becomes 1 and gives Consolas12Bold, while index 7 on LRG
      // becomes 8 and is clamped to 7.
      ScreenDimensions.ScreenSize lSize = ScreenDimensions.GetScreenSize();
      if (lSize == ScreenDimensions.ScreenSize.SML) {
        aSize = aSize - 2;
      }
      else if (lSize == ScreenDimensions.ScreenSize.LAP) {
        aSize = aSize - 1;
      }
      else if (lSize == ScreenDimensions.ScreenSize.LRG) {
        aSize = aSize + 1;
      }
      // Clamping makes out-of-range requests return the smallest or largest font instead of
      // failing.
      if (aSize < 0) aSize = 0;
      if (aSize > 7) aSize = 7;
      switch (aSize) {
        case 0:
          return this.GetFont("Consolas10Bold");
        case 1:
          return this.GetFont("Consolas12Bold");
        case 2:
          return this.GetFont("Consolas14Bold");
        case 3:
          return this.GetFont("Consolas18Bold");
        case 4:
          return this.GetFont("Consolas24Bold");
        case 5:
          return this.GetFont("Consolas36Bold");
        case 6:
          return this.GetFont("Consolas48Bold");
        default:
          return this.GetFont("Consolas72Bold");
      }
    } //end GetConsolasBoldFont
  
    public SpriteFont GetArialBoldFont(int aSize) {
      // Uses the same shift and clamping as GetConsolasBoldFont over the Arial bold names; GetFont
      // returns null for any name with no matching entry.
      ScreenDimensions.ScreenSize lSize = ScreenDimensions.GetScreenSize();
      if (lSize == ScreenDimensions.ScreenSize.SML) {
        aSize = aSize - 2;
      }
      else if (lSize == ScreenDimensions.ScreenSize.LAP) {
        aSize = aSize - 1;
      }
      else if (lSize == ScreenDimensions.ScreenSize.LRG) {
        aSize = aSize + 1;
      }
      if (aSize < 0) aSize = 0;
      if (aSize > 7) aSize = 7;
      switch (aSize) {
        case 0:
          return this.GetFont("Arial10Bold");
        case 1:
          return this.GetFont("Arial12Bold");
        case 2:
          return this.GetFont("Arial14Bold");
        case 3:
          return this.GetFont("Arial18Bold");
        case 4:
          return this.GetFont("Arial24Bold");
        case 5:
          return this.GetFont("Arial36Bold");
        case 6:
          return this.GetFont("Arial48Bold");
        default:
          return this.GetFont("Arial72Bold");
      }
    } //end GetArialBoldFont
    
    /// <summary>
    /// Reloads every item's font with no fallback, so an item whose load fails ends with a null
    /// font.
    /// </summary>
    public void SetDerived() {
      foreach (SpriteFontItem lItem in mTheList) {
        lItem.SetDerived(null);
      }
    }

    /// <summary>
    /// Returns the first item whose content name matches, or null; GetFont runs the same search but
    /// returns that item's font, which may itself be null.
    /// </summary>
    public SpriteFontItem GetContentName(string aName) {
      for (int i = 0; i < mTheList.Count; i++) {
        SpriteFontItem lItem = mTheList[i];
        if (lItem.ContentName == aName) return lItem;
      }
      return null;
    }

    public SpriteFont GetFont(string aName) {
      for (int i = 0; i < mTheList.Count; i++) {
        SpriteFontItem lItem = mTheList[i];
        if (lItem.ContentName == aName) return lItem.SpriteFontValue;
      }
      return null;
    }

    public SpriteFontItem GetDefaultFont() {
      // Returns the first item in list order that has a loaded font, or null when the list is
      // empty or no item has a font.
      if (this.GetCount() < 1) return null;
      for (int i = 0; i < this.GetCount(); i++) {
        SpriteFontItem lItem = mTheList[i];
        if (lItem.SpriteFontValue != null) {
          return lItem;
        }
      }
      return null;
    }
  } //end SpriteFontList
} //end MidaRo.BribeVan
