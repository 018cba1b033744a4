using System;									// For [Serializable] attribute

using System.IO;
using System.Text;
using Microsoft.Xna.Framework;			// For Color, Rectangle etc
using Microsoft.Xna.Framework.Graphics;		// SpriteFont, Texture2D classes
using NLog;
using System.Xml.Serialization;

namespace MidaRo.RedBall
{
	/// <summary>
	/// Supply record for one squadron: CurAmt out of MaxAmt of one unit class on one side. A MaxAmt
	/// equal to DEFT_MAX means unlimited supply.
	/// </summary>
	[Serializable]
	public class Squadron
	{
		public static string CLASS_NAME = typeof(Squadron).ToString();
		private static Logger logger = LogManager.GetCurrentClassLogger();
		public const int INVALID = -1;
		public const int DEFT_MAX = 9999;

		#region Public Members

		private int mCurAmt;
		private int mMaxAmt;

		private string mUnitClass;
		private Player.SideColor mSide;
		private int mSquadronID;

		/// <summary>	Legacy name, NO NEED to change
		/// </summary>
		public int GroupID
		{
			get { return (mSquadronID); }
			set { mSquadronID = value; }
		}

		public Player.SideColor Side
		{
			get { return (mSide); }
			set { mSide = value; }
		}

		public int CurAmt
		{
			get { return (mCurAmt); }
			set { mCurAmt = value; }
		}

		public int MaxAmt
		{
			get { return (mMaxAmt); }
			set { mMaxAmt = value; }
		}

		public string UnitClass
		{
			get { return (mUnitClass); }
			set { mUnitClass = value; }
		}
		#endregion
		public Squadron()
		{
			Reset();
		}

		public Squadron(int aCurAmt, int aMaxAmt, string aUnitClass, Player.SideColor aSide, int aGroupID)
		{
			Set(aCurAmt, aMaxAmt, aUnitClass, aSide, aGroupID);
		}

		public Squadron(Squadron aItem)
		{
			Set(aItem);
		}

		public override string ToString()
		{
			return ("CurAmt=" + mCurAmt +
				", MaxAmt=" + mMaxAmt +
				", UnitClass=" + mUnitClass +
				", Side=" + mSide +
				", SquadronID=" + mSquadronID);
		}

		public void Logit(LogLevel aLevel, string aIndent, string aHeader)
		{
			string logStr = this.LogitToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, logStr);
		}

		public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
		{
			// Don't spend time building the string unless we're going to use it
			if (Utility.WithinLoggerLevel(logger, aLevel) == false)
			{
				return ("");
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(aIndent + aHeader +
				" Amt=" + mCurAmt + "/" + mMaxAmt +
				", UnitClass=" + mUnitClass +
				", Side=" + mSide +
				", SquadronID=" + mSquadronID +
				"\r\n");
			return (sb.ToString());
		}

		public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
		{
			string logStr = LogitLToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, logStr);
		}

		/// <summary>
		/// Same as LogitToString but leaves out the squadron ID.
		/// </summary>
		public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
		{
			// Don't spend time building the string unless we're going to use it
			if (Utility.WithinLoggerLevel(logger, aLevel) == false)
			{
				return ("");
			}

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(aIndent + aHeader + " Amt=" + mCurAmt + "/" + mMaxAmt +
				", UnitClass=" + mUnitClass +
				", Side=" + mSide +
				"\r\n");

			return (sb.ToString());
		}

		public void AddItems(int aCurAmt)
		{
			// Not capped at MaxAmt, so CurAmt can go past it; DetermineSupplyColor then still
			// reports FULL.
			mCurAmt += aCurAmt;
		}

		/*	Removes aCurAmt from our current amount.
		 *	If that is less than what we have, subtracts it and returns true.
		 *	Otherwise sets our current amount to 0 and returns false.
		 */	
		public bool RemoveNumClass(int aCurAmt)
		{
			// Uses strict less-than, so asking for exactly CurAmt falls through, sets it to 0 and
			// returns false.
			int need = aCurAmt;
			// Can we cover the whole need with just this class?
			if (need < mCurAmt)
			{
				// Yes, do so
				mCurAmt -= need;
				need = 0;
				return (true);
			}

			// Not enough of this class to cover the request
			need -= mCurAmt;			//  Can at most remove what we have
			mCurAmt = 0;
			return (false);
		}

		/// <summary>
		/// Get class-specific values for this class of fighter based upon which color it is.
		/// </summary>
		/// <returns></returns>
		public UnitClassItem GetUnitClassInfo()
		{
			int idx = Utility.mClassList.FindClass(mSide, mUnitClass);
			UnitClassItem item;
			if (idx >= 0)
			{
				item = Utility.mClassList.GetItem(idx);
			}
			else
			{
				// When the side and class pair is not found, item 0 is returned in place of a
				// match.
				item = Utility.mClassList.GetItem(0);		// the first item should be an error item.
				logger.Info("GetUnitClassInfo: Can't find side " + mSide + ", class '" +
					mUnitClass + "', using 0");
			}

			return (item);
		}

