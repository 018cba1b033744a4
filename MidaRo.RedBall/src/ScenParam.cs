/*
 * Holds the settings of one scenario: title, description lines, board rows and columns, start,
 * victory and end rounds, complexity, map name, a threshold and four lists of result text. Reset
 * gives the starting values, the long Set and the copy Set fill an instance, and both Set
 * overloads rebuild each non-null list as a new List. XmlSerializer turns the public properties
 * into XML and back, and the file methods wrap it and report failure as false. Logit and LogitL
 * build text at two levels of detail and return early when the logger would discard it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using NLog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.RedBall
{
    //*********************************
	// Note that this is a serializable object

	[Serializable()]
	public class ScenParam
	{
		/// <summary>
		/// Reset puts this value in mSmallThreshold. The argument Set starts with Reset and has no
		/// threshold parameter, so an instance it builds, such as Tester's param2, reports
		/// SmallThreshold 3000.
		/// </summary>
		public const int DEFT_SMALL_THRESHOLD = 3000;		// default

		/// <summary>
		/// Holds the full type name, MidaRo.RedBall.ScenParam. It is public and static but not
		/// readonly, so any code can reassign it.
		/// </summary>
		public static string CLASS_NAME = typeof(ScenParam).ToString();
		/// <summary>
		/// Shared NLog logger for the class; the logging methods and the XML and file error paths
		/// all write through it.
		/// </summary>
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private string mTitle;
		private List<string> mDescList;
		private int mRowSize;
		private int mColSize;
		/// <summary>
		/// Reset sets the three round values to -1. The setters and both Set overloads store any
		/// int without range checks.
		/// </summary>
		private int mStartRound;
		private int mVictRound;
		private int mEndRound;
		private ComplexityLevel mComplexity;
		private string mCriticalObjective;
		private string mMap;
		private int mSmallThreshold;
		/// <summary>
		/// Each result list holds one text entry per element. Both Set overloads store null when
		/// given null, and otherwise store a new list with the same strings in order.
		/// </summary>
		private List<string> mDefeatResultList;
		private List<string> mAllyResultList;
		private List<string> mHistoricalResultList;
		private List<string> mVictoryResultList;

		public String Title
		{
			set { mTitle = value; }
			get { return mTitle; }
		}
		
		/// <summary>
		/// Reset clears both flags to false, and both Set overloads copy them.
		/// </summary>
		public bool ReformDestComnitern { set; get; }
		public bool ReformDestWestern { set; get; }

		/// <summary>
		/// The getter returns the stored list itself, so a caller that adds to it changes this
		/// instance. Only Reset and the two Set overloads create new lists.
		/// </summary>
		public List<string> DescList
		{
			set { mDescList = value; }
			get { return mDescList; }
		}

		public int RowSize
		{
			set { mRowSize = value; }
			get { return mRowSize; }
		}

		public int ColSize
		{
			set { mColSize = value; }
			get { return mColSize; }
		}

		public int StartRound
		{
			set { mStartRound = value; }
			get { return mStartRound; }
		}

		/// <summary>
		/// Apart from Reset, only this setter and the copy Set change the threshold. The argument
		/// Set leaves it at DEFT_SMALL_THRESHOLD.
		/// </summary>
		public int SmallThreshold
		{
			set { mSmallThreshold = value; }
			get { return mSmallThreshold; }
		}

		public int VictRound
		{
			set { mVictRound = value; }
			get { return mVictRound; }
		}

		public int EndRound
		{
			set { mEndRound = value; }
			get { return mEndRound; }
		}

		public ComplexityLevel Complexity
		{
			set { mComplexity = value; }
			get { return mComplexity; }
		}

		public String CriticalObjective
		{
			set { mCriticalObjective = value; }
			get { return mCriticalObjective; }
		}

		public string Map
		{
			set { mMap = value; }
			get { return mMap; }
		}

		public List<string> DefeatResultList
		{
			set { mDefeatResultList = value; }
			get { return mDefeatResultList; }
		}

		public List<string> AllyResultList
		{
			set { mAllyResultList = value; }
			get { return mAllyResultList; }
		}

		public List<string> HistoricalResultList
		{
			set { mHistoricalResultList = value; }
			get { return mHistoricalResultList; }
		}

		public List<string> VictoryResultList
		{
			set { mVictoryResultList = value; }
			get { return mVictoryResultList; }
		}

		//********************************
		// Constructors
		// 
		public ScenParam()
		{
			// XmlSerializer also calls this constructor. It then overwrites the Reset values
			// through the property setters for each element it finds in the XML.
			Reset();
		} // empty constructor

		public ScenParam(
			string aTitle,
			List<string> aDescList,
			int aRowSize,
			int aColSize,
			int aStartTurn,
			int aVictTurn,
			int aEndTurn,
			ComplexityLevel aComplexity,
			string aMap,
			List<string> aDefeatResultList,
			List<string> aAllyResultList,
			List<string> aHistoricalResultList,
			List<string> aVictoryResultList,
			string aCriticalObj,
			bool aReformDestComnitern,
			bool aReformDestWestern
			)
		{
			// Set runs Reset first, so the threshold, which has no parameter here, keeps its
			// default.
			Set(aTitle, aDescList, aRowSize, aColSize, aStartTurn, aVictTurn, aEndTurn,
				 aComplexity, aMap, aDefeatResultList, aAllyResultList,
				aHistoricalResultList, aVictoryResultList, aCriticalObj,
				aReformDestComnitern, aReformDestWestern);
		}

		//********************************
		// A constructor that takes an existing DataItem instance
		//
		public ScenParam(ScenParam aItem)
		{
			// aItem must not be null, because the copy Set reads its fields directly. Its lists
			// are duplicated rather than shared.
			Set(aItem);
		}

		//********************************
		// Resets the attribute values
		//
		public void Reset()
		{
			// Defaults are an empty title and lists, board size zero, rounds at -1, Basic
			// complexity, map name "error", threshold 3000 and both flags false.
			mTitle = "";
			mDescList = new List<string>();
			mRowSize = 0;
			mColSize = 0;
			mStartRound = -1;
			mVictRound = -1;
			mEndRound = -1;
			mComplexity = ComplexityLevel.Basic;
			mCriticalObjective = "";
			mMap = "error";			// no defalt map
			mSmallThreshold = DEFT_SMALL_THRESHOLD;
			mDefeatResultList = new List<string>();
			mHistoricalResultList = new List<string>();
			mVictoryResultList = new List<string>();
			this.ReformDestComnitern = false;
			this.ReformDestWestern = false;
		}

		//********************************
		// Sets the attribute values
		// 
		public void Set(
			string aTitle,
			List<string> aDescList,
			int aRowSize,
			int aColSize,
			int aStartTurn,
			int aVictTurn,
			int aEndTurn,
			ComplexityLevel aComplexity,
			string aMap,
			List<string> aDefeatResultList,
			List<string> aAllyResultList,
			List<string> aHistoricalResultList,
			List<string> aVictoryResultList,
			string aCriticalObj,
			bool aReformDestComnitern,
			bool aReformDestWestern)
		{
			// Reset comes first so that SmallThreshold returns to 3000 instead of keeping a value
			// from an earlier call.
			Reset();
			mTitle = aTitle;

			// A null description list is stored as null. Otherwise a new list takes the same
			// strings in order, so later adds to aDescList do not reach this object. An empty
			// input gives an empty new list.
			if (aDescList == null)
			{
				mDescList = null;
			} else
			{
				mDescList = new List<string>();
				for (int i = 0; i < aDescList.Count; i++)
				{
					mDescList.Add(aDescList[i]);
				}
			} 	// else we have a list

			mRowSize = aRowSize;
			mColSize = aColSize;
			mStartRound = aStartTurn;
			mVictRound = aVictTurn;
			mEndRound = aEndTurn;
			mComplexity = aComplexity;
			mCriticalObjective = aCriticalObj;
			mMap = aMap;
			this.ReformDestComnitern = aReformDestComnitern;
			this.ReformDestWestern = aReformDestWestern;

			// The four result lists follow the same null-or-copy rule. In Tester, the single
			// defeatList passed for both defeat and ally results becomes two separate lists here.
			if (aDefeatResultList == null)
			{
				mDefeatResultList = null;
			} else
			{
				mDefeatResultList = new List<string>();
				for (int i = 0; i < aDefeatResultList.Count; i++)
				{
					mDefeatResultList.Add(aDefeatResultList[i]);
				}
			}	// else we have a list

			if (aAllyResultList == null)
			{
				mAllyResultList = null;
			} else
			{
				mAllyResultList = new List<string>();
				for (int i = 0; i < aAllyResultList.Count; i++)
				{
					mAllyResultList.Add(aAllyResultList[i]);
				}
			}	// else we have a list

			if (aHistoricalResultList == null)
			{
				mHistoricalResultList = null;
			} else
			{
				mHistoricalResultList = new List<string>();
				for (int i = 0; i < aHistoricalResultList.Count; i++)
				{
					mHistoricalResultList.Add(aHistoricalResultList[i]);
				}
			}	// else we have a list

			if (aVictoryResultList == null)
			{
				mVictoryResultList = null;
			} else
			{
				mVictoryResultList = new List<string>();
				for (int i = 0; i < aVictoryResultList.Count; i++)
				{
					mVictoryResultList.Add(aVictoryResultList[i]);
				}
			}	// else we have a list
		} 	// set with arguments

		/// <summary>
		/// Unlike the argument Set, this overload does not call Reset and does copy
		/// mSmallThreshold, so a copy keeps a non-default threshold. from must not be null.
		/// </summary>
		public void Set(ScenParam from)
		{
			mTitle = from.mTitle;
			mSmallThreshold = from.mSmallThreshold;
			if (from.mDescList == null)
			{
				mDescList = null;
			} else
			{
				mDescList = new List<string>();
				for (int i = 0; i < from.mDescList.Count; i++)
				{
					mDescList.Add(from.mDescList[i]);
				}
			} // else we have a list

			mRowSize = from.mRowSize;
			mColSize = from.mColSize;
			mStartRound = from.mStartRound;
			mVictRound = from.mVictRound;
			mEndRound = from.mEndRound;
			mComplexity = from.mComplexity;
			mCriticalObjective = from.mCriticalObjective;
			mMap = from.mMap;
			this.ReformDestComnitern = from.ReformDestComnitern;
			this.ReformDestWestern = from.ReformDestWestern;

			// Result lists are duplicated with the same null-or-copy rule as in the argument Set.
			if (from.mDefeatResultList == null)
			{
				mDefeatResultList = null;
			} else
			{
				mDefeatResultList = new List<string>();
				for (int i = 0; i < from.mDefeatResultList.Count; i++)
				{
					mDefeatResultList.Add(from.mDefeatResultList[i]);
				}
			}	// else we have a list

			if (from.mAllyResultList == null)
			{
				mAllyResultList = null;
			} else
			{
				mAllyResultList = new List<string>();
				for (int i = 0; i < from.mAllyResultList.Count; i++)
				{
					mAllyResultList.Add(from.mAllyResultList[i]);
				}
			}	// else we have a list

			if (from.mHistoricalResultList == null)
			{
				mHistoricalResultList = null;
			} else
			{
				mHistoricalResultList = new List<string>();
				for (int i = 0; i < from.mHistoricalResultList.Count; i++)
				{
					mHistoricalResultList.Add(from.mHistoricalResultList[i]);
				}
			}	// else we have a list

			if (from.mVictoryResultList == null)
			{
				mVictoryResultList = null;
			} else
			{
				mVictoryResultList = new List<string>();
				for (int i = 0; i < from.mVictoryResultList.Count; i++)
				{
					mVictoryResultList.Add(from.mVictoryResultList[i]);
				}
			}	// else we have a list
		}

		/// <summary>
		/// XmlSerializer writes the public read/write properties, list entries included, into a
		/// StringWriter. Any exception is logged and rethrown, wrapped in an Exception whose
		/// message is ToXML.
		/// </summary>
		public String ToXML()
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ScenParam));
				StringWriter sw = new StringWriter();
				serializer.Serialize(sw, this);
				return sw.ToString();
			}
			catch (System.Exception e)
			{
				logger.Error("ToXML: Exception '" + e + "'");
				throw new System.Exception("ToXML", e);
			}
		}

		/// <summary>
		/// Returns a new instance and leaves this one untouched. A null or empty string returns
		/// null without parsing, and a parse error is logged and rethrown with the message FromXML.
		/// </summary>
		public ScenParam FromXML(String xml)
		{
			ScenParam results = null;
			if ((xml != null) && (xml.Length > 0))
			{
				try
				{
					XmlSerializer serializer = new XmlSerializer(typeof(ScenParam));
					// Deserialize builds the object through the parameterless constructor, so any
					// element missing from the XML keeps its Reset default.
					results = (ScenParam)(serializer.Deserialize(new StringReader(xml)));
				}
				catch (System.Exception e)
				{
					logger.Error("FromXML: Got exception '" + e + "'");
					throw new System.Exception("FromXML", e);
				}
			}
			return (results);
		}

		/// <summary>
		/// Writes the ToXML text to fileName, creating or overwriting the file. Any failure,
		/// including one from ToXML, is logged and returned as false instead of thrown.
		/// </summary>
		public bool WriteFile(String fileName)
		{
			try
			{
				// System.IO is used for this
				System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName);
				sw.Write(this.ToXML());
				sw.Close();
			}
			catch (System.Exception ex)
			{
				logger.Error("WriteFile: Got exception '" + ex + "'");
				return (false);
			}

			return (true);
		}

		/// <summary>
		/// Reads the whole file, deserializes it and copies the values into this instance with the
		/// copy Set. Any failure is logged and returned as false.
		/// </summary>
		public bool ReadFile(String fileName, bool translateClear)
		{
			try
			{
				// System.IO is used for this
				System.IO.StreamReader sr = new System.IO.StreamReader(fileName);

				String fileText = sr.ReadToEnd();
				sr.Close();

				this.Set(this.FromXML(fileText));
			}
			catch (System.Exception ex)
			{
				logger.Error("ReadFile: Got exception '" + ex + "'");
				return (false);
			}

			return (true);
		}

		//********************************
		public override string ToString()
		{
			// One-line summary. For a freshly reset instance it gives mTitle=', mDescList Cnt=0,
			// mRowSize=0, mColSize=0, mStartTurn=-1, mVictTurn=-1, mEndTurn=-1, Map='error'.
			return ("mTitle='" + mTitle + ", mDescList Cnt=" + mDescList.Count +
				", mRowSize=" + mRowSize + ", mColSize=" + mColSize +
				", mStartTurn=" + mStartRound + ", mVictTurn=" + mVictRound + ", mEndTurn=" + mEndRound +
				", Map='" + mMap + "'");

		} // ToString

		//********************************
		// --------------------
		// Logging functions
		// --------------------
		// 
		// Logit()
		//

		//********************************
		public void Logit(LogLevel aLevel, String aIndent, String aHeader)
		{
			// Builds the text first and then logs it at aLevel; when that level is not enabled,
			// the text is empty.
			string tmp = LogitToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, tmp);
		}

		//********************************
		public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
		{
			// speedup by seeing if we meet the logger level
			if (!Utility.WithinLoggerLevel(logger, aLevel))
			{
				// Returning early avoids building the multi-line text when the logger would
				// discard it.
				return "";
			}

			StringBuilder sb = new StringBuilder();
			int i;

			// Writes a header line, then the map, then the board size. Each description, defeat,
			// historical and victory entry follows on its own indented line as [index]:text, and
			// the text ends with an End of ScenParam marker.
			sb.Append(aIndent + aHeader +
				" ScenParam: mTitle='" + mTitle + "', mStartTurn=" + mStartRound +
				", mVictTurn=" + mVictRound +
				", mEndTurn=" + mEndRound + "\r\n");

			sb.Append(aIndent + "    Map='" + mMap + "'\r\n");
			sb.Append(aIndent + "    mRowSize=" + mRowSize + ", mColSize=" + mColSize +
				", DescList(cnt=" + mDescList.Count + "):\r\n");
			for (i = 0; i < mDescList.Count; i++)
			{
				sb.Append(aIndent + "    [" + i + "]:" + mDescList[i] + "\r\n");
			}
			sb.Append(aIndent + "    DefeatResultList(cnt=" + mDefeatResultList.Count + "):\r\n");
			for (i = 0; i < mDefeatResultList.Count; i++)
			{
				sb.Append(aIndent + "    [" + i + "]:" + mDefeatResultList[i] + "\r\n");
			}
			sb.Append(aIndent + "    HistoricalResultList(cnt=" + mHistoricalResultList.Count + "):\r\n");
			for (i = 0; i < mHistoricalResultList.Count; i++)
			{
				sb.Append(aIndent + "    [" + i + "]:" + mHistoricalResultList[i] + "\r\n");
			}
			sb.Append(aIndent + "    VictoryResultList(cnt=" + mVictoryResultList.Count + "):\r\n");
			for (i = 0; i < mVictoryResultList.Count; i++)
			{
				sb.Append(aIndent + "    [" + i + "]:" + mVictoryResultList[i] + "\r\n");
			}
			sb.Append(aIndent + "    End of ScenParam\r\n");

			return sb.ToString();
		} //Logit

		//********************************
		public void LogitL(LogLevel aLevel, string aIndent, String aHeader)
		{
			string tmp = LogitLToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, tmp);
		}

		//********************************
		public String LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
		{
			// speedup by seeing if we meet the logger level
			if (!Utility.WithinLoggerLevel(logger, aLevel))
			{
				return "";
			}

			// Short form: one line with only the description and defeat list counts and the board
			// size.
			StringBuilder sb = new StringBuilder();
			// We exclude all strings from this, this is "LogitL" so a compressed string
			sb.Append(aIndent + aHeader +
				" ScenParam: mDescList Cnt=" + mDescList.Count +
				", mRowSize=" + mRowSize + ", mColSize=" + mColSize +
				", mDefeatResultList Cnt=" + mDefeatResultList.Count + "\r\n");

			return sb.ToString();
		} //LogitL

		//*********************************
		public static bool Tester()
		{
			// Builds three instances to exercise the constructors and the two logging forms. The
			// results are only logged; the method returns true once it reaches the end.
			ScenParam param1;
			List<string> descList = new List<string>();
			descList.Add("This line 1.");
			descList.Add("This line 2.");
			descList.Add("This line 3.");
			List<string> defeatList = new List<string>();
			defeatList.Add("Defeat line 1.");
			List<string> historicList = new List<string>();
			historicList.Add("Historic line 1.");
			List<string> victoryList = new List<string>();
			victoryList.Add("Victory line 1.");

			param1 = new ScenParam();
			logger.Info("Tester:2: empty ui1='" + param1.ToString() + "'");

			ScenParam param2 = new ScenParam("Title", descList, 10, 5, 1, 1, 12,
				ComplexityLevel.Basic, "error", defeatList, defeatList, historicList, victoryList,
				"critical", false, false);
			param2.Logit(LogLevel.Info, "", "Tester:3: arg constructor:");

			// param1 becomes a copy of param2. Setting its StartRound to 2 leaves param2 at 1,
			// because the copy holds its own values.
			param1 = new ScenParam(param2);
			param1.StartRound = 2;
			param1.LogitL(LogLevel.Info, "", "Tester:3.5: copy construc:");

			// param3 uses Intermediate complexity and rounds 1, 3 and 30, and is logged only in
			// the short LogitL form.
			ScenParam param3 = new ScenParam("Title2", descList, 10, 5, 1, 3, 30,
				ComplexityLevel.Intermediate, "error", defeatList, defeatList, historicList, victoryList,
				"critical", false, false);
			param3.LogitL(LogLevel.Info, "", "Tester:3.7: LogitL:");
			return true;
		} // tester

		/// <summary>
		/// Complexity setting of a scenario; Reset chooses Basic.
		/// </summary>
		public enum ComplexityLevel
		{
			Basic,
			Intermediate,
			Advanced
		}
	} // class ScenParam
} // namespace
