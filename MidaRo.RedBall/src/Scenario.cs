/*
 * Holds a whole scenario in six parts: ScenParam settings, alliances, working values, main display
 * units, unit classes and events. Reset and both Set overloads create each part anew, and the
 * Scenario copy Set also replaces the shared Utility.mAllList. Saving calls Compress on every main
 * unit and every event, then serializes with XmlSerializer. Loading deserializes, calls Uncompress
 * on the same items, tries to give units with ID -1 a new ID, runs FixPath on the main list and
 * then copies the result into this instance. Logit and LogitL chain the matching methods of each
 * part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using NLog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.RedBall
{
	[Serializable()]
	public class Scenario
	{
		/// <summary>
		/// Full type name; WriteFile puts it in front of its error message.
		/// </summary>
		public static string CLASS_NAME = typeof(Scenario).ToString();
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Reset and both Set overloads replace each part as a whole.
		/// </summary>
		private ScenParam mParameters;
		private AllianceList mAllianceList;
		private MainDisplayUnitList mMduList;
		private UnitClassList mUnitClassList;
		private WorkingValues mMiscVars;
        private EventList mEventList;

        /// <summary>
        /// The setter stores the given instance as it is, whereas Set builds a new ScenParam from
        /// it.
        /// </summary>
        public ScenParam Parameters
		{
			set { mParameters = value; }
			get { return mParameters; }
		}

		/// <summary>
		/// Like the other part properties, the getter returns the stored object, so changes made
		/// through it affect this scenario.
		/// </summary>
		public AllianceList AllianceListValue
		{
			set { mAllianceList = value; }
			get { return mAllianceList; }
		}

		public WorkingValues MiscVarsValue
		{
			set { mMiscVars = value; }
			get { return mMiscVars; }
		}

		public MainDisplayUnitList MduListValue
		{
			set { mMduList = value; }
			get { return mMduList; }
		}

		public UnitClassList UnitClassListValue
		{
			set { mUnitClassList = value; }
			get { return mUnitClassList; }
		}

		public EventList EventListValue
		{
			set { mEventList = value; }
			get { return mEventList; }
		}

		//********************************
		// Constructors
		// 
		public Scenario()
		{
			// Starts with a new, empty instance of every part. XmlSerializer also calls this
			// constructor before filling the properties from XML.
			Reset();
		} // empty constructor

		public Scenario(
			ScenParam aParameters,
			AllianceList aAllList,
			WorkingValues aMiscVars,
            MainDisplayUnitList aMduList,
            UnitClassList aClassList,
			EventList aEvList
			)
		{
			// Each part is built with the matching type's constructor from the argument, rather
			// than storing the argument itself.
			Set(aParameters, aAllList, aMiscVars, aMduList, aClassList, aEvList);
		}

		//********************************
		// A constructor that takes an existing DataItem instance
		//
		public Scenario(Scenario aItem)
		{
			// Copies aItem through the Scenario Set, which also replaces Utility.mAllList.
			Set(aItem);
		}

		//********************************
		// Resets the attribute values
		//
		public void Reset()
		{
			// Each part gets a new object from its parameterless constructor, and the previous
			// objects are dropped.
			mParameters = new ScenParam();
			mAllianceList = new AllianceList();
			mMiscVars = new WorkingValues();
            mMduList = new MainDisplayUnitList();
            mUnitClassList = new UnitClassList();
            mEventList = new EventList();
		}

		//********************************
		// Sets the attribute values
		//
        public void Set(ScenParam aParameters, AllianceList aAllList, WorkingValues aMiscVars,
            MainDisplayUnitList aMduList, UnitClassList aClassList,
            EventList aEvList)
        {
			// Unlike the Scenario overload, this one leaves Utility.mAllList unchanged.
			mParameters = new ScenParam(aParameters);
			mAllianceList = new AllianceList(aAllList);
			mMiscVars = new WorkingValues(aMiscVars);
			mMduList = new MainDisplayUnitList(aMduList);
			mUnitClassList = new UnitClassList(aClassList);
            mEventList = new EventList(aEvList);
		}

		//********************************
		// Sets the attribute values
		//
		public void Set(Scenario from)
		{
			// from must not be null; each part is rebuilt from the matching field of from.
			mParameters = new ScenParam(from.mParameters);
			mAllianceList = new AllianceList(from.mAllianceList);
			// Also stores another AllianceList, built from the alliances of from, in the static
			// Utility.mAllList. ReadFile and the copy constructor therefore both change that
			// shared value.
			Utility.mAllList = new AllianceList(from.AllianceListValue);
			mMiscVars = new WorkingValues(from.mMiscVars);
			mMduList = new MainDisplayUnitList(from.mMduList);
			mUnitClassList = new UnitClassList(from.mUnitClassList);
			mEventList = new EventList(from.mEventList);
		}


		/// <summary>
		/// Combines the ScenParam summary with the counts of alliances, main units, unit classes
		/// and events.
		/// </summary>
		public override string ToString()
		{
			return ("mParameters='" + mParameters + 
				"', mAllianceList cnt=" + mAllianceList.GetCount() +
				", mUnitList cnt=" + mMduList.GetCount() +
				", mClassList cnt=" + mUnitClassList.GetCount() +
				", mEvList cnt=" + mEventList.GetCount()
				);
		}

		//********************************
		public void Logit(LogLevel aLevel, String aIndent, String aHeader)
		{
			// Builds the text first, then logs it at aLevel.
			string tmp = LogitToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, tmp);
		}

		//********************************
		public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
		{
			// speedup by seeing if we meet the logger level
			if (!Utility.WithinLoggerLevel(logger, aLevel))
			{
				// Returning here avoids asking each part for its text when the level is not
				// enabled.
				return "";
			}

			StringBuilder sb = new StringBuilder();

			sb.Append("\r\n");
			sb.Append(aIndent + aHeader + " Scenario:\r\n");
			// Parameters, alliances and working values get an empty indent and carry their indent
			// in the header. Units, classes and events get two spaces of indent. Classes use the
			// short LogitL form even in this full listing.
			sb.Append(mParameters.LogitToString(aLevel, "", "  Parameters:"));
            sb.Append(mAllianceList.LogitToString(aLevel, "", "  Alliances:"));
            sb.Append(mMiscVars.LogitToString(aLevel, "", "  WorkingValues:"));
            sb.Append("\r\n");
            sb.Append(mMduList.LogitToString(aLevel, "  ", "Units:"));
            sb.Append(mUnitClassList.LogitLToString(aLevel, "  ", "Classes:"));
            sb.Append(mEventList.LogitToString(aLevel, "  ", "Events:"));
			sb.Append(aIndent + "End of Scenario\r\n");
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

			StringBuilder sb = new StringBuilder();
			sb.Append("\r\n");
			sb.Append(aIndent + aHeader + " Scenario:\r\n");
			// Same layout as LogitToString, but every part, ScenParam included, gives its short
			// form.
			sb.Append(mParameters.LogitLToString(aLevel, "", "  Parameters:"));
			sb.Append(mAllianceList.LogitLToString(aLevel, "", "  Alliances:"));
			sb.Append(mMiscVars.LogitLToString(aLevel, "", "  WorkingValues:"));
			sb.Append("\r\n");
			sb.Append(mMduList.LogitLToString(aLevel, "  ", "Units:"));
			sb.Append(mUnitClassList.LogitLToString(aLevel, "  ", "Classes:"));
            sb.Append(mEventList.LogitLToString(aLevel, "  ", "Events:"));
			sb.Append(aIndent + "End of Scenario\r\n");
			return sb.ToString();
		} //LogitL

        //********************************
        //********************************
        private void FixUnitID(MainDisplayUnitList aMduL, EventList aEventList)
        {
            // Gives each unit whose UnitID is -1 an ID from Utility.GetNextUniqueID, first in the
            // main list and then in each event's unit list; existing IDs stay as they are. Each
            // call receives both complete lists. When it returns -1, the error is logged and the
            // unit keeps -1.
            int i;
			int UniqueID = -1;
			for (i = 0; i < aMduL.GetCount(); i++)
			{
				MainDisplayUnit item = aMduL.GetItem(i);
				if (item.UnitID == -1)
				{
					UniqueID = Utility.GetNextUniqueID(aMduL, aEventList);
					if (UniqueID != -1)
						item.UnitID = UniqueID;
					else
					{
						logger.Error("FixUnitID: Could not find unique ID for unit '" + item.Name + "', setting to invalid");
						item.UnitID = -1;
					}
				}
			}

			// Event unit lists are handled after the main list, so main units get their IDs first.
			for (i = 0; i < aEventList.GetCount(); i++)
			{
				MainDisplayUnitList eventMdL = aEventList.GetItem(i).EMduListValue;
				for (int j = 0; j < eventMdL.GetCount(); j++)
				{
					MainDisplayUnit item = eventMdL.GetItem(j);
					if (item.UnitID == -1)
					{
						UniqueID = Utility.GetNextUniqueID(aMduL, aEventList);
						if (UniqueID != -1)
							item.UnitID = UniqueID;
						else
						{
							logger.Error("FixUnitID: Could not find unique ID for unit '" + item.Name + "', setting to invalid");
							item.UnitID = -1;
						}
					}
				}
			}
        }

		/// <summary>
		/// Serializes into a MemoryStream through an XmlTextWriter with two-space indentation, then
		/// decodes the bytes into a string. Any exception is logged at Info and rethrown with the
		/// message ToXML.
		/// </summary>
		public String ToXML()
		{
			try
			{
				MemoryStream sw = new MemoryStream();

				XmlSerializer serializer = new XmlSerializer(typeof(Scenario));
				// UTF8Encoding(false) keeps a byte order mark out of the stream, so the decoded
				// string starts with the XML declaration rather than a U+FEFF character.
				XmlTextWriter writer = new XmlTextWriter(sw, new System.Text.UTF8Encoding(false));
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.Indentation = 2;
				serializer.Serialize(writer, this);
				// writer.BaseStream is the MemoryStream sw, and ToArray returns all bytes written
				// whatever the stream position.
				return UTF8ByteArrayToString(((MemoryStream)writer.BaseStream).ToArray());
			}
			catch (System.Exception e)
			{
				logger.Info("ToXML: Exception '" + e + "'");
				throw new System.Exception("ToXML", e);
			}
		}

		//--------------------------------------------------------------------
		static string UTF8ByteArrayToString(byte[] characters)
		{
			// Decodes the whole array as UTF-8; this default encoder puts a replacement character
			// in place of invalid sequences instead of throwing.
			UTF8Encoding encoding = new System.Text.UTF8Encoding();
			return(encoding.GetString(characters));
		}

		/// <summary>
		/// Returns a new Scenario and leaves this one unchanged. A null or empty string returns
		/// null without parsing. After deserializing it restores what WriteFile compressed, repairs
		/// missing unit IDs and runs FixPath on the main list. Any failure is logged and rethrown
		/// with the message FromXML.
		/// </summary>
		public Scenario FromXML(String xml)
		{
            int i;
			Scenario results = null;
			if ((xml != null) && (xml.Length > 0))
			{
				try
				{
					logger.Info("FromXML:1:");
					XmlSerializer serializer = new XmlSerializer(typeof(Scenario));
					results = (Scenario)(serializer.Deserialize(new StringReader(xml)));

					// A null result becomes an exception, which the catch below wraps again.
					if (results == null)
					{
						logger.Error("FromXML: Unable to deserialize scenario, returning null");
						throw new System.Exception("Failed to deserialize scenario");
					}

					// For the serialization to work, we need to convert from arrays
					// To HexLists
					MainDisplayUnitList MainMdL = results.MduListValue;
					MainMdL.Uncompress();

					// Need to do all event unit lists as well
					for (i = 0; i < results.EventListValue.GetCount(); i++)
					{
						// Each event is uncompressed as a whole, matching the per-event Compress
						// in WriteFile.
						results.EventListValue.GetItem(i).Uncompress();
					}
					// ID repair runs only after the main list and every event have been
					// uncompressed, and before FixPath.
					FixUnitID(MainMdL, results.mEventList);
					MainMdL.FixPath();
					MainMdL.Logit(LogLevel.Debug, "    ", "FromXML after Uncompress and fixPath:");
				}
				catch (System.Exception e)
				{
					logger.Error("FromXML: Got exception '" + e + "'");
					throw new System.Exception("FromXML", e);
				}
			}
			return (results);
		}

		//********************************
		public bool WriteFile(String fileName)
		{
			// Compresses every main unit and every event in place before serializing; FromXML
			// undoes this with Uncompress. Opening the StreamWriter creates or overwrites the
			// file. Any failure is logged at Info and returned as false.
			try
			{
				// System.IO is used for this
				System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName);
				int i;
				for (i = 0; i < mMduList.GetCount(); i++)
				{
					mMduList.GetItem(i).Compress();
				}

				// the events also
				for (i = 0; i < mEventList.GetCount(); i++)
				{
					mEventList.GetItem(i).Compress();
				}

				sw.Write(this.ToXML());
				sw.Close();
			}
			catch (System.Exception ex)
			{
				logger.Info(CLASS_NAME + ".WriteFile: Got exception '" + ex + "'");
				return (false);
			}

			return (true);
		}

		//********************************
		public bool ReadFile(String fileName)
		{
			// Reads the whole file, deserializes it with FromXML and copies the result into this
			// instance with the Scenario Set, which also replaces Utility.mAllList. On failure
			// only the exception message is logged, and false is returned.
			try
			{
				// System.IO is used for this
				System.IO.StreamReader sr = new System.IO.StreamReader(fileName);

				String fileText = sr.ReadToEnd();
				sr.Close();

				Scenario retVal = this.FromXML(fileText);
				this.Set(retVal);
			}
			catch (System.Exception ex)
			{
				logger.Info("ReadFile: Got exception '" + ex.Message + "'");
				return (false);
			}

			return (true);
		}

		//*********************************
		public static void Tester()
		{
			// Builds a small scenario and writes it to scenTest.xml in the working directory. It
			// then reads the file into a new Scenario and logs both, so the two logs can be
			// compared. A failure is logged and ends the test early.
			ScenParam scenParam;

			logger.Info("Tester:1: starting test");
			scenParam = new ScenParam("title",
				new List<string>(), 						//aDescList,
				5, 											//aRowSize,
				10, 										//aColSize,
				1, 											//aStartTurn,
				1,											//aVictTurn,
				10, 										//aEndTurn,
				ScenParam.ComplexityLevel.Basic,			//aComplexity
				"map",										//aMap
				new List<string>(),							//aDefeatResultList,
				new List<string>(),							//aAllyResultList,
				new List<string>(),							//aHistoricalResultList,
				new List<string>(),							//aVictoryResultList,
				"critical", 								//aCriticalObbjective
				false, false);								//aReformDestComnitern, aReformDestWestern);
				
			// Two alliances, name1 and name2, which differ in their second argument and in the
			// last flag.
			AllianceList allList = new AllianceList();
			allList.AddItem(new Alliance("name1", 1, 0, 100, new PlayerList(), true));
			allList.AddItem(new Alliance("name2", 2, 0, 100, new PlayerList(), false));

			WorkingValues miscVars = new WorkingValues(
				1, 2, WorkingValues.TurnPhase.START, 2,
				WorkingValues.ZoomLevel.Strategic, new Vector2(1, 10),
				50, 50, 25, 25, 100, 101, WorkingValues.Weather.CLEAR,
				new SquadronList(), Player.SideColor.WHITE, WorkingValues.AirSuperiority.STRONG,
				false, 2, Unit.FillBarType.NONE);

			MainDisplayUnitList mduL = new MainDisplayUnitList();

			DestPath aPath;
			HexList hexL = new HexList();
			WaypointList waypL = new WaypointList();

			Scenario scenario;
			try
			{
				logger.Info("Tester:2: starting first try section");
				// Utility.mWorkingValues is set to the test working values before the path,
				// squadrons and units are built.
				Utility.mWorkingValues = miscVars;

				hexL.AddItem(new HexItem(1, 1));
				hexL.AddItem(new HexItem(2, 2, Hex.PathColor.GREEN));
				hexL.AddItem(new HexItem(3, 3, Hex.PathColor.RED));
				waypL.AddItem(new WaypointItem(1, 1));
				waypL.AddItem(new WaypointItem(3, 3));
				// One DestPath, over three hexes and two waypoints, is shared by both test units.
				aPath = new DestPath(waypL, hexL);

				// Make up some unit classes to put in unit list
				UnitClassList unitClassL = new UnitClassList();
				unitClassL.AddItem(new UnitClassItem("class1", Player.SideColor.WHITE, null, null, 2, 3, 30, 30));
				unitClassL.AddItem(new UnitClassItem("class2", Player.SideColor.WHITE, null, null, 4, 5, 30, 30));

				// reload squadrons
				SquadronList sqL = new SquadronList();
				sqL.AddItem(new Squadron(1, 10, "class1", Player.SideColor.WHITE, 10));
				sqL.AddItem(new Squadron(2, 10, "class2", Player.SideColor.WHITE, 11));

				SquadronList atkL = new SquadronList();
				atkL.AddItem(new Squadron(4, 10, "class2", Player.SideColor.WHITE, 20));
				atkL.AddItem(new Squadron(5, 10, "class1", Player.SideColor.WHITE, 21));

				MainDisplayUnit mdu =
					new MainDisplayUnit(Unit.UType.COMBAT,
					Unit.SType.C_ARMOR, Unit.SType.C_ARMOR, new IntPoint(2, 3), aPath,
					1, Player.SideColor.WHITE,
					"Armor 1", "Arm1", atkL, sqL,
					true, false, 0, 0, 30, new Vector2(10, 10), new Vector2(20, 20), 0, false);
				mduL.AddItem(mdu);

				// The event carries its own unit list, so the round trip also covers a unit list
				// that FixUnitID walks after the main list.
				EventList evL = new EventList();
				MainDisplayUnitList eventUnitL = new MainDisplayUnitList();
				mdu =
					new MainDisplayUnit(Unit.UType.COMBAT,
					Unit.SType.C_INFANTRY, Unit.SType.C_INFANTRY, new IntPoint(4, 5), aPath,
					1, Player.SideColor.WHITE,
					"Armor 1", "Arm1", atkL, sqL,
					true, false, 0, 0, 30, new Vector2(10, 10), new Vector2(20, 20), 0, false);
				eventUnitL.AddItem(mdu);

				evL.AddItem(new EventItem(EventItem.EVENTTYPE.ADJUST_RATE, Player.SideColor.WHITE, 2,
					"estring", "estring2", "estring3", 1, eventUnitL, "text", false));

				// The constructor builds every part from these objects rather than storing them.
				scenario = new Scenario(scenParam, allList, miscVars, mduL, unitClassL, evL);
			}
			catch (System.Exception ex)
			{
				logger.Error("Tester: Create Scenario got ex: " + ex);
				return;
			}

			try
			{
				logger.Info("Tester:3: starting write test");
				scenario.Logit(LogLevel.Info, "", "Before write:");

				// WriteFile returns false instead of throwing, so the result has to be checked
				// here.
				if (!scenario.WriteFile("scenTest.xml"))
				{
					logger.Error("Tester: Write scenTest.xml failed");
					return;
				}	// if write

				// The fresh Scenario starts from Reset defaults and gets its content only from
				// ReadFile.
				Scenario scenario2 = new Scenario();

				if (!scenario2.ReadFile("scenTest.xml"))
				{
					logger.Error("Tester: Read scenTest.xml failed");
					return;
				}

				scenario2.Logit(LogLevel.Info, "", "After read back in:");
				logger.Info("Tester: returning success");
			}
			catch (System.Exception ex)
			{
				logger.Error("Tester: Scenario read/write got ex: " + ex);
			}
		} // tester
	} // class Scenario
} // namespace