		public Texture2D GetSquadronImage()
		{
			UnitClassItem item = GetUnitClassInfo();
			if (item == null)
			{
				// A null class item gets the "error" texture instead of a null image.
				return (Utility.mTextureList.GetTexture2D("error"));
			}

			Texture2D txImage = item.RUnitImage;
			return (txImage);
		}

		public Unit.SupplyColor DetermineSupplyColor(Squadron aNeedSqd)
		{
			// Checked before the division so a zero or negative maximum never reaches it.
			if (mMaxAmt <= 0)			// Sanity check
			{
				return (Unit.SupplyColor.RED);
			}

			// A DEFT_MAX maximum is always FULL whatever CurAmt is. A default Squadron gets this
			// maximum from Reset.
			if (mMaxAmt == DEFT_MAX)		// infinite supply (e.g. minerals)
			{
				return (Unit.SupplyColor.FULL);
			}

			Unit.SupplyColor supColor;
			double percent;
			// Done in double so the ratio is not truncated. 45 of 100 gives 0.45 and YELLOW, where
			// integer division would give 0 and RED.
			percent = (mCurAmt * 1.0) / (mMaxAmt * 1.0);
			if (percent >= 0.9)
			{
				supColor = Unit.SupplyColor.FULL;
			}
			else if (percent >= 0.75)
			{
				supColor = Unit.SupplyColor.WHITE;
			}
			else if (percent >= 0.6)
			{
				supColor = Unit.SupplyColor.LTYELLOW;
			}
			else if (percent >= 0.45)
			{
				supColor = Unit.SupplyColor.YELLOW;
			}
			else if (percent >= 0.3)
			{
				supColor = Unit.SupplyColor.ORANGE;
			}
			else
			{
				supColor = Unit.SupplyColor.RED;
			}

			return (supColor);
		}

		public void SetCurItems(bool aSelectAll)
		{
			if (aSelectAll)
			{
				// On a default squadron this fills CurAmt to DEFT_MAX.
				mCurAmt = mMaxAmt;
			}
			else
			{
				mCurAmt = 0;
			}
		}

		#region Serialization and Deserialization
		/// <summary>	Serialize this instance to an XML string.
		/// </summary>
		/// <returns></returns>
		public string ToXML()
		{
			try
			{
				XmlSerializer x = new XmlSerializer(typeof(Squadron));
				StringWriter w = new StringWriter();
				x.Serialize(w, this);
				return (w.ToString());
			}
			catch (Exception ex)
			{
				logger.Error(
					"ToXML: Exception '" + ex + "'");
				throw (new Exception("ToXML", ex));
			}
		}

		///
		/// FromXML(this_type, xmlString)
		///
		/// Deserialize an instance of this class from an XML string.
		///
		public Squadron FromXML(String xml)
		{
			Squadron S = null;
					if (xml != null && xml.Length > 0)
			{
				try
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(Squadron));
					StringReader reader = new StringReader(xml);
					S = (Squadron)xmlSerializer.Deserialize(reader);
				}
				catch (Exception e)
				{
					logger.Error("FromXML: Got exception '" + e + "'");
					throw (new Exception("FromXML", e));
				}
			}
			return (S);
		}
		#endregion Serialization and Deserialization

		/// <summary>	Set the internals to their default values.
		/// </summary>
		private void Reset()
		{
			mCurAmt = 0;
			mMaxAmt = DEFT_MAX;
			mUnitClass = "";
			mSide = Player.SideColor.INVALID;
			mSquadronID = Squadron.INVALID;
		}

		/// <summary>	Set the internals to new values.
		/// </summary>
		/// <param name="aCurAmt"></param>
		/// <param name="aMaxAmt"></param>
		/// <param name="aShipClass"></param>
		/// <param name="aSide"></param>
		/// <param name="aGroupID"></param>
		private void Set(int aCurAmt, int aMaxAmt,
							string aShipClass, Player.SideColor aSide, int aGroupID)
		{
			this.Reset();
			mCurAmt = aCurAmt;
			mMaxAmt = aMaxAmt;
			mUnitClass = aShipClass;
			mSide = aSide;
			mSquadronID = aGroupID;
		}

		/// <summary>	Set internals to new values
		/// </summary>
		/// <param name="from"></param>
		private void Set(Squadron from)
		{
			// Copying a squadron whose ID is INVALID calls GetNextId again for every copy, so each
			// copy takes its own value.
			mCurAmt = from.mCurAmt;
			mMaxAmt = from.mMaxAmt;
			mUnitClass = from.mUnitClass;
			mSide = from.mSide;
			// Squadron IDs are the values that tie core objects to our support objects
			// When we do a copy operation, copy the squad ID unless it's INVALID, meaning
			// we are a new object.  When we copy a new one, we need to assign a new number.
			if (from.mSquadronID == Squadron.INVALID)
			{
				mSquadronID = Utility.GetNextId();
			}
			else
			{
				mSquadronID = from.mSquadronID;
			}
		}
	}
}
