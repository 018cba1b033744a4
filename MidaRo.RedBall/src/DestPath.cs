/*
 * Holds a unit's route in two forms: a list of waypoints and a hex-by-hex list derived from them.
 * It also tracks which hex the unit is on through the hex list's CurIdx.
 * BuildHexlistFromDestination drives the main flow: it resolves the goal, fills the waypoint list,
 * expands each consecutive waypoint pair into hexes through the board's path finder in BuildPath,
 * and then marks the current hex. The Fix and Repair methods rebuild or patch the hex list and its
 * current index when they are empty or stale, falling back to a one-hex path at the unit's
 * location. Both lists are compressed before XML serialization and uncompressed after loading, and
 * WriteFile and ReadFile wrap that round trip.
 */
namespace MidaRo.RedBall {

    [System.Serializable]
    public class DestPath {
        /// <summary>
        /// Static, so XmlSerializer does not write it; it holds the full type name as a string.
        /// </summary>
        public static string CLASS_NAME = typeof(DestPath).ToString();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        //Members
        private WaypointList mWaypointList;
        /// <summary>
        /// Expanded hex-by-hex path built from the waypoints. Its CurIdx marks the hex the unit is
        /// on, and -1 means none.
        /// </summary>
        private HexList mHexlist;
        //Class props

