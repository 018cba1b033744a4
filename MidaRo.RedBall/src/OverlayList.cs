/*
 * Keeps an ordered collection of OverlayItems together with two ID strings, a current index and an
 * opaqueness that all items share when drawn. Items enter through AddItem, which stores a copy
 * whose UpperIDValue is set to this list's LowerIDValue, so each child points at its parent list.
 * Lookups scan linearly, return the first match, and report misses as -1 or null instead of
 * throwing. The list also round-trips through XML strings and files, builds battle markers from a
 * MainDisplayUnitList, and passes update and draw calls to each item in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.QuadaTor;


namespace MidaRo.RedBall
{
/// <summary>
/// XmlSerializer writes both IDs, TheListValue with each item laid out as in OverlayItem,
/// CurIdxValue and OpaquenessValue, and the indexer is excluded by XmlIgnore.
/// </summary>
[Serializable]
public class OverlayList
  {
  #region Data...

  public static string CLASS_NAME = (typeof(OverlayList)).ToString();
  static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

  private string mUpperID;
  public string UpperIDValue
    { get { return mUpperID; } set { mUpperID = value; } }
  private string mLowerID;
  public string LowerIDValue
    { get { return mLowerID; } set { mLowerID = value; } }
  private List<OverlayItem> mTheList;
  public List<OverlayItem> TheListValue
    { get { return mTheList; } set { mTheList = value; } }
  /// <summary>
  /// -1 after Reset; GetCurrentItem treats any value outside 0..Count-1 as no current item, and
  /// RemoveAt does not adjust it.
  /// </summary>
  private int mCurIdx;
  public int CurIdxValue
    { get { return mCurIdx; } set { mCurIdx = value; } }
  private int mOpaqueness;
  public int OpaquenessValue
    { get { return mOpaqueness; } set { mOpaqueness = value; } }

    
  /// <summary>
  /// Out-of-range reads return null and out-of-range writes are dropped, so a bad index never
  /// throws here; the setter stores the given reference as is and does not copy it or reset its
  /// UpperIDValue the way AddItem does.
  /// </summary>
  [XmlIgnore()]
  public OverlayItem this[int index]
    {
    get
      {
      if (index < 0 || index >= mTheList.Count) return (null);
      return (mTheList[index]);
      }//get>
    set
      {
      if (index < 0 || index >= mTheList.Count) return;
      mTheList[index] = value;
      }//set>
    }//this>

  #endregion Data

  #region Constructor

  public OverlayList()
    {
    Reset();
    }//con>
  public OverlayList(string aUpperID, string aLowerID, List<OverlayItem> aTheList,
            int aCurIdx, int aOpaqueness)
    {
    Set(aUpperID, aLowerID, aTheList, aCurIdx, aOpaqueness);
    }//con>
  public OverlayList(OverlayList aItem)
    {
    Set(aItem);
    }//con>
  #endregion Constructor

  #region Methods

  public void Reset()
    {
    mUpperID    = "00000000-0000-0000-0000-000000000000";
    mLowerID    = "00000000-0000-0000-0000-000000000000";
    mTheList    = new List<OverlayItem>();
    mCurIdx     = -1;
    mOpaqueness = 0;
    }//Reset>

  /// <summary>
  /// The new List holds the same item objects as aTheList, so adding to or removing from either
  /// list leaves the other alone, but edits to a shared item show in both; aCurIdx is stored
  /// without a range check.
  /// </summary>
  public void Set(string aUpperID, string aLowerID, List<OverlayItem> aTheList,
            int aCurIdx, int aOpaqueness)
    {
    mUpperID = aUpperID;
    mLowerID = aLowerID;
    mTheList = new List<OverlayItem>(aTheList);
    mCurIdx = aCurIdx;
    mOpaqueness = aOpaqueness;
    }//Set5>
  /// <summary>
  /// Copies the same way, as a fresh list over the source's item objects; a null aFrom throws, and
  /// ReadFile reports that as false.
  /// </summary>
  public void Set(OverlayList aFrom)
    {
    mUpperID    = aFrom.mUpperID;
    mLowerID    = aFrom.mLowerID;
    mTheList    = new List<OverlayItem>(aFrom.mTheList);
    mCurIdx     = aFrom.mCurIdx;
    mOpaqueness = aFrom.mOpaqueness;
    }//Set.OverlayList>

  /// <summary>
  /// The caller's object stays unchanged, and the stored copy's upper ID becomes mLowerID whatever
  /// it was; later changes to LowerIDValue do not relink items already added.
  /// </summary>
  public void AddItem(OverlayItem item)
    {
    OverlayItem ol = new OverlayItem(item);
    ol.UpperIDValue = mLowerID;
    mTheList.Add(ol);
    }//AddItem>
  public int GetCount()
    {
    return (mTheList.Count);
    }//GetCount>
  public OverlayItem GetItem(int idx)
    {
    if (idx < 0 || idx >= mTheList.Count) return (null);
    return (mTheList[idx]);
    }//GetItem>
  /// <summary>
  /// Returns false instead of throwing for a bad index; later items shift down by one.
  /// </summary>
  public bool RemoveAt(int aIdx)
    {
    if (aIdx < 0 || aIdx >= mTheList.Count) return (false);
    mTheList.RemoveAt(aIdx);
    return (true);
    }//RemoveAt>
  /// <summary>
  /// Lets foreach work by pattern without IEnumerable. Items come back as object, so foreach
  /// (OverlayItem v in list) casts each one, and adding or removing items inside the loop makes the
  /// List enumerator throw InvalidOperationException.
  /// </summary>
  public IEnumerator GetEnumerator()
    {
    foreach (var v in mTheList)
      {
      yield return (v);
      }//for>
    }//GetEnumerator>

  /// <summary>
  /// Each Find/Get pair scans from index 0 and stops at the first item whose property equals
  /// aValue, so with duplicates only the lowest index is seen; strings compare by value.
  /// </summary>
  public int FindUpperID(string aValue)
    {
    for (int i = 0; i < mTheList.Count; i++)
      {
      if ((mTheList[i].UpperIDValue == aValue))
        return (i);
      }//for>
    return (-1);
    }//FindUpperID>
  public OverlayItem GetUpperID(string aValue)
    {
    foreach (var v in mTheList)
      {
      if ((v.UpperIDValue == aValue)) return (v);
      }//for>
    return (null);
    }//GetUpperID>
  
  public int FindLowerID(string aValue)
    {
    for (int i = 0; i < mTheList.Count; i++)
      {
      if ((mTheList[i].LowerIDValue == aValue))
        return (i);
      }//for>
    return (-1);
    }//FindLowerID>
  public OverlayItem GetLowerID(string aValue)
    {
    foreach (var v in mTheList)
      {
      if ((v.LowerIDValue == aValue)) return (v);
      }//for>
    return (null);
    }//GetLowerID>
  
  /// <summary>
  /// The sprite passed to AddItem is not the object stored, since copying builds a new
  /// GmMultiSprite, so whether this matches depends on how GmMultiSprite defines ==.
  /// </summary>
  public int FindSprit(GmMultiSprite aValue)
    {
    for (int i = 0; i < mTheList.Count; i++)
      {
      if ((mTheList[i].SpriteValue == aValue))
        return (i);
      }//for>
    return (-1);
    }//FindSprit>
  public OverlayItem GetSprit(GmMultiSprite aValue)
    {
    foreach (var v in mTheList)
      {
      if ((v.SpriteValue == aValue)) return (v);
      }//for>
    return (null);
    }//GetSprit>
  
  public int FindAngle(int aValue)
    {
    for (int i = 0; i < mTheList.Count; i++)
      {
      if ((mTheList[i].AngleValue == aValue))
        return (i);
      }//for>
    return (-1);
    }//FindAngle>
  public OverlayItem GetAngle(int aValue)
    {
    foreach (var v in mTheList)
      {
      if ((v.AngleValue == aValue)) return (v);
      }//for>
    return (null);
    }//GetAngle>
  
  public int FindName(string aValue)
    {
    for (int i = 0; i < mTheList.Count; i++)
      {
      if ((mTheList[i].NameValue == aValue))
        return (i);
      }//for>
    return (-1);
    }//FindName>
  public OverlayItem GetName(string aValue)
    {
    foreach (var v in mTheList)
      {
      if ((v.NameValue == aValue)) return (v);
      }//for>
    return (null);
    }//GetName>
  
  /// <summary>
  /// Returns null while mCurIdx is -1 or past the end, for example after RemoveAt shrinks the list
  /// below it.
  /// </summary>
  public OverlayItem GetCurrentItem()
    {
    if (mCurIdx < 0 || mCurIdx >= mTheList.Count) return (null);
    return (mTheList[mCurIdx]);
    }//GetCurrentItem>
  

  public static string ToStringP(OverlayList aValue)
    {
    if (aValue == null) return "null";
    return aValue.ToString();
    }//ToStringP>
  /// <summary>
  /// mTheList.ToString() gives the List type name, not the items.
  /// </summary>
  public override string ToString()
    {
    return 
    "mTheList='" + mTheList.ToString() + "', "
      + "mCurIdx=" + mCurIdx + ", "
      + "mOpaqueness=" + mOpaqueness;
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
  /// Starts with a blank line, then a header with CurIdx and the count, then each item's block
  /// indented four more spaces and headed "[n]:"; the whole result is empty when aLevel is filtered
  /// out.
  /// </summary>
  public string LogitToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
    {
    if (!IdLibrary.WithinLoggerLevel(aLevel)) return "";
    StringBuilder sb = new StringBuilder();
    sb.AppendLine();
    sb.AppendLine(aIndent + aHeader + " OverlayList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
    for (int n = 0; n < mTheList.Count; n++)
      {
      sb.AppendLine(mTheList[n].LogitToString(aLevel, aIndent + "    ", "[" + n + "]:"));
      }//for>
    sb.AppendLine(aIndent + "    mOpaqueness=" + mOpaqueness);
    sb.Append(aIndent + "End of OverlayList");
    return sb.ToString();
    }//LogitToString>
  public string LogitLToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
    {
    if (!IdLibrary.WithinLoggerLevel(aLevel)) return "";
    StringBuilder sb = new StringBuilder();
    sb.AppendLine();
    sb.AppendLine(aIndent + aHeader + " OverlayList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
    for (int n = 0; n < mTheList.Count; n++)
      {
      sb.AppendLine(mTheList[n].LogitLToString(aLevel, aIndent + "    ", "[" + n + "]:"));
      }//for>
    sb.AppendLine(aIndent + "    mOpaqueness=" + mOpaqueness);
    sb.Append(aIndent + "End of OverlayList");
    return sb.ToString();
    }//LogitLToString>

  #region Read/Write

  public string ToXML()
    {
    try
      {
      XmlSerializer x = new XmlSerializer(typeof(OverlayList));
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
  /// Returns a new list, or null for null or empty input, without changing this instance; DTDs are
  /// prohibited and no resolver is set.
  /// </summary>
  public OverlayList FromXML(string xml)
    {
    OverlayList r = null;
    if (xml != null && xml.Length > 0)
      {
      try
        {
        XmlSerializer x = new XmlSerializer(typeof(OverlayList));
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        r = (OverlayList)(x.Deserialize(XmlReader.Create(new StringReader(xml), settings)));
        }//try>
      catch (Exception e)
        {
        logger.Error("FromXML: Got exception '" + e + "'");
        throw (new Exception("FromXML", e));
        }//catch>
      }//if anything>
    return r;
    }//FromXML>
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
  /// An empty file gives null from FromXML, Set then throws, and the method returns false with the
  /// list unchanged; success replaces all fields.
  /// </summary>
  public bool ReadFile(string fileName)
    {
    try
      {
      StreamReader x = new StreamReader(fileName);
      String reader = x.ReadToEnd();
      x.Close();
      OverlayList o = this.FromXML(reader);
      Set(o);
      }//try>
    catch (Exception e)
      {
      logger.Info("ReadFile: Got exception '" + e + "'");
      return false;
      }//catch>
    return true;
    }//ReadFile>

  ///<summary>
  /// Builds, searches, trims, writes and reads sample lists.
  ///</summary>
  ///<returns>False if something didn't work.</returns>
  public static bool Tester(GraphicsDevice aDevice)
    {
    // OverlayItem.Tester writes to the same file name in the current directory, so each test
    // overwrites the other's output.
    string outXmlName = "testOverlay.xml";
    #region Build first list
    OverlayItem ol1;
    OverlayItem ol2;
    OverlayItem ol3;
    OverlayList list1;
    OverlayList list2;
    int i;
    bool b;
    try
      {
      logger.Info("");
      list1 = new OverlayList("4f62e6e1-b537-4377-bfca-12e5f9b1451e", "8ae1930e-ce9e-47d8-b87f-29eee79b9144", 
                  new List<OverlayItem>(), 2, 2);

      string lowerID = list1.LowerIDValue;
      ol1 = OverlayItem.BuildSample(lowerID, 1, aDevice);
      list1.AddItem(ol1);
      logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");
      #endregion Build first list

      #region Build second list
      // list2 shares list1's item object, so the loop below that sets UpperIDValue to list2's new
      // lower ID also changes that item as seen through list1.
      list2 = new OverlayList(list1);
      list2.LowerIDValue = System.Guid.NewGuid().ToString();

      lowerID = list2.LowerIDValue;
      foreach (OverlayItem v in list2)
        {
        v.UpperIDValue = lowerID;
        }//for>

      ol2 = OverlayItem.BuildSample(lowerID, 2, aDevice);
      list2.AddItem(ol2);
      ol3 = OverlayItem.BuildSample(lowerID, 3, aDevice);
      list2.AddItem(ol3);
      list2.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:");
      }//try>
    catch (Exception e)
      {
      logger.Error("Tester: Build list section got ex: " + e);
      return (false);
      }//catch>
    #endregion build second list

    #region Validate lists, remove item from second list
    try
      {
      list2.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:");
      // No item should carry the Reset default upper ID, because AddItem gave each of them list2's
      // lower ID.
      i = list2.FindUpperID("00000000-0000-0000-0000-000000000000");
      if (i >= 0)
        {
        logger.Info("Tester: FindUpperID(00000000-0000-0000-0000-000000000000) succeeded, returning false");
        return (false);
        }//if found>

      // All three items share list2's lower ID as their upper ID, so this finds index 0 and the
      // removal leaves two items.
      int rowIdx = list2.FindUpperID(list2[0].UpperIDValue);
      if (rowIdx < 0)
        {
        logger.Info("Tester:5: FindUpperID(list2[0].UpperIDValue) failed, returning false");
        return (false);
        }//if found>
      b = list2.RemoveAt(rowIdx);
      if (!b)
        {
        logger.Info("Tester:6: list2.RemoveAt(" + rowIdx + ") failed, returning false");
        return (false);
        }//if removeRow failed>
      list2.LogitL(NLog.LogLevel.Info, "", "Tester: After remove, list2:");
      }//try>
    catch (Exception e)
      {
      logger.Error("Tester: Build list section got ex: " + e);
      return (false);
      }//catch>
    try
      {
      b = list2.WriteFile(outXmlName);
      if (!b)
        {
        logger.Info("Tester:7: list2 WriteFile(" + outXmlName + ") failed, returning false");
        return (false);
        }//if write failed>
      // Reading into list1 replaces its contents with what list2 wrote; the result is logged, not
      // compared.
      b = list1.ReadFile(outXmlName);
      if (!b)
        {
        logger.Info("Tester:8: ReadFile(" + outXmlName + ") failed, returning false");
        return (false);
        }//if read failed>
      list1.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + outXmlName + ":");
      }//try>
    catch (Exception e)
      {
      logger.Error("Tester: Read/Write list section got ex: " + e);
      return (false);
      }//catch>

    return (true);
    }//Tester>
    #endregion Validate lists, remove item from second list
  /// <summary>
  /// The constructor's fixed IDs are replaced, the upper by aUpperID and the lower by a fresh GUID,
  /// and CurIdx and opaqueness start at 1. Values 1 to 3 add three items of that sample kind, and
  /// any other value adds three fallback items with angle -1.
  /// </summary>
  public static OverlayList BuildSample(string aUpperID, int aValue, GraphicsDevice aDevice)
    {
    OverlayList ol = new OverlayList("bb56571a-9789-4349-b7e9-3c2b4f8b4dea", 
                          "0e36b3dc-2fc8-475b-8824-037d9513cfbd", 
                          new List<OverlayItem>(), 1, 1);
    ol.UpperIDValue = aUpperID;
    ol.LowerIDValue = System.Guid.NewGuid().ToString();
    OverlayItem item;
    if (aValue == 1 || aValue == 2 || aValue == 3)
      {
      item = OverlayItem.BuildSample(ol.LowerIDValue, aValue, aDevice);
      ol.AddItem(item);
      item = OverlayItem.BuildSample(ol.LowerIDValue, aValue, aDevice);
      ol.AddItem(item);
      item = OverlayItem.BuildSample(ol.LowerIDValue, aValue, aDevice);
      ol.AddItem(item);
      }//if name values>
    else
      {
      item = OverlayItem.BuildSample(ol.LowerIDValue, -1, aDevice);
      ol.AddItem(item);
      item = OverlayItem.BuildSample(ol.LowerIDValue, -1, aDevice);
      ol.AddItem(item);
      item = OverlayItem.BuildSample(ol.LowerIDValue, -1, aDevice);
      ol.AddItem(item);
      }//if name not found>
    return ol;
    }//BuildSample>
  /// <summary>
  /// Stops at the first item that reports failure, which leaves later items unmoved;
  /// OverlayItem.UpdateSample always returns true, so in practice every sprite moves by (+5, +5).
  /// </summary>
  public bool UpdateSample()
    {
    logger.Trace("UpdateSample:1:");
    foreach (OverlayItem oi in mTheList)
      {
      if (!oi.UpdateSample())
        {
        return false;
        }//if update failed>
      }//for each item>
    return true;
    }//UpdateSample>
  /// <summary>
  /// Clears and rebuilds the list. Each unit whose TargetID is not -1 and whose target GetUnitID
  /// finds adds three items in this order: an "f" marker at the unit, a "t" marker at the target,
  /// and a line at their midpoint. The count is three times the number of matched units.
  /// </summary>
  public void AssignBattleMarkers(MainDisplayUnitList aMduList)
    {
    string markerName = "boomstrip";
    string lineName   = "engineerstrip";
    mTheList.Clear();
    for (int i = 0; i < aMduList.GetCount(); i++)
      {
      MainDisplayUnit mdu = aMduList.GetItem(i);
      if (mdu != null && mdu.TargetID != -1)
        {
        MainDisplayUnit targ = aMduList.GetUnitID(mdu.TargetID);
        if (targ != null)
          {
          GmMultiSprite gms = new GmMultiSprite(mdu.DispPos, true, 
                      Utility.mTextureList.GetTexture2D(markerName), 
                      markerName + ".png", "XML/" + markerName + ".xml");
          OverlayItem oi;
          // Each marker's sheet index comes from the current zoom and CheckDisplaySmaller with the
          // scenario's SmallThreshold; the line sprite always passes false.
          int ss = Utility.mScenarioList.GetCurScenario().Parameters.SmallThreshold;
          int idx = MainDisplayUnit.FindUnitIcon(gms.Sheet, Utility.GetZoom(), mdu.CheckDisplaySmaller(ss));
          gms.ChangeSheetIdx(idx);
          // AddItem overwrites this fresh upper GUID with the list's LowerIDValue, so only the
          // lower GUID survives.
          oi = new OverlayItem(System.Guid.NewGuid().ToString(),
              System.Guid.NewGuid().ToString(), gms, 0, "f" + markerName);
          AddItem(oi);
          gms = new GmMultiSprite(targ.DispPos, true, 
                      Utility.mTextureList.GetTexture2D(markerName),
                      markerName + ".png", "XML/" + markerName + ".xml");

          idx = MainDisplayUnit.FindUnitIcon(gms.Sheet, Utility.GetZoom(), targ.CheckDisplaySmaller(ss));
          gms.ChangeSheetIdx(idx);
          oi = new OverlayItem(System.Guid.NewGuid().ToString(), System.Guid.NewGuid().ToString(), 
                      gms, 0, "t" + markerName);
          AddItem(oi);
          // With the unit at (100, 40) and the target at (160, 80), the differences are (60, 40)
          // and the line is centered at (130, 60).
          float xDiff = targ.DispPos.X - mdu.DispPos.X;
          float yDiff = targ.DispPos.Y - mdu.DispPos.Y;
          gms = new GmMultiSprite(new Vector2(mdu.DispPos.X + xDiff / 2, mdu.DispPos.Y + yDiff / 2), true, 
                      Utility.mTextureList.GetTexture2D(lineName),
                      lineName + ".png", "XML/" + lineName + ".xml");

          idx = MainDisplayUnit.FindUnitIcon(gms.Sheet, Utility.GetZoom(), false);
          gms.ChangeSheetIdx(idx);
          oi = new OverlayItem(System.Guid.NewGuid().ToString(), System.Guid.NewGuid().ToString(),
                      gms, 0, lineName);
          AddItem(oi);
          }//if targ found>
        }//if got mdu>
      }//for each unit>
    }//AssignBattleMarkers>
  
  /// <summary>
  /// Draws the items in list order, each with the list's mOpaqueness.
  /// </summary>
  public void Draw(SpriteBatch aSpriteBatch, NlogStringLog mStringLog)
    {
    foreach (OverlayItem fi in mTheList)
      {
      fi.Draw(aSpriteBatch, mOpaqueness, mStringLog);
      }//foreach item>
    }//Draw>
  #endregion ReadWrite


  #endregion Methods
  }//OverlayList>
}
