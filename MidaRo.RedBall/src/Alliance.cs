/*
 * Holds one alliance of the game: its name and number, kill and score tallies, a player list and a
 * flag for human control, all exposed as public properties. Constructors go through Reset or one
 * of the two Set overloads. Both Set overloads build a new PlayerList from the source rather than
 * keeping the caller's list object. Human and current-player queries are forwarded to the
 * PlayerList. The Logit family formats state for NLog only when the requested level is enabled.
 * Draw renders mDisplayName, which DisplayWithinMax or the DisplayName setter fills, above one
 * line per player.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using System.IO;
using NLog;

namespace MidaRo.RedBall
{
    /// <summary>
    /// Built from public read/write properties and a parameterless constructor, which is what
    /// XmlSerializer needs to round-trip it through ToXML and FromXML.
    /// </summary>
    [Serializable]
    public class Alliance
    {
        /// <summary>
        /// Alliance numbers, as AllNum holds them (Hexbrd's PLAYER and COMPETITOR_ALLIANCE).
        /// </summary>
        public enum NumType { WESTERN = 1, COMNITERN = 3 };

        #region Instance data
        private String mName;			// Alliance name
        private string mDisplayName;    // possibly shortened alliance name
        /// <summary>
        /// Set to -1 by Reset, meaning no number assigned yet; IsAtWarWith and
        /// AllianceList.FindAlNum compare these values.
        /// </summary>
        private int mAllNum;			// Alliance number
        private int mKills;			// Number of kills
        private int mScore;			// Final score stats
        private int mSysOwned;
        /// <summary>
        /// Can be null after a Set call with a null list; the Logit methods print null for it,
        /// while the player lookups dereference it directly.
        /// </summary>
        private PlayerList mPlList;		// Players in this alliance
        private bool mHumanMember;		// true if human controls this alliance
        #endregion

        #region Public: Properties
        public String Name
        {
            get { return mName; }
            set { mName = value; } 
        }
        public String DisplayName
        {
            get { return mDisplayName; }
            set { mDisplayName = value; }
        }
        public int AllNum
        {
            get { return mAllNum; }
            set { mAllNum = value; }
        }
        public int Kills
        {
            get { return mKills; }
            set { mKills = value; }
        }
        public int Score
        {
            get { return mScore; }
            set { mScore = value; }
        }
        public PlayerList PlList
        {
            get { return mPlList; }
            set { mPlList = value; }
        }
        public bool HumanMember
        {
            get { return mHumanMember; }
            set { mHumanMember = value; }
        }
        public int SysOwned
        {
            get { return mSysOwned; }
            set { mSysOwned = value; }
        }
        #endregion

        #region Public: Constructors, Reset
        /// <summary>
        /// Starts from Reset, so a new alliance has number -1 and an empty player list rather than
        /// a null one.
        /// </summary>
        public Alliance() { Reset(); }
        public Alliance(String aName, int aAllNum, int aKills, int aScore, PlayerList aPlList, bool aHumanMember)
        {
            Set(aName, aAllNum, aKills, aScore, aPlList, aHumanMember);
        }
        public Alliance(Alliance aItem) { Set(aItem); }
        public void Reset()
        {
            mName = "";
            mAllNum = -1;
            mKills = 0;
            mScore = 0;
            mPlList = new PlayerList();
            mHumanMember = false;
        }
        /// <summary>
        /// Builds a fresh PlayerList from aPlList, so this alliance does not keep the caller's list
        /// object, and a null list stays null. SysOwned and DisplayName are left as they were.
        /// </summary>
        public void Set(String aName, int aAllNum, int aKills, int aScore, PlayerList aPlList, bool aHumanMember)
        {
            mName = aName;
            mAllNum = aAllNum; 
            mKills = aKills;
            mScore = aScore;
            if (aPlList != null)
            {
                mPlList = new PlayerList(aPlList);
            }
            else
            {
                mPlList = null;
            }
            mHumanMember = aHumanMember;
        }
        /// <summary>
        /// Copies every field of from, including SysOwned but not DisplayName; a null from throws
        /// on its first line, before any field here has changed.
        /// </summary>
        public void Set(Alliance from)
        {
            mName = from.mName;
            mAllNum = from.mAllNum;
            mKills = from.mKills;
            mScore = from.mScore;
            if (from.mPlList != null)
            {
                mPlList = new PlayerList(from.mPlList);
            }
            else
            {
                mPlList = null;
            }
            mHumanMember = from.mHumanMember;
            mSysOwned = from.mSysOwned;
        }
        #endregion

        #region Public: Human Playing
        // Find Human player in the alliance, return the side, or
        // Player.SideColor.INVALID if not found.
        //
        public Player.SideColor FindHumanSide()
        {
            // The PlayerList result is used as an index: a negative value means no human player in
            // this alliance, and any other value is passed to GetItem.
            int plIdx = mPlList.FindHumanSide();
            if (plIdx < 0)
            {
                return Player.SideColor.INVALID;
            }
            return mPlList.GetItem(plIdx).Side;
        }
        // Find Human player in the alliance, return it, or null if not found.
        //
        public Player GetHumanPlayer()
        {
            int plIdx = mPlList.FindHumanSide();
            if (plIdx < 0)
            {
                return null;
            }
            return mPlList.GetItem(plIdx);
        }
        #endregion

        #region Public: ToString, Logit, etc.
        /// <summary>
        /// Returns a string representation of this Alliance
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Single-line form; the player list is appended through its own ToString, and a null
            // list adds nothing after the label.
            return "Name=[" + mName +
        		"], AllNum=" + mAllNum +
                    ", Kills=" + mKills + ", Score=" + mScore +
                    ", HumanMember=" + mHumanMember +
                    ", PlList:" + mPlList;
        }
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            string s = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, s);
        }
        /// <summary>
        /// Returns an empty string when the logger is not enabled for aLevel, which skips building
        /// the text. Otherwise it emits a header line and a HumanMember line, then the player list
        /// indented four more spaces; each line ends in CRLF.
        /// </summary>
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!Utility.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            sb.Append(aIndent + aHeader +
                " Alliance: Name=[" + mName +
            		"], AllNum=" + mAllNum +
                        ", Kills=" + mKills + ", Score=" + mScore + "\r\n");
            sb.Append(aIndent + "    HumanMember=" + mHumanMember + "\r\n");
            if (mPlList != null)
            {
                sb.Append(mPlList.LogitToString(aLevel, aIndent + "    ", "PlList:"));
            }
            else
            {
                sb.Append(aIndent + "    PlList: null\r\n");
            }
            return sb.ToString();
        }
        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            string s = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, s);
        }
        /// <summary>
        /// Short listing form: one line with name, number and the player count, or the word null
        /// when there is no list.
        /// </summary>
        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!Utility.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            string pls = "null";
            if (mPlList != null)
            {
                pls = "" + mPlList.GetCount();
            }

            sb.Append(aIndent + aHeader +
                " Alliance: Name=[" + mName +
            		"], AllNum=" + mAllNum +
            		", PlList Cnt=" + pls + "\r\n");
            return sb.ToString();
        }

        #endregion

        #region Public: Serialization etc.
        // Serialize this class to XML.
        public string ToXML()
        {
            // Any serializer failure is logged and rethrown as a plain Exception tagged with
            // CLASS_NAME and _ToXML, with the original as inner exception.
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(Alliance));

                StringWriter writer = new StringWriter();
                xs.Serialize(writer, this);

                return writer.ToString();
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception(CLASS_NAME + "_ToXML", ex);
            }
        }

        // Deserialize an XML string and return as an Alliance.
        public Alliance FromXML(String xml)
        {
            // Returns a new Alliance rather than filling this one; null or empty text returns null
            // without creating a serializer.
            Alliance s = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(Alliance));

                    s = (Alliance)xs.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception(CLASS_NAME + "_FromXML", ex);
                }
            }
            return s;
        }

        // Write my serialized data to a file.
        public bool WriteFile(string fileName)
        {
            try
            {

                // Writes the whole XML in one call; any failure, including one thrown by ToXML, is
                // logged and reported as false instead of thrown.
                StreamWriter fs = new StreamWriter(fileName);

                fs.Write(ToXML());
                fs.Close();
            }
            catch (Exception ex)
            {
                logger.Error("WriteFile: Got exception '" + ex + "'");
                return false;
            }

            return true;
        }

        // Read data from a file into this class (all old data is deleted first).
        //
        public bool ReadFile(string fileName, bool translateClear)
        {
            try
            {
                // Reads the whole file and copies the deserialized alliance into this one through
                // Set. An empty file makes FromXML return null, Set throws on it before changing
                // anything, and the catch turns that into false.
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

        #region Public: Player
        public Player GetSide(Player.SideColor aSide)
        {
            // These player methods forward to the player list and dereference mPlList, so they
            // need a non-null list.
            return mPlList.GetSide(aSide);
        }
        public Player AddPlayer(Player.SideColor aSide, String name, String owner,
            Player.AiType aAi, String aNation, int aReinPoints,
            int aReinPerTurn, int aReinRow, int aReinCol)
        {
            return mPlList.AddPlayer(aSide, name, owner, aAi, aNation,
                aReinPoints, aReinPerTurn, aReinRow, aReinCol);
        }
        public Player.SideColor GetCurPlayerSide()
        {
            return mPlList.GetCurPlayerSide();
        }
        public Player GetCurPlayer()
        {
            return mPlList.GetCurPlayer();
        }
        #endregion

        #region Public: GamePlay
        public void Draw(SpriteBatch aSpriteBatch, SpriteFont aTitleFont,
            SpriteFont aItemFont, Vector2 aColumnPos)
        {
            // Yellow is the fallback title color when the alliance has no players; otherwise the
            // first player's side color is used.
            Color titleColor = Color.Yellow;

            // Find side to use for title color.
            if (mPlList.GetCount() > 0)
            {
                Player pl = mPlList.GetItem(0);
                titleColor = Player.SideToColor(pl.Side);
            }

            aSpriteBatch.DrawString(aTitleFont, mDisplayName, aColumnPos, titleColor);

            int colX = (int)aColumnPos.X;
            // Player rows start below the title height, measured from mName, plus a 5-pixel gap.
            // Each row then moves down by its own measured text height.
            int colY = (int)(aColumnPos.Y + aTitleFont.MeasureString(mName).Y + 5);
            int cnt = mPlList.GetCount();
            for (int i = 0; i < cnt; ++i)
            {
                Player pl = mPlList.GetItem(i);
                string s = pl.DisplayName;
                aSpriteBatch.DrawString(aItemFont, s, new Vector2(colX, colY), Player.SideToColor(pl.Side));
                colY += (int)aItemFont.MeasureString(s).Y;
            }
        }
        #endregion

        #region Public: Utility
        // Return true if the two alloance numbers are at war with each other.
        internal static bool IsAtWarWith(int aAllNum1, int aAllNum2, bool aUsSovietWar)
        {
            // Equal numbers are never at war. Numbers 1 and 3 are each at war with 2, in either
            // order. Every other distinct pair, such as 1 and 3, is decided by aUsSovietWar:
            // IsAtWarWith(3, 2, false) is true, while IsAtWarWith(1, 3, false) is false.
            if (aAllNum1 == aAllNum2)
            {
                return false;
            }
            if ((aAllNum1 == 1 || aAllNum1 == 3) && aAllNum2 == 2)
            {
                return true;
            }
            if (aAllNum1 == 2 && (aAllNum2 == 1 || aAllNum2 == 3))
            {
                return true;
            }
            return aUsSovietWar;
        }

        #endregion

        #region Private: Functions
        /// <summary>
        /// Sets mDisplayName to the name fitted to aMaxWidth pixels in aAllFont. Returns the widest
        /// of that text and each player's own fitted display width. Example: a fitted name 120
        /// pixels wide with players reporting 90 and 140 returns 140. The starting width of 1 is
        /// always replaced by the measured name width.
        /// </summary>
        public int DisplayWithinMax(int aMaxWidth, SpriteFont aAllFont, SpriteFont aPlyFont)
        {
            int width = 1;

            // Set display name to name if it fits, or shortened name if not.
            mDisplayName = Utility.SetPixelFit(mName, aAllFont, aMaxWidth);
            width = (int)aAllFont.MeasureString(mDisplayName).X;

            for (int i = 0; i < mPlList.GetCount(); ++i)
            {
                int maxPlyWidth = mPlList.GetItem(i).DisplayWithinMax(aMaxWidth, aPlyFont);
                if (maxPlyWidth > width)
                {
                    width = maxPlyWidth;
                }
            }
            return width;
        }
        #endregion
        /// <summary>
        /// Used in the message of the exceptions that ToXML and FromXML rethrow.
        /// </summary>
        public static String CLASS_NAME = typeof(Alliance).ToString();
        static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
