using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;


namespace MidaRo.RedBall
{
	/// <summary>
	/// The EventList class holds the list of EventItems. It is a
	///  list that allows you to clone the list, clears the list, adds items to, removes an item, and
	///  so on.
	/// 
	/// Using this list:
	/// Reset initializes memory
	/// </summary>
	[Serializable]
	public class EventList
	{
		public static String CLASS_NAME = "EventList";
		private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// EvList is the list of events for this class.
        /// </summary>
        private List<EventItem> mEvList;
        /// <summary>
        /// mCurIdx is the index of the current item.
        /// </summary>
        private int mCurIdx;

        /// <summary>
        /// EvList is a public accessor get and set for the event list.
        /// </summary>
        public List<EventItem> EvList
        {
            set
            {
                mEvList = value;
            }
            get
            {
                return (mEvList);
            }
        }

        /// <summary>
        /// Default Constructor. Initialize this class instance.
        /// </summary>
        public EventList()
        {
            // XmlSerializer needs this public parameterless constructor. Reset gives an empty,
            // non-null list with CurIdx -1.
            Reset();
            return;
        }

        /// <summary>
        /// Constructor with list.
        /// The from list is copied into this EventList.
        /// </summary>
        /// <param name="aList"></param>
        public EventList(EventList aList)
        {
            // aList must not be null. Its items are copied, not shared.
            Set(aList);
            return;
        }

        public int CurIdx { get => mCurIdx; set => mCurIdx = value; }

        /// <summary>
        /// Reset
        /// Sets the item count to zero.
        /// </summary>
        public void Reset()
		{
            mEvList = new List<EventItem>();
            // -1 means there is no current item, and GetCurEventItem returns null for it.
            mCurIdx = -1;
			return;
		}

		/// <summary>
		/// Set this class's data to the from.
		/// </summary>
		public void Set(EventList from)
		{
            // mEvList is replaced before from is read, and from must not be null. Items are copied
            // through the EventItem copy constructor, so later changes to from's items do not
            // reach this list.
            mEvList = new List<EventItem>();
            for (int i = 0; i < from.mEvList.Count; i++)
            {
				mEvList.Add(new EventItem(from.mEvList[i]));
			}
            mCurIdx = from.mCurIdx;
            return;
        }

		/// <summary>
		/// Used to add an item to this list.
		/// </summary>
		public void AddItem(EventItem item)
		{
            mEvList.Add(item);
			return;
		}

        /// <summary>
        /// Used to appends a second list onto this list.
        /// </summary>
        public void Append(EventList aList)
        {
            for (int i = 0; i < aList.GetCount(); i++)
            {
                // This shares the EventItem instances with aList rather than copying them, unlike
                // Set.
                mEvList.Add(aList.GetItem(i));
            }
        }

		/// <summary>
		/// Get the number of items in this list.
		/// </summary>
		public int GetCount()
		{
            return (mEvList.Count);
		}

        /// <summary>
        /// Get the item where idx is the 0 based index into the list.
        /// </summary>
        public EventItem GetItem(int idx)
        {
            // Only the upper bound is checked. An index past the end gives null, but a negative
            // index throws from List.
            if (idx >= mEvList.Count)
            {
                return (null);
            }

            return (mEvList[idx]);
        }

        /// <summary>
        /// Remove one item.
        /// </summary>
        /// <param name="aIdx"></param>
        /// <returns></returns>
        public bool RemoveAt(int aIdx)
        {
            // An out-of-range index returns false instead of throwing.
            if (aIdx < 0 || aIdx >= mEvList.Count)
            {
                return (false);
            }

            mEvList.RemoveAt(aIdx);
            return (true);
        }

        /// <summary>
        /// Finds the event of type aEType.
        /// </summary>
        /// <returns>index of item found or -1 if not found.</returns>
        public int FindEvType(EventItem.EVENTTYPE aEType)
        {
            for (int i = 0; i < mEvList.Count; i++)
            {
                // Only the first event of that type is returned.
                if (mEvList[i].EType == aEType)
                {
                    return (i);
                }
            }
            return (-1);
        }

