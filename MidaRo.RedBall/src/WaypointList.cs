using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using NLog;

using Microsoft.Xna.Framework;

namespace MidaRo.RedBall
{
    // this used to be the main object we used to navigate around the world map.    2011/02/21
    // call it a WaypointList
    [Serializable]
    public class WaypointList
    {
        /// <summary>
        /// Used as the prefix in exception messages thrown by ToXML.
        /// </summary>
        public static string CLASS_NAME = "WaypointList";
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private List<WaypointItem> mWayList;    // using WaypointItem, so we can use a common object between DiagramViewer and RedBall.   2011/02/23
        /// <summary>
        /// -1 means no current item; Reset and NextDest set it to that value.
        /// </summary>
        private int mCurIdx;
        /// <summary>
        /// The getter hands out the live list, so changes through it affect this object directly.
        /// </summary>
        public List<WaypointItem> WayList
        {
            get 
            {
                logger.Trace("WayList Property(get):");
                return mWayList;
            }
            set 
            { 
                mWayList = value;
                if (mWayList != null)
                {
                    logger.Trace("WayList Property(set): Cnt=" + mWayList.Count);
                }
                else
                {
                    logger.Trace("WayList Property(set): new value is null");
                }
            }
        }
        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }


        public WaypointList()
        {
            logger.Trace("WaypointList(deft):1:");
            Reset();
        }

        /// <summary>
        /// Deep copy through Set; a null argument throws.
        /// </summary>
        public WaypointList(WaypointList aList)
        {
            logger.Trace("WaypointList(list):1:");
            Set(aList);
        }

        public WaypointList(WaypointItem aLoc)
        {
            logger.Trace("WaypointList(item):1:");
            Reset();
            mWayList.Add(aLoc);
        }

        public void Reset()
        {
            mWayList = new List<WaypointItem>();
            mCurIdx = -1;
        }

        public void Set(WaypointList from)
        {
            int c;
            WaypointItem locCurItem;

            logger.Trace("Set(list):1:");

            // Replaces the list with deep copies of each item, so later edits to this list's items
            // do not reach the source. A null from throws here.
            mWayList = new List<WaypointItem>();
            for (c = 0; c < from.mWayList.Count; c++)
            {
                locCurItem = new WaypointItem(from.mWayList[c]);
                mWayList.Add(locCurItem);
            }
            mCurIdx = from.mCurIdx;
        }

        public void AddItem(WaypointItem item)
        {
            mWayList.Add(item);
        }

        public int GetCount()
        {
            return mWayList.Count;
        }

        public WaypointItem GetItem(int idx)
        {
            WaypointItem locItem;

            // Only the upper bound is checked; a negative index throws from the list indexer
            // instead of returning null.
            if (idx >= mWayList.Count)
                return null;

            locItem = mWayList[idx];
            return locItem;
        }

        // if aIdx out of range, return false...
        public bool RemoveAt(int aIdx)
        {
            if ((aIdx < 0) || (aIdx >= mWayList.Count))
            {
                return false;
            }
            mWayList.RemoveAt(aIdx);
            return true;
        }

        // find aWaypoint in the list
        // return the index, -1 if not found
        public int FindWaypoint(WaypointItem aWaypoint)
        {
            int c;
            WaypointItem locCurItem;

            for (c = 0; c < mWayList.Count; c++)
            {
                locCurItem = mWayList[c];
                // Matching uses WaypointItem.EqualTo rather than reference equality, so a freshly
                // built item with the same values is found.
                if (locCurItem.EqualTo(aWaypoint))
                {
                    return c;
                }
            }
            return -1;
        }

        public WaypointItem GetWaypoint(Vector2 aWaypoint)
        {
            int c;
            WaypointItem locCurItem;

            for (c = 0; c < mWayList.Count; c++)
            {
                locCurItem = mWayList[c];
                if (locCurItem.EqualTo(aWaypoint))
                {
                    return locCurItem;
                }
            }
            return null;
        }

        public override string ToString()
        {
            string result = "WaypointList. CurIdx=" + mCurIdx + ", item count=" + mWayList.Count() + "\r\n";

            for (int c = 0; c < mWayList.Count(); c++)
            {
                result += "[" + c + "]:" + mWayList[c].ToString() + "\r\n";
            }
            result += "End of WaypointList";
            return result;
        }

        // if the list isn't setup, then just return "null"
        public static string ToStringP(WaypointList aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }

