/*
 * Holds game lists and saves them as XML: SquadronList keeps amounts per unit class, HexList keeps
 * a path of board hexes, and HexItem is one row/column cell on that path. SquadronList merges
 * lists with AdjustListItems and DeliverFrom, which floor or cap amounts using each item's MaxAmt,
 * and CreateNegativeList lets AdjustListItems subtract. HexList saves only its "C:R" strings, so
 * Compress must run before writing and Uncompress after reading to rebuild the HexItems.
 * GetMoveTime colors the path by turn from CurIdx onward, and ColorCodePath then copies those
 * colors onto a board. File reads and writes report failure by returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NLog;

namespace MidaRo.RedBall
{
  /// <summary>
  /// Ordered list of Squadron entries. Lookups by unit class stop at the first match, so if AddItem
  /// puts in a second entry of the same class, the merge methods only touch the earlier one.
  /// </summary>
  [Serializable()]
  public class SquadronList
  {
    /// <summary>
    /// Used as the message prefix when ToXML wraps an exception.
    /// </summary>
    public static string CLASS_NAME = typeof(SquadronList).ToString();

    private static Logger logger = LogManager.GetCurrentClassLogger();
    private List<Squadron> mTheList;
    private int mCurIdx;

    /// <summary>
    /// XmlSerializer writes the public read/write properties, so TheList and CurIdx are the only
    /// state that reaches the XML.
    /// </summary>
    public List<Squadron> TheList
    {
      get { return mTheList; }
      set { mTheList = value; }
    }

    public int CurIdx
    {
      get { return mCurIdx; }
      set { mCurIdx = value; }
    }

    public SquadronList()
    {
      Reset();
    }

    /// <summary>
    /// Deep copy through Set, so the new list owns its own Squadron objects.
    /// </summary>
    public SquadronList(SquadronList aList)
    {
      Set(aList);
    }

    public void Reset()
    {
      mTheList = new List<Squadron>();
      mCurIdx = -1;
    }

    /// <summary>
    /// Every Squadron is rebuilt with its copy constructor, so changes to one list's items do not
    /// reach the other. A null from throws NullReferenceException.
    /// </summary>
    public void Set(SquadronList from)
    {
      mTheList = new List<Squadron>();
      for (int i = 0; i < from.mTheList.Count; i++)
      {
        mTheList.Add(new Squadron(from.mTheList[i]));
      }
      mCurIdx = from.mCurIdx;
    }

    public void AddItem(Squadron item)
    {
      mTheList.Add(item);
    }

    public int GetCount()
    {
      return (mTheList.Count);
    }

    /// <summary>
    /// Returns the stored object, not a copy, so callers such as DeliverFrom change this list's
    /// entries in place. An index past the end gives null. A negative index reaches the List
    /// indexer, which throws ArgumentOutOfRangeException.
    /// </summary>
    public Squadron GetItem(int idx)
    {
      if (idx >= mTheList.Count)
      {
        return null;
      }

      // Just a reference, don't delete this!
      return (mTheList[idx]);
    }

    /// <summary>
    /// Returns false instead of throwing for any index outside 0..Count-1. CurIdx is not adjusted
    /// after a removal.
    /// </summary>
    public bool RemoveAt(int aIdx)
    {
      if (aIdx < 0 || aIdx >= mTheList.Count)
      {
        return false;
      }
      mTheList.RemoveAt(aIdx);
      return true;
    }

    /// <summary>
    /// Linear search using ordinal, case-sensitive string ==. Returns the index of the first match,
    /// or -1 if none matches.
    /// </summary>
    public int FindUnitClass(string aUnitClass)
    {
      for (int i = 0; i < mTheList.Count; i++)
      {
        if (mTheList[i].UnitClass == aUnitClass)
        {
          return (i);
        }
      }
      return (-1);
    }

    public Squadron GetUnitClass(string aUnitClass)
    {
      int idx = FindUnitClass(aUnitClass);
      if (idx < 0)
      {
        return null;
      }
      return (mTheList[idx]);
    }

    public override string ToString()
    {
      string outs = "SquadronList. CurIdx=" + mCurIdx + ", item count=" +
                          mTheList.Count() + "\r\n";
      for (int i = 0; i < mTheList.Count(); i++)
      {
        outs = outs + "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
      }
      outs = outs + "End of SquadronList";
      return outs;
    }

    public void Logit(LogLevel aLevel, string aIndent, string aHeader)
    {
      string tempLogStr = LogitToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, tempLogStr);
    }

    /// <summary>
    /// Builds the multi-line log text without writing it. Returns an empty string when
    /// Utility.WithinLoggerLevel reports that this logger would drop aLevel, so no formatting is
    /// done. Each Squadron renders itself four spaces deeper, headed by its index.
    /// </summary>
    public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
    {
      if (!Utility.WithinLoggerLevel(logger, aLevel))
      {
        return "";
      }

      StringBuilder sb = new StringBuilder();
      if (mTheList == null)
      {
        return aIndent + aHeader + " SquadronList. CurIdx=" + mCurIdx +
               ", mTheList=null\r\n";
      }

      // The colon after the count appears only when item lines follow.
      string instr = "";
      if (mTheList.Count() > 0)
        instr = ":";

      sb.Append(aIndent + aHeader + " SquadronList. CurIdx=" + mCurIdx +
                   ", item count=" + mTheList.Count() + instr + "\r\n");
      if (mTheList.Count() < 1)
      {
        return sb.ToString();
      }
      for (int i = 0; i < mTheList.Count(); i++)
      {
        sb.Append(mTheList[i].LogitToString(aLevel, aIndent + "    ",
                                            "[" + i + "]:"));
      }
      sb.Append(aIndent + "End of SquadronList\r\n");
      return sb.ToString();
    }

    /// <summary>
    /// Unlike Logit, this writes one log entry per line with no level check. It starts with an
    /// empty entry as a separator and lets each Squadron log itself.
    /// </summary>
    public void LogitL(LogLevel lvl, string indent, string hdr)
    {
      logger.Log(lvl, "");
      logger.Log(lvl, indent + hdr + " SquadronList. CurIdx=" + mCurIdx +
                 ", item count=" + mTheList.Count() +
                 ":");
      for (int i = 0; i < mTheList.Count(); i++)
      {
        mTheList[i].LogitL(lvl, indent + "    ", "[" + i + "]:");
      }
      logger.Log(lvl, indent + "End of SquadronList\r\n");
    }

    /// <summary>
    /// Serializes through an XmlTextWriter into a MemoryStream with two-space indentation.
    /// UTF8Encoding(false) keeps a byte-order mark out of the bytes, so the decoded string starts
    /// at the XML declaration. Any failure is logged and rethrown, wrapped with CLASS_NAME.
    /// </summary>
    public string ToXML()
    {
      try
      {
        var stream1 = new MemoryStream();
        var ser = new XmlSerializer(typeof(SquadronList));
        var writer = new XmlTextWriter(stream1, new UTF8Encoding(false));

        writer.Formatting = Formatting.Indented;
        writer.Indentation = 2;
        ser.Serialize(writer, this);
        return (UTF8ByteArrayToString(((MemoryStream)writer.BaseStream).ToArray()));
      }
      catch (Exception ex)
      {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception(CLASS_NAME + ".ToXML", ex);
      }
    }
    static string UTF8ByteArrayToString(Byte[] characters)
    {
      UTF8Encoding encoding = new UTF8Encoding();
      String constructedString = encoding.GetString(characters);
      return (constructedString);
    }

    /// <summary>
    /// Parses a new SquadronList and leaves this instance untouched. Null or empty input returns
    /// null without an exception, while malformed XML is logged and rethrown wrapped.
    /// </summary>
    public SquadronList FromXML(string xml)
    {
      SquadronList c = null;
      if (xml != null && xml.Length > 0)
      {
        try
        {
          var ser = new XmlSerializer(typeof(SquadronList));

          StringReader re = new System.IO.StringReader(xml);
          c = (SquadronList)ser.Deserialize(re);
        }
        catch (Exception ex)
        {
          logger.Error("FromXML: Got exception '" + ex + "'");
          throw new System.Exception("FromXML", ex);
        }
      }
      return c;
    }
    /// <summary>
    /// StreamWriter replaces any existing file. An exception from ToXML or from the write is logged
    /// at Info and turned into false.
    /// </summary>
    public bool WriteFile(string fileName)
    {
      try
      {
        StreamWriter writer = new StreamWriter(fileName);
        string s = ToXML();
        writer.Write(s);
        writer.Close();
      }
      catch (Exception ex)
      {
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Reads the whole file and copies the parsed list in with Set. An empty file makes FromXML
    /// return null, Set then throws, and that also ends in false.
    /// </summary>
    public bool ReadFile(string fileName)
    {
      try
      {
        StreamReader sr = new StreamReader(fileName);
        string docStr = sr.ReadToEnd();
        sr.Close();
        Set(FromXML(docStr));
      }
      catch (Exception ex)
      {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }
    /// <summary>
    /// True when there are no items or no item has a CurAmt above zero. For example, amounts {0,
    /// -2} count as empty, but {0, 1} do not.
    /// </summary>
    public bool IsEmpty()
    {
      if (mTheList.Count < 1)
      {
        return (true);
      }
      for (int i = 0; i < mTheList.Count; i++)
      {
        if (mTheList[i].CurAmt > 0)
        {
          return (false);
        }
      }
      return (true);
    }

    /// <summary>
    /// Returns copies with CurAmt negated (5 becomes -5) and leaves this list unchanged. Passing
    /// the result to AdjustListItems subtracts these amounts, floored at zero.
    /// </summary>
    public SquadronList CreateNegativeList()
    {
      SquadronList al = new SquadronList();
      foreach (Squadron s in mTheList) {
        Squadron newSqd = new Squadron(s);
        newSqd.CurAmt *= -1;
        al.AddItem(newSqd);
      }
      return (al);
    }

    /// <summary>
    /// Merges aIncrementList by unit class. A class not yet present is added only when its amount
    /// is zero or more, and the increment's own object is added, so both lists share it. For an
    /// existing class the amounts are summed and clamped to 0..MaxAmt: current 8, max 10, increment
    /// 5 gives 10; current 3, increment -5 gives 0.
    /// </summary>
    public void AdjustListItems(SquadronList aIncrementList)
    {
      for (int i = 0; i < aIncrementList.GetCount(); i++)
      {
        Squadron newSqd = aIncrementList.GetItem(i);
        Squadron curSqd = mTheList.Find(uc => uc.UnitClass == newSqd.UnitClass);
        if (curSqd == null)
        {
          if (newSqd.CurAmt < 0)
            continue;
          mTheList.Add(newSqd);
        }
        else
        {
          curSqd.CurAmt += newSqd.CurAmt;
          if (curSqd.CurAmt < 0)
            curSqd.CurAmt = 0;
          else if (curSqd.CurAmt > curSqd.MaxAmt)
            curSqd.CurAmt = curSqd.MaxAmt;
        }
      }
      
    }

    /// <summary>
    /// Moves amounts from aFromList into this list and returns how many moved. Source items are
    /// changed in place because GetItem returns references. A missing class is added as a copy and
    /// its source amount drops to 0. An existing class takes everything if it fits under MaxAmt,
    /// otherwise only the room left: target 8 of 10 offered 5 takes 2 and leaves 3 in the source.
    /// </summary>
    public int DeliverFrom(SquadronList aFromList)
    {
      int ndelivered = 0;
      for (int i = 0; i < aFromList.GetCount(); i++)
      {
        Squadron aFromSqd = aFromList.GetItem(i);
        Squadron newSqd = aFromSqd;
        Squadron toSqd = mTheList.Find(uc => uc.UnitClass == newSqd.UnitClass);
        if (toSqd == null)
        {
          if (newSqd.CurAmt < 0)
            continue;
          mTheList.Add(new Squadron(newSqd));
          ndelivered += newSqd.CurAmt;
          newSqd.CurAmt = 0;
        }
        else if (toSqd.CurAmt + newSqd.CurAmt <= toSqd.MaxAmt)
        {
          toSqd.CurAmt += newSqd.CurAmt;
          ndelivered += newSqd.CurAmt;
          newSqd.CurAmt = 0;
        }
        else
        {
          // v is the room left below MaxAmt; the source keeps whatever does not fit.
          int v = toSqd.MaxAmt - toSqd.CurAmt;
          newSqd.CurAmt -= v;
          ndelivered += v;
          toSqd.CurAmt += v;
        }
      }
      return (ndelivered);
    }

    /// <summary>
    /// Plain sum of every CurAmt, with negative amounts included as they are.
    /// </summary>
    public int GetTotalItemCount()
    {
      int n = 0;
      for (int i = 0; i < mTheList.Count; i++)
      {
        n += mTheList[i].CurAmt;
      }
      return (n);
    }

    /// <summary>
    /// Replaces all contents with eight fixed classes at amount 0, each capped at Squadron.DEFT_MAX
    /// and on the YELLOW side. Reset sets CurIdx to -1. AdjustListItems and DeliverFrom can then
    /// match these classes by name.
    /// </summary>
    public void InitCargoToZero()
    {
      Reset();
      mTheList.Add(new Squadron(0, Squadron.DEFT_MAX, "Ammunition", 
                                Player.SideColor.YELLOW, 1));
      mTheList.Add(new Squadron(0, Squadron.DEFT_MAX, "Entertainment", 
                                Player.SideColor.YELLOW, 1));
      mTheList.Add(new Squadron(0, Squadron.DEFT_MAX, "Food", 
                                Player.SideColor.YELLOW, 1));
      mTheList.Add(new Squadron(0, Squadron.DEFT_MAX, "Fuel", 
                                Player.SideColor.YELLOW,1));
      mTheList.Add(new Squadron(0, Squadron.DEFT_MAX, "Medicine", 
                                Player.SideColor.YELLOW, 1));
      mTheList.Add(new Squadron(0, Squadron.DEFT_MAX, "Tank Platoon", 
                                Player.SideColor.YELLOW, 1));
      mTheList.Add(new Squadron(0, Squadron.DEFT_MAX, "Infantry Squad", 
                                Player.SideColor.YELLOW, 1));
      mTheList.Add(new Squadron(0, Squadron.DEFT_MAX, "Artillery Bty", 
                                Player.SideColor.YELLOW, 1));
    }

    /// <summary>
    /// Counts only three class names, which match the strings InitCargoToZero creates. Any other
    /// spelling is left out of the total.
    /// </summary>
    public int GetTotalTroopCount()
    {
      int n = 0;
      for (int i = 0; i < mTheList.Count; i++)
      {
        Squadron s = mTheList[i];
        if (s.UnitClass == "Tank Platoon" ||
            s.UnitClass == "Infantry Squad" ||
            s.UnitClass == "Artillery Bty")
        {
          n += s.CurAmt;
        }
      }
      return (n);
    }

    /// <summary>
    /// Returns a copy with each CurAmt divided by aAmt using integer division, which truncates
    /// toward zero: 7 / 2 gives 3 and -7 / 2 gives -3. An aAmt below 1 is logged and returns null,
    /// which callers must check.
    /// </summary>
    public SquadronList DivideBy(int aAmt)
    {
      if (aAmt < 1)
      {
        logger.Info("DivideBy: Bad aAmt=" + aAmt);
        return (null);
      }
      SquadronList np = new SquadronList();
      for (int i = 0; i < mTheList.Count; i++)
      {
        Squadron nr = new Squadron(mTheList[i]);
        nr.CurAmt = nr.CurAmt / aAmt;
        np.AddItem(nr);
      }
      return (np);
    }

    /// <summary>
    /// Builds small lists, checks FindUnitClass and RemoveAt, writes testsqd.xml in the working
    /// directory and reads it back into list2. Returns false at the first step that fails.
    /// </summary>
    public static bool Tester()
    {
      SquadronList al = new SquadronList();
      string tfname = "testsqd.xml";

      // Add 1
      logger.Info("");
      Squadron ab = new Squadron(1, 10, "Ammunition", 
                                 Player.SideColor.YELLOW, 
                                 10);
      logger.Info("Tester: a1='" + ab.ToString() + "'");

      Squadron ab1 = new Squadron(ab);
      ab1.UnitClass = "Food";
      ab1.CurAmt = 55;
      ab1.Logit(LogLevel.Info, "", "Tester:a2:");

      Squadron ab2 = new Squadron(20, 200, "Tank Platoon", 
                                  Player.SideColor.WHITE,
                                  30);

      // List
      SquadronList list2 = new SquadronList();
      list2.AddItem(ab);
      logger.Info("Tester:4: 1 item list='" + list2.ToString() + "'");

      // al2 starts as a deep copy of list2, so removing its Ammunition entry leaves list2
      // unchanged until ReadFile replaces list2's contents.
      SquadronList al2 = new SquadronList(list2);
      al2.AddItem(ab1);
      al2.AddItem(ab2);
      al2.Logit(LogLevel.Info, "", "Tester:5:");
      int foundSqd = al2.FindUnitClass("Ammunition");
      if (foundSqd < 0)
      {
        logger.Info("Tester: FindEvType(STD_AMMO) failed, returning false");
        return (false);
      }
      int dfResult = al2.FindUnitClass("Artillery Bty");
      if (dfResult >= 0)
      {
        logger.Info("Tester: FindEvType(STD_ARTY) succeeded, returning false");
        return (false);
      }
      bool isRem = al2.RemoveAt(foundSqd);
      if (!isRem)
      {
        logger.Info("Tester: al2.RemoveAt(" + foundSqd + ") failed, returning false");
        return (false);
      }
      al2.LogitL(LogLevel.Info, "", "Tester:6: After remove, al2:");
      if (!al2.WriteFile(tfname))
      {
        logger.Info("Tester: al2 WriteFile failed, returning false");
        return (false);
      }
      if (!list2.ReadFile(tfname))
      {
        logger.Info("Tester: Read " + tfname + " failed, returning false");
        return (false);
      }
      list2.Logit(LogLevel.Info, "", "Tester: Read " + tfname + ":");
      
      return (true);
    }

    /// <summary>
    /// Overwrites the Side of every entry; an empty list is left as it is.
    /// </summary>
    internal void SetColor(Player.SideColor sideColor)
    {
      for (int i = 0; i < mTheList.Count; i++)
      {
        mTheList[i].Side = sideColor;
      }
    }
  }

  /// <summary>
  /// Path of hexes with a current position, CurIdx. The hexes themselves are kept out of the XML;
  /// only the compressed strings and the two integers are saved.
  /// </summary>
  [Serializable()]
  public class HexList
  {
    public static string CLASS_NAME = "HexList";

    private static Logger logger = LogManager.GetCurrentClassLogger();

    public static int MAX_HEX = 60;

    /// <summary>
    /// Each entry is "C:R", column first, as made by HexItem.GetCompressString. It matches mHexList
    /// only right after Compress or Uncompress.
    /// </summary>
    private List<string> mCompressedList;
    private List<HexItem> mHexList;
    private int mCurIdx;
    /// <summary>
    /// Only stored, copied, logged-free and saved in this class; nothing here computes it.
    /// </summary>
    private int mNumTurnsToArrive;

    public List<string> CompressedListValue
    {
      get { return mCompressedList; }
      set { mCompressedList = value; }
    }

    /// <summary>
    /// XmlIgnore keeps HexItems out of the XML, so a deserialized HexList has an empty hex list
    /// until Uncompress runs.
    /// </summary>
    [XmlIgnore]
    public List<HexItem> HexListValue
    {
      get { return mHexList; }
      set { mHexList = value; }
    }

    public int CurIdx
    {
      get { return mCurIdx; }
      set { mCurIdx = value; }
    }

    public int NumTurnsToArrive
    {
      get { return mNumTurnsToArrive; }
      set { mNumTurnsToArrive = value; }
    }

    public HexList()
    {
      Reset();
    }

    public HexList(HexList aList)
    {
      Set(aList);
    }

    /// <summary>
    /// Empties both lists and sets CurIdx to -1, but leaves NumTurnsToArrive unchanged.
    /// </summary>
    public void Reset()
    {
      mHexList = new List<HexItem>();
      mCompressedList = new List<string>();
      mCurIdx = -1;
    }

    /// <summary>
    /// HexItems are rebuilt with their copy constructor, colors included. The strings can be shared
    /// because .NET strings are immutable.
    /// </summary>
    public void Set(HexList from)
    {
      mHexList = new List<HexItem>();
      for (int i = 0; i < from.mHexList.Count; i++)
      {
        mHexList.Add(new HexItem(from.mHexList[i]));
      }
      mCompressedList = new List<string>();
      for (int i = 0; i < from.mCompressedList.Count; i++)
      {
        mCompressedList.Add(from.mCompressedList[i]);
      }
      mCurIdx = from.mCurIdx;
      mNumTurnsToArrive = from.mNumTurnsToArrive;
    }

    public void AddItem(HexItem item)
    {
      mHexList.Add(item);
    }

    public int GetCount()
    {
      return (mHexList.Count);
    }

    /// <summary>
    /// Returns the stored HexItem by reference. A negative index throws from the List indexer
    /// instead of returning null.
    /// </summary>
    public HexItem GetItem(int idx)
    {
      if (idx >= mHexList.Count)
      {
        return null;
      }

      // Just a reference, don't delete this!
      return (mHexList[idx]);
    }

    public bool RemoveAt(int aIdx)
    {
      if (aIdx < 0 || aIdx >= mHexList.Count)
      {
        return false;
      }
      mHexList.RemoveAt(aIdx);
      return true;
    }

    /// <summary>
    /// Returns the index of the first item at row aR and column aC, or -1 if none matches. GetHex
    /// below runs the same search but returns the item.
    /// </summary>
    public int FindHex(int aR, int aC)
    {
      for (int i = 0; i < mHexList.Count; i++)
      {
        HexItem item = mHexList[i];
        if (item.R == aR && item.C == aC)
        {
          return (i);
        }
      }
      return (-1);
    }

    public HexItem GetHex(int aR, int aC)
    {
      for (int i = 0; i < mHexList.Count; i++)
      {
        HexItem item = mHexList[i];
        if (item.R == aR && item.C == aC)
        {
          return (item);
        }
      }
      return (null);
    }

    /// <summary>
    /// Reports counts only, printing null for a missing list, so it never walks the items.
    /// </summary>
    public override string ToString()
    {
      string hstr = "null";
      if (mHexList != null)
        hstr = mHexList.Count().ToString();
      string cstr = "null";
      if (mCompressedList != null)
        cstr = mCompressedList.Count().ToString();
      return ("HexList. CurIdx=" + mCurIdx +
              ", hex cnt=" + hstr +
              ", compress cnt=" + cstr);
    }

    public static string ToStringP(HexList aHl)
    {
      if (aHl == null)
      {
        return "null";
      }
      return aHl.ToString();
    }

    public void Logit(LogLevel aLevel, string aIndent, string aHeader)
    {
      string tempLogStr = LogitToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, tempLogStr);
    }

    /// <summary>
    /// Returns an empty string when the level would be dropped. Otherwise it lists the compressed
    /// count and then every HexItem, four spaces deeper.
    /// </summary>
    public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
    {
      if (!Utility.WithinLoggerLevel(logger, aLevel))
      {
        return "";
      }

      int i;
      StringBuilder sb = new StringBuilder();
      sb.Append(aIndent + aHeader + " CurIdx=" + mCurIdx + "\r\n");
      if (mCompressedList != null)
      {
        sb.Append(aIndent + "CompressedList has " +
                  mCompressedList.Count + " items\r\n");
      }
      else
      {
        sb.Append(aIndent + "CompressedList is null\r\n");
      }
      if (mCompressedList != null)
      {
        sb.Append(aIndent + "HexList: Cnt=" + mHexList.Count + "\r\n");
        for (i = 0; i < mHexList.Count(); i++)
        {
          sb.Append(mHexList[i].LogitToString(aLevel, aIndent + "    ",
                    "[" + i + "]:"));
        }
        sb.Append(aIndent + "End of list\r\n");
      }
      else
      {
        sb.Append(aIndent + "HexList is null\r\n");
      }
      return sb.ToString();
    }

    public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
    {
      string s = LogitLToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, s);
    }

    /// <summary>
    /// One-line summary with both counts and CurIdx, for use where listing every hex would be too
    /// long.
    /// </summary>
    public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
    {
      if (!Utility.WithinLoggerLevel(logger, aLevel))
      {
        return "";
      }

      StringBuilder sb = new StringBuilder();
      string hstr = "null";
      if (mHexList != null)
        hstr = mHexList.Count().ToString();
      string cstr = "null";
      if (mCompressedList != null)
        cstr = mCompressedList.Count().ToString();
      sb.Append(aIndent + aHeader + " Comp Cnt=" + cstr +
                ", Hex Cnt=" + hstr +
                ", CurIdx=" + mCurIdx + "\r\n");
      return (sb.ToString());
    }

    /// <summary>
    /// Rebuilds the strings from the current hexes. Call it before ToXML or WriteFile, since only
    /// these strings are saved and an older compressed list would otherwise be written as it is.
    /// </summary>
    public void Compress()
    {
      mCompressedList = new List<string>();
      for (int i = 0; i < mHexList.Count; i++)
      {
        mCompressedList.Add(mHexList[i].GetCompressString());
      }
    }

    /// <summary>
    /// Rebuilds the hexes from the strings, after FromXML or ReadFile. The outputs come back in
    /// string order and are passed swapped: "7:4" gives r=7, c=4, then HexItem(4, 7), which is R=4,
    /// C=7. Colors come back as NONE.
    /// </summary>
    public void Uncompress()
    {
      mHexList = new List<HexItem>();
      for (int i = 0; i < mCompressedList.Count; i++)
      {
        int r, c;
        UncompressString(mCompressedList[i], out r, out c);
        mHexList.Add(new HexItem(c, r));
      }
    }

    /// <summary>
    /// Splits on ':' and expects exactly two integer fields. A null string, a field count other
    /// than two ("7" or "7:4:2") or a non-integer field is logged and yields -1 for both outputs,
    /// which Uncompress still adds as a hex.
    /// </summary>
    void UncompressString(string aCompressed, out int x, out int y)
    {
      x = -1;
      y = -1;
      if (aCompressed == null)
      {
        logger.Error("UncompressString: aCompressed is null. Logging and skipping...");
        Logit(LogLevel.Error, "    ", "Uncompress: Record with null aCompressed:");
        return;
      }
      char[] delimiterChars = { ':' };
      string[] at = aCompressed.Split(delimiterChars);
      if (at.Length != 2)
      {
        logger.Error("Uncompress: CompressedList Item '" +
                  aCompressed + "' has wrong num of fields (" +
                  at.Length + "), returning deft");
        return;
      }
      try
      {
        x = int.Parse(at[0]);
        y = int.Parse(at[1]);
      }
      catch (Exception ex)
      {
        logger.Error("Uncompress: got ex:" + ex + ", returning defaults");
        x = -1;
        y = -1;
      }
    }

    /// <summary>
    /// Same XmlTextWriter pipeline as SquadronList.ToXML. The output holds CompressedListValue,
    /// CurIdx and NumTurnsToArrive, not the hexes.
    /// </summary>
    public string ToXML()
    {
      try
      {
        var stream1 = new MemoryStream();
        var ser = new XmlSerializer(typeof(HexList));
        var writer = new XmlTextWriter(stream1, new UTF8Encoding(false));

        writer.Formatting = Formatting.Indented;
        writer.Indentation = 2;
        ser.Serialize(writer, this);
        return (UTF8ByteArrayToString(((MemoryStream)writer.BaseStream).ToArray()));
      }
      catch (Exception ex)
      {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception(CLASS_NAME + ".ToXML", ex);
      }
    }
    static string UTF8ByteArrayToString(Byte[] characters)
    {
      UTF8Encoding encoding = new UTF8Encoding();
      String constructedString = encoding.GetString(characters);
      return (constructedString);
    }

    /// <summary>
    /// Returns a new HexList whose hex list is empty; Uncompress it before use. Null or empty input
    /// gives null.
    /// </summary>
    public HexList FromXML(string xml)
    {
      HexList c = null;
      if (xml != null && xml.Length > 0)
      {
        try
        {
          var ser = new XmlSerializer(typeof(HexList));
          StringReader re = new System.IO.StringReader(xml);
          c = (HexList)ser.Deserialize(re);
        }
        catch (Exception ex)
        {
          logger.Error("FromXML: Got exception '" + ex + "'");
          throw new System.Exception("FromXML", ex);
        }
      }
      return c;
    }
    public bool WriteFile(string fileName)
    {
      try
      {
        StreamWriter writer = new StreamWriter(fileName);
        string s = ToXML();
        writer.Write(s);
        writer.Close();
      }
      catch (Exception ex)
      {
        logger.Error("WriteFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Replaces this list's contents with the file's, including CurIdx. The hex list comes back
    /// empty, so Uncompress must follow before the path is used. Failures are logged at Error and
    /// give false.
    /// </summary>
    public bool ReadFile(string fileName)
    {
      try
      {
        StreamReader sr = new StreamReader(fileName);
        string docStr = sr.ReadToEnd();
        sr.Close();
        Set(FromXML(docStr));
      }
      catch (Exception ex)
      {
        logger.Error("ReadFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Adds aList's items by reference, so both lists share those HexItem objects. CurIdx and the
    /// compressed list are not touched, so Compress is needed before saving.
    /// </summary>
    internal void Append(HexList aList)
    {
      if (aList == null)
      {
        logger.Info("Append: aList is null, skipping");
        return;
      }
      for (int i = 0; i < aList.GetCount(); i++)
      {
        mHexList.Add(aList.GetItem(i));
      }
    }

    /// <summary>
    /// Estimates how many turns the path from CurIdx onward takes when a unit can spend
    /// aUnitMovement terrain points per turn, and colors each hex by the turn it is reached in. An
    /// empty list returns 1. CurIdx is clamped into range and written back, so -1 becomes 0.
    /// </summary>
    public int GetMoveTime(int aUnitMovement)
    {
      if (mHexList.Count < 1)
      {
        return (1);
      }
      // Hexes before CurIdx keep this WHITE; the current hex is marked GREEN next.
      for (int i = 0; i < mHexList.Count; i++)
      {
        mHexList[i].ColorValue = Hex.PathColor.WHITE;
      }
      int totMovement = 0;
      HexItem curHex;
      int nTurns = 1; // Current turn
      if (mCurIdx < 0)
        mCurIdx = 0;
      else if (mCurIdx > mHexList.Count - 1)
        mCurIdx = mHexList.Count - 1;
      mHexList[mCurIdx].ColorValue = Hex.PathColor.GREEN;
      for (int i = mCurIdx+1; i < mHexList.Count; i++)
      {
        curHex = mHexList[i];
        Hex nh = Utility.mHBrd.GetHex(curHex.R, curHex.C);
        // Terrain cost comes from the shared board in Utility.mHBrd, looked up by this item's row
        // and column.
        totMovement += nh.terrain;
        // When the running total passes the limit, a new turn starts with the total reset to 0,
        // not to this hex's cost. With limit 3 and costs 2, 2, 1, 3, the totals run 2 (turn 1), 4
        // reset to 0 (turn 2), 1, then 4 reset again (turn 3), so 3 is returned.
        if (totMovement > aUnitMovement)
        {
          totMovement = 0;
          nTurns++;
        }
        if (nTurns == 1)
        {
          curHex.ColorValue = Hex.PathColor.GREEN;
        }
        else if (nTurns == 2)
        {
          curHex.ColorValue = Hex.PathColor.YELLOW;
        }
        else
        {
          curHex.ColorValue = Hex.PathColor.RED;
        }
      }
      return (nTurns);
    }

    /// <summary>
    /// Copies each hex's ColorValue onto aHbrd. GetMoveTime should run first; otherwise the marks
    /// are NONE after Uncompress or stale from an earlier call.
    /// </summary>
    public void ColorCodePath(Hexbrd aHbrd)
    {
      if (Utility.mShowAllPaths == false)
      {
        // Only one unit's path lines can be shown
        aHbrd.ClearInPath();
      }
      if (mHexList.Count < 1)
      {
        return;
      }
      for (int i = 0; i < mHexList.Count; i++)
      {
        HexItem h = mHexList[i];
        Hex nh = Utility.mHBrd.GetHex(h.R, h.C);
        aHbrd.SetInPath(h.R, h.C, h.ColorValue);
      }
    }

    /// <summary>
    /// Null when CurIdx is out of range, including the -1 left by Reset.
    /// </summary>
    public HexItem GetCurHexItem()
    {
      if (mCurIdx < 0 || mCurIdx >= mHexList.Count)
      {
        return null;
      }
      return GetItem(mCurIdx);
    }

    /// <summary>
    /// Same steps as SquadronList.Tester, using hex coordinates and the file testhex.xml in the
    /// working directory.
    /// </summary>
    public static bool Tester()
    {
      HexList al = new HexList();
      string tfname = "testhex.xml";

      // Add 0,0
      logger.Info("");
      HexItem ab = new HexItem(1, 1);
      logger.Info("Tester: a1='" + ab.ToString() + "'");

      HexItem ab1 = new HexItem(ab);
      ab1.R = 13;
      ab1.Logit(LogLevel.Info, "", "Tester:a2:");

      HexItem ab2 = new HexItem(2, 2);

      // List
      HexList list2 = new HexList();
      list2.AddItem(ab);
      logger.Info("Tester:4: 1 item list='" + list2.ToString() + "'");

      HexList al2 = new HexList(list2);
      al2.AddItem(ab1);
      al2.AddItem(ab2);
      al2.Logit(LogLevel.Info, "", "Tester:5:");
      int foundSqd = al2.FindHex(2,2);
      if (foundSqd < 0)
      {
        logger.Info("Tester: FindHex(2,2) failed, returning false");
        return (false);
      }
      int dfResult = al2.FindHex(21, 21);
      if (dfResult >= 0)
      {
        logger.Info("Tester: FindHex(21,21) succeeded, returning false");
        return (false);
      }
      bool isRem = al2.RemoveAt(foundSqd);
      if (!isRem)
      {
        logger.Info("Tester: al2.RemoveAt(" + foundSqd + ") failed, returning false");
        return (false);
      }
      al2.LogitL(LogLevel.Info, "", "Tester:6: After remove, al2:");
      if (!al2.WriteFile(tfname))
      {
        logger.Info("Tester: al2 WriteFile(" + tfname + ") failed, returning false");
        return (false);
      }
      if (!list2.ReadFile(tfname))
      {
        logger.Info("Tester: Read " + tfname + " failed, returning false");
        return (false);
      }
      list2.Logit(LogLevel.Info, "", "Tester: Read " + tfname + ":");

      return (true);
    }

    /// <summary>
    /// Returns the hex just after CurIdx as IntPoint(column, row). Returns null when CurIdx is
    /// negative or already on the last hex. CurIdx itself is not advanced.
    /// </summary>
    internal IntPoint GetNextHexTowardDestination()
    {
      if (mCurIdx < 0)
        return (null);
      if (mCurIdx + 1 >= mHexList.Count)
        return (null);
      HexItem hi = mHexList[mCurIdx + 1];
      return (new IntPoint(hi.C, hi.R));
    }
  }

  /// <summary>
  /// One path cell plus a display color. Constructors and Set take the row first, but ToString,
  /// GetCompressString and ToIntPoint put the column first: R=4, C=7 prints (7,4), compresses to
  /// "7:4" and gives IntPoint(7, 4).
  /// </summary>
  [Serializable()]
  public class HexItem
  {
    public static string CLASS_NAME = typeof(HexItem).ToString();

    private static Logger logger = LogManager.GetCurrentClassLogger();

    private int mR;
    private int mC;
    private Hex.PathColor mColor;

    public int R
    {
      get { return mR; }
      set { mR = value; }
    }
    public int C
    {
      get { return mC; }
      set { mC = value; }
    }

    /// <summary>
    /// Color is display state only; a HexItem read back from XML has NONE.
    /// </summary>
    [XmlIgnore]
    public Hex.PathColor ColorValue
    {
      get { return mColor; }
      set { mColor = value; }
    }

    public HexItem()
    {
      Reset();
    }

    public HexItem(int aR, int aC)
    {
      Set(aR, aC);
    }

    public HexItem(int aR, int aC, Hex.PathColor aColor)
    {
      Set(aR, aC, aColor);
    }

    public HexItem(HexItem aItem)
    {
      Set(aItem);
    }

    public void Reset()
    {
      mR = 0;
      mC = 0;
      mColor = Hex.PathColor.NONE;
    }

    public void Set(int aR, int aC, Hex.PathColor aColor)
    {
      mR = aR;
      mC = aC;
      mColor = aColor;
    }

    /// <summary>
    /// The two-argument Set resets the color to NONE; use the three-argument form to keep a color.
    /// </summary>
    public void Set(int aR, int aC)
    {
      mR= aR;
      mC= aC;
      mColor = Hex.PathColor.NONE;
    }

    public void Set(HexItem from)
    {
      mR = from.mR;
      mC = from.mC;
      mColor = from.mColor;
    }

    public override string ToString()
    {
      return ("(" + mC+ "," + mR  + ")");
    }

    public static string ToStringP(HexItem aHi)
    {
      if (aHi == null)
      {
        return "null";
      }
      return aHi.ToString();
    }

    public void Logit(LogLevel aLevel, string aIndent, string aHeader)
    {
      string tempLogStr = LogitToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, tempLogStr);
    }

    public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
    {
      if (!Utility.WithinLoggerLevel(logger, aLevel))
      {
        return "";
      }

      StringBuilder sb = new StringBuilder();
      sb.Append(aIndent + aHeader + " HexItem: R=" + mR + ", C=" + mC + 
                ", Color=" + mColor + "\r\n");
      return (sb.ToString());
    }

    /// <summary>
    /// Same output as Logit: a single entry built by LogitToString.
    /// </summary>
    public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
    {
      string tempLogStr = LogitToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, tempLogStr);
    }

    public string GetCompressString()
    {
      return (mC + ":" + mR);
    }

    /// <summary>
    /// Uses a StringWriter, whose UTF-16 encoding makes the XML declaration name utf-16, unlike the
    /// indented UTF-8 output of the list classes. R and C are the only values serialized.
    /// </summary>
    public string ToXML()
    {
      try
      {
        var ser = new XmlSerializer(typeof(HexItem));
        var writer = new StringWriter();
        ser.Serialize(writer, this);
        return (writer.ToString());
      }
      catch (Exception ex)
      {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new System.Exception("ToXML", ex);
      }
    }

    /// <summary>
    /// Returns a new HexItem, or null for null or empty input. This instance is not changed.
    /// </summary>
    public HexItem FromXML(string xml)
    {
      HexItem c = null;
      if (xml != null && xml.Length > 0)
      {
        try
        {
          var ser = new XmlSerializer(typeof(HexItem));

          System.IO.StringReader re = new System.IO.StringReader(xml);
          c = (HexItem)ser.Deserialize(re);
        }

        catch (Exception ex)
        {
          logger.Error("FromXML: Got exception '" + ex + "'");
          throw new Exception("FromXML", ex);
        }
      }
      return c;
    }

    public bool WriteFile(string fileName)
    {
      try
      {
        StreamWriter writer = new StreamWriter(fileName);
        string s = ToXML();
        writer.Write(s);
        writer.Close();
      }
      catch (Exception ex)
      {
        logger.Error("WriteFile: Got exception '" + ex + "'");
        return (false);
      }
      return (true);
    }

    /// <summary>
    /// Copies row, column and color from the file's object, and that color is always NONE. An empty
    /// file gives null from FromXML, and the NullReferenceException from Set makes this return
    /// false.
    /// </summary>
    public bool ReadFile(string fileName)
    {
      try
      {
        StreamReader sr = new StreamReader(fileName);
        string docStr = sr.ReadToEnd();
        sr.Close();
        Set(FromXML(docStr));
      }
      catch (Exception ex)
      {
        logger.Error("ReadFile: Got exception '" + ex + "'");
        return (false);
      }
      return (true);
    }
    public IntPoint ToIntPoint()
    {
      return new IntPoint(mC, mR);
    }

    /// <summary>
    /// Compares only row and column, ignoring color. A null argument gives false.
    /// </summary>
    public bool IsCoordinateEqual(HexItem aSecond)
    {
      if (aSecond == null)
        return (false);
      if (mC == aSecond.mC && mR == aSecond.mR)
      {
        return (true);
      }
      return (false);
    }
  }
}