		/// <summary>
		/// Finds with the index mEvList of the EventItem that contains the unit with aFleetId.
		/// Returns this index or -1 if no item contains the unit with aFleetId.
		/// </summary>
		/// <returns>index of item found or -1 if not found.</returns>
		public int FindUnitId(int aFleetId)
        {
			for (int i = 0; i < mEvList.Count; i++)
			{
				// The first event holding the unit is returned; later events with the same unit
				// are not reported.
				if (mEvList[i].FindUnitId(aFleetId) != -1)
				{
					return (i);
				}
			}
			return (-1);
        }

        /// <summary>
        /// Return a unique ID for this list. Uses Utility.GetNextId(), checks each against the 
        /// existing list of unit ids. Loops 200 times. Should never need to.
        /// </summary>
        public int GetNextUniqueID()
        {
            // This makes at most 200 draws from Utility.GetNextId. An id is accepted when no event
            // holds a unit with it, and callers must handle -1 when all 200 draws collide.
            for (int i = 0; i < 200; i++)
            {
                int a = Utility.GetNextId();
                if (FindUnitId(a) == -1)
                {
                    return (a);
                }
            }
            return (-1);
        }

        /// <summary>
        /// ToString for this class instance.
        /// </summary>
        public override string ToString()
		{
            String outStr = "EventList. CurIdx=" + mCurIdx + ", item count=" + mEvList.Count() + "\r\n";
            for (int i = 0; i < mEvList.Count(); i++)
            {
                outStr += "[" + i + "]:" + mEvList[i].ToString() + "\r\n";
            }
            outStr += "End of EventList";
			return (outStr);
		}

        /// <summary>
        /// Logit - Log, with aIndent to each printed line.
        /// </summary>
        /// <param name="aLevel">Log Level - Info, Debug, etc.</param>
        /// <param name="aIndent">Indent, usually "".</param>
        /// <param name="aHeader">A header for the dump, used to disinguish usage, e.g. "In FinalUpdate".</param>
        public void Logit(LogLevel aLevel, String aIndent, String aHeader)
        {
            String outString = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, outString);
            return;
        }

        /// <summary>
        /// LogitToString - Log, with aIndent to each printed line.
        /// </summary>
        /// <param name="aLevel">Log Level - Info, Debug, etc.</param>
        /// <param name="aIndent">Indent, usually "".</param>
        /// <param name="aHeader">A header for the dump, used to disinguish usage, e.g. "In FinalUpdate".</param>
        public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
        {
            // An empty string is returned when aLevel is filtered out, so no item strings are
            // built.
            if (!Utility.WithinLoggerLevel(logger, aLevel))
            {
                //  Nothing to do
                return ("");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("\r\n");
            sb.Append(aIndent + aHeader + " EventList. CurIdx=" + mCurIdx +
                ", item count=" + mEvList.Count() + ":\r\n");
            for (int i = 0; i < mEvList.Count(); i++)
            {
                // Items are indented two spaces deeper than the header line.
                sb.Append( mEvList[i].LogitToString(aLevel, aIndent + "  ", "[" + i + "]:"));
            }
            sb.Append(aIndent + "End of EventList\r\n");
            return (sb.ToString());
        }
        /// <summary>
        /// Logit - Log, with aIndent to each printed line.
        /// </summary>
        /// <param name="aLevel">Log Level - Info, Debug, etc.</param>
        /// <param name="aIndent">Indent, usually "".</param>
        /// <param name="aHeader">A header for the dump, used to disinguish usage, e.g. "In FinalUpdate".</param>
        public void LogitL(LogLevel aLevel, String aIndent, String aHeader)
        {
            String outString = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, outString);
            return;
        }

