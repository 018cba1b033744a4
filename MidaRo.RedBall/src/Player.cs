/*
 * Holds one side in the game: its color, name, owner code ("h" for human), AI type, queued
 * messages and two picture summary lists. Constructors go through Reset for defaults and Set for
 * values, and Set also derives the draw color from the side, so setting Side through its property
 * leaves DrawColor unchanged. Static helpers turn names, numbers and sides into SideColor values,
 * ID letters and XNA colors. Instances round-trip through XmlSerializer via ToXML and FromXML,
 * with DrawColor left out of the XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.RedBall
{
	[Serializable]
	public class Player
	{
		/// <summary>
		/// Only the first seven values have an ID letter and a draw color of their own; INVALID,
		/// ITALIANS and SERBIANS fall to the defaults in ColorChar and SideToColor.
		/// </summary>
		public enum SideColor { BLUE, RED, WHITE, GREEN, GRAY, BROWN, YELLOW, INVALID, ITALIANS, SERBIANS };
		public enum AiType { DORMANT, NORMAL };

		public const int DEFT_JUMP_RANGE = 200;
		/// <summary>
		/// Full type name, e.g. MidaRo.RedBall.Player, used as the message prefix when ToXML or
		/// FromXML rethrow.
		/// </summary>
		public static string CLASS_NAME = typeof(Player).ToString();

		private static Logger logger = LogManager.GetCurrentClassLogger();

		private SideColor mSide;					// Side of this player (ball color - player index)
		private string mName;						// Name of this player
		private string mDisplayName;				// Display verison of mName (with spaces, etc.)
		private string mOwner;						// Owner of this player, "h" (Human) or "c" (CPU)
		private AiType mAi;						// The AI algorithm id used by this player
		private int mSysOwned;						// System Owned flag
		private Color mDrawColor;				// Only used in the datastore, not in the XML output
		private List<string> mMessageL;	// This is a list of text that needs to be seen

		// getters/setters: 
		public SideColor Side { get { return mSide; } set { mSide = value; } } 
		public string Name { get { return mName; } set { mName = value; } } 
		public string DisplayName { get { return mDisplayName; } set { mDisplayName = value; } } 
		public string Owner { get { return mOwner; } set { mOwner = value; } } 
		public AiType Ai { get { return mAi; } set { mAi = value; } } 
		/// <summary>
		/// Kept out of the XML, so a deserialized player keeps the Gray set by Reset until Set is
		/// called; the Side setter does not refresh it either.
		/// </summary>
		[XmlIgnore] public Color DrawColor { get { return mDrawColor; } set { mDrawColor = value; } } 
		public int SysOwned { get { return mSysOwned; } set { mSysOwned = value; } } 
		public List<string> MessageL { get { return mMessageL; } set { mMessageL = value; } }
		
		public PictureSummaryList ConvoyPicSumL { get; set; }
		public PictureSummaryList NewTruckSumL { get; set; }

		public Player() {
			Reset();
		}

		public Player(SideColor aSide, string aName, string aOwner, AiType aAi) {
			Reset();
			Set(aSide, aName, aOwner, aAi);
		}

		/// <summary>
		/// Skips Reset and relies on Set to fill the fields; DisplayName stays null until
		/// DisplayWithinMax, SysOwned keeps its default 0, and the new player shares the source's
		/// message list.
		/// </summary>
		public Player(Player aItem) {
			Set(aItem);
		}

		/// <summary>
		/// Puts the player in a neutral state: INVALID side, empty name, owner "?" (so IsHumanOwned
		/// is false), Gray color and fresh, empty lists.
		/// </summary>
		public void Reset() {
			mSide = SideColor.INVALID;
			mName = "";
			mOwner = "?";
			mAi = AiType.NORMAL;
			mDrawColor = Color.Gray;
			mMessageL = new List<string>();
			ConvoyPicSumL = new PictureSummaryList();
			NewTruckSumL = new PictureSummaryList();
		}

		/// <summary>
		/// Leaves the lists alone, which is why the four-argument constructor calls Reset first to
		/// create them.
		/// </summary>
		public void Set(SideColor aSide, string aName, string aOwner, AiType aAi) {
			mSide = aSide;
			mName = aName;
			mOwner = aOwner;
			mAi = aAi;
			mDrawColor = SideToColor(mSide);
		}

		public void Set(Player from) {
			mSide = from.mSide; mName = from.mName; mOwner = from.mOwner; mAi = from.mAi;
			mDrawColor = SideToColor(mSide);
			// The picture summary lists are copied into new instances, but the message list below
			// is the same object, so a message added to either player shows in both.
			ConvoyPicSumL = new PictureSummaryList(from.ConvoyPicSumL);
			NewTruckSumL = new PictureSummaryList(from.NewTruckSumL);
			mMessageL = from.mMessageL;
		}

		public override string ToString() {
			string retStr = "Side=" + mSide + ", Name=[" + mName + "], Owner=" + mOwner +
				", DrawColor=" + mDrawColor + ", Msg Cnt=" + mMessageL.Count + ", Ai=" + mAi.ToString() +
				", ConPicCnt=" + ConvoyPicSumL.GetCount() + ", NewTrkCnt=" + NewTruckSumL.GetCount();
			return retStr;
		}

		public void Logit(LogLevel aLevel, string aIndent, string aHeader) {
			string temp = LogitToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, temp);
		}

		/// <summary>
		/// Returns an empty string when Utility.WithinLoggerLevel says the level is not within this
		/// logger's, so Logit then logs an empty string; the line ends in CRLF so PlayerList can
		/// stack entries.
		/// </summary>
		public string LogitToString(LogLevel aLevel, string aIndent, string aHeader) {
			if (Utility.WithinLoggerLevel(logger, aLevel) == false)
				return "";
			StringBuilder sb = new StringBuilder();
			sb.Append(aIndent + aHeader + " Side=" + mSide + ", Name=[" + mName + "], Owner=" + mOwner +
				", DrawColor=" + mDrawColor + ", Msg Cnt=" + mMessageL.Count + ", Ai=" + mAi.ToString() + "\r\n");
			return sb.ToString();
		}

		public void LogitL(LogLevel aLevel, string aIndent, string aHeader) {
			string temp = LogitLToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, temp);
		}

		/// <summary>
		/// Same as LogitToString but without DrawColor.
		/// </summary>
		public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader) {
			if (Utility.WithinLoggerLevel(logger, aLevel) == false)
				return "";
			StringBuilder sb = new StringBuilder();
			sb.Append(aIndent + aHeader + " Side=" + mSide + ", Name=[" + mName + "], Owner=" + mOwner +
				", Msg Cnt=" + mMessageL.Count +  ", Ai=" + mAi.ToString() + "\r\n");
			return sb.ToString();
		}

		//
		// Method to convert this entire object into an XML file. This provides serialization.
		//
		public string ToXML() {
			try {
				// XmlSerializer writes the public read/write properties, including both picture
				// summary lists and MessageL, and leaves out DrawColor because of XmlIgnore.
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(Player));
				StringWriter tw = new StringWriter();
				xmlSerializer.Serialize(tw, this);
				return tw.ToString();
			} catch (Exception exc) {
				logger.Error("ToXML: Exception '" + exc + "'");
				throw new Exception(CLASS_NAME + ".ToXML", exc);
			}
		}

		//
		// Method to convert an XML representation back into its object. This
		// provides de-serialization.
		//
		public Player FromXML(string xml) {
			// Does not touch this instance; the result is a new Player, or null when xml is null
			// or empty.
			Player retItem = null;
			if (xml != null && xml.Length > 0) {
				try {
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(Player));
					// The serializer first runs the parameterless constructor, so Reset defaults
					// stand for any element the XML lacks.
					retItem = (Player) xmlSerializer.Deserialize(new StringReader(xml));
				} catch (Exception exc) {
					logger.Error("FromXML: Got exception '" + exc + "'");
					throw new Exception(CLASS_NAME + ".FromXML", exc);
				}
			}
			return retItem;
		}

		public void AddMessage(string aMessage) {
			mMessageL.Add(aMessage);
		}

		//
		// Function to convert string into SideColor:
		//
		public static SideColor StringToSideColor(string aSide) {
			try {
				// Parses case-insensitively, so "red" or "Red" gives RED; an unknown name or null
				// ends in the catch and gives INVALID.
				return (SideColor) Enum.Parse(typeof(SideColor), aSide, true);
			} catch (Exception) {
				logger.Error ("StringToSideColor: Cannot convert '" + aSide + "' to SideColor");
				return SideColor.INVALID;
			}
		}
		
		//
		// Function to convert SideColor into its char for the ID string:
		//
		public static char ColorChar(SideColor aSide) {
			// Gives one distinct letter per playable side: GRAY uses 'A' and BROWN 'O' since 'G'
			// and 'B' are held by GREEN and BLUE; all other values give '?'.
			switch (aSide) {
				case SideColor.BLUE: return 'B';
				case SideColor.RED: return 'R';
				case SideColor.WHITE: return 'W';
				case SideColor.GREEN: return 'G';
				case SideColor.GRAY: return 'A';
				case SideColor.BROWN: return 'O';
				case SideColor.YELLOW: return 'Y';
				default: return '?';
			}
		}
		
		//
		// Function to convert SideColor into its XNA color
		//
		public static Color SideToColor(SideColor aSide) {
			switch (aSide) {
				case SideColor.BLUE: return Color.DodgerBlue;
				case SideColor.RED: return Color.DarkRed;
				case SideColor.WHITE: return Color.White;
				case SideColor.GREEN: return Color.Green;
				case SideColor.GRAY: return Color.Gray;
				case SideColor.BROWN: return Color.Brown;
				case SideColor.YELLOW: return Color.Yellow;
				// INVALID and the two remaining sides share Gray, the same color Reset uses.
				default: return Color.Gray;
			}
		}
		
		public bool IsHumanOwned() {
			// Exact, case-sensitive match, so "H" or the "?" from Reset count as not human.
			if (mOwner == "h")
				return true;
			else
				return false;
		}

		public static SideColor IntToSideColor(int aValue) {
			try {
				// The number goes through its decimal string, which Enum.Parse reads as the
				// underlying value: 0 gives BLUE, 1 gives RED, 7 gives INVALID.
				return (SideColor) Enum.Parse(typeof(SideColor), aValue.ToString(), true);
			} catch (Exception) {
				logger.Error("IntToSideColor: value " + aValue + " got exception, returning INVALID");
				return SideColor.INVALID;
			}
		}

		public int DisplayWithinMax(int aMaxWidth, SpriteFont aPlyFont) {
			// Builds a label such as "> P1 (c)" and stores the fitted version from
			// Utility.SetPixelFit as DisplayName; the return value is that text's measured pixel
			// width, with the fraction dropped.
			string nameStr = "> "+mName+" ("+mOwner+")";
			mDisplayName = Utility.SetPixelFit (nameStr, aPlyFont, aMaxWidth);
			return (int) aPlyFont.MeasureString(mDisplayName).X;
		}

		public void IssueOrders() {
			logger.Info("IssueOrders: start, Name='"+mName+"', AiType="+mAi);
			switch (mAi) {
				case AiType.DORMANT:
					break;
				case AiType.NORMAL:
					break;
			}
		}

	}	// End of Class Player
}	// End of Namespace MidaRo.RedBall
