/*
 * Keeps an ordered list of DelayedProcItem entries and a current-index field, with bounds-checked
 * access, linear lookups by each item property, NLog dumps, and XML round-trips to strings and
 * files. PerformUpdates is the game-loop path: it updates each item with the GameTime and
 * AnimEventList, then keeps only the items whose IsDoneValue is false. The list and the index are
 * public read/write properties, so XmlSerializer can write them out and restore them. Set and the
 * copy constructors copy the list container but share the item objects, while AddItem stores a new
 * DelayedProcItem built from the item it is given.
 */
using System;
using System.Text;
using System.Diagnostics;
using NLog;
using System.Collections;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace MidaRo.RedBall {

											[Serializable]
  public class DelayedProcList {
    public static string CLASS_NAME = typeof(DelayedProcList).ToString();

    private static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Items stay in insertion order. Reset, Set, ReadFile and PerformUpdates each replace this
    /// list with a new instance, so a list obtained earlier through TheListValue stops tracking
    /// this object.
    /// </summary>
    private List<DelayedProcItem> mTheList;
    /// <summary>
    /// After Reset this is -1, meaning no current item. RemoveAt and PerformUpdates never shift it,
    /// so it can end up pointing at a different item or past the end.
    /// </summary>
    private int mCurIdx;
    /// <summary>
    /// The setter stores the caller's list itself, not a copy, unlike Set.
    /// </summary>
    public List<DelayedProcItem> TheListValue { get { return mTheList; } set { mTheList = value; } }
    public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }

    /// <summary>
    /// An out-of-range get returns null instead of throwing, and an out-of-range set does nothing.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public DelayedProcItem this[int index] {
      get {
        if (index < 0 || index >= mTheList.Count) { return null; }
        else { return mTheList[index]; }
      }
      set {
        if (index >= 0 && index < mTheList.Count) { mTheList[index] = value; }
      }
    }

    #region Constructor

    public DelayedProcList() { Reset(); }
    public DelayedProcList(List<DelayedProcItem> aTheList, int aCurIdx) { Set(aTheList, aCurIdx); }
    public DelayedProcList(DelayedProcList aItem) { Set(aItem); }

    #endregion Constructor
    #region Set

    public void Reset() { mTheList = new List<DelayedProcItem>(); mCurIdx = -1; }
    public void Set(List<DelayedProcItem> aTheList, int aCurIdx) {
      // Copies only the container: both lists hold the same item objects. A null aTheList throws.
      mTheList = new List<DelayedProcItem>(aTheList); mCurIdx = aCurIdx;
    }
    public void Set(DelayedProcList aFrom) {
      // Reads aFrom's private field directly, so a null aFrom throws before any field changes;
      // ReadFile relies on this to leave the list untouched.
      mTheList = new List<DelayedProcItem>(aFrom.mTheList);
      mCurIdx = aFrom.mCurIdx;
    }
    public void AddItem(DelayedProcItem item) {
      // Adds a DelayedProcItem built from the argument rather than the argument itself.
      DelayedProcItem delayedProcItemNew = new DelayedProcItem(item);
      mTheList.Add(delayedProcItemNew);
    }


    #endregion Set
    #region GetXXX

    public int GetCount() { return mTheList.Count; }

    public DelayedProcItem GetItem(int idx) { return idx < 0 || idx >= mTheList.Count ? null : mTheList[idx]; }

    /// <summary>
    /// Out-of-range indexes return false instead of throwing. mCurIdx is not adjusted: with three
    /// items and mCurIdx 2, removing index 0 leaves two items, so GetCurrentItem then returns null
    /// because 2 &gt;= Count.
    /// </summary>
    public bool RemoveAt(int aIdx) {
      if (aIdx < 0 || aIdx >= mTheList.Count) { return false; }
      mTheList.RemoveAt(aIdx);
      return true;
    }
    /// <summary>
    /// Lets foreach walk the items as objects. Adding or removing items during the walk makes the
    /// underlying List enumerator throw.
    /// </summary>
    public System.Collections.IEnumerator GetEnumerator() {
      foreach (object it in mTheList) {
        yield return it;
      }
    } // GetEnumerator

    /// <summary>
    /// Every Find/Get pair below does a linear scan and stops at the first match, so with duplicate
    /// values only the lowest index is seen. Find returns that index or -1, and Get returns the
    /// item or null.
    /// </summary>
    public int FindId(int aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].IdValue == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetId(int aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.IdValue == aValue) { return item; }
      }
      return null;
    }
    public int FindType(DelayedProcItem.PROC_TYPE aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].TypeValue == aValue) { return ii; }
      }
      return -1;
    }
    /// <summary>
    /// Takes a PROC_TYPE parameter, so it is an overload alongside the parameterless
    /// object.GetType().
    /// </summary>
    public DelayedProcItem GetType(DelayedProcItem.PROC_TYPE aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.TypeValue == aValue) { return item; }
      }
      return null;
    }


    public int FindIsDone(bool aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].IsDoneValue == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetIsDone(bool aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.IsDoneValue == aValue) { return item; }
      }
      return null;
    }

    public int FindIArg1(int aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].IArg1Value == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetIArg1(int aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.IArg1Value == aValue) { return item; }
      }
      return null;
    }

    public int FindIArg2(int aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].IArg2Value == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetIArg2(int aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.IArg2Value == aValue) { return item; }
      }
      return null;
    }
    public int FindIArg3(int aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].IArg3Value == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetIArg3(int aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.IArg3Value == aValue) { return item; }
      }
      return null;
    }
    /// <summary>
    /// String == compares by value, ordinally, and a null aValue matches items whose SArg1Value is
    /// null.
    /// </summary>
    public int FindSArg1(string aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].SArg1Value == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetSArg1(string aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.SArg1Value == aValue) { return item; }
      }
      return null;
    }

    public int FindSArg2(string aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].SArg2Value == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetSArg2(string aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.SArg2Value == aValue) { return item; }
      }
      return null;
    }
    public int FindBArg1(bool aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].BArg1Value == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetBArg1(bool aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.BArg1Value == aValue) { return item; }
      }
      return null;
    }

    /// <summary>
    /// DateTime equality compares ticks only, so values with different Kind but the same ticks
    /// match.
    /// </summary>
    public int FindLastUpdate(DateTime aValue) {
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        if (mTheList[ii].LastUpdateValue == aValue) { return ii; }
      }
      return -1;
    }
    public DelayedProcItem GetLastUpdate(DateTime aValue) {
      foreach (DelayedProcItem item in mTheList) {
        if (item.LastUpdateValue == aValue) { return item; }
      }
      return null;
    }

    /// <summary>
    /// Returns null for -1 or any other out-of-range index.
    /// </summary>
    public DelayedProcItem GetCurrentItem() { return mCurIdx < 0 || mCurIdx >= mTheList.Count ? null : mTheList[mCurIdx]; }
    #endregion GetXXX

    #region ToString

    // Use this to avoid exceptions when aValue is null.
    public static string ToStringP(DelayedProcList aValue) {
      return (aValue == null) ? "null" : aValue.ToString();
    }

    public override string ToString() {
      // List.ToString yields only the list's type name, not the items; use LogitToString for
      // per-item detail.
      return "mTheList='" + mTheList.ToString() + "', mCurIdx=" + mCurIdx;
    }
    #endregion ToString
    #region Logit

    // aLevel can be: Trace, Debug, Info, Warn, Error, Fatal, Off.
    // e.g. logger.Trace("Your error= " + error);

    public void Logit(LogLevel aLevel, string aIndent, string aHeader) {
      string s = LogitToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, s);
    }

    public void LogitL(LogLevel aLevel, string aIndent, string aHeader) {
      string s = LogitLToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, s);
    }

    public string LogitToString(LogLevel aLevel, string aIndent, string aHeader) {
      // When IdLibrary.WithinLoggerLevel rejects aLevel, returns an empty string without walking
      // the items.
      if (!IdLibrary.WithinLoggerLevel(aLevel)) { return ""; }

      StringBuilder sb = new StringBuilder();
      sb.AppendLine();
      sb.AppendLine(aIndent + aHeader + " DelayedProcList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        // Each item is indented four more spaces and labelled with its index, e.g. "[0]:".
        sb.AppendLine(mTheList[ii].LogitToString(aLevel, aIndent + "    ", "[" + ii + "]:"));
      }
      sb.Append(aIndent + "End of DelayedProcList");
      return sb.ToString();
    }

    /// <summary>
    /// Same layout as LogitToString, but each item is rendered with its own LogitLToString.
    /// </summary>
    public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader) {
      if (!IdLibrary.WithinLoggerLevel(aLevel)) { return ""; }

      StringBuilder sb = new StringBuilder();
      sb.AppendLine();
      sb.AppendLine(aIndent + aHeader + " DelayedProcList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
      for (int ii = 0; ii < mTheList.Count; ++ii) {
        sb.AppendLine(mTheList[ii].LogitLToString(aLevel, aIndent + "    ", "[" + ii + "]:"));
      }
      sb.Append(aIndent + "End of DelayedProcList");
      return sb.ToString();
    }
    #endregion Logit
    #region I/O XML

    public string ToXML() {
      try {
        System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(DelayedProcList));

        //The StringWriter class can be overridden in this way in order to provide an encoding other than
        // UTF-16, which is the default encoding used by StringWriter.
        using (System.IO.StringWriter writer = new IdLibrary.Utf8StringWriter()) {
          ser.Serialize(writer, this);
          return writer.ToString();
        }
      }
      catch (Exception ex) {
        logger.Error("ToXML: Exception '" + ex + "'");
        // Logs the failure, then rethrows it wrapped, so callers still see the exception.
        throw new Exception("ToXML", ex);
      }
    } // ToXML

    // Create a DelayedProcList from it's XML definition.
    public DelayedProcList FromXML(string xml) {
      // Does not read or change this instance; it returns a new list, or null for null or empty
      // input.
      DelayedProcList delayedProcList = null;
      if (xml == null || xml.Length <= 0) { return delayedProcList; }

      try {
        System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(DelayedProcList));
        delayedProcList = (DelayedProcList)ser.Deserialize(new System.IO.StringReader(xml));
      }
      catch (Exception ex) {
        logger.Error("FromXML: Got exception '" + ex + "'");
        throw new Exception("FromXML", ex);
      }
      return delayedProcList;
    } // FromXML

    public bool WriteFile(string fileName) {
      try {
        // Overwrites fileName with the XML. Any exception, including one rethrown by ToXML, is
        // logged at Info level and reported as false.
        System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName);
        sw.Write(this.ToXML()); sw.Close();
      }
      catch (Exception ex) { logger.Info("WriteFile: Got exception '" + ex + "'"); return false; }
      return true;
    } // WriteFile

    public bool ReadFile(string fileName) {
      try {
        System.IO.StreamReader sr = new System.IO.StreamReader(fileName);
        string xml = sr.ReadToEnd(); sr.Close();
        // An empty file makes FromXML return null, so Set throws. The catch then returns false and
        // the current contents stay unchanged.
        DelayedProcList delayedProcListNew = FromXML(xml);
        Set(delayedProcListNew);
      }
      catch (Exception ex) { logger.Info("ReadFile: Got exception '" + ex + "'"); return false; }
      return true;
    } // ReadFile

    /// <summary>
    /// Builds list1 with one item and CurIdx 2, then copies it into list2 and adds two more items.
    /// It expects FindId(-1) to find nothing, removes list2's first item by its id, writes list2 to
    /// testDelayedProc.xml in the working directory, and reads that file back into list1. It
    /// returns false at the first failing step.
    /// </summary>
    public static bool Tester() {
      string fileName = "testDelayedProc.xml";
      DelayedProcList list1, list2;
      try {
        logger.Info("");
        list1 = new DelayedProcList(new List<DelayedProcItem>(), 2);
        DelayedProcItem item1, item2, item3;

        item1 = DelayedProcItem.BuildSample(1);
        list1.AddItem(item1);
        logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

        list2 = new DelayedProcList(list1);
        item2 = DelayedProcItem.BuildSample(2);
        list2.AddItem(item2);
        item3 = DelayedProcItem.BuildSample(3);
        list2.AddItem(item3);
        list2.Logit(LogLevel.Info, "", "Tester:3: List2:");
      }
      catch (Exception ex) {
        logger.Error("Tester: Build list section got ex: " + ex); return false;;
      }

      try {
        list2.Logit(LogLevel.Info,  "", "Tester:4: created list:");
        int findIdx = list2.FindId(-1);
        if (findIdx >= 0) {
          logger.Info("Tester: FindId(-1) succeeded, returning false"); return false;
        }
        // list2 holds three items at this point, so index 0 exists.
        findIdx = list2.FindId(list2[0].IdValue);
        if (findIdx < 0) {
          logger.Info("Tester:5: FindId(list2[0].IdValue) failed, returning false"); return false;
        }
        if (! list2.RemoveAt(findIdx)) {
          logger.Info("Tester:6: list2.RemoveAt(" + findIdx + ") failed, returning false"); return false;
        }
        list2.LogitL(LogLevel.Info, "", "Tester: After remove, list2:");
      }
      catch (Exception ex) { logger.Error("Tester: Build list section got ex: " + ex); return false; }

      try {
        if (! list2.WriteFile(fileName)) {
          logger.Info("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false"); return false;
        }
        if (! list1.ReadFile(fileName)) {
          logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false"); return false;
        }
        list1.Logit(LogLevel.Info, "", "Tester:9: Read " + fileName + ":");
      }
      catch (Exception ex) { logger.Error("Tester: Read/Write list section got ex: " + ex); return false; }
      return true;
    }

    public static DelayedProcList BuildSample(int aValue) {
      DelayedProcItem item;
      // Every sample starts with CurIdx 1.
      DelayedProcList result = new DelayedProcList(new List<DelayedProcItem>(), 1);

      // For 1, 2 or 3 it adds three items built from DelayedProcItem.BuildSample(aValue). Any
      // other value adds three built from BuildSample(-1). AddItem stores each one as a separate
      // object.
      if (aValue == 1 || aValue == 2 || aValue == 3) { // Completed
        item = DelayedProcItem.BuildSample(aValue);
        result.AddItem(item);
        item = DelayedProcItem.BuildSample(aValue);
        result.AddItem(item);            
        item = DelayedProcItem.BuildSample(aValue);
        result.AddItem(item);            
      }
      else { // empty
        item = DelayedProcItem.BuildSample(-1);
        result.AddItem(item);
        item = DelayedProcItem.BuildSample(-1);
        result.AddItem(item);            
        item = DelayedProcItem.BuildSample(-1);
        result.AddItem(item);            
      }
      return result;
    }

    public bool UpdateSample() {
      logger.Trace("UpdateSample:1:");
      foreach (DelayedProcItem it in mTheList) {
        // Stops at the first item that reports failure; items before it keep their updates.
        if (! it.UpdateSample()) { return false; }
      }
      return true;
    }

    #endregion I/O XML

    internal void PerformUpdates(GameTime gameTime, AnimEventList aAel) {
      // Collects survivors into a new list, because removing from mTheList inside this foreach
      // would throw. Example: with three items where only the middle one reports done after its
      // update, the result holds the first and third items in their original order. An item that
      // finishes during this call is dropped in the same call, and mCurIdx is left as it was.
      List<DelayedProcItem> toKeep = new List<DelayedProcItem>();
      foreach (DelayedProcItem it in mTheList) {
        it.PerformUpdates(gameTime, aAel);
        if (! it.IsDoneValue) { toKeep.Add(it); }
      }
      mTheList = toKeep; // We don't hang on to the items that are done.
    }
  } // DelayedProcList
} // MidaRo.RedBall
