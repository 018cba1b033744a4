/*
 * Two classes that build, display and persist a horizontal summary strip. PictureSummaryItem holds
 * a left label, a right label, an optional texture and an integer amount. PictureSummaryList keeps
 * an ordered list of copied items with a header and a current index. Both classes turn themselves
 * into XML with XmlSerializer, and WriteFile/ReadFile wrap ToXML/FromXML, turning any exception
 * into a false result. For drawing, DrawItems places the items left to right, moving right by the
 * width each DrawItem returns plus a gap. Each class has a Tester that writes sample objects to
 * testPictureSummary.xml and reads them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using NLog;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;


namespace MidaRo.RedBall
{
  /// <summary>
  /// One summary cell. XmlSerializer writes its public read/write properties (LeftStrValue,
  /// RightStrValue, AmountValue), builds new objects through the parameterless constructor, and
  /// skips static fields such as CLASS_NAME and logger.
  /// </summary>
  [Serializable]
  public class PictureSummaryItem
  {
    /// <summary>
    /// Full type name, here "MidaRo.RedBall.PictureSummaryItem".
    /// </summary>
    public static string CLASS_NAME = typeof(PictureSummaryItem).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    #region Members
    private string mLeftStr;
    public string LeftStrValue { get { return mLeftStr; }
      set { mLeftStr = value; }
    }

    private string mRightStr;
    public string RightStrValue
    {
      get { return mRightStr; }
      set { mRightStr = value; }
    }

    private Texture2D mImage;
    /// <summary>
    /// The texture is not written to XML, so an item read back by ReadFile always has a null image,
    /// whatever the written item held.
    /// </summary>
    [XmlIgnore]
    public Texture2D ImageValue
    {
      get { return mImage; }
      set { mImage = value; }
    }

    private int mAmount;
    public int AmountValue
    {
      get { return mAmount; }
      set { mAmount = value; }
    }

    #endregion


    #region C'tors
    /// <summary>
    /// XmlSerializer calls this constructor before filling in properties, so any element missing
    /// from the XML keeps the Reset values ("unused", -1).
    /// </summary>
    public PictureSummaryItem() { Reset(); }
    public PictureSummaryItem(string aLeftStr, string aRightStr, Texture2D aImage, int aAmount)
    {
      Set(aLeftStr, aRightStr, aImage, aAmount);
    }
    /// <summary>
    /// Copies fields one by one: the strings are immutable and the texture reference is shared, so
    /// both items point to the same Texture2D.
    /// </summary>
    public PictureSummaryItem(PictureSummaryItem aItem) { Set(aItem); }
    #endregion

    #region utility functions
    public void Reset()
    {
      mLeftStr = "unused";
      mRightStr = "unused";
      mImage = null;
      // -1 marks an unset amount; BuildSample with an unknown value and FindAmount(-1) both rely
      // on this default.
      mAmount = -1;
    }

    public void Set(string aLeftStr, string aRightStr, Texture2D aImage, int aAmount)
    {
      mLeftStr = aLeftStr;
      mRightStr = aRightStr;
      mImage = aImage;
      mAmount = aAmount;
    }

    /// <summary>
    /// A null aFrom throws on its first dereference, before any field changes, so this object is
    /// left as it was.
    /// </summary>
    public void Set(PictureSummaryItem aFrom)
    {
      mLeftStr = aFrom.mLeftStr;
      mRightStr = aFrom.mRightStr;
      mImage = aFrom.mImage;
      mAmount = aFrom.mAmount;
    }

    /// <summary>
    /// Null-safe wrapper for logging a reference that may be null.
    /// </summary>
    public static string ToStringP(PictureSummaryItem aValue)
    {
      if (aValue == null) return "null";
      return aValue.ToString();
    }
    // Handy function to print out data fields of this object on a single line.
    public override string ToString()
    {
      // A null texture adds an empty string here; LogitDetailToString shows "set" or "null"
      // instead.
      return "mLeftStr='" + mLeftStr + "', mRightStr='" + mRightStr + "', mImage=" + mImage +
        ", mAmount=" + mAmount;
    }

    public void Logit(LogLevel aLevel, string aIndent, string aHeader)
    {
      string s = LogitDetailToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, s);
    }

    // Handy function to print out data fields of this object (detail view).
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader)
    {
      // When the level is off, no text is built and the empty string is returned; Logit still
      // passes that result to the logger.
      if (IdLibrary.WithinLoggerLevel(aLevel) == false) return "";
      StringBuilder sb = new StringBuilder();
      sb.AppendLine(aIndent + aHeader + " PictureSummaryItem ():");
      sb.AppendLine(aIndent + "    mLeftStr='" + mLeftStr + "', mRightStr='" + mRightStr + 
        "', mImage=" + (mImage != null ? "set" : "null") + ", mAmount=" + mAmount);
      sb.AppendLine(aIndent + "    End of PictureSummaryItem");
      return sb.ToString();
    }

    // 1) Serialize this into an xml string and return it.
    public string ToXML()
    {
      // Every serialization error is logged and rethrown wrapped in an Exception with message
      // "ToXML", so callers must catch it, as WriteFile does.
      try
      {
        var xs = new XmlSerializer(typeof(PictureSummaryItem));
        //No BOM via Encoding
        using (var utf8Writer = new IdLibrary.Utf8StringWriter())
        {
          xs.Serialize(utf8Writer, this);
          return utf8Writer.ToString();
        }
      }
      catch (Exception ex)
      {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception("ToXML", ex);
      }
    }

    // 2) Deserialize an xml string into a new object.
    public PictureSummaryItem FromXML(string xml)
    {
      // Works on the argument only and never on this instance. Null or empty input returns null
      // without throwing, and malformed XML throws a wrapped exception.
      PictureSummaryItem res = null;
      if (xml != null && xml.Length > 0)
      {
        try
        {
          var xs2 = new XmlSerializer(typeof(PictureSummaryItem));
          StringReader reader = new StringReader(xml);
          res = (PictureSummaryItem)xs2.Deserialize(reader);
        }
        catch (Exception ex)
        {
          logger.Error("FromXML: Got exception '" + ex + "'");
          throw new Exception("FromXML", ex);
        }
      }
      return res;
    }

    // 3) Writes out our xml string to a file.
    public bool WriteFile(string fileName)
    {
      try
      {
        // StreamWriter creates or overwrites the file. Any failure, including one from ToXML, is
        // logged at Info and reported as false.
        StreamWriter sw1 = new StreamWriter(fileName);
        sw1.Write(ToXML());
        sw1.Close();
      }
      catch (Exception ex)
      {
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Flow: read the whole file, deserialize it into a fresh item, then copy that item into this
    /// one. If the file is missing, the XML is bad, or the file is empty (so FromXML returns null
    /// and Set throws), the result is false and this object keeps its old values.
    /// </summary>
    public bool ReadFile(string fileName)
    {
      try
      {
        StreamReader sr = new StreamReader(fileName);
        string s = sr.ReadToEnd();
        sr.Close();
        PictureSummaryItem item = FromXML(s);
        Set(item);
      }
      catch (Exception ex)
      {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    // This is the tester for PictureSummaryItem.
    static public bool Tester()
    {
      string fn = "testPictureSummary.xml";
      PictureSummaryItem list1, list2, item;

      logger.Info("");
      logger.Info("Tester:1:");
      try
      {
        // list1 starts at Reset defaults, list2 is sample 1 ("aaa","aaa",null,1), and item is a
        // copy of list2 whose left label is changed to check that the copy is independent.
        list1 = new PictureSummaryItem();
        list2 = BuildSample(1);
        item = new PictureSummaryItem(list2);
        item.LeftStrValue = "bbb";
      }
      catch (Exception ex)
      {
        logger.Error("Tester: Constructor test got ex: " + ex);
        return false;
      }
      try
      {
        logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(list2) + "]");
        logger.Info("");
        list2.Logit(LogLevel.Info, "", "Tester: Logit without indent:");
        item.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:");
      }
      catch (Exception ex)
      {
        logger.Error("Tester: Logit test got ex: " + ex);
        return false;
      }
      // Test xml serialize and deserialize to a file.
      try
      {
        logger.Info("");
        // Round trip: list2 is written, then read into list1, which should then log
        // "aaa"/"aaa"/amount 1 with a null image.
        if (!list2.WriteFile(fn))
        {
          logger.Info("Tester: WriteFile(" + fn + ") failed, returning false");
          return false;
        }
        if (!list1.ReadFile(fn))
        {
          logger.Info("Tester: Read " + fn + " failed, returning false");
          return false;
        }
        list1.Logit(LogLevel.Info, "", "Tester: Read " + fn + ":");

      }
      catch (Exception ex)
      {
        logger.Error("Tester: Read/Write test got ex: " + ex);
        return false;
      }
      logger.Info("Tester: tests completed successfully");
      return true;
    }

    // Global builder of varied sample items.
    static public PictureSummaryItem BuildSample(int aValue)
    {
      // Values 1, 2 and 3 give both labels "aaa", "bbb" or "ccc" and an amount equal to the value.
      // Any other value gives a Reset item. The image is always null.
      logger.Info("BuildSample: aValue='" + aValue + "'");
      string s;
      PictureSummaryItem list;
      Texture2D img=null;
      int amount;
      if(aValue==1)
      {
        string leftStr = "aaa";
        s = "aaa";
        img = null;
        amount = 1;
        list = new PictureSummaryItem(leftStr, s, img, amount);
      }
      else if(aValue==2)
      {
        string leftStr = "bbb";
        s = "bbb";
        img = null;
        amount = 2;
        list = new PictureSummaryItem(leftStr, s, img, amount);
      }
      else if(aValue==3)
      {
        string leftStr = "ccc";
        s = "ccc";
        img = null;
        amount = 3;
        list = new PictureSummaryItem(leftStr, s, img, amount);
      }
      else
      {
        list = new PictureSummaryItem();
      }
      return list;
    }

    // Modifies a field of this object for testing.
    public bool UpdateSample()
    {
      // Always returns true; the list version stops at the first false.
      logger.Info("UpdateSample:1: mLeftStr = bbb");
      mLeftStr = "bbb";
      return true;
    }
    // This is used to draw an item, given its parent list.
    public int DrawItem(SpriteBatch aSpriteBatch, int aX, int aY, int aLeftWidth, int aRightWidth)
    {
      // Layout: left label, then the image 10 px to its right with the amount centred 5 px below
      // it, then the right label 10 px past the image. The result is the width from aX to the end
      // of the right label. Example: aX=100 with a 40 px label puts the image at 150; for a 32x32
      // image and a 12 px amount, the amount goes at x=160, y=aY+37; rightX=192; a 50 px right
      // label returns 192+50-100=142.
      SpriteFont font = Utility.mFontList.GetFont("Consolas18Bold");

      // Draw the left label
      Vector2 pos = new Vector2(aX, aY);
      aSpriteBatch.DrawString(font, LeftStrValue, pos, Color.LightGoldenrodYellow);
      Vector2 sz = font.MeasureString(LeftStrValue);

      // Now draw the image and amount under it.
      int imageX = (int)(aX + sz.X + 10);
      int imageY = aY;
      // With no texture, width and height are 0: the amount is centred on imageX at aY+5, and the
      // right label starts at imageX+10.
      int imageWidth = (mImage != null ? mImage.Width : 0);
      int imageHeight = (mImage != null ? mImage.Height : 0);
      if(mImage != null)
      {
        Rectangle rect = new Rectangle(imageX, imageY, mImage.Width, mImage.Height);
        aSpriteBatch.Draw(mImage, rect, Color.White);
      }
      // Now write out the amount string by measuring it.
      Vector2 sz2 = font.MeasureString(mAmount.ToString());
      // Half the image width minus half the text width centres the amount under the image.
      Vector2 sz2Pos = new Vector2(imageX + (imageWidth/2 - sz2.X/2), imageY+imageHeight+5);
      aSpriteBatch.DrawString(font, mAmount.ToString(), sz2Pos, Color.LightGoldenrodYellow);

      // Now draw the right string at the right.
      Vector2 sz3 = font.MeasureString(RightStrValue);
      int rightX = (imageX + imageWidth + 10);
      Vector2 rightPos = new Vector2(rightX, aY);
      aSpriteBatch.DrawString(font, RightStrValue.ToString(), rightPos, Color.LightGoldenrodYellow);

      // Return the size used. This is given back to the caller as the next column x value.
      return (int)(rightX + sz3.X - aX);
    }
    #endregion
  }

  /// <summary>
  /// Container of summary items. XmlSerializer writes TheListValue, CurIdxValue and HeaderValue;
  /// the indexer is excluded.
  /// </summary>
  [Serializable]
  public class PictureSummaryList
  {
    public static string CLASS_NAME = typeof(PictureSummaryList).ToString();
    private static Logger logger = LogManager.GetCurrentClassLogger();

    #region Members
    /// <summary>
    /// Holds copies made by AddItem. Set copies only the list container, so item objects can be
    /// shared with the source list.
    /// </summary>
    private List<PictureSummaryItem> mTheList;
    public List<PictureSummaryItem> TheListValue
    {
      get { return mTheList; }
      set { mTheList = value; }
    }

    // NOTE: use -1 for the empty case!
    private int mCurIdx;
    /// <summary>
    /// The setter accepts any value; GetCurrentItem does the bounds check.
    /// </summary>
    public int CurIdxValue
    {
      get { return mCurIdx; }
      set { mCurIdx = value; }
    }

    private string mHeader;
    public string HeaderValue
    {
      get { return mHeader; }
      set { mHeader = value; }
    }

    /// <summary>
    /// An out-of-range get returns null, and an out-of-range set is ignored with no error. An
    /// in-range set stores the given reference as is, unlike AddItem.
    /// </summary>
    [XmlIgnore()]
    public PictureSummaryItem this[int index]
    {
      get
      {
        if(index < 0 || index >= mTheList.Count) return null;
        return mTheList[index];
      }
      set
      {
        if(index < 0 || index >= mTheList.Count) return;
        mTheList[index]=value;
      }
    }
    #endregion

    /// <summary>
    /// Gives an empty list, index -1 and header "unused".
    /// </summary>
    public PictureSummaryList() { Reset(); }
    public PictureSummaryList(List<PictureSummaryItem> aTheList, int aCurIdx, string aHeader)
    {
      Set(aTheList, aCurIdx, aHeader);
    }
    public PictureSummaryList(PictureSummaryList aItem) { Set(aItem); }

    #region utility functions
    public void Reset()
    {
      mTheList = new List<PictureSummaryItem>();
      mCurIdx = -1;
      mHeader = "unused";
    }

    public void Set(List<PictureSummaryItem> aTheList, int aCurIdx, string aHeader)
    {
      // The new List copies only the container: adding or removing later does not affect aTheList,
      // but its item objects are shared. A null aTheList makes the List constructor throw
      // ArgumentNullException.
      mTheList = new List<PictureSummaryItem>(aTheList);
      mCurIdx = aCurIdx;
      mHeader = aHeader;
    }

    public void Set(PictureSummaryList aFrom)
    {
      // A null aFrom throws before any field changes, which ReadFile relies on to report false for
      // an empty file.
      mTheList = new List<PictureSummaryItem>(aFrom.mTheList);
      mCurIdx = aFrom.mCurIdx;
      mHeader = aFrom.mHeader;
    }

    public void AddItem(PictureSummaryItem item)
    {
      // The list keeps a copy, so later changes to the caller's item do not show in the list; a
      // null item throws.
      PictureSummaryItem newItem = new PictureSummaryItem(item);
      mTheList.Add(newItem);
    }

    // "Gets" the count of objects in the list.
    public int GetCount()
    {
      // Counts all entries, including Reset defaults.
      return mTheList.Count;
    }

    // "Gets" an indexed item entry in the list.
    public PictureSummaryItem GetItem(int idx)
    {
      if(idx < 0 || idx >= mTheList.Count) return null;
      return mTheList[idx];
    }

    // Removes an indexed item from our list
    public bool RemoveAt(int aIdx)
    {
      // Out-of-range indices return false. mCurIdx is not changed here, so after a removal it may
      // point at a different item or past the end.
      if (aIdx < 0 || aIdx>=mTheList.Count) return false;
      mTheList.RemoveAt(aIdx);
      return true;
    }

    /// <summary>
    /// A public GetEnumerator lets foreach walk the list directly. As with any List, changing
    /// mTheList during the walk throws InvalidOperationException.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      foreach (PictureSummaryItem item in mTheList)
        yield return item;
    }

    /// <summary>
    /// Returns the index of the first item whose left label equals aValue (ordinal,
    /// case-sensitive), or -1.
    /// </summary>
    public int FindLeftStr(string aValue)
    {
      for (int i = 0; i < mTheList.Count; i++)
      {
        if (mTheList[i].LeftStrValue == aValue) return i;
      }
      return -1;
    }
    // Gets an item given its value of left string
    public PictureSummaryItem GetLeftStr(string aValue)
    {
      // Returns the stored item itself rather than a copy, so changes to it change the list.
      IEnumerator iter = GetEnumerator();
      PictureSummaryItem item = null;
      while (iter.MoveNext())
      {
        item = (PictureSummaryItem)iter.Current;
        if (item.LeftStrValue == aValue)
          return item;
      }
      return null;
    }
    /// <summary>
    /// Same first-match search as FindLeftStr, on the right label.
    /// </summary>
    public int FindRightStr(string aValue)
    {
      for (int i = 0; i < mTheList.Count; i++)
      {
        if (mTheList[i].RightStrValue == aValue) return i;
      }
      return -1;
    }
    public PictureSummaryItem GetRightStr(string aValue)
    {
      IEnumerator iter = GetEnumerator();
      PictureSummaryItem item = null;
      while (iter.MoveNext())
      {
        item = (PictureSummaryItem)iter.Current;
        if (item.RightStrValue == aValue)
          return item;
      }
      return null;
    }
    /// <summary>
    /// First index whose amount equals aValue; FindAmount(-1) matches Reset items.
    /// </summary>
    public int FindAmount(int aValue)
    {
      for (int i = 0; i < mTheList.Count; i++)
      {
        if (mTheList[i].AmountValue == aValue) return i;
      }
      return -1;
    }
    /// <summary>
    /// All items share row aY; each one starts 30 px after the previous item's returned width.
    /// Example: from aX=20, widths 142 and 100 place the items at x=20 and x=192.
    /// </summary>
    internal void DrawItems(SpriteBatch aSpriteBatch, int aX, int aY)
    {
      int x = aX;
      int y = aY;
      foreach (PictureSummaryItem item in mTheList)
      {
        int size=item.DrawItem(aSpriteBatch, x, y, 80, 120);
        x = x + size + 30;
      }
    }

    // "Gets" an item given its amount value
    public PictureSummaryItem GetAmount(int aValue)
    {
      IEnumerator iter = GetEnumerator();
      PictureSummaryItem item = null;
      while(iter.MoveNext())
      {
        item = (PictureSummaryItem)iter.Current;
        if(item.AmountValue == aValue)
          return item;
      }
      return null;
    }
    /// <summary>
    /// Returns null for the -1 empty marker and for any index left out of range after removals.
    /// </summary>
    public PictureSummaryItem GetCurrentItem()
    {
      if(mCurIdx<0 || mCurIdx>=mTheList.Count) return null;
      return mTheList[mCurIdx];
    }

    public static string ToStringP(PictureSummaryList aValue)
    {
      if (aValue == null) return "null";
      return aValue.ToString();
    }
    // Handy function to print out data fields of this object on a single line.
    public override string ToString()
    {
      // Shows only the item count, not the items.
      return "mTheList= " + (mTheList==null ? "null" : "(Cnt=" + mTheList.Count + ")") + ", mCurIdx=" + mCurIdx + ", mHeader='" + mHeader + "'";
    }

    public void Logit(LogLevel aLevel, string aIndent, string aHeader)
    {
      string s = LogitDetailToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, s);
    }

    // Handy function to print out data fields of this object (detail view).
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader)
    {
      // Each item is printed with four more spaces of indent. Item text already ends in a newline,
      // and AppendLine adds one more after it.
      if (IdLibrary.WithinLoggerLevel(aLevel) == false) return "";
      StringBuilder sb = new StringBuilder();
      sb.AppendLine();
      sb.AppendLine(aIndent + aHeader + " PictureSummaryList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " ():");
      for (int i = 0; i < mTheList.Count; i++)
        sb.AppendLine(mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:"));
      sb.AppendLine(aIndent + "        mHeader='" + mHeader + "'");
      sb.Append(aIndent + "    End of PictureSummaryList");
      return sb.ToString();
    }

    // 1) Serialize this into an xml string and return it.
    public string ToXML()
    {
      try
      {
        // XmlSerializer is built for the list type and writes the nested items through
        // TheListValue.
        var xs = new XmlSerializer(typeof(PictureSummaryList));
        //No BOM via Encoding
        using (var utf8Writer = new IdLibrary.Utf8StringWriter())
       {
            xs.Serialize(utf8Writer, this);
            return utf8Writer.ToString();
       }
      }
      catch (Exception ex)
      {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception("ToXML", ex);
      }
    }

    // 2) Deserialize an xml string into a new object.
    public PictureSummaryList FromXML(string xml)
    {
      // Null or empty input returns null; bad XML is logged and rethrown wrapped.
      PictureSummaryList res = null;
      if (xml != null && xml.Length > 0)
      {
        try
        {
          var xs2 = new XmlSerializer(typeof(PictureSummaryList));
          StringReader reader = new StringReader(xml);
          res = (PictureSummaryList)xs2.Deserialize(reader);
        }
        catch (Exception ex)
        {
          logger.Error("FromXML: Got exception '" + ex + "'");
          throw new Exception("FromXML", ex);
        }
      }
      return res;
    }

    // 3) Writes out our xml string to a file.
    public bool WriteFile(string fileName)
    {
      try
      {
        // Overwrites fileName; the Tester methods of both classes use the same name.
        StreamWriter sw1 = new StreamWriter(fileName);
        sw1.Write(ToXML());
        sw1.Close();
      }
      catch (Exception ex)
      {
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// The deserialized list is copied in through Set, so this object takes on its items, index and
    /// header. On any failure it returns false and keeps its old state.
    /// </summary>
    public bool ReadFile(string fileName)
    {
      try
      {
        StreamReader sr = new StreamReader(fileName);
        string s = sr.ReadToEnd();
        sr.Close();
        PictureSummaryList item = FromXML(s);
        Set(item);
      }
      catch (Exception ex)
      {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    // This is the tester for PictureSummaryList.
    static public bool Tester()
    {
      string fn = "testPictureSummary.xml";
      PictureSummaryItem item1, item2, item3;
      PictureSummaryList list1, list2;
      int i;

      try
      {
        // Exercise the 2 kinds of constructors.
        logger.Info("");
        // list2 starts empty with index 2 and header "bbb". After AddItem it holds one copy of
        // sample 1.
        list2 = new PictureSummaryList(new List<PictureSummaryItem>(), 2, "bbb");

        // Append an item to the list.
        item1 = PictureSummaryItem.BuildSample(1);
        list2.AddItem(item1);
        logger.Info("Tester:2: 1 item list string=[" + list2.ToString() + "]");

        // Make a new list with 3 items.
        list1 = new PictureSummaryList(list2);
        item2 = PictureSummaryItem.BuildSample(2);
        list1.AddItem(item2);
        item3 = PictureSummaryItem.BuildSample(3);
        list1.AddItem(item3);
        list1.Logit(LogLevel.Info, "", "Tester:3: List2:");
      }
      catch (Exception ex)
      {
        logger.Error("Tester: Build list section got ex: " + ex);
        return false;
      }
      // This block exercises the Remove function.
      try
      {
        list1.Logit(LogLevel.Info, "", "Tester:4: created list:");
        // No sample item here has the "unused" label, so a match means the list is wrong.
        i = list1.FindLeftStr("unused");
        if (i >= 0)
        {
          logger.Info("Tester: FindLeftStr(unused) succeeded, returning false");
          return false;
        }
        // Grab the first one from the list.
        i = list1.FindLeftStr(list1[0].LeftStrValue);
        if (i < 0)
        {
          logger.Info("Tester:5: FindLeftStr(list2[0].LeftStrValue) failed, returning false");
          return false;
        }
        if (!list1.RemoveAt(i))
        {
          logger.Info("Tester:6: list2.RemoveAt(" + i + ") failed, returning false");
          return false;
        }
        list1.Logit(LogLevel.Info, "", "Tester: After remove, list2:");
      }
      catch (Exception ex)
      {
        logger.Error("Tester: Build list section got ex: " + ex);
        return false;
      }
      // Test xml serialize and deserialize to a file.
      try
      {
        if (!list1.WriteFile(fn))
        {
          logger.Info("Tester:7: list2 WriteFile(" + fn + ") failed, returning false");
          return false;
        }
        // Reading replaces list2's single item with list1's two, and brings in index 2 and header
        // "bbb". With two items, GetCurrentItem on the result returns null.
        if (!list2.ReadFile(fn))
        {
          logger.Info("Tester:8: ReadFile(" + fn + ") failed, returning false");
          return false;
        }
        list2.Logit(LogLevel.Info, "", "Tester:9: Read " + fn + ":");

      }
      catch (Exception ex)
      {
        logger.Error("Tester: Read/Write list section got ex: " + ex);
        return false;
      }
      return true;
    }

    // Global builder of varied sample items.
    static public PictureSummaryList BuildSample(int aValue)
    {
      PictureSummaryItem item1;
      // Every sample list has index 1 and header "aaa". Values 1 to 3 add three equal items for
      // that value; any other value adds three Reset items.
      PictureSummaryList list = new PictureSummaryList(new List<PictureSummaryItem>(), 1, "aaa");
      if(aValue==1 || aValue==2 || aValue==3)
      {
        item1 = PictureSummaryItem.BuildSample(aValue);
        list.AddItem(item1);
        item1 = PictureSummaryItem.BuildSample(aValue);
        list.AddItem(item1);
        item1 = PictureSummaryItem.BuildSample(aValue);
        list.AddItem(item1);
      }
      else
      {
        item1 = PictureSummaryItem.BuildSample(-1);
        list.AddItem(item1);
        item1 = PictureSummaryItem.BuildSample(-1);
        list.AddItem(item1);
        item1 = PictureSummaryItem.BuildSample(-1);
        list.AddItem(item1);
      }
      return list;
    }

    // Modifies a field of each item for testing.
    public bool UpdateSample()
    {
      logger.Trace("UpdateSample:1:");
      // Stops at the first item that returns false. Since item UpdateSample always returns true,
      // every left label ends up "bbb".
      foreach (PictureSummaryItem item in mTheList)
      {
        if (item.UpdateSample() == false) return false;
      }
      return true;
    }
    #endregion
  }
}