        /// <summary>
        /// LogitL - Log, with aIndent to each printed line.
        /// </summary>
        /// <param name="aLevel">Log Level - Info, Debug, etc.</param>
        /// <param name="aIndent">Indent, usually "".</param>
        /// <param name="aHeader">A header for the dump, used to disinguish usage, e.g. "In FinalUpdate".</param>
        public String LogitLToString(LogLevel aLevel, String aIndent, String aHeader)
        {
            if (!Utility.WithinLoggerLevel(logger, aLevel))
            {
                //  Nothing to do
                return ("");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("\r\n");
            sb.Append(aIndent + aHeader + " EventList. CurIdx=" + mCurIdx +
                ", item count=" + mEvList.Count() + ":\r\n");
            for (int i = 0; i < mEvList.Count(); i++)
            {
                sb.Append(mEvList[i].LogitLToString(aLevel, aIndent + "  ", "[" + i + "]:"));
            }
            sb.Append(aIndent + "End of EventList\r\n");
            return (sb.ToString());
        }
        /// <summary>
        /// ToXML serializes this class instance to an XML representation.
        /// </summary>
        public string ToXML()
        {
            try
            {
                MemoryStream stream = new MemoryStream();
                // XmlSerializer writes the public EvList and CurIdx properties; the private fields
                // are reached only through them.
                XmlSerializer s = new XmlSerializer(typeof(EventList));
                var w = new XmlTextWriter(stream, new UTF8Encoding(false));
                w.Formatting = Formatting.Indented;
                w.Indentation = 2;
                s.Serialize(w, this);
                return UTF8ByteArrayToString(((MemoryStream)w.BaseStream).ToArray());
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                // The exception is wrapped with the class name, and the inner exception keeps the
                // cause.
                throw new Exception(CLASS_NAME + ".ToXML", ex);
            }
        }
        private static String UTF8ByteArrayToString(byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// FromXML deseriaizes this class instance from an XML representation.
        /// </summary>
        /// <param name="xml">XML string to use to initialize this instance.</param>
        public EventList FromXML(string xml)
        {
            // This stays null for null or empty xml. This instance is never changed here; the
            // result is a new EventList.
            EventList outAl = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(EventList));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are refused and no resolver is set, so the XML cannot pull in external
                    // entities or documents.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    outAl = (EventList)serializer.Deserialize(XmlReader.Create(new StringReader(xml), settings));
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }

            return (outAl);
        }