        // spit the list out to the log with a simple indent
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            string locLog = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, locLog);
        }
        // just like the 2-string version of ToString, just takes a log level
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            StringBuilder locSb = new StringBuilder();
            int c;

            // if we are not logging this level, then just return...
            if (!Utility.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            if (mWayList == null)
            {
                return aIndent + aHeader + " WaypointList. CurIdx=" + mCurIdx + ", mWayList=null\r\n";
            }
            string colon = "";
            // The trailing colon appears only when item lines follow.
            if (mWayList.Count() > 0) colon = ":";
            locSb.Append(aIndent + aHeader + " WaypointList. CurIdx=" + mCurIdx + ", item count=" + mWayList.Count() + colon + "\r\n");
            if (mWayList.Count() < 1)
            {
                return locSb.ToString();
            }
            for (c = 0; c < mWayList.Count(); c++)
            {
                locSb.Append(mWayList[c].LogitToString(aLevel, aIndent + "    ", "[" + c + "]:"));
            }
            locSb.Append(aIndent + "End of list\r\n");
            return locSb.ToString();
        }

        // just logs this (calls LogitToString)
        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            string locLog = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, locLog);
        }

        /// <summary>
        /// Instance method that ignores this object and returns a new list; null or empty xml gives
        /// null rather than an exception.
        /// </summary>
        public WaypointList FromXML(string xml)
        {
            WaypointList result = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer mySerializer = new XmlSerializer(typeof(WaypointList));
                    StringReader reader = new StringReader(xml);
                    result = (WaypointList)mySerializer.Deserialize(reader);
                    // Items are compressed before writing in WriteFile, so they must be
                    // uncompressed after loading to get back the working form.
                    result.Uncompress();
                }
                catch (Exception e)
                {
                    logger.Error("WaypointList.FromXML: Got exception '" + e + "'");
                    throw new Exception("WaypointList_FromXML", e);
                }
            }
            return result;
        }

        public string ToXML()
        {
            try
            {
                System.IO.MemoryStream ms = new MemoryStream();
                XmlSerializer aXmlWrite = new XmlSerializer(typeof(WaypointList));
                XmlTextWriter wrt = new XmlTextWriter(ms, new System.Text.UTF8Encoding(false));
                wrt.Formatting = Formatting.Indented;
                wrt.Indentation = 2;
                aXmlWrite.Serialize(wrt, this);
                // The writer emits no byte order mark, so FromXML can read the string back.
                return UTF8ByteArrayToString(((System.IO.MemoryStream)wrt.BaseStream).ToArray());
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                throw new System.Exception(CLASS_NAME + ".ToXML", e);
            }
        }

        private static string UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        // compress...
        public void Compress()
        {
            int c;

            for (c = 0; c < mWayList.Count; c++)
            {
                mWayList[c].Compress();
            }
        }

        // uncompress..
        public void Uncompress()
        {
            int c;

            for (c = 0; c < mWayList.Count; c++)
            {
                mWayList[c].Uncompress();
            }
        }

        // write out this waypoint list to a file
        // do not try to name it.
        // if it fails, just return false
        public bool WriteFile(string fileName)
        {
            string buffer;
            try
            {
                int c;
                // not using 'using' because we want to try it on any exception and just return false...
                StreamWriter w = new StreamWriter(fileName);
                // Compresses items in place before serializing, so after a write this list holds
                // compressed items until Uncompress is called.
                for (c = 0; c < mWayList.Count; c++)
                {
                    mWayList[c].Compress();
                }
                buffer = ToXML();
                w.Write(buffer);
                w.Close();
            }
            catch (Exception e)
            {
                logger.Error("WriteFile: Got exception '" + e + "'");
                return false;
            }

            return true;
        }

        // read file to end, then convert to string and set working list to it...
        public bool ReadFile(string fileName)
        {
            string buffer;
            try
            {
                // not using 'using' because we want to try it on any exception and just return false...
                StreamReader r = new StreamReader(fileName);
                buffer = r.ReadToEnd();
                r.Close();
                // FromXML returns null for empty text, and Set then throws; the catch turns that
                // into a false return, leaving the list unchanged.
                Set(FromXML(buffer));
            }
            catch (Exception e)
            {
                logger.Error("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }


        // create a 1-hex list that takes us from here to the destination
        public void Create1HexList(IntPoint aCurrent, WaypointItem aFinal)
        {
            // Two-entry route: the current spot first, then the given destination object itself.
            Reset();
            mWayList.Add(new WaypointItem(aCurrent));
            mWayList.Add(new WaypointItem(aFinal));
        }

        // build a list from the current position to aDestPos (a world-based with tile-offsets pos...)
        // aDestPos should have already been checked for MaxMovement and AfterOnWall
        // use aDestPoint to determine direction...
        public bool BuildWaypointListFromDestination(IntPoint aCurPos, WaypointItem aDestPos, IntPoint aDestPoint)
        {
            int c;

            logger.Trace("BuildWaypointListFromDestination:1: aCurPos=" + aCurPos.ToString() + ", aDestPos=" + aDestPos.ToString() + ", aDestPoint=" + aDestPoint);
            Reset();
            // The list always starts with the current position, so GetCurrentDestination returns
            // it until NextDest is called.
            mWayList.Add(new WaypointItem(aCurPos.X, aCurPos.Y));

            Vector2 locDest = aDestPoint.ToVector2();     // where we are expected to end up...
            Vector2 curPos = aCurPos.ToVector2();
            Vector2 delta = (locDest - curPos);
            float locDist = Vector2.Distance(curPos, locDest);
            // Step length cap is a fraction of HexList.MAX_HEX scaled by ten, truncated to int. If
            // MAX_HEX were 10, locMax would be (int)(66.0) = 66.
            int locMax = (int)(HexList.MAX_HEX * 10 * 0.66);
            // One more step than whole caps fit, so no step exceeds locMax; a distance of 150 with
            // locMax 66 gives 3 steps of 50 each. A zero distance still gives 1 step.
            int locSteps = (int)(locDist / locMax) + 1;
            // When aDestPoint equals aCurPos, delta is zero and Normalize yields NaN components,
            // but with one step the loop below never runs, so locMove is unused.
            Vector2 locMove = Vector2.Normalize(delta) * (locDist / locSteps);
            // go the exact distance I want to go.
            for (c = 0; c < locSteps - 1; c++)
            {
                curPos += locMove;
                // Coordinates are truncated toward zero, so intermediate points can drift up to
                // one unit short of the exact line.
                WaypointItem locNext = new WaypointItem((int)curPos.X, (int)curPos.Y); // each step is one move further along the way...
                mWayList.Add(locNext);
            }
            // The final entry is the caller's object, not a copy, and may differ from aDestPoint,
            // which is used only for direction and distance.
            mWayList.Add(aDestPos);
            return true;
        }

        public WaypointItem GetCurWaypointItem()
        {
            // Checks both bounds so a CurIdx of -1 after Reset or NextDest gives null instead of
            // throwing.
            if ((mCurIdx < 0) || (mCurIdx >= mWayList.Count))
            {
                return null;
            }
            return GetItem(mCurIdx);
        }

        // make sure we can't get the XAML stuff to find our bugs...
        public static bool Tester()
        {
            // Writes to the working directory and leaves the file there after the test.
            String fileName = "testway.xml";
            WaypointList aList = new WaypointList();
            HexList aHexList = new HexList();
            WaypointItem aLoc;
            int idx;

            aHexList.AddItem(new HexItem(1, 1));
            aHexList.AddItem(new HexItem(2, 2));

            logger.Info("");

            aLoc = new WaypointItem(2, 2);
            logger.Info("Tester: a1='" + aLoc.ToString() + "'");

            WaypointItem aLoc2 = new WaypointItem(aLoc);
            aLoc2.SetDest(3, 3);
            aLoc2.Logit(LogLevel.Info, "", "Tester:a2:");

            WaypointItem aLoc3 = new WaypointItem(4, 4);
            WaypointList al = new WaypointList();
            al.AddItem(aLoc);

            logger.Info("Tester:4: 1 item list='" + al.ToString() + "'");
            // Copies al, so later additions to aList leave al with one item until it is reloaded
            // from the file.
            aList = new WaypointList(al);
            aList.AddItem(aLoc2);
            aList.AddItem(aLoc3);
            aList.Logit(LogLevel.Info, "", "Tester:5:");

            // remove 2,2...
            idx = aList.FindWaypoint(new WaypointItem(2, 2));
            if (idx < 0)
            {
                logger.Info("Tester: FindWaypoint(2,2) failed, returning false");
                return false;
            }

            if (aList.FindWaypoint(new WaypointItem(21, 21)) >= 0)
            {
                logger.Info("Tester: FindWaypoint(2,2) succeeded, returning false");
                return false;
            }

            if (!aList.RemoveAt(idx))
            {
                logger.Error("Tester: al2.RemoveAt(" + idx + ") failed, returning false");
                return false;
            }

            aList.LogitL(LogLevel.Info, "", "Tester:6: After remove, al2:");

            if (!aList.WriteFile(fileName))
            {
                logger.Error("Tester: al2 WriteFile(" + fileName + ") failed, returning false");
                return false;
            }

            // Reading into al overwrites its single item with the two items saved from aList.
            if(!al.ReadFile(fileName))
            {
                logger.Error("Tester: Read " + fileName + " failed, returning false");
                return false;
            }
           al.Logit(LogLevel.Info, "", "Tester: Read " + fileName +":");

            return true;
        }

        // *****************
        public WaypointItem GetCurrentDestination()
        {
            // The (-1, -1) item is a fresh object each call, so reference or position checks
            // against it never match a real route point.
            if (mWayList == null || mWayList.Count < 1)
            {
                // so it never matches anything, just return a new one...
                return new WaypointItem(-1, -1);
            }
            return mWayList[0];
        }

        public WaypointItem GetFinalDestination()
        {
            if (mWayList == null || mWayList.Count < 1)
            {
                // so it never matches anything, just return a new one...
                return new WaypointItem(-1, -1);
            }
            return mWayList[mWayList.Count - 1];
        }

        // remove our current destination and move onto the next one.
        public void NextDest()
        {
            int c;
            List<WaypointItem> locNew;

            if (mWayList == null)
            {
                // should never happen...
                Reset();
                return;
            }
            if (mWayList.Count < 1)
            {
                return;
            }
            // Removing the last remaining item resets the list, which also sets CurIdx back to -1.
            if (mWayList.Count == 1)
            {
                Reset();
                return;
            }
            // else, remove the first element
            locNew = new List<WaypointItem>();
            for (c = 1; c < mWayList.Count; c++)
            {
                locNew.Add(mWayList[c]);
            }
            mWayList = locNew;
            // CurIdx is cleared because indices shift down by one after the front item is dropped.
            mCurIdx = -1;
        }
    }
}
