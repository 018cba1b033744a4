/*
 * Keeps the game's ordered list of Alliance objects plus a current-alliance index, and answers
 * lookups by alliance number, by side color and for the human-controlled player. The copy
 * constructor and Set build new Alliance objects for every entry. Turn order uses two cursors:
 * CurIdx here picks the alliance, and each alliance's PlList.CurIdx picks the player. NextPlayer
 * advances both on the list held in Utility.mAllList. The list round-trips through indented UTF-8
 * XML, in memory or in a file, and Tester exercises construction, lookup, removal and the file
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Text;
using System.Xml;
using NLog;

namespace MidaRo.RedBall
{
    /// <summary>
    /// Serialized through its public AllList and CurIdx properties; CurIdx is -1 after Reset,
    /// meaning no current alliance.
    /// </summary>
    [Serializable]
    public class AllianceList
    {
        #region Instance data
        private List<Alliance> mAllList;
        /// <summary>
        /// Index into mAllList of the alliance whose turn it is; AddItem and RemoveAt do not adjust
        /// it.
        /// </summary>
        private int     mCurIdx;
        #endregion

        #region Public: Properties
        public List<Alliance> AllList
        {
            get { return mAllList; }
            set { mAllList = value; } 
        }
        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; } 
        }
        #endregion

        #region Public: Constructors, Reset
        public AllianceList() { Reset(); }
        public AllianceList(AllianceList aList) { Set(aList); }
        public void Reset()
        {
            mAllList = new List<Alliance>();
            mCurIdx = -1;
        }
        /// <summary>
        /// Replaces the list with new Alliance objects made by the Alliance copy constructor, so
        /// the two lists share no Alliance instances; a null from throws.
        /// </summary>
        public void Set(AllianceList from)
        {
            mAllList = new List<Alliance>();
            int cnt = from.mAllList.Count;
            for (int i = 0; i < cnt; ++i)
            {
                mAllList.Add(new Alliance(from.mAllList[i]));
            }
            mCurIdx = from.mCurIdx;
        }
        #endregion

        #region Public: List manipulation
        // Add an item
        public void AddItem(Alliance item)
        {
            // Appends without checking AllNum, unlike Add, so duplicate numbers can enter through
            // here.
            mAllList.Add(item);
        }
        // How many items are in the list?
        public int GetCount()
        {
            return mAllList.Count;
        }
        // Get item at given index, or null if index is bad.
        public Alliance GetItem(int idx)
        {
            if (idx < 0 || idx >= mAllList.Count)
            {
                return null;
            }
            return mAllList[idx];
        }
        // Remove item at aIdx
        public bool RemoveAt(int aIdx)
        {
            // Out-of-range indices return false and change nothing. After a removal the later
            // items shift down by one, so indices taken earlier from FindAlNum may no longer
            // match.
            if (aIdx < 0 || aIdx >= mAllList.Count)
            {
                return false;
            }
            mAllList.RemoveAt(aIdx);
            return true;
        }
        // Find Alliance with given alliance number, return its index, or -1 if
        // not found. 
        public int FindAlNum(int aAlNum)
        {
            // Linear scan that returns the first match, so if AddItem has let duplicate numbers
            // in, the lowest index wins.
            int cnt = mAllList.Count;
            for (int i = 0; i < cnt; ++i)
            {
                var alliance = mAllList[i];
                if (alliance.AllNum == aAlNum)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region Public: ToString, Logit, etc.
        /// <summary>
        /// Returns a string representation of this AllianceList
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Builds the text by repeated concatenation: a header with CurIdx and the count, then
            // one CRLF-terminated line per alliance from Alliance.ToString.
            string s = "AllianceList. CurIdx=" + mCurIdx + ", item count=" +
                mAllList.Count() + "\r\n";
            for (int idx = 0; idx < mAllList.Count(); ++idx)
            {
                s += "[" + idx + "]:" + mAllList[idx].ToString() + "\r\n";
            }
            s += "End of AllianceList";

            return s;
        }
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            string s = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, s);
        }
        /// <summary>
        /// Each alliance writes its own full block, indented four spaces and labeled with its
        /// index; each alliance also checks the level again on its own.
        /// </summary>
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!Utility.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            sb.Append(aIndent + aHeader +
                " AllianceList. CurIdx=" + mCurIdx + ", item count=" +
                mAllList.Count() + ":\r\n");
            for (int i = 0; i < mAllList.Count(); ++i)
            {
                sb.Append(mAllList[i].LogitToString(aLevel, aIndent + "    ",
                    "[" + i + "]:"));
            }
            sb.Append(aIndent + "    End of AllianceList\r\n");
            return sb.ToString();
        }
        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            string s = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, s);
        }
        /// <summary>
        /// Same layout as LogitToString, but uses each alliance's one-line LogitL form, and the
        /// closing line has no extra indent.
        /// </summary>
        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!Utility.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            sb.Append(aIndent + aHeader +
                " AllianceList. CurIdx=" + mCurIdx + ", item count=" +
                mAllList.Count() + ":\r\n");
            for (int i = 0; i < mAllList.Count(); ++i)
            {
                sb.Append(mAllList[i].LogitLToString(aLevel, aIndent + "    ",
                    "[" + i + "]:"));
            }
            sb.Append(aIndent + "End of AllianceList\r\n");
            return sb.ToString();
        }
        #endregion

        #region Public: Serialization etc.
        // Serialize this class to XML.
        public string ToXML()
        {
            try
            {
                // Serializes into a MemoryStream through an XmlTextWriter so the output is
                // indented by 2 spaces. UTF8Encoding(false) writes no byte-order mark, so the
                // decoded string begins with the XML itself.
                var MemStream = new MemoryStream();
                XmlSerializer xs = new
                    XmlSerializer(typeof(AllianceList));
                XmlTextWriter XmlText = new XmlTextWriter(MemStream, new UTF8Encoding(false));
                XmlText.Formatting = Formatting.Indented;
                XmlText.Indentation = 2;
                xs.Serialize(XmlText, this);
                // The bytes come back from the writer's base stream, which is MemStream, and are
                // decoded as UTF-8.
                var XmlSizeInBytes = ((MemoryStream)XmlText.BaseStream).ToArray();
                return UTF8ByteArrayToString(XmlSizeInBytes);
            }
            catch (Exception ex)
            {
                logger.Error(CLASS_NAME + ".ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8; ToXML writes no byte-order mark, so none ends up at the
        /// start of the string.
        /// </summary>
        private static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }
        // Deserialize an XML string and return as an AllianceList.
        public AllianceList FromXML(String xml)
        {
            // Returns a new AllianceList and leaves this one alone; null or empty text returns
            // null.
            AllianceList s = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xs = new
                        XmlSerializer(typeof(AllianceList));

                    s = (AllianceList)xs.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return s;
        }

        // Write my serialized data to a file.
        public bool WriteFile(string fileName)
        {
            try
            {

                // Creates or overwrites fileName; any failure, including one thrown by ToXML, is
                // logged and reported as false.
                StreamWriter fs = new StreamWriter(fileName);

                String tmp = ToXML();
                fs.Write(tmp);
                fs.Close();
            }
            catch (Exception ex)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + ex + "'");
                return false;
            }

            return true;
        }

        // Read data from a file into this class (all old data is deleted first).
        public bool ReadFile(string fileName)
        {
            try
            {
                // Loads the file, deserializes it and copies the result into this list through
                // Set. Empty text makes FromXML return null, Set throws on it before changing
                // anything, and the catch returns false.
                StreamReader fs = new StreamReader(fileName);

                String xml = fs.ReadToEnd();
                fs.Close();

                Set(FromXML(xml));
            }
            catch (Exception ex)
            {
                logger.Error("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        #endregion

        #region Public: GamePlay
        public Alliance GetCurAlliance()
        {
            // Indices at or past the end return null here; negative ones, such as -1 after Reset,
            // return null through GetItem.
            if (mCurIdx >= mAllList.Count)
            {
                return null;
            }
            return GetItem(mCurIdx);
        }
        public Player GetCurPlayer()
        {
            Alliance a = GetCurAlliance();
            if (a == null)
            {
                return null;
            }
            // The player choice comes from the current alliance's own PlList cursor.
            return a.GetCurPlayer();
        }

        // Add an Alliance item. Return a ref to it or null if it is not created.
        // Failure:
        // - if the alliance number is already in use.
        public Alliance Add(String name, int allnum)
        {
            // A duplicate alliance number is logged and returns null. Otherwise the new alliance
            // starts with zero kills and score, no human member and an empty player list, and is
            // added at the end.
            PlayerList pl = new PlayerList();

            // Check for dup allnum
            if (FindAlNum(allnum) != -1)
            {
                logger.Error("Alliance:add: allnum " + allnum +
                    " is already in use!");
                return null;
            }

            Alliance item = new Alliance(name, allnum, 0, 0, pl, false);
            if (item == null)
            {
                return null;
            }
            mAllList.Add(item);
            return item;
        }
        public Alliance GetAllianceFromSide(Player.SideColor aSide)
        {
            // Returns the first alliance in list order whose player list holds aSide, or null when
            // none does.
            int allCnt = mAllList.Count;
            for (int i = 0; i < allCnt; ++i)
            {
                Alliance tmp = mAllList[i];
                if (tmp.GetSide(aSide) != null)
                {
                    return tmp;
                }
            }
            return null;
        }
        public Player GetPlayerFromSide(Player.SideColor aSide)
        {
            // Same scan as GetAllianceFromSide, but it returns the matching player itself.
            int allCnt = mAllList.Count;
            for (int i = 0; i < allCnt; ++i)
            {
                Player tmp = mAllList[i].GetSide(aSide);
                if (tmp != null)
                {
                    return tmp;
                }
            }
            return null;
        }
        // Return the side that is human controlled.
        public Player.SideColor GetHumanSide()
        {
            // Checks alliances in list order and returns the first human side found, so if several
            // alliances have a human, only the earliest counts.
            int allCnt = mAllList.Count;
            for (int i = 0; i < allCnt; ++i)
            {
                Player.SideColor r = mAllList[i].FindHumanSide();
                if (r != Player.SideColor.INVALID)
                {
                    return r;
                }
            }
            return Player.SideColor.INVALID;
        }
        // Return the alliance of the human controlled alliance
        public Alliance GetHumanAlliance()
        {
            // Finds the human side first, then the alliance that holds that side; returns null
            // when no alliance has a human player.
            Player.SideColor hSide = GetHumanSide();
            if (hSide == Player.SideColor.INVALID)
            {
                return null;
            }
            return GetAllianceFromSide(hSide);
        }
        // Return the player of the human controlled alliance
        public Player GetHumanPlayer()
        {
            Alliance aa = GetHumanAlliance();
            if (aa == null)
            {
                return null;
            }
            return aa.GetHumanPlayer();
        }
        public bool NextPlayer()
        {
            // Works on the list in Utility.mAllList, not necessarily on this instance. It first
            // moves the current alliance's player cursor; when that passes the last player, it
            // moves on to the next alliance. Returns true only when the alliance cursor wraps back
            // to 0, ending a full round. Example with two alliances of two players each: at
            // alliance 1, player 1, the player index becomes 2, which is not below 2, so it resets
            // to 0. The alliance index then becomes 2, also out of range, so it resets to 0 and
            // true is returned.
            PlayerList htpl =
                Utility.mAllList.GetCurAlliance().PlList;
            // Advance to next player in alliance.
            htpl.CurIdx += 1;
            if (htpl.CurIdx < htpl.GetCount())
            {
                return false;
            }
            // Advance to first player in next alliance.
            htpl.CurIdx = 0;
            Utility.mAllList.CurIdx += 1;
            if (Utility.mAllList.CurIdx < Utility.mAllList.GetCount())
            {
                return false;
            }
            // Advance to first player in first alliance.
            Utility.mAllList.CurIdx = 0;
            return true;
        }
        // Return true if the given side is an ally of the human controlled
        // player's side. Return False if not, or if the side is YELLOW, which
        // should be neutral forever.
        public bool IsHumanAlly(Player.SideColor side)
        {
            Alliance humAl = GetHumanAlliance();

            // No way to figure out without an alliance of the humans.
            if (humAl == null)
            {
                return false;
            }

            // Yellow (neutral) won't be in our alliance.
            if (side == Player.SideColor.YELLOW)
            {
                return false;
            }

            // Answer is true if the side is in the human's alliance.
            return (humAl.PlList.FindSide(side) >= 0);
        }
        #endregion

        /// <summary>
        /// Builds players, player lists and three alliances, then copies a one-item list. It checks
        /// that FindAlNum finds number 1 but not 11, and removes the match. It then writes the list
        /// to test.xml in the working directory and reads it back into gl1. Each step that fails
        /// returns false at once.
        /// </summary>
        public static bool Tester()
        {
            logger.Info("");
            Player p1 = new Player(Player.SideColor.BLUE,
                    "Core Force", "h", Player.AiType.NORMAL);
            logger.Info("Tester: Created p1='" + p1.ToString() + "'");
            Player p2 = new Player(p1);
            p2.Name = "Copy Force";
            p2.LogitL(LogLevel.Info, "",
                "Tester: Copy force:");
            p2.Set(Player.SideColor.BLUE, "Support Force", "c", 
                    Player.AiType.NORMAL);
            Player p3 = new Player(
                    Player.SideColor.RED, "Defense Force", "c", 
                    Player.AiType.DORMANT);
            p3.Logit(LogLevel.Info, "",
                "Tester: p3:");

            PlayerList pl1 = new PlayerList();
            pl1.AddItem(p1);
            pl1.AddItem(p2);
            pl1.AddItem(p3);

            PlayerList pl2 = new PlayerList();
            pl2.AddItem(new Player(Player.SideColor.RED, "Extra",
                "h", Player.AiType.NORMAL));

            Alliance a1 = new Alliance("alliance1", 1, 5, 5, pl1, true);
            logger.Info("Tester: a1='" + a1.ToString() + "'");

            // a2 starts as a copy of a1, so it also has HumanMember true and a list built from
            // pl1.
            Alliance a2 = new Alliance(a1);
            a2.Name = "alliance2";
            a2.AllNum = 2;
            a2.Logit(LogLevel.Info, "",
                        "Tester:a2:");

            Alliance a3 = new Alliance("alliance3", 3, 5, 5, pl2, false);

            // Add one
            AllianceList gl1 = new AllianceList();
            gl1.AddItem(a1);
            logger.Info("Tester:4: 1 item list='" + gl1.ToString() + "'");
            // gl2 gets its own copy of a1, so after the removal gl2 holds a2 and a3, numbers 2 and
            // 3, while gl1 is unchanged until ReadFile replaces it.
            AllianceList gl2 = new AllianceList(gl1);

            gl2.AddItem(a2);
            gl2.AddItem(a3);
            gl2.Logit(LogLevel.Info, "",
                "Tester:5:");

            int fidx = gl2.FindAlNum(1);
            if (fidx < 0)
            {
                logger.Info("Tester: FindAlNum(1) failed, returning false");
                return false;
            }
            if (gl2.FindAlNum(11) >= 0)
            {
                logger.Info("Tester: FindAlNum(11) succeeded, returning false");
                return false;
            }
            if (!gl2.RemoveAt(fidx))
            {
                logger.Info("Tester: al2.RemoveAt(" + fidx + ") failed, returning false");
                return false;
            }
            gl2.LogitL(LogLevel.Info, "",
                "Tester:5: After remove, al2:");

            if (!gl2.WriteFile("test.xml"))
            {
                logger.Info("Tester: gl2 WriteFile failed, returning false");
                return false;
            }
            if (!gl1.ReadFile("test.xml"))
            {
                logger.Info("Tester: Read test.xml failed, returning false");
                return false;
            }
            gl1.Logit(LogLevel.Info, "",
                "Tester: Read test.xml:");

            return true;
        }
        /// <summary>
        /// Used as the prefix of the error messages in ToXML and WriteFile.
        /// </summary>
        public static String CLASS_NAME = typeof(AllianceList).ToString();
        static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