        /// <summary>
        /// WriteFile writes this class instance to the named file. Uses ToXml.
        /// </summary>
        /// <param name="fileName">String file name</param>
        /// <returns>true on success, else false.</returns>
        public bool WriteFile(string fileName)
        {
            try
            {
                StreamWriter file = new System.IO.StreamWriter(fileName);
                string xml_str = ToXML();
                file.Write(xml_str);
                file.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by ToXML, is logged and reported as false.
                logger.Error("WriteFile: Got exception '" + ex + "'");
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// ReadFile reads this class instance from the named file. Uses FromXml.
        /// </summary>
        /// <param name="fileName">String file name</param>
        /// <returns>true on success, else false.</returns>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader file = new StreamReader(fileName);
                string xmlStr = file.ReadToEnd();
                file.Close();
                // Resets this instance as well.
                Set(FromXML(xmlStr));
            }
            catch (Exception ex)
            {
                // Also reached when the file is empty. FromXML returns null, and Set throws after
                // it has already replaced mEvList with an empty list, so this list is left empty
                // while CurIdx is kept.
                logger.Error("ReadFile: Got exception '" + ex + "'");
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Set events that happen at new game start.
        /// </summary>
        public void SetNewGameEvents(Random aRandom)
        {
            // First add the major storms starting this game.
            bool hadAddMajStorm = false;
            // Count is read again on every pass, so events added by Append below are also visited
            // in this same loop. Every MAJ_STORM_INIT item still present afterwards is removed by
            // the loop that follows.
            for (int i = 0; i < mEvList.Count; i++)
            {
				EventItem curEvent = mEvList[i];
                if (EventItem.EVENTTYPE.MAJ_STORM_INIT == curEvent.EType)
                {
                    // The storm events built here are added to the end of this list.
                    Append(curEvent.InitMajorStormEvents(aRandom));
                }
            }
            // Remove any EVENT_TYPE.MAJ_STORM_INIT type items (there might be more than one).
            while (!hadAddMajStorm)
            {
                // Set true before the scan, so only a pass with a removal keeps the loop going.
                hadAddMajStorm = true;
                // Each removal shifts the later indexes, so the scan restarts from 0 after every
                // RemoveAt. The outer loop ends only after a full pass finds no MAJ_STORM_INIT
                // item.
                for (int i = 0; i < mEvList.Count; i++)
                {
                    if (EventItem.EVENTTYPE.MAJ_STORM_INIT == mEvList[i].EType)
                    {
                        mEvList.RemoveAt(i);
                        hadAddMajStorm = false;
                        break;
                    }
                }
            }
        }

        public void HandleSideEvents(Random aRandom, WorkingValues aValues, Player.SideColor aSide,
            MainDisplayUnitList aUnitList, Hexbrd aHbrd, AllianceList aAll)
        {
            for (int i = 0; i < mEvList.Count; i++)
            {
                EventItem ev = mEvList[i];
                // All three must match: the event is due this round, is not yet done, and belongs
                // to aSide.
                if (ev.ERound == aValues.CurrentRound && !ev.ECompleted && ev.ESide == aSide)
                {
                    ev.DoEvent(aRandom, aValues, aUnitList, aHbrd, aAll);
                    // The event is marked only after DoEvent returns. A repeated call in the same
                    // round skips it, while an event whose DoEvent throws stays pending.
                    ev.ECompleted = true;
                }
            }
        }

        public EventItem GetCurEventItem()
        {
            // This covers -1 from Reset and any index left past the end after removals, since
            // CurIdx is never checked when it is set.
            if (mCurIdx < 0 || mCurIdx >= mEvList.Count)
            {
                return null;
            }
            else
            {
                return (GetItem(mCurIdx));
            }
        }
        public static bool Tester()
        {
            // Build one units to test with.
            MainDisplayUnitList dumbList = new MainDisplayUnitList();

            logger.Info("");

            // Create an EventItem and copy it to a new EventItem.
            EventItem ev1 = new EventItem(EventItem.EVENTTYPE.ADJUST_RATE,
                Player.SideColor.BLUE, 2, "estring1", "estring2",
                "estring3", 1, dumbList, "text1", false);
            logger.Info("Tester: a1='" + ev1.ToString() + "'");
            EventItem ev2 = new EventItem(ev1);
            ev2.EType = EventItem.EVENTTYPE.ADJUST_SUPPLYCOUNT;
            ev2.ERound = 3;
            ev2.Text = "text2";
            ev2.Logit(LogLevel.Info, "", "Tester:a2:");
            EventItem ev3 = new EventItem(EventItem.EVENTTYPE.WEATHER,
                Player.SideColor.BLUE, 3, "bstring1", "bstring2",
                "bstring3", 3, dumbList, "text3", true);

            // Set a1 as a one item list.
            EventList al1 = new EventList();
            al1.AddItem(ev1);
            logger.Info("Tester:4: 1 item list='" + al1.ToString() + "'");
            // Copy al1 to al2.
            EventList al2 = new EventList(al1);
            // Add ev2 and ev3.
            al2.AddItem(ev2);
            al2.AddItem(ev3);
            al2.Logit(LogLevel.Info, "", "Tester:5:");
            // Remove the event with type WEATHER.
            int i = al2.FindEvType(EventItem.EVENTTYPE.WEATHER);
            if (i < 0)
            {
                logger.Info("Tester: FindEvType(WEATHER) failed, returning false");
                return (false);
            }
            if ((al2.FindEvType(EventItem.EVENTTYPE.AIR_SUPERIORITY)) >= 0)
            {
                logger.Info("Tester: FindEvType(AIR_SUPERIORITY) succeeded, returning false");
                return (false);
            }
            if (!al2.RemoveAt(i))
            {
                logger.Info("Tester: al2.RemoveAt(" + i + ") failed, returning false");
                return (false);
            }
            al2.LogitL(LogLevel.Info, "", "Tester:6: After remove, al2:");
            // The file goes to the working directory. The read below replaces al1's single item
            // with al2's two remaining items.
            if (!al2.WriteFile("testev.xml"))
            {
                logger.Info("Tester: al2 WriteFile failed, returning false");
                return (false);
            }
            if (!al1.ReadFile("testev.xml"))
            {
                logger.Info("Tester: Read testev.xml failed, returning false");
                return (false);
            }
            al1.Logit(LogLevel.Info, "", "Tester: Read testev.xml:");
            return (true);
        }
	}
}