        public WaypointList WaypointListValue {
            get { return mWaypointList; }
            set { mWaypointList = value; }
        }
        public HexList HexListValue {
            get { return mHexlist; }
            set { mHexlist = value; }
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Reset makes both lists non-null and
        /// empty before any properties are assigned.
        /// </summary>
        public DestPath() {
            logger.Trace("DestPath(deft):1:");
            Reset();
        }
        public DestPath(WaypointList aWaypointList, HexList aHexlist) {
            logger.Trace("DestPath(args):1:");
            Set(aWaypointList, aHexlist);
        }
        public DestPath(DestPath aItem) {
            logger.Trace("DestPath(item):1:");
            Set(aItem);
        }

        public void Reset() {
            logger.Trace("Reset():1:");
            mWaypointList = new WaypointList();
            mHexlist = new HexList();
        }
        /// <summary>
        /// Builds new list objects through the lists' copy constructors, so this path never shares
        /// a list object with the caller or with another DestPath. ReadFile relies on this to take
        /// over a freshly loaded path.
        /// </summary>
        public void Set(WaypointList aWaypointList, HexList aHexlist) {
            logger.Trace("Set(w,h):1:");
            mWaypointList = new WaypointList(aWaypointList);
            mHexlist = new HexList(aHexlist);
        }
        public void Set(DestPath from) {
            logger.Trace("Set(dp):1:");
            mWaypointList = new WaypointList(from.mWaypointList);
            mHexlist = new HexList(from.mHexlist);
        }
        public override string ToString() {
            return "WaypointList ("+WaypointList.ToStringP(mWaypointList)+"), Hexlist ("+HexList.ToStringP(mHexlist)+")";
        }
        /// <summary>
        /// Null-tolerant wrapper for log messages: it gives the literal text "null" instead of
        /// throwing.
        /// </summary>
        public static string ToStringP(DestPath aValue) {
            if (aValue == null) {
                return "null";
            }
            return aValue.ToString();
        }
        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader) {
            string spc = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, spc);
        }
        public string LogitToString(NLog.LogLevel aLevel, string aIndent, string aHeader) {
            // Returns an empty string when Utility.WithinLoggerLevel says the level is off, so no
            // child text is built. The child lists are indented four extra spaces under the
            // header.
            if (!Utility.WithinLoggerLevel(logger, aLevel)) { return ""; }
            string spc = aIndent;
            System.Text.StringBuilder workBuff = new System.Text.StringBuilder();
            workBuff.Append(spc + aHeader + " DestPath: \r\n");
            workBuff.Append(mWaypointList.LogitToString(aLevel, spc+"    ", "Way:"));
            workBuff.Append(mHexlist.LogitToString(aLevel, spc + "    ", "Hex:"));
            return workBuff.ToString();
        }
        public void LogitL(NLog.LogLevel aLevel, string aIndent, string aHeader) {
            string spc = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, spc);
        }
        /// <summary>
        /// Short form: only the two counts and the waypoint list's final destination, instead of
        /// every item.
        /// </summary>
        public string LogitLToString(NLog.LogLevel aLevel, string aIndent, string aHeader) {
            if (!Utility.WithinLoggerLevel(logger, aLevel)) { return ""; }
            string spc = aIndent;
            System.Text.StringBuilder workBuff = new System.Text.StringBuilder();
            workBuff.Append(spc + aHeader + " DestPath: WayCnt=" + mWaypointList.GetCount() + ", HexCnt=" + mHexlist.GetCount() + "\r\n");
            WaypointItem finalDestination = mWaypointList.GetFinalDestination();
            workBuff.Append(spc + "    Final Dest=" + finalDestination.ToString() + "\r\n");
            return workBuff.ToString();
        }

        /// <summary>
        /// Both lists are changed in place. ToXML compresses before writing and FromXML
        /// uncompresses after reading, so the stored XML holds the compressed form.
        /// </summary>
        public void Compress() {
            mWaypointList.Compress();
            mHexlist.Compress();
        }
        public void Uncompress() {
            try {
                logger.Trace("Uncompress:1:");
                // Null members are replaced by empty lists rather than uncompressed.
                if (mWaypointList == null) {
                    mWaypointList = new WaypointList();
                } else {
                    mWaypointList.Uncompress();
                }
                if (mHexlist == null) {
                    mHexlist = new HexList();
                } else {
                    mHexlist.Uncompress();
                }
            } catch (System.Exception e) {
                // Any failure while uncompressing discards both lists through Reset, leaving an
                // empty path instead of a partly expanded one.
                logger.Error("Uncompress: got ex:" + e + ", resetting");
                Reset();
            }
        }
        public string ToXML() {
            try {
                // Compresses this instance's own lists, not copies, and nothing in this method
                // uncompresses them again, so the object stays compressed after the call.
                mWaypointList.Compress();
                mHexlist.Compress();
                System.Xml.Serialization.XmlSerializer xs
                    = new System.Xml.Serialization.XmlSerializer(typeof(DestPath));
                // StringWriter reports UTF-16 by default, so the XML declaration would name
                // utf-16; this writer makes it declare utf-8 instead.
                using (System.IO.StringWriter vWriter = new DestPath.Utf8StringWriter()) {
                    xs.Serialize(vWriter, this);
                    return vWriter.ToString();
                }
            } catch (System.Exception loadEx) {
                logger.Error("ToXML: Exception '" + loadEx + "'");
                // Errors are logged, then rethrown wrapped in an exception whose message is
                // "ToXML", with the cause as the inner exception.
                throw new System.Exception("ToXML", loadEx);
            }
        }
        public class Utf8StringWriter : System.IO.StringWriter {
            public override System.Text.Encoding Encoding {
                get { return System.Text.Encoding.UTF8; }
            }
        }
        /// <summary>
        /// Does not change this instance. It returns a new DestPath, or null when xml is null or
        /// empty.
        /// </summary>
        public DestPath FromXML(string xml) {
            DestPath ret = null;
            if (xml != null && xml.Length > 0) {
                try {
                    logger.Info("FromXML:1:");
                    System.Xml.Serialization.XmlSerializer oXmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(DestPath));
                    System.Xml.XmlReaderSettings readerSettings = new System.Xml.XmlReaderSettings();
                    // Input that carries a DTD raises an exception instead of being processed, and
                    // with no resolver set no external resources are fetched.
                    readerSettings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml), readerSettings)) {
                        ret = (DestPath)oXmlSerializer.Deserialize(xmlReader);
                    }
                    // Restores the lists from the compressed form that ToXML wrote.
                    ret.WaypointListValue.Uncompress();
                    ret.HexListValue.Uncompress();
                    logger.Info("FromXML:2:");
                } catch (System.Exception loadEx) {
                    logger.Error("FromXML: Got exception '" + loadEx + "'");
                    throw new System.Exception("FromXML", loadEx);
                }
            }
            return ret;
        }
        /// <summary>
        /// Reports success as a bool: any exception from ToXML or from file access is logged and
        /// turned into false.
        /// </summary>
        public bool WriteFile(string fileName) {
            try {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName);
                sw.Write(ToXML());
                sw.Close();
            } catch (System.Exception e) {
                logger.Error("WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }
        public bool ReadFile(string fileName) {
            try {
                System.IO.StreamReader sr = new System.IO.StreamReader(fileName);
                string xmlFile = sr.ReadToEnd();
                sr.Close();
                // An empty file makes FromXML return null, so the Logit call throws and the catch
                // turns that into false. On success, Set copies the loaded lists into this
                // instance.
                DestPath newDp = FromXML(xmlFile);
                newDp.Logit(NLog.LogLevel.Info, "  ", "ReadFile: after FromXML:");
                this.Set(newDp);
            } catch (System.Exception e) {
                logger.Error("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces this path with a route from aCurrent to aFinal. Returns false if the goal can't
        /// be resolved or either list can't be built; when the hex step fails, the hex list is left
        /// empty.
        /// </summary>
        public bool BuildHexlistFromDestination(IntPoint aCurrent,
            WaypointItem aFinal, Hexbrd aHbrd, MainDisplayUnitList aUnitList, string aUnitName, int aMovement) {
            logger.Trace("BuildHexlistFromDestination:1: aCurrent="+IntPoint.ToStringP(aCurrent)+", aFinal="+WaypointItem.ToStringP(aFinal));
            // Already at the goal: no path finding is needed, so both lists are set up for the
            // single location at aCurrent and the method succeeds.
            if (IntPoint.IsEqual(aCurrent,aFinal.ToIntPoint(aUnitList))) {
                logger.Info("BuildHexlistFromDestination: Same location (" + IntPoint.ToStringP(aCurrent) + "), building 1 hex list");
                Create1HexPath(aCurrent, aUnitName, true);
                this.mWaypointList.Create1HexList(aCurrent, aFinal);
                return true;
            }
            IntPoint aFinalResolved = aFinal.ResolveLocation(aUnitList);
            logger.Trace("BuildHexlistFromDestination:1.5: aFinal resolved to " + IntPoint.ToStringP(aFinalResolved));
            // An unresolvable destination stops the build before either list is changed.
            if (aFinalResolved == null) {
                logger.Info("BuildHexlistFromDestination: Can't resolve destination '" + WaypointItem.ToStringP(aFinal) + "'");
                return false;
            }
            // Waypoints must be built first, since BuildHexlistFromWaypoints expands the waypoint
            // list and fails on an empty one.
            if (!BuildWaypointListFromDestination(aCurrent, aFinal, aFinalResolved)) {
                logger.Info("BuildHexlistFromDestination: Failed to generate waypoints to '" + WaypointItem.ToStringP(aFinal) + "'");
                return false;
            }
            if (!BuildHexlistFromWaypoints(aHbrd, aUnitList, aUnitName)) {
                logger.Info("BuildHexlistFromDestination: Failed to generate hexlist to '" + WaypointItem.ToStringP(aFinal) + "'");
                return false;
            }
            // Marks aCurrent as the current hex. If aCurrent is not on the new path, the first hex
            // becomes current instead.
            SetCurrentHexFix(aCurrent, aUnitName);
            TurnsToArrive(aMovement);
            logger.Trace("BuildHexlistFromDestination: returning, " + this.ToString());
            return true;
        }

        public bool BuildWaypointListFromDestination(IntPoint aCurrent,
            WaypointItem aFinal, IntPoint aDestPoint) {
            return mWaypointList.BuildWaypointListFromDestination(aCurrent, aFinal, aDestPoint);
        }
        public bool BuildHexlistFromWaypoints(Hexbrd aHbrd, MainDisplayUnitList aUnitList, string aUnitName) {
            logger.Trace("BuildHexlistFromWaypoints(m):1: unit='"+ aUnitName+"'");
            // Cleared first, so every false return leaves an empty hex list.
            mHexlist.Reset();
            if (mWaypointList == null || mWaypointList.GetCount() < 1) {
                logger.Error("BuildHexlistFromWaypoints(m): No waypoints to build from for unit '" + aUnitName + "'!");
                return false;
            }
            // A single waypoint has no pairs to expand, so the path is just that waypoint's
            // resolved hex, passed Y first, then X.
            if (mWaypointList.GetCount() == 1) {
                WaypointItem si = mWaypointList.GetItem(0);
                IntPoint containCloc = si.ResolveLocation(aUnitList);
                if (containCloc == null) {
                    logger.Error("BuildHexlistFromWaypoints(m): Can't resolve waypoint '" + WaypointItem.ToStringP(si) + "'!");
                    return false;
                }
                mHexlist.AddItem(new HexItem(containCloc.Y, containCloc.X));
                return true;
            }
            // Expands each consecutive pair of waypoints into a hex segment, so N waypoints give
            // N-1 segments. A failed segment clears the whole list, so no partial path survives.
            for (int x = 0; x < mWaypointList.GetCount()-1; x++) {
                WaypointItem si = mWaypointList.GetItem(x);
                WaypointItem ni = mWaypointList.GetItem(x+1);
                HexList nl = BuildPath(si, ni, aHbrd, aUnitList);
                if (nl == null) {
                    logger.Error("BuildHexlistFromWaypoints(m): Can't build path from waypoint '" + WaypointItem.ToStringP(si) + "' to '" + WaypointItem.ToStringP(ni) + "'!");
                    mHexlist.Reset();
                    return false;
                }
                // Every segment after the first drops its first hex, which is the hex the previous
                // segment ended on when CalcPath includes both ends. For example, segments of 4
                // and 3 hexes join into 6.
                if (x != 0) {
                    nl.RemoveAt(0);
                }
                mHexlist.Append(nl);
            }
            mHexlist.Logit(NLog.LogLevel.Trace, "    ", "BuildHexlistFromWaypoints(m): finish success:");
            return true;
        }

        /// <summary>
        /// Takes X then Y but passes Y first, the order the hex list uses, where Y is the R value
        /// and X the C value; FindHex(3,5) therefore looks for R=5, C=3.
        /// </summary>
        public int FindHex(int aX, int aY) {
            return mHexlist.FindHex(aY, aX);
        }
        public HexItem GetHex(int aX, int aY) {
            return mHexlist.GetHex(aY, aX);
        }
        public HexItem GetFirstHex() {
            if (mHexlist == null || mHexlist.GetCount() < 1) { return null; }
            return mHexlist.GetItem(0);
        }
        /// <summary>
        /// When the hex list is empty, a one-hex path at aCurLoc is created first, so the item
        /// comes from a non-empty list instead of null being returned.
        /// </summary>
        public HexItem GetFirstHex(IntPoint aCurLoc, string aName) {
            if (mHexlist == null || mHexlist.GetCount() < 1) {
                Create1HexPath(aCurLoc,aName);
            }
            return mHexlist.GetItem(0);
        }
        public HexItem GetLastHex() {
            if (mHexlist == null || mHexlist.GetCount() < 1) { return null; }
            return mHexlist.GetItem(mHexlist.GetCount() - 1);
        }
        /// <summary>
        /// Returns null both for an empty list and for CurIdx -1, the state SetCurrentHex leaves
        /// after a failed lookup.
        /// </summary>
        public HexItem GetCurrentHex() {
            if (mHexlist == null || mHexlist.GetCount() < 1) { return null; }
            if (mHexlist.CurIdx < 0) { return null; }
            return mHexlist.GetItem(mHexlist.CurIdx);
        }
        /// <summary>
        /// Returns the current hex or, if none is set, picks the first hex and makes it current.
        /// With aCurLoc given, an empty list first gets a one-hex path at that location; with
        /// aCurLoc null and an empty list, the result is null.
        /// </summary>
        public HexItem GetCurrentHexFix(IntPoint aCurLoc, string aName) {
            HexItem ch = GetCurrentHex();
            if (ch != null) { return ch; }
            HexItem nch;
            if (aCurLoc != null) {
                nch = GetFirstHex(aCurLoc, aName);
            } else {
                nch = GetFirstHex();
                if (nch == null) { return null; }
            }
            SetCurrentHex(nch);
            return nch;
        }
        public HexItem GetNextHex() {
            if (mHexlist == null || mHexlist.GetCount() < 1) { return null; }
            if (mHexlist.CurIdx < 0) { return null; }
            int i;
            i = mHexlist.CurIdx + 1;
            // Running past the end gives a sentinel hex at (-999,-999) instead of null, so callers
            // can tell "no next hex" apart from "no list or no current hex", which return null.
            if (i >= mHexlist.GetCount()) { return new HexItem(-999, -999); }
            return mHexlist.GetItem(i);
        }
        public HexItem GetPreviousHex() {
            if (mHexlist == null || mHexlist.GetCount() < 1) { return null; }
            if (mHexlist.CurIdx < 0) { return null; }
            int i;
            i = mHexlist.CurIdx - 1;
            // Same sentinel scheme as GetNextHex, for stepping back before the first hex.
            if (i < 0) { return new HexItem(-999, -999); }
            return mHexlist.GetItem(i);
        }
        public WaypointItem GetFirstWaypoint() {
            if (mWaypointList == null || mWaypointList.GetCount() < 1) { return null; }
            return mWaypointList.GetItem(0);
        }
        public WaypointItem GetLastWaypoint() {
            if (mWaypointList == null || mWaypointList.GetCount() < 1) { return null; }
            return mWaypointList.GetItem(mWaypointList.GetCount() - 1);
        }
        /// <summary>
        /// The value comes from the hex list's GetMoveTime for the given movement, so it reflects
        /// the hex list as it is at the time of the call.
        /// </summary>
        public int TurnsToArrive(int aUnitMovement) {
            return mHexlist.GetMoveTime(aUnitMovement);
        }

        public void ColorCodePath(Hexbrd aHbrd) {
            mHexlist.ColorCodePath(aHbrd);
        }
        /// <summary>
        /// Self-test of copying, lookup and the file round trip. dp2 is a copy of dp1 whose third
        /// hex is changed to (5,5); then dp1 is written to disk and read back into dp2. Returns
        /// false at the first failed check.
        /// </summary>
        public static bool Tester() {
            string fileName = "testdestpath.xml";
            DestPath dp1;
            HexList hl = new HexList();
            WaypointList wl = new WaypointList();
            logger.Info("");
            logger.Info("Tester:1: starting simple test");
            hl.AddItem(new HexItem(1, 1));
            hl.AddItem(new HexItem(2, 2, Hex.PathColor.GREEN));
            hl.AddItem(new HexItem(3, 3, Hex.PathColor.RED));
            wl.AddItem(new WaypointItem(1, 1));
            wl.AddItem(new WaypointItem(3, 3));
            logger.Info("Tester:2:");
            dp1 = new DestPath(wl, hl);
            dp1.Logit(NLog.LogLevel.Info, "", "Tester:dp1 initial setup:");
            DestPath dp2 = new DestPath(dp1);
            dp2.HexListValue.GetItem(2).R = 5;
            dp2.HexListValue.GetItem(2).C = 5;
            dp2.Logit(NLog.LogLevel.Info, "", "Tester:dp2 after copy/change to 5,5:");
            if (dp1.FindHex(2, 2) < 0) {
                logger.Info("Tester: FindHex(2,2) failed, returning false");
                return false;
            }
            // (21,21) was never added, so finding it means lookup is wrong.
            if (dp2.FindHex(21, 21) >= 0) {
                logger.Info("Tester: FindHex(21,21) succeeded, returning false");
                return false;
            }
            if (!dp1.WriteFile(fileName)) {
                logger.Info("Tester: dp1 WriteFile(" + fileName + ") failed, returning false");
                return false;
            }
            if (!dp2.ReadFile(fileName)) {
                logger.Info("Tester: Read " + fileName + " failed, returning false");
                return false;
            }
            logger.Info("Tester: *** Note, Hexlist is supposed to be empty, it would be generated from waypointlist ***");
            dp2.Logit(NLog.LogLevel.Info, "", "Tester: Read " + fileName + ":");
            return true;
        }

        /// <summary>
        /// Second self-test, using a sample board and two units. It replaces the shared
        /// Utility.mWorkingValues with fixed values before anything else is built.
        /// </summary>
        public static bool Tester2() {
            string fileName = "testdestpath.xml";
            logger.Info("Tester2: start");
            Utility.mWorkingValues = new WorkingValues(3, 1, WorkingValues.TurnPhase.START,2,
                WorkingValues.ZoomLevel.Strategic, new Microsoft.Xna.Framework.Vector2(1, 1),
                50, 50, 25, 25, 2, 7, WorkingValues.Weather.CLEAR, new SquadronList(),
                Player.SideColor.WHITE, WorkingValues.AirSuperiority.STRONG, false, 2, Unit.FillBarType.NONE);
            Hexbrd hbrd1;
            Hexbrd.CreateSampleBoard(out hbrd1);
            hbrd1.Logit(NLog.LogLevel.Info,"Tester2:2:");
            MainDisplayUnitList mduL1;
            CreateMduList(out mduL1, hbrd1);
            // Unit 1 is the convoy, whose path CreateMduList built.
            DestPath dp1 = mduL1.GetUnitID(1).DestPathValue;
            if (!dp1.WriteFile(fileName)) {
                logger.Info("Tester2: dp1 WriteFile(" + fileName + ") failed, returning false");
                return false;
            }
            dp1.ColorCodePath(hbrd1);
            hbrd1.Logit(NLog.LogLevel.Info,"Tester2:4: after coloring:");
            logger.Info("Tester2: Finished successfully");
            return true;
        }
        /// <summary>
        /// Builds a two-unit list and gives the convoy a four-waypoint route whose last waypoint is
        /// the armored unit itself, so resolving that point needs the unit list.
        /// </summary>
        public static void CreateMduList(out MainDisplayUnitList mduL,Hexbrd hbrd) {
            logger.Info("CreateMduList:1:");
            MainDisplayUnit id1 = new MainDisplayUnit(Unit.UType.CONVOY, Unit.SType.V_TRUCK, Unit.SType.V_TRUCK,
                new IntPoint(1, 1), new DestPath(), 1, Player.SideColor.YELLOW, "Convoy 1", "Convoy 1", new SquadronList(), new SquadronList(),
                false, false, 1, 0, 30, new Microsoft.Xna.Framework.Vector2(10, 10), new Microsoft.Xna.Framework.Vector2(20, 20), 0, false);
            MainDisplayUnit id2 = new MainDisplayUnit(Unit.UType.COMBAT, Unit.SType.C_ARMOR, Unit.SType.C_ARMOR,
                new IntPoint(0, 4), new DestPath(), 2, Player.SideColor.WHITE, "1st Armored Div", "1 Arm", new SquadronList(), new SquadronList(),
                true, false, 0, 0, 30, new Microsoft.Xna.Framework.Vector2(10, 10), new Microsoft.Xna.Framework.Vector2(20, 20), 0, false);
            mduL = new MainDisplayUnitList();
            mduL.AddItem(id1);
            mduL.AddItem(id2);
            WaypointList wl1 = new WaypointList();
            wl1.AddItem(new WaypointItem(0, 0));
            wl1.AddItem(new WaypointItem(1, 1));
            wl1.AddItem(new WaypointItem(3, 3));
            wl1.AddItem(new WaypointItem(id2));
            HexList hl1 = new HexList();
            DestPath dp1 = new DestPath(wl1, hl1);
            dp1.BuildHexlistFromWaypoints(hbrd,mduL,id1.Name);
            logger.Info("CreateMduList: Convoy will take " + dp1.TurnsToArrive(id1.Movement) + " turns to arrive");
            // Fetches unit 1 back from the list and assigns the path there, so the change lands on
            // the object the list holds.
            id1 = mduL.GetUnitID(1);
            id1.DestPathValue = dp1;
            mduL.Logit(NLog.LogLevel.Info,"  ", "CreateMduList:3: after set destpath:");
        }

        /// <summary>
        /// Ensures a non-null hex list with at least one hex, and returns true on every path.
        /// aCurLoc is dereferenced when the list is empty, so it must not be null then.
        /// </summary>
        public bool FixPath(string aName, IntPoint aCurLoc) {
            if (mHexlist == null) {
                mHexlist = new HexList();
            }
            if (mHexlist.GetCount() < 1) {
                logger.Trace("FixPath: Hexlist empty for Unit '"+aName+"' at loc "+aCurLoc.ToString()+", creating 1 hex path");
                Create1HexPath(aCurLoc, aName, true);
            }
            return true;
        }

        public bool RepairHexlistFromWaypoints(IntPoint aCurLoc,Hexbrd aHexbrd,MainDisplayUnitList aMduL, string aUnitName) {
            if (aCurLoc != null && aCurLoc.X == 10 && aCurLoc.Y == 37) {
                logger.Info("RepairHexlistFromWaypoints: Doing repair check on 79th");
            }

            // An empty hex list is rebuilt from the waypoints if there are any, otherwise set to
            // one hex at aCurLoc. If the build leaves the list empty, GetCurrentHexFix below adds
            // a one-hex path at aCurLoc when it is not null.
            if (mHexlist == null || mHexlist.GetCount() < 1) {
                if (mWaypointList != null && mWaypointList.GetCount() > 0) {
                    BuildHexlistFromWaypoints(aHexbrd, aMduL, aUnitName);
                } else {
                    Create1HexPath(aCurLoc, aUnitName);
                }
            }
            HexItem curHex = GetCurrentHexFix(aCurLoc, aUnitName);
            if (curHex == null) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike RepairHexlistFromWaypoints, an empty list is left empty with CurIdx -1 and counts
        /// as success. Only a non-empty list with no findable current hex gives false.
        /// </summary>
        public bool RepairHexlist(string aUnitName, IntPoint aCurLoc=null) {
            if (mHexlist == null || mHexlist.GetCount() < 1) {
                if (mHexlist != null) {
                    mHexlist.CurIdx = -1;
                }
                return true;
            }
            HexItem curHex = GetCurrentHexFix(aCurLoc, aUnitName);
            if (curHex == null) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when the current hex has the same coordinates as the last hex. It is also true when
        /// no current hex can be found or set, so a unit with no usable path counts as arrived.
        /// </summary>
        public bool AtDestination(string aUnitName, IntPoint aCurLoc = null) {
            HexItem curHex = GetCurrentHexFix(aCurLoc, aUnitName);
            if (curHex == null) {
                logger.Error("AtDestination: Can't find/set current hex, aCurLoc=" + IntPoint.ToStringP(aCurLoc));
                return true;
            }
            HexItem lastHex = GetLastHex();
            if (curHex == null) {
                logger.Error("AtDestination: Can't find last hex, aCurLoc=" + IntPoint.ToStringP(aCurLoc));
                return true;
            }
            if (lastHex.IsCoordinateEqual(curHex)) {
                return true;
            }
            return false;
        }
        public bool IsMoving(string aName,IntPoint aCurLoc=null) {
            return !AtDestination(aName, aCurLoc);
        }

        /// <summary>
        /// Replaces the whole hex list with one hex at aCurLoc, passed Y first, then X. aDontReport
        /// only suppresses the info log.
        /// </summary>
        public void Create1HexPath(IntPoint aCurLoc, string aName, bool aDontReport = false) {
            if (!aDontReport) {
                logger.Info("Create1HexPath: Creating 1 hex path for loc " + aCurLoc.ToString() + " (Name='" + aName + "')");
            }
            mHexlist.Reset();
            HexItem hi1 = new HexItem(aCurLoc.Y, aCurLoc.X);
            mHexlist.AddItem(hi1);
        }

        /// <summary>
        /// Prefers the end of the hex path, falls back to the last waypoint resolved through
        /// aUnitList, and returns null when both lists are empty.
        /// </summary>
        public IntPoint GetLastCoordinate(MainDisplayUnitList aUnitList) {
            if (mHexlist != null && mHexlist.GetCount() > 0) {
                return GetLastHex().ToIntPoint();
            }
            if (mWaypointList != null && mWaypointList.GetCount() > 0) {
                return GetLastWaypoint().ToIntPoint(aUnitList);
            }
            logger.Warn("GetLastCoordinate: Both HexList and WaypointList are empty!");
            return null;
        }
        internal int GetHexCount() {
            if (mHexlist == null) { return 0; }
            return mHexlist.GetCount();
        }
        internal int GetWaypointCount() {
            if (mWaypointList == null) { return 0; }
            return mWaypointList.GetCount();
        }
        public bool SetCurrentHex(HexItem aHex) {
            if (aHex == null) { return false; }
            return SetCurrentHex(aHex.C, aHex.R);
        }
        /// <summary>
        /// CurIdx is set to -1 before the result is checked, so a failed search leaves no current
        /// hex rather than the old one.
        /// </summary>
        public bool SetCurrentHex(int aX, int aY) {
            int n;
            n = mHexlist.FindHex(aY, aX);
            mHexlist.CurIdx = -1;
            if (n < 0) { return false; }
            mHexlist.CurIdx = n;
            return true;
        }
        public void SetCurrentHexFix(IntPoint aCurrentPos, string aName) {
            SetCurrentHexFix(aCurrentPos.X, aCurrentPos.Y,aName);
        }
        /// <summary>
        /// If (aX,aY) is not on the path, the first hex becomes current; if the path is empty, a
        /// one-hex path at (aX,aY) is made instead.
        /// </summary>
        public void SetCurrentHexFix(int aX, int aY, string aName) {
            if (SetCurrentHex(aX, aY)) { return; }
            // At this point, we need to FIX it...
            HexItem hi1 = GetFirstHex();
            if (hi1 != null) {
                SetCurrentHex(hi1);
            } else {
                logger.Error("SetCurrentHexFix: Creating 1 hex list for ("+aX+","+aY+")");
                Create1HexPath(new IntPoint(aX, aY), aName);
            }
        }

        /// <summary>
        /// Resolves both waypoints through aUnitList, then asks the board for a path inside the box
        /// CreateBoundaryBox builds around the two points. An empty result is turned into null, so
        /// callers treat it like a failed search.
        /// </summary>
        private HexList BuildPath(WaypointItem fromLoc, WaypointItem toLoc, Hexbrd aHbrd, MainDisplayUnitList aUnitList) {
            IntPoint slocCon = fromLoc.ToIntPoint(aUnitList);
            if (slocCon == null) {
                logger.Error("BuildPath: Can't resolve location '" + WaypointItem.ToStringP(fromLoc) + "', returning null");
                return null;
            }
            IntPoint dlocCon = toLoc.ToIntPoint(aUnitList);
            if (dlocCon == null) {
                logger.Error("BuildPath: Can't resolve location '" + WaypointItem.ToStringP(toLoc) + "', returning null");
                return null;
            }
            logger.Debug("BuildPath:1: fromLoc=" + slocCon + ", toLoc=" + dlocCon + " (" + toLoc.ToString() + ")");
            Microsoft.Xna.Framework.Rectangle bb1 = aHbrd.CreateBoundaryBox(slocCon.Y, slocCon.X, dlocCon.Y, dlocCon.X);
            HexList testcal = aHbrd.CalcPath(bb1, slocCon.Y, slocCon.X, dlocCon.Y, dlocCon.X);
            if (testcal != null && testcal.GetCount() < 1) {
                testcal = null;
            }
            return testcal;
        }
    }
}
