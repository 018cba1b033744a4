/*
 * Keeps the players of a game in order together with a current-player index. Players are added
 * with AddItem or AddPlayer, the latter refusing a side already present, and looked up by side, by
 * human owner or by position. The copy constructor copies each Player through its own copy
 * constructor, and ToXML and FromXML round-trip the list and CurIdx through XmlSerializer. Tester
 * exercises these steps and reports through the log.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using NLog;

namespace MidaRo.RedBall 
{

	[Serializable]
	public class PlayerList 
	{
		public static String CLASS_NAME = typeof(PlayerList).ToString();

		private static Logger logger = LogManager.GetCurrentClassLogger();

		private List<Player> mTheList;
		/// <summary>
		/// Index of the current player, -1 after Reset; GetCurPlayer and GetCurPlayerSide need it
		/// set to a valid position first.
		/// </summary>
		private int mCurIdx;

		// getters/setters: 
		public List<Player> TheList { get { return mTheList; } set { mTheList = value; } } 
		public int CurIdx { get { return mCurIdx; } set { mCurIdx = value; } } 

		public PlayerList() 
		{
			Reset ();
		}

		/// <summary>
		/// Skips Reset because Set builds the new list itself.
		/// </summary>
		public PlayerList(PlayerList aList) 
		{
			Set (aList);
		}

		public void Reset ()
		{
			mTheList = new List<Player>();
			mCurIdx = -1;
		}

		public void Set (PlayerList from)
		{
			// Each Player is new, but each copy still shares its source's message list, so the two
			// lists are not fully independent.
			mTheList = new List<Player>();
			for (int i = 0; i < from.mTheList.Count; ++i) 
			{
				mTheList.Add (new Player(from.mTheList[i]));
			}
			// CurIdx is copied as is, so it points at the same position in the new list.
			mCurIdx = from.mCurIdx;
		}

		public void AddItem (Player item)
		{
			mTheList.Add (item);
		}

		public int GetCount ()
		{
			return mTheList.Count;
		}

		public Player GetItem (int idx)
		{
			// Callers must pass a non-negative index; an index at or past Count gives null instead
			// of throwing.
			if (idx >= mTheList.Count)
				return null;
			return mTheList [idx];
		}

		public bool RemoveAt (int aIdx)
		{
			// Out-of-range indexes, including negative ones, return false and leave the list
			// unchanged.
			if (aIdx < 0 || aIdx >= mTheList.Count) 
			{
				return false;
			}
			mTheList.RemoveAt(aIdx);
			return true;
		}

		public int FindSide (Player.SideColor aSide) 
		{
			// Returns the position of the first player with that side, or -1; AddPlayer keeps
			// sides unique, but AddItem does not check.
			for (int i = 0; i < mTheList.Count; ++i) 
			{
				if (mTheList [i].Side == aSide)
					return i;
			}
			return -1;
		}

		public int FindHumanSide ()
		{
			for (int i = 0; i < mTheList.Count; ++i) 
			{
				// Matches the owner code "h" exactly, as Player.IsHumanOwned does, and returns the
				// first such position or -1.
				if (mTheList [i].Owner == "h")
					return i;
			}
			return -1;
		}

		public override string ToString ()
		{
			string retStr = "PlayerList item: CurIdx="+mCurIdx+", count=" +
				(from n in mTheList select n).Count() + "\r\n";
			for (int i = 0; i < (from n in mTheList select n).Count(); ++i) {
				// Each entry is printed as [i]: followed by the Player.ToString text, one per
				// line.
				retStr += "["+i+"]:"+mTheList[i].ToString()+"\r\n";
			}
			retStr += "End of PlayerList";
			return retStr;
		}

		public void Logit (LogLevel aLevel, string aIndent, string aHeader) 
		{
			string temp = LogitToString (aLevel, aIndent, aHeader);
			logger.Log(aLevel, temp);
		}

		public string LogitToString (LogLevel aLevel, string aIndent, string aHeader) 
		{
			// When the level is not enabled the whole listing is skipped; otherwise each player
			// line is indented four more spaces and labeled with its index.
			if (Utility.WithinLoggerLevel (logger, aLevel) == false)
				return "";
			StringBuilder sb = new StringBuilder ();
			sb.Append (aIndent+aHeader+" PlayerList: CurIdx="+mCurIdx+", item count=" +
				(from n in mTheList select n).Count()+":\r\n");
			for (int i = 0; i < (from n in mTheList select n).Count(); ++i) {
				sb.Append(mTheList[i].LogitToString(aLevel,aIndent+"    ","["+i+"]:"));
			}
			sb.Append (aIndent+"    End of PlayerList\r\n");
			return sb.ToString ();
		}

		public void LogitL (LogLevel aLevel, string aIndent, string aHeader) 
		{
			string temp = LogitLToString (aLevel, aIndent, aHeader);
			logger.Log (aLevel, temp);
		}

		/// <summary>
		/// Same layout as LogitToString, but each player uses its shorter LogitLToString line
		/// without the draw color.
		/// </summary>
		public string LogitLToString (LogLevel aLevel, string aIndent, string aHeader) 
		{
			if (Utility.WithinLoggerLevel (logger, aLevel) == false)
				return "";
			StringBuilder sb = new StringBuilder ();
			sb.Append (aIndent+aHeader+" PlayerList: CurIdx="+mCurIdx+", item count=" +
				(from n in mTheList select n).Count()+":\r\n");
			for (int i = 0; i < (from n in mTheList select n).Count(); ++i) {
				sb.Append(mTheList[i].LogitLToString(aLevel, aIndent+"    ","["+i+"]:"));
			}
			sb.Append (aIndent+"    End of PlayerList\r\n");
			return sb.ToString ();
		}

		//
		// Method to convert this entire object into an XML file. This provides serialization.
		//
		public string ToXML() 
		{
			try 
			{
				MemoryStream memStream = new MemoryStream();
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(PlayerList)); 
				// UTF8Encoding(false) writes no byte-order mark, so the decoded string starts with
				// the XML declaration; output is indented by two spaces.
				XmlTextWriter xmlTextWriter = new XmlTextWriter(memStream, new UTF8Encoding(false)); 
				xmlTextWriter.Formatting = Formatting.Indented; 
				xmlTextWriter.Indentation = 2; 
				xmlSerializer.Serialize(xmlTextWriter, this); 
				// The serializer writes to memStream through the text writer, so the bytes are
				// read back from the writer's base stream.
				return UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray()); 
			} catch (Exception exc) {
				logger.Error ("ToXML: Exception '" + exc + "'");
				throw new Exception (CLASS_NAME + ".ToXML", exc);
			}

		}

		private static string UTF8ByteArrayToString(byte[] characters)
		{
			// Decodes the serializer's UTF-8 bytes into the returned XML string.
			return new UTF8Encoding().GetString(characters);
		}

		//
		// Method to convert an XML representation back into its object. This
		// provides de-serialization.
		//
		public PlayerList FromXML(string xml)
		{
			// Ignores this instance and returns a new list, or null for null or empty input;
			// exceptions are logged and rethrown wrapped with CLASS_NAME.
			PlayerList retItem = null;
			if (xml != null && xml.Length > 0) {
				try {
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(PlayerList));
					retItem = (PlayerList) xmlSerializer.Deserialize(new StringReader(xml));
				} catch (Exception exc) {
					logger.Error ("FromXML: Got exception '" + exc + "'");
					throw new Exception (CLASS_NAME + ".FromXML", exc);
				}
			}
			return retItem;
		}

		/// <summary>
		/// Self-check that returns true when a RED player can be found twice at the same index and
		/// then removed. Built list: item1 (BROWN) copied into pl2, then item2 (BLUE) and item3
		/// (RED), so FindSide(RED) should give 2.
		/// </summary>
		public static bool Tester() 
		{
			Player item1 = new Player();
			logger.Info ("Tester:2: empty ui1='"+item1.ToString()+"'");

			Player item2 = new Player(Player.SideColor.BLUE,"Player 2","h",Player.AiType.NORMAL);
			item2.Logit (LogLevel.Info, "", "Tester:3: gi2:");

			// Copy of item2 then renamed and moved to BROWN; its DrawColor stays DodgerBlue
			// because the Side setter does not update it.
			item1 = new Player(item2); item1.Name = "Player 1"; item1.Side = Player.SideColor.BROWN; 
			item1.LogitL (LogLevel.Info, "", "Tester:3.5: gi1:");

			Player item3 = new Player(Player.SideColor.RED,"Player 3","c",Player.AiType.DORMANT);
			item3.LogitL (LogLevel.Info, "", "Tester:3.7: ui3:");

			PlayerList pl1 = new PlayerList();
			pl1.AddItem (item1);
			pl1.Logit (LogLevel.Info, "", "Tester:4: 1 item list:");

			PlayerList pl2 = new PlayerList (pl1);
			pl2.AddItem (item2);
			pl2.AddItem (item3);
			logger.Info ("Tester:4.5: 3 item list='"+pl2.ToString());

			int idx = pl2.FindSide (Player.SideColor.RED);
			if (idx < 0) {
				logger.Info ("Tester: FindSide(RED) failed, returning false");
				return false;
			}
			if (pl2.FindSide (Player.SideColor.RED) != idx) {
				logger.Info ("Tester: FindSide(RED) gave a different index, returning false");
				return false;
			}
			if (pl2.RemoveAt(idx) == false) {
				logger.Info ("Tester: gl2.RemoveAt("+idx+") failed, returning false");
				return false;
			}
			pl2.LogitL (LogLevel.Info, "", "Tester:5: After remove, gl2:");
			return true;
		}

		//
		// GetSide returns a Player instance that fits the aSide, or null if not found:
		//
		public Player GetSide (Player.SideColor aSide) 
		{
			for (int i = 0; i < mTheList.Count; ++i) 
			{
				Player item = mTheList [i];
				if (item.Side == aSide)
				{
					return item;
				}
			}
			return null;
		}

		//
		// AddPlayer adds a new player for aSide to the list, or returns null if that
		// side is already taken.
		//
		public Player AddPlayer(Player.SideColor aSide, string name, string owner, 
			Player.AiType aAi, String aNation, int aReinPoints, int aReinPerTurn, 
			int aReinRow, int aReinCol) 
		{
			// Check if already in our list:
			for (int i = 0; i < mTheList.Count; ++i) 
			{
				Player item = mTheList [i];
				if (item.Side == aSide)
				{
					logger.Info ("AddPlayer: aUnitID "+aSide+" is already taken!");
					return null;
				}
			}

			// Add the new player:
			Player newFsCustom = new Player(aSide,name,owner,aAi);

			mTheList.Add(newFsCustom);

			// The caller gets the stored object itself, so changes made to it show in the list.
			return newFsCustom;
		}

		//
		// Returns the current player's side color:
		//
		public Player.SideColor GetCurPlayerSide() 
		{
			// No bounds check: with CurIdx still -1 from Reset, the list indexer throws
			// ArgumentOutOfRangeException.
			return mTheList [mCurIdx].Side;
		}

		//
		// Returns the current player:
		//
		public Player GetCurPlayer() 
		{
			return mTheList [mCurIdx];
		}

	}	// End of Class PlayerList
}	// End of Namespace MidaRo.RedBall
