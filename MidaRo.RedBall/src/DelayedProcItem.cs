using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.RedBall {
  /// <summary>
  /// This supports delayed processing for some events, the most important of which are the animations,
  /// as they require up to a full clock tick to complete.
  /// It can be serialized and deserialized as XML. Note: only some member functions are unit tested.
  /// </summary>
  [Serializable]
  public class DelayedProcItem {
    public enum PROC_TYPE { UPGRADE_DEPOT, DOWN_DEPOT, MOVE_UNIT,
        INVALID
    };
    /// <summary>
    /// The full type name, including namespace.
    /// </summary>
    public static string CLASS_NAME = typeof(DelayedProcItem).ToString();
    private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    private static int nextId = 0;


    // ****** Fields ******

    private int mId;
    private PROC_TYPE mType;
    /// <summary>
    /// Ids are matched against AnimEventList.FindId, and an id counts as finished once it is no
    /// longer found there.
    /// </summary>
    private List<int> mWaitAnimIds;   // If any of these are not Complete, wait another clock tick
    /// <summary>
    /// Set to true once processing is complete, including when the unit is missing or has stopped
    /// moving.
    /// </summary>
    private bool mIsDone;           // To allow waiting for an extra clock tick
    private int mIArg1;             // Integer arg1
    private int mIArg2;             // Integer arg2
    private int mIArg3;             // Integer arg3
    private string mSArg1;          // String arg1
    private string mSArg2;          // String arg2
    private bool mBArg1;            // Boolean arg1
    private DateTime mLastUpdate;   // When last called PerformUpdate


    // ****** Public Properties ******

    public int IdValue {
      get { return mId; }
      set { mId = value; }
    }
    public PROC_TYPE TypeValue {
      get { return mType; }
      set { mType = value; }
    }
    public List<int> WaitAnimIdsValue {
      get { return mWaitAnimIds; }
      set { mWaitAnimIds = value; }
    }
    public bool IsDoneValue {
      get { return mIsDone; }
      set { mIsDone = value; }
    }
    public int IArg1Value {
      get { return mIArg1; }
      set { mIArg1 = value; }
    }
    public int IArg2Value {
      get { return mIArg2; }
      set { mIArg2 = value; }
    }
    public int IArg3Value {
      get { return mIArg3; }
      set { mIArg3 = value; }
    }
    public string SArg1Value {
      get { return mSArg1; }
      set { mSArg1 = value; }
    }
    public string SArg2Value {
      get { return mSArg2; }
      set { mSArg2 = value; }
    }
    public bool BArg1Value {
      get { return mBArg1; }
      set { mBArg1 = value; }
    }
    public DateTime LastUpdateValue {
      get { return mLastUpdate; }
      set { mLastUpdate = value; }
    }


    // ****** Constructors/Set/Reset ******

    /// <summary>
    /// This constructor conforms to _Missing_Elements rule for serialized classes, ie it has
    /// "a public constructor with zero arguments" so it can be serialized. 
    /// </summary>
    public DelayedProcItem() {
      Reset();
    }

    public DelayedProcItem(int aId, PROC_TYPE aType, List<int> aWaitAnimIds, bool aIsDone,
        int aIArg1, int aIArg2, int aIArg3, string aSArg1, string aSArg2, bool aBArg1,
        DateTime aLastUpdate) {

      Set(aId, aType, aWaitAnimIds, aIsDone, aIArg1, aIArg2, aIArg3, aSArg1, aSArg2, aBArg1,
        aLastUpdate);
    }

    public DelayedProcItem(DelayedProcItem aItem) {
      Set(aItem);
    } // End of constructor

    // Set item to initial state
    public void Reset() {
      // The -1 values and "unused" strings mark an unset item, matching the default case of
      // BuildSample.
      mId = -1;
      mType = PROC_TYPE.INVALID;
      mWaitAnimIds = new List<int>();
      mIsDone = false;
      mIArg1 = -1;
      mIArg2 = -1;
      mIArg3 = -1;
      mSArg1 = "unused";
      mSArg2 = "unused";
      mBArg1 = false;
      // This date lies far in the past so the first PerformUpdates call passes the 20 ms throttle
      // at once.
      mLastUpdate = new DateTime(1999, 1, 9, 0, 0, 1);
    }


    // Set our item to given values
    public void Set(int aId, PROC_TYPE aType, List<int> aWaitAnimIds, bool aIsDone, 
        int aIArg1, int aIArg2, int aIArg3, string aSArg1, string aSArg2, bool aBArg1, 
        DateTime aLastUpdate) {

      mId = aId;
      mType = aType;
      // The list is copied so this item never shares its wait list with the caller. A null list
      // throws from the List constructor.
      mWaitAnimIds = new List<int>(aWaitAnimIds);
      mIsDone = aIsDone;
      mIArg1 = aIArg1;
      mIArg2 = aIArg2;
      mIArg3 = aIArg3;
      mSArg1 = aSArg1;
      mSArg2 = aSArg2;
      mBArg1 = aBArg1;
      mLastUpdate = aLastUpdate;
    } // End of Set(...)


    // Set our current DelayedProcItem class to aFrom
    public void Set(DelayedProcItem aFrom) {
      mId = aFrom.mId;
      mType = aFrom.mType;
      // The list is copied here too, so a copy and its source can change their wait ids
      // independently. A null aFrom throws.
      mWaitAnimIds = new List<int>(aFrom.mWaitAnimIds);
      mIsDone = aFrom.mIsDone;
      mIArg1 = aFrom.mIArg1;
      mIArg2 = aFrom.mIArg2;
      mIArg3 = aFrom.mIArg3;
      mSArg1 = aFrom.mSArg1;
      mSArg2 = aFrom.mSArg2;
      mBArg1 = aFrom.mBArg1;
      mLastUpdate = aFrom.mLastUpdate;
    }


    /// <summary>
    /// Find aValue in mWaitAnimIds
    /// </summary>
    /// <param name="aValue"> Value to find </param>
    /// <returns> Index of aValue in mWaitAnimIds, or -1 if not found </returns>
    public int FindWaitAnimIds(int aValue) {
      for (int Index = 0; Index < this.mWaitAnimIds.Count; Index++) {
         // Returns the first matching index when an id is present more than once.
         if (this.mWaitAnimIds[Index] == aValue) {
           return Index;
         }
      }
      return -1;
    } // End of FindWaitAnimIds(int)


    /// <summary>
    /// Return possibly null item data as a string
    /// </summary>
    /// <param name="aValue"> Item to convert to string </param>
    /// <returns> Text describing aValue </returns>
    public static string ToStringP(DelayedProcItem aValue) {
      if (aValue == null) {
        return "null";
      }
      return aValue.ToString();
    }


    /// <summary>
    /// Convert data to string form.
    /// </summary>
    /// <returns>String describing the item</returns>
    public override string ToString() {
      return "mId=" + mId + ", mType=" + mType + ", mWaitAnimIds='" + AnimIdsToString() +
          "', mIsDone=" + mIsDone.ToString() + ", mIArg1=" + mIArg1 + ", mIArg2=" + mIArg2 +
          ", mIArg3=" + mIArg3 + ", mSArg1='" + mSArg1 + "', mSArg2='" + mSArg2 +
          "', mBArg1=" + mBArg1.ToString() + ", mLastUpdate=" + mLastUpdate;
    } // End of ToString()


    // Write our current data using NLog with the given log level, with header aHeader
    public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader) {
      string Info = LogitToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, Info);
    } // End of Logit()


    //Write our current short data using NLog with the given log level, with header aHeader
    public void LogitL(NLog.LogLevel aLevel, string aIndent, string aHeader) {
      string Info = LogitLToString(aLevel, aIndent, aHeader);
      logger.Log(aLevel, Info);
    } // End of LogitL()


    //Convert our current data to a string with StringBuilder on separate lines
    public string LogitToString(NLog.LogLevel aLevel, string aIndent, string aHeader) {
      // Below the active log level the text is not built and an empty string is returned, which
      // Logit still passes to the logger.
      if (!IdLibrary.WithinLoggerLevel(aLevel)) {
        return "";
      }
      StringBuilder SbItem = new StringBuilder();

      SbItem.AppendLine(aIndent + aHeader);
      SbItem.AppendLine(aIndent + "    DelayedProcItem:");
      SbItem.AppendLine(aIndent + "        mId=" + mId + ", mType=" + mType);
      SbItem.AppendLine(aIndent + "        mWaitAnimIds='" + AnimIdsToString() + "'");
      SbItem.AppendLine(aIndent + "        mIsDone=" + mIsDone.ToString() + ", mIArg1=" +
          mIArg1 + ", mIArg2=" + mIArg2);
      SbItem.AppendLine(aIndent + "        mIArg3=" + mIArg3 + ", mSArg1='" + mSArg1 + 
          "', mSArg2='" + mSArg2 + "'");
      SbItem.AppendLine(aIndent + "        mBArg1=" + mBArg1.ToString() + ", mLastUpdate=" +
          mLastUpdate);
      SbItem.Append(   aIndent + "    End of DelayedProcItem");
      return SbItem.ToString();
    } // End of LogitToString()


    /// <summary>
    /// Private helper functions
    /// </summary>
    private string AnimIdsToString() {
      StringBuilder SbItem = new StringBuilder();

      if (this.mWaitAnimIds == null) {
        return "null";
      }
      // An empty list prints as "empty" and a null list as "null", so the two cases can be told
      // apart in logs.
      if (this.mWaitAnimIds.Count < 1) {
        return "empty";
      }
      foreach(int x in this.mWaitAnimIds) {
        if (SbItem.Length == 0) {
          SbItem.Append(x);
        } else {
          SbItem.Append(", " + x);
        }
      }
      return SbItem.ToString();
    }


    //Convert our current id and type to a short string with StringBuilder
    public string LogitLToString(NLog.LogLevel aLevel, string aIndent, string aHeader) {
      if (!IdLibrary.WithinLoggerLevel(aLevel)) {
        return "";
      }
      StringBuilder SbItem = new StringBuilder();

      SbItem.AppendLine(aIndent + aHeader);
      SbItem.AppendLine(aIndent + "    DelayedProcItem:");
      SbItem.AppendLine(aIndent + "        mId=" + mId + ", mType=" + mType);
      SbItem.Append(   aIndent + "    End of DelayedProcItem");
      return SbItem.ToString();
    } // End of LogitLToString()


    #region Read/Write serialization support

    /// <summary>
    /// Convert current data to XML. This does not need to be modified when the class is modified.
    /// </summary>
    /// <returns>XML string representing the current data</returns>
    public string ToXML() {
      try {
        System.Xml.Serialization.XmlSerializer ser;
        // XmlSerializer writes only the public read/write properties, so a new field is saved only
        // if it gets a matching property.
        ser = new System.Xml.Serialization.XmlSerializer(typeof(DelayedProcItem));
        using (StringWriter writer = new IdLibrary.Utf8StringWriter()) {
          ser.Serialize(writer, this);
          return writer.ToString();
        }
      } catch (System.Exception ex) {
        logger.Error("ToXML: Exception '" + ex + "'");
        throw new Exception("ToXML", ex);
      }
    } // End of ToXML()


    /// <summary>
    /// Convert back into a DelayedProcItem from XML
    /// </summary>
    /// <param name="xml">Previously generated XML string to convert back into instance</param>
    /// <returns>Converted data, or null if data was null</returns>
    public DelayedProcItem FromXML(string xml) {
      DelayedProcItem result = null;
      if (xml != null && xml.Length > 0) {
        try {
          XmlSerializer ser = new XmlSerializer(typeof(DelayedProcItem));
          // On success this returns a new object and never changes the instance it is called on.
          result = (DelayedProcItem)ser.Deserialize(new StringReader(xml));
        } catch (System.Exception ex) {
          logger.Error("FromXML: Got exception '" + ex + "'");
          throw new Exception("FromXML", ex);
        }
      }
      return result;
    } // End of FromXML(xml)


    /// <summary>
    /// Write XML data to aFileName
    /// </summary>
    /// <param name="fileName"> Name to write to </param>
    /// <returns> True on success, false on failure </returns>
    public bool WriteFile(string fileName) {
      try {
        StreamWriter Writer = new StreamWriter(fileName);
        Writer.Write(this.ToXML());
        Writer.Close();
      } catch (System.Exception ex) {
        logger.Info("WriteFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    } // End of WriteFile(aFileName)


    /// <summary>
    /// Update our current data from the given file
    /// </summary>
    /// <param name="fileName"> File name to update with </param>
    /// <returns> true on success, false on failure </returns>
    public bool ReadFile(string fileName) {
      try {
        StreamReader Reader = new StreamReader(fileName);
        string XmlInfo = Reader.ReadToEnd();
        Reader.Close();
        // FromXML returns a new instance rather than filling this one, so its values are copied in
        // with Set. An empty file yields null, Set then throws, and the catch turns that into
        // false.
        DelayedProcItem Fi = this.FromXML(XmlInfo);
        this.Set(Fi);
      } catch (System.Exception ex) {
        logger.Info("ReadFile: Got exception '" + ex + "'");
        return false;
      }
      return true;
    } // End of ReadFile(fileName)
    #endregion // End of Read/Write serialization support


    #region Testing
    /// <summary>
    /// Run unit testing to validate the functionality
    /// </summary>
    /// <returns></returns>
    public static bool Tester() {
      string fileName = "testDelayedProc.xml";

      logger.Info("");
      logger.Info("Tester:1:");
      DelayedProcItem fi, fi2, fi3;
      try {
        fi = new DelayedProcItem();
        fi2 = DelayedProcItem.BuildSample(1);
        // The copy gets its own id so fi2 and fi3 can be told apart in the log, and changing fi3
        // does not alter fi2.
        fi3 = new DelayedProcItem(fi2);
        fi3.IdValue = 2;
      } catch (System.Exception ex) {
        logger.Error("Tester: Constructor test got ex: " + ex);
        return false;
      }

      try {
        logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi2) + "]");
        logger.Info("");
        fi2.Logit(NLog.LogLevel.Info, "",
                "Tester: Logit without indent:");
        fi3.LogitL(NLog.LogLevel.Info, "   ",
            "Tester: LogitL with indent:");
      } catch (System.Exception ex) {
        logger.Error("Tester: Logit test got ex: " + ex);
        return false;
      }

      try {
        // ** Write/Read tests **
        logger.Info("");
        if (!fi2.WriteFile(fileName)) {
          logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
          return false;
        }
        // This is a round trip: fi2 is written, then read back into the default item fi.
        if (!fi.ReadFile(fileName)) {
          logger.Info("Tester: Read " + fileName + " failed, returning false");
          return false;
        }
        fi.Logit(NLog.LogLevel.Info, "", "Tester: Read " + fileName + ":");
      } catch (System.Exception ex) {
        logger.Error("Tester: Read/Write test got ex: " + ex);
        return false;
      }

      logger.Info("Tester: tests completed successfully");
      return true;
    } // End of Tester()


    // Build item with test values
    public static DelayedProcItem BuildSample(int aValue) {
      logger.Info("BuildSample: aValue='" + aValue + "'");
      PROC_TYPE aType;
      List<int> aWaitAnimIds;
      bool aIsDone;
      int aIArg1, aIArg2, aIArg3;
      string aSArg1, aSArg2;
      bool aBArg1;
      DateTime aLastUpdate;
      DelayedProcItem result;

      if (aValue == 1) {
        int aId = 1;
        aType = PROC_TYPE.UPGRADE_DEPOT;
        aWaitAnimIds = new List<int>();
        aIsDone = true;
        aIArg1 = 1;
        aIArg2 = 1;
        aIArg3 = 1;
        aSArg1 = "aaa";
        aSArg2 = "aaa";
        aBArg1 = true;
        aLastUpdate = new DateTime(2001,1,3,0,0,1);
        result = new DelayedProcItem(aId, aType, aWaitAnimIds, aIsDone, aIArg1, aIArg2, aIArg3, 
            aSArg1, aSArg2, aBArg1, aLastUpdate);

      } else if (aValue == 2) {
        int aId = 2;
        aType = PROC_TYPE.INVALID;
        aWaitAnimIds = new List<int>();
        aIsDone = false;
        aIArg1 = 2;
        aIArg2 = 2;
        aIArg3 = 2;
        aSArg1 = "bbb";
        aSArg2 = "bbb";
        aBArg1 = false;
        aLastUpdate = new DateTime(2002, 1, 3, 0, 0, 1);
        result = new DelayedProcItem(aId, aType, aWaitAnimIds, aIsDone, aIArg1, aIArg2, aIArg3, 
            aSArg1, aSArg2, aBArg1, aLastUpdate);

      } else if (aValue == 3) {
        int aId = 3;
        aType = PROC_TYPE.INVALID;
        aWaitAnimIds = new List<int>();
        aIsDone = false;
        aIArg1 = 3;
        aIArg2 = 3;
        aIArg3 = 3;
        aSArg1 = "ccc";
        aSArg2 = "ccc";
        aBArg1 = false;
        aLastUpdate = new DateTime(2003, 1, 3, 0, 0, 1);
        result = new DelayedProcItem(aId, aType, aWaitAnimIds, aIsDone, aIArg1, aIArg2, aIArg3, 
            aSArg1, aSArg2, aBArg1, aLastUpdate);

      } else {
         result = new DelayedProcItem(-1, PROC_TYPE.INVALID, new List<int>(), false, 
             -1, -1, -1, "unused", "unused", false, new DateTime(1999, 1, 9, 0, 0, 1));
      }
      return result;
    } // End of BuildSample(aValue)


    // Update item with test values
    public bool UpdateSample() {

      logger.Info("UpdateSample:1: mId = 2");
      this.mId = 2;
      return true;
    } // End of UpdateSample()
    #endregion // End of Testing


    /// <summary>
    /// Get next available id value
    /// </summary>
    /// <returns></returns>
    public static int GetNextId() {
      // The counter is incremented before returning, so the first id is 1. Ids loaded from XML or
      // set through IdValue do not advance it.
      nextId++;
      return nextId;
    } // End of GetNextId()


    /// <summary>
    /// Perform the current operation, which may be multiple times
    /// </summary>
    public void PerformUpdates(GameTime gameTime, AnimEventList aAel) {

      // The throttle uses wall-clock time, not gameTime, so at most one step runs every 20 ms
      // regardless of game speed. The reset value of mLastUpdate lies far in the past, so a new
      // item runs on its first call.
      TimeSpan timeSpan = DateTime.Now - this.mLastUpdate;
      int baseRateMin = 20;       // Min update rate in milliseconds
      if (timeSpan.TotalMilliseconds >= baseRateMin) {
        this.mLastUpdate = DateTime.Now;

        switch (this.mType) {
          case PROC_TYPE.UPGRADE_DEPOT:
            this.UpgradeDepot(aAel);
            break;

          case PROC_TYPE.DOWN_DEPOT:
            this.DowngradeDepot(aAel);
            break;

          case PROC_TYPE.MOVE_UNIT:
            this.MoveUnit(aAel);
            break;

          // INVALID and any unlisted type do nothing here and leave mIsDone unchanged.
          default:
            break;
        }
      }
    } // End of PerformUpdates(gameTime, aAel)

    //***** Helper functions for processing by type *****

    private void UpgradeDepot(AnimEventList aAel) {
      Unit.SType origType, newType;

      // Wait for all animations to complete
      foreach (int id in mWaitAnimIds) {
        // An id still found in the list means its animation is running, so the whole update is
        // deferred to a later tick. Nothing below runs until every id is gone.
        if (aAel.FindId(id) >= 0) {
          return;           // Wait
        }
      }

      // The ids are cleared only after all have finished, so later ticks skip the wait scan.
      mWaitAnimIds.Clear();

      // Complete processing by restoring Convoy Depot
      int unitId = this.mIArg1;
      this.Logit(NLog.LogLevel.Info, "", "UpgradeDepot:");
      MainDisplayUnit cdUnit = Utility.mMduList.GetUnitID(unitId);
      // A missing unit marks the item done so it is dropped instead of retried on every tick.
      if (cdUnit == null) {
        logger.Error("UpgradeDepot: Can't find UnitID " + unitId + ", discarding");
        mIsDone = true; 
        return;
      }

      origType = cdUnit.SubType;
      newType = cdUnit.MaxSubType;
      logger.Info("UpgradeDepot:2: unit '" + cdUnit.Name + "' goes from " + origType + " to " +
          newType);
      // The sprite is regenerated after SubType changes so the map shows the new depot type.
      cdUnit.SubType = newType;
      cdUnit.GenerateSpriteForUnit(null);
      Utility.mClickSound.Play();

      mIsDone = true;
    } // End of UpgradeDepot(aAel)


    //***** Helper functions for processing by type *****

    private void DowngradeDepot(AnimEventList aAel) {
      Unit.SType origType, newType;

      // Wait for all animations to complete
      foreach (int id in mWaitAnimIds) {
        if (aAel.FindId(id) >= 0) {
          return;           // Wait
        }
      }

      mWaitAnimIds.Clear();

      // Complete processing by downgrading Depot
      this.Logit(NLog.LogLevel.Info, "", "DowngradeDepot:");
      int unitId = this.mIArg1;
      MainDisplayUnit cdUnit = Utility.mMduList.GetUnitID(unitId);
      if (cdUnit == null) {
        logger.Error("DowngradeDepot: Can't find UnitID " + unitId + ", discarding");
        mIsDone = true; 
        return;
      }

      origType = cdUnit.SubType;
      newType = Unit.SType.D_DEPOT;
      logger.Info("DowngradeDepot:2: unit '" + cdUnit.Name + "' goes from " + origType + 
          " to " + newType);
      cdUnit.SubType = newType;
      cdUnit.GenerateSpriteForUnit(null);
      Utility.mClickSound.Play();

      mIsDone = true;
    } // End of DowngradeDepot(aAel)


    // ** Helper to perform unit movement
    private void MoveUnit(AnimEventList aAel) {

      // Wait for all animations to complete
      foreach (int id in mWaitAnimIds) {
        if (aAel.FindId(id) >= 0) {
          return;           // Wait
        }
      }

      mWaitAnimIds.Clear();

      // Complete processing by moving unit
      int unitId = this.mIArg1;
      MainDisplayUnit currentUnit = Utility.mMduList.GetUnitID(unitId);
      if (currentUnit == null) {
        logger.Error("MoveUnit: Can't find UnitID " + unitId + ", discarding");
        mIsDone = true; 
        return;
      }

      if (!currentUnit.IsMoving()) {
        logger.Info("MoveUnit: UnitID " + unitId + "(" + currentUnit.Name + 
            ") finished moving");
        this.mIsDone = true;
        return;
      }
      // A tick that takes this branch does not step the unit. Stepping happens only when
      // UpdateSpeedAngle returns false.
      if (currentUnit.UpdateSpeedAngle()) {
        bool destSjPresent;
        if (currentUnit.MoveArrived(out destSjPresent)) {
          // Even after removal from the list, the sprite is still moved below and the IsMoving
          // check still decides mIsDone.
          Utility.mMduList.RemoveId(unitId);
        } else {
          if (currentUnit.Type == Unit.UType.CONVOY) {
            // The chance is halved here for the roll, but the value passed on is chance * 3. A
            // GetAccidentChance of 40 rolls against 20 and passes 60 to DoConvoyAccident.
            int chance = currentUnit.GetAccidentChance() / 2;     // 0 - 25 value
            // A present destination SJ forces the accident whatever the roll, and this is only
            // reached in a tick where UpdateSpeedAngle returned true and the unit has not arrived.
            if(Utility.random.Next(100) < chance || destSjPresent) {
              // Cut chance in half, and always have an accident if destination SJ is present
              DoConvoyAccident(currentUnit, aAel, chance * 3);
            }
          }
        }
      } else {

        // Take a small step toward the destination
        Vector2 newPos = currentUnit.DispPos + currentUnit.Speed;
        currentUnit.DispPos = newPos;
      }

      // Update map for new values
      currentUnit.SpriteValue.MoveSprite(currentUnit.DispPos);

      // The item finishes as soon as the unit stops, rather than waiting for another tick to see
      // it.
      if (!currentUnit.IsMoving()) {
        mIsDone = true;
      }
    } // End of MoveUnit(aAel)


    // Chance is 1 to 50
    private void DoConvoyAccident(MainDisplayUnit currentUnit, AnimEventList aAel, int chance) {

      // Reduce Movement by amount on accident
      int oneFourth = chance / 4;
      if (oneFourth < 2) { oneFourth = 2; }
      if (currentUnit.Movement > oneFourth) {
        currentUnit.Movement -= oneFourth;         // Lose about a day's movement
      } else {
        currentUnit.Movement = 0;
      }
      // The can-move flag is refreshed after Movement changes so it reflects the reduced value.
      currentUnit.SetCanMoveFlag();

      // Damage cargo
      int totalItem = currentUnit.CargoList.GetTotalItemCount();
      // Example: chance=60 and 100 items gives lossMax = 2 + 30 + 2 = 34. Capping at totalItem - 1
      // always leaves at least one item, and for 0 or 1 items the cap goes to -1 or 0 and the
      // floor below lifts it back to 0.
      int lossMax = 2 + (chance / 2) + totalItem / 50;
      if (lossMax > (totalItem - 1)) { lossMax = totalItem - 1; }
      if (lossMax < 0) { lossMax = 0; }
      // Random.Next(lossMax) returns 0 to lossMax - 1, so cargoLoss is always below lossMax and is
      // 0 when lossMax is 0. The floor at 0 matters because Next throws on a negative bound.
      int cargoLoss = Utility.random.Next(lossMax);
      logger.Info("DoConvoyAccident: chance=" + chance + ", TotalItem=" + 
          currentUnit.CargoList.GetTotalItemCount() + ", lossMax=" + lossMax + 
          ", cargoLoss=" + cargoLoss);

      // Split cargoLoss number into destroyed and lost
      int damagedTrucks = 0;
      int lostTrucks = 0;
      if (cargoLoss > 0) {
        // An odd loss gives the extra one to lostTrucks, e.g. cargoLoss 7 gives 3 damaged and 4
        // lost. Only damaged trucks add maintenance jobs.
        damagedTrucks = cargoLoss / 2;                // Piles of parts
        lostTrucks = cargoLoss - damagedTrucks;       // Not enough flatbeds if truck not empty
        currentUnit.LoseRandomCargo(cargoLoss);
        logger.Info("DoConvoyAccident: Convoy '" + currentUnit.Name + "' accident(chance=" +
            chance + "), lose " + cargoLoss + " cargo," + damagedTrucks + " dmg trk," +
            lostTrucks + " trk dest, " + oneFourth + " movement. Movement=" + 
            currentUnit.Movement);
        Utility.mWorkingValues.TrucksMaint += damagedTrucks;       // Maintenance jobs for damage
      }

      // Create battle report entry
      BattleSummaryItem newBsi = new BattleSummaryItem(currentUnit.Name, "accident", 1, 
          lostTrucks, cargoLoss, false, false, damagedTrucks, 0, false, false, false);
      Utility.mBattleSummaryList.AddUpdate(newBsi);

      // Create accident animation
      AnimEventItem animEventItem = new AnimEventItem(AnimEventItem.AnimType.BLINK_UNIT,
          300, 5, null);
      animEventItem.LoadUnit("accidentstrip", currentUnit);
      aAel.AddItem(animEventItem);
      // Adding the blink id makes the next MoveUnit call wait until the accident animation leaves
      // the list before the convoy moves again.
      mWaitAnimIds.Add(animEventItem.IdValue);
      Utility.mErrorSound.Play();
    } // End of DoConvoyAccident()
  } // End of class DelayedProcItem
} // End of namespace
