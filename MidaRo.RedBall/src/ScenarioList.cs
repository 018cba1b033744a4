/*
 * Holds an ordered list of Scenario objects plus a current index, where -1 means nothing is
 * selected. Items can be added, looked up by position or by Parameters.Title, removed,
 * deep-copied, logged through NLog, and round-tripped to XML. XmlSerializer works through the
 * public TheList and CurIdx properties, so those two are what the XML carries. Out-of-range
 * lookups return null, -1 or false rather than throwing.
 */
using System.Linq;

namespace MidaRo.RedBall
{
	[System.Serializable]
	public class ScenarioList
	{
		#region Fields

		public static string CLASS_NAME = typeof(ScenarioList).ToString();
		private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		private System.Collections.Generic.List<Scenario> mTheList;
		/// <summary>
		/// Set by Reset to -1; the property setter stores any value without checking it against the
		/// list.
		/// </summary>
		private int mCurIdx;

		#endregion Fields

		#region Properties

		public System.Collections.Generic.List<Scenario> TheList
		{
			get { return mTheList; }
			set { mTheList = value; }
		}

		public int CurIdx
		{
			get { return mCurIdx; }
			set { mCurIdx = value; }
		}

		#endregion Properties

		#region Constructors

		public ScenarioList()
		{
			Reset();
		}

		/// <summary>
		/// Relies on Set to build the list, so a null aList throws when its list is read.
		/// </summary>
		public ScenarioList(ScenarioList aList)
		{
			Set(aList);
		}

		#endregion Constructors

		#region Methods

		public void Reset()
		{
			mTheList = new System.Collections.Generic.List<Scenario>();
			mCurIdx = -1;
		}

		/// <summary>
		/// Deep copy: each Scenario is rebuilt through its copy constructor, so edits to the copy's
		/// items leave the source's items alone. CurIdx is copied as is.
		/// </summary>
		public void Set(ScenarioList from)
		{
			mTheList = new System.Collections.Generic.List<Scenario>();
			for (int i = 0; i < from.mTheList.Count; i++)
			{
				mTheList.Add(new Scenario(from.mTheList[i]));
			}
			mCurIdx = from.mCurIdx;
		}

		public void AddItem(Scenario item)
		{
			mTheList.Add(item);
		}

		public override string ToString()
		{
			string ret = "ScenarioList item: CurIdx=" + mCurIdx + ", count=" + mTheList.Count() + "\r\n";
			for (int i = 0; i < mTheList.Count(); i++)
			{
				ret += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
			}
			ret += "End of ScenarioList";
			return ret;
		}

		public int GetCount()
		{
			return mTheList.Count;
		}

		public Scenario GetItem(int idx)
		{
			if ((idx < 0) || (idx >= mTheList.Count))
			{
				return null;
			}
			return mTheList[idx];
		}

		/// <summary>
		/// Only the list shrinks; mCurIdx is not adjusted. Removing index 1 while CurIdx is 2
		/// leaves CurIdx pointing at what was item 3.
		/// </summary>
		public bool RemoveAt(int aIdx)
		{
			if ((aIdx < 0) || (aIdx >= mTheList.Count))
			{
				return false;
			}
			mTheList.RemoveAt(aIdx);
			return true;
		}

		/// <summary>
		/// Returns the first position whose title matches by string equality, so with duplicate
		/// titles later ones are never found.
		/// </summary>
		public int FindTitle(string aTitle)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				if (mTheList[i].Parameters.Title == aTitle)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// The header line is followed by one call per item, each indented four spaces and prefixed
		/// with its index.
		/// </summary>
		public void Logit(NLog.LogLevel lvl, string hdr)
		{
			logger.Log(lvl, hdr + " ScenarioList: CurIdx=" + mCurIdx + ", item count=" + mTheList.Count() + ":");
			for (int i = 0; i < mTheList.Count(); i++)
			{
				mTheList[i].Logit(lvl, "    ", "[" + i + "]:");
			}
			logger.Log(lvl, "    End of ScenarioList");
		}

		/// <summary>
		/// Log like Logit, but logs each Item on a new line.  Prettier than Logit, which can make
		/// for a very long logging line.
		/// </summary>
		public void LogitL(NLog.LogLevel lvl, string hdr)
		{
			logger.Log(lvl, hdr + " ScenarioList: CurIdx=" + mCurIdx + ", item count=" + mTheList.Count() + ":");
			for (int i = 0; i < mTheList.Count(); i++)
			{
				mTheList[i].LogitL(lvl, "    ", "[" + i + "]:");
			}
			logger.Log(lvl, "End of ScenarioList\r\n");
		}

		/// <summary>
		/// Writes UTF-8 without a byte-order mark, indented two spaces, then decodes the buffer
		/// back to a string. Any failure is logged and rethrown wrapped, with this class name plus
		/// ".ToXML" as its message.
		/// </summary>
		public string ToXML()
		{
			try
			{
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
				System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(ScenarioList));
				System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, new System.Text.UTF8Encoding(false));
				xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
				// This indents nicely rather than putting everything at the far left
				xmlTextWriter.Indentation = 2;
				xs.Serialize(xmlTextWriter, this);
				return UTF8ByteArrayToString(((System.IO.MemoryStream)xmlTextWriter.BaseStream).ToArray());
			}
			catch (System.Exception ex)
			{
				logger.Error("ToXML: Exception '" + ex + "'");
				throw new System.Exception(CLASS_NAME + ".ToXML", ex);
			}
		}

		static string UTF8ByteArrayToString(byte[] characters)
		{
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return (constructedString);
		}

		/// <summary>
		/// Never reads or changes this instance; it returns a new ScenarioList, or null when xml is
		/// null or empty.
		/// </summary>
		public ScenarioList FromXML(string xml)
		{
			ScenarioList retVal = null;
			if ((xml != null) && (xml.Length > 0))
			{
				try
				{
					System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ScenarioList));
					retVal = (ScenarioList)xmlSerializer.Deserialize(new System.IO.StringReader(xml));
				}
				catch (System.Exception ex)
				{
					logger.Error("FromXML: Got exception '" + ex + "'");
					throw new System.Exception(CLASS_NAME + ".FromXML", ex);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Same first-match search as FindTitle, but returns the Scenario itself, or null when no
		/// title matches.
		/// </summary>
		public Scenario GetTitle(string aTitle)
		{
			for (int i = 0; i < mTheList.Count(); i++)
			{
				Scenario s = mTheList[i];
				if (s.Parameters.Title == aTitle)
					return s;
			}
			return null;
		}

		/// <summary>
		/// Returns null both for the -1 "no selection" state and for an index left past the end.
		/// </summary>
		public Scenario GetCurScenario()
		{
			if ((mCurIdx < 0) || (mCurIdx >= mTheList.Count()))
			{
				return null;
			}
			return mTheList[mCurIdx];
		}

		#endregion Methods
	}
}
