/*
 * Represents one scheduled game event and carries it out. Each item holds a type, a side, a round,
 * three strings, an integer, a list of display units, message text and a completion flag, and the
 * meaning of each slot depends on the type. DoEvent switches on the type and passes control to one
 * handler, which changes the supplied WorkingValues, unit list or alliance list and sends messages
 * to the human player. Set and the constructors fill every field, always building a new
 * MainDisplayUnitList around the given list. XmlSerializer turns items to and from XML strings and
 * files. InitMajorStormEvents builds a whole timed sequence of items scheduled relative to this
 * item's round.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using NLog;
namespace MidaRo.RedBall
{
    /// <summary>
    /// XmlSerializer writes and reads the public read/write properties of this class, so renaming a
    /// property changes the XML element names, and files saved earlier will no longer load into it.
    /// </summary>
    [Serializable]
    public class EventItem
    {
        /// <summary>
        /// Holds the full type name, for example "MidaRo.RedBall.EventItem".
        /// </summary>
        public static string CLASS_NAME = typeof(EventItem).ToString();
        /// <summary>
        /// One static logger shared by every EventItem; the Logit methods check its level before
        /// building any text.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Chooses which branch of DoEvent runs; Reset sets it to INVALID.
        /// </summary>
        private EVENTTYPE mEType;
        public EVENTTYPE EType
        {
            get { return mEType; }
            set { mEType = value; }
        }

        /// <summary>
        /// Side the event concerns: STORM knocks out this side's generators, and DEFEND acts only
        /// on a unit of this side.
        /// </summary>
        private Player.SideColor mESide;
        public Player.SideColor ESide
        {
            get { return mESide; }
            set { mESide = value; }
        }
        private bool mECompleted;

        /// <summary>
        /// Round the event belongs to, exposed as ERound; -1 after Reset. InitMajorStormEvents
        /// counts its schedule forward from it.
        /// </summary>
        private int mEturn;
        public int ERound
        {
            get { return mEturn; }
            set { mEturn = value; }
        }

        /// <summary>
        /// Meaning depends on the type: unit name for ADJUST_SUPPLYCOUNT, CHOWN and DEFEND, side
        /// name for AIR_SUPERIORITY, weather name for WEATHER, new organization name for CHGNAME,
        /// and "row,col" in AddUnits.
        /// </summary>
        private string mEstring;
        public string Estring
        {
            get { return mEstring; }
            set { mEstring = value; }
        }
        /// <summary>
        /// Second argument: new owner side for CHOWN, "true"/"True" for DEFEND, superiority type
        /// name for AIR_SUPERIORITY.
        /// </summary>
        private string mEstring2;
        public string Estring2
        {
            get { return mEstring2; }
            set { mEstring2 = value; }
        }
        private string mEstring3;
        public string Estring3
        {
            get { return mEstring3; }
            set { mEstring3 = value; }
        }

        /// <summary>
        /// Number argument: for ENGR, 0 marks the engineers as used; for ADJUST_TRUCKS, the trucks
        /// added; for WEATHER, the value passed to AdjustWeatherByProbability (the storm sequence
        /// uses 100 and 70).
        /// </summary>
        private int mEint;
        public int Eint
        {
            get { return mEint; }
            set { mEint = value; }
        }

        /// <summary>
        /// Units carried by the event: templates for NEW_UNITS, and for ADJUST_RATE and
        /// ADJUST_SUPPLYCOUNT only item 0's cargo list is read.
        /// </summary>
        private MainDisplayUnitList mEMduList;
        public MainDisplayUnitList EMduListValue
        {
            get { return mEMduList; }
            set { mEMduList = value; }
        }

        /// <summary>
        /// Message shown to the player; STORM splits it into lines on '\n'.
        /// </summary>
        private string mText;
        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }
        /// <summary>
        /// Copied, logged and serialized along with the rest, but DoEvent never changes it.
        /// </summary>
        public bool ECompleted
        {
            get { return mECompleted; }
            set { mECompleted = value; }
        }
        /// <summary>
        /// DoEvent has no case for MAJ_STORM_INIT or INVALID, so those two reach only the "Unknown
        /// EType" log line.
        /// </summary>
        public enum EVENTTYPE
        {
            INFO,
            ENGR,
            STORM,
            MAJ_STORM_INIT,
            ADJUST_RATE,
            ADJUST_SUPPLYCOUNT,
            ADJUST_TRUCKS,
            NEW_UNITS,
            AIR_SUPERIORITY,
            WEATHER,
            CHOWN,
            CHGNAME,
            DEFEND,
            INVALID
        };
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; it gets Reset defaults first,
        /// and the deserializer then overwrites them from the XML.
        /// </summary>
        public EventItem()
        {
            Reset();
        }
        public EventItem(EVENTTYPE aEType, Player.SideColor aESide, int aETurn, string aEstring, string aEstring2, string aEstring3, int aEint, MainDisplayUnitList aEflist, string aText, bool aECompleted)
        {
            Set(aEType, aESide, aETurn, aEstring, aEstring2, aEstring3, aEint, aEflist, aText, aECompleted);
        }
        public EventItem(EventItem aItem)
        {
            Set(aItem);
        }
        /// <summary>
        /// Puts the item back to an empty, inactive state: empty strings rather than null, and a
        /// new empty unit list so that GetCount and Logit calls on it still work.
        /// </summary>
        public void Reset()
        {
            mEType = EVENTTYPE.INVALID;
            mESide = Player.SideColor.INVALID;
            mEturn = -1;
            mEstring = "";
            mEstring2 = "";
            mEstring3 = "";
            mEint = 0;
			mEMduList = new MainDisplayUnitList();
            mText = "";
            mECompleted = false;
        }
        /// <summary>
        /// The unit list is wrapped in a new MainDisplayUnitList rather than stored as given. So
        /// the several items InitMajorStormEvents builds from the same unitList each hold their own
        /// list object.
        /// </summary>
        public void Set(EVENTTYPE aEType, Player.SideColor aESide, int aETurn, string aEstring, string aEstring2, string aEstring3, int aEint, MainDisplayUnitList aEulist, string aText, bool aECompleted)
        {
            mEType = aEType;
            mESide = aESide;
            mEturn = aETurn;
            mEstring = aEstring;
            mEstring2 = aEstring2;
            mEstring3 = aEstring3;
            mEint = aEint;
            mEMduList = new MainDisplayUnitList(aEulist);
            mText = aText;
            mECompleted = aECompleted;
        }
        /// <summary>
        /// Reads the source's private fields directly, so a null source throws
        /// NullReferenceException; ReadFile relies on its catch block to turn that case into false.
        /// </summary>
        public void Set(EventItem from)
        {
            mEType = from.mEType;
            mESide = from.mESide;
            mEturn = from.mEturn;
            mEstring = from.mEstring;
            mEstring2 = from.mEstring2;
            mEstring3 = from.mEstring3;
            mEint = from.mEint;
            mEMduList = new MainDisplayUnitList(from.mEMduList);
            mText = from.mText;
            mECompleted = from.mECompleted;
        }
        /// <summary>
        /// Single-line form; leaves out Estring2 and Estring3, which LogitToString does include.
        /// </summary>
        public override String ToString()
        {
            return
                "EType="+ mEType
                + ", ESide=["+ mESide
                + "], ETurn=["+mEturn
                + "], Estring=[" + mEstring
                + "], Eint=" + mEint
                + ", Eulist=[" + mEMduList.ToString()
                + "], mText=["+mText
                + "], mECompleted="+mECompleted.ToString()
            	;
        }
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            string output = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, output);
        }
        /// <summary>
        /// Returns "" when the logger would drop aLevel, so no text is built; otherwise four
        /// CRLF-terminated lines plus the unit list's own output indented four more spaces.
        /// </summary>
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!Utility.WithinLoggerLevel(logger, aLevel))
                return "";

            StringBuilder Sb = new StringBuilder();

            Sb.Append(aIndent + aHeader + " EventItem: EType=" + mEType + ", ESide=["+ mESide + "], ETurn=["+mEturn + "]" + "\r\n");
            Sb.Append(aIndent + "    Estring=[" + mEstring + "], Estring2=" + mEstring2 + ", Estring3=[" + mEstring3 + "]" + "\r\n");
            Sb.Append(aIndent + "    Eint=" + mEint + ", mText=["+mText+"]" + "\r\n");
            Sb.Append(aIndent + "    ECompleted=[" + mECompleted.ToString() + "]" + "\r\n");
            Sb.Append(mEMduList.LogitToString(aLevel, aIndent + "    ", "EfList:"));
            return Sb.ToString();
        }
        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            string output = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, output);
        }
        /// <summary>
        /// One-line summary that gives only the unit count rather than the units themselves.
        /// </summary>
        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!Utility.WithinLoggerLevel(logger, aLevel))
                return "";

            StringBuilder Sb = new StringBuilder();

            Sb.Append(aIndent + aHeader + " EventItem: EType=" + mEType + ", ETurn="+mEturn + ", mText=[" + mText + "]" +", Unit Cnt=" + mEMduList.GetCount() + "\r\n");
            return Sb.ToString();
        }
		/// <summary>
		/// Skips a null or empty list and otherwise passes the call on to the list.
		/// </summary>
		public void Compress()
		{
			logger.Trace("Compress:1:");
			if (mEMduList != null && mEMduList.GetCount() > 0)
				mEMduList.Compress();
		}
		/// <summary>
		/// If the list's Uncompress throws, the whole item is Reset, so its type becomes INVALID
		/// and a later DoEvent only logs it as unknown.
		/// </summary>
		public void Uncompress()
		{
			try {
				if (mEMduList == null || mEMduList.GetCount() < 1)
					return;
				mEMduList.Uncompress();
			}
			catch (Exception ex){
				logger.Error("Uncompress: got ex:" + ex + ", resetting");
				Reset();
			}
		}
        /// <summary>
        /// Serializes the public properties to an XML string; any failure is logged and thrown
        /// again wrapped in an Exception whose message is "ToXML".
        /// </summary>
        public string ToXML()
        {
            try {
                XmlSerializer serializer = new XmlSerializer(typeof(EventItem));
                StringWriter writer = new StringWriter();
                serializer.Serialize(writer, this);
                return writer.ToString();
            }
            catch (Exception ex)
            {
                logger.Info("ToXML: Exception '" + ex + "'");
                throw (new Exception("ToXML", ex));
            }
        }
        /// <summary>
        /// Does not read or change this instance: it returns a newly built item, or null when xml
        /// is null or empty, and any parse error is thrown again wrapped as "FromXML".
        /// </summary>
        public EventItem FromXML(string xml)
        {
            EventItem item = null;
            if (xml != null && xml.Length > 0) {
                try {
                    XmlSerializer serializer = new XmlSerializer(typeof(EventItem));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // The reader rejects any DTD and, with no resolver, loads no external
                    // resources while parsing.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    item = (EventItem)serializer.Deserialize(XmlReader.Create(new StringReader(xml), settings));
                }
                catch (Exception ex) {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw(new Exception("FromXML", ex));
                }
			}
            return item;
        }
        /// <summary>
        /// Returns false instead of throwing when the file cannot be opened or written, or when
        /// ToXML throws.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try {
                StreamWriter writer = new StreamWriter(fileName);
                writer.Write(ToXML());
                writer.Close();
            }
            catch (Exception ex) {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the whole file, parses it with FromXML and copies the result into this instance
        /// through Set; any failure, an empty file among them, makes it return false.
        /// </summary>
        public bool ReadFile(string fileName, bool translateClear)
        {
            try {
                StreamReader reader = new StreamReader(fileName);
                string xml = reader.ReadToEnd();
                reader.Close();
                this.Set(this.FromXML(xml));
            }
            catch (Exception ex) {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Carries out the event on the given game state according to EType; each handled type
        /// returns straight away, and only an unmatched type reaches the final log line.
        /// </summary>
        public void DoEvent(Random aRandom, WorkingValues aValues, MainDisplayUnitList aUnitList, Hexbrd aHbrd, AllianceList aAll)
        {
            // The null-safe copy is used only for the log line; the INFO and ENGR messages still
            // read mText itself.
            string text = this.mText;
            if (this.mText == null)
            {
                text = "";
            }
            if (text.Length > 0)
            {
                EventItem.logger.Info("EvItem.DoEvent: Event text='" + text + "'");
            }
            switch (this.mEType)
            {
                case EventItem.EVENTTYPE.INFO:
                    Utility.HumanPlayerMessage("I:" + this.mText, true);
                    return;
                case EventItem.EVENTTYPE.ENGR:
                    Utility.HumanPlayerMessage("I:" + this.mText, true);
                    // Writes to the global Utility.mWorkingValues rather than aValues. Eint 0 sets
                    // EngineerUsed to true and Eint 1 sets it to false, matching the "busy" and
                    // "available" texts in the storm sequence.
                    Utility.mWorkingValues.EngineerUsed = (this.mEint == 0);
                    return;
                case EventItem.EVENTTYPE.STORM:
                    this.HandleStorm(aUnitList, this.mESide);
                    return;
                case EventItem.EVENTTYPE.ADJUST_RATE:
                    this.HandleAdjustRateEvent(aValues);
                    return;
                case EventItem.EVENTTYPE.ADJUST_SUPPLYCOUNT:
                    this.HandleAdjustSupplyCountEvent(aUnitList);
                    return;
                case EventItem.EVENTTYPE.ADJUST_TRUCKS:
                    EventItem.logger.Info("EvItem.DoEvent: Handle ADJUST_TRUCKS, mEint=" + this.mEint);
                    Utility.HumanPlayerMessage("I:Special shipment of " + this.mEint + " trucks has arrived.", true);
                    // A negative Eint lowers TrucksAvail by that amount.
                    aValues.TrucksAvail += this.mEint;
                    return;
                case EventItem.EVENTTYPE.NEW_UNITS:
                    this.HandleNewUnits(aUnitList, aHbrd);
                    return;
                case EventItem.EVENTTYPE.AIR_SUPERIORITY:
                    this.HandleAirSuperiority(aValues);
                    return;
                case EventItem.EVENTTYPE.WEATHER:
                    this.HandleWeatherEvent(aRandom, aValues);
                    return;
                case EventItem.EVENTTYPE.CHOWN:
                    this.HandleChownEvent(aUnitList);
                    return;
                case EventItem.EVENTTYPE.CHGNAME:
                    this.HandleChangeNameEvent(aAll);
                    return;
                case EventItem.EVENTTYPE.DEFEND:
                    this.HandleDefendEvent(aUnitList);
                    return;
            }
            EventItem.logger.Info("EvItem.DoEvent: Unknown EType " + this.mEType.ToString());
        }
        /// <summary>
        /// Builds and returns a new list of dated events for a major storm; it does not change this
        /// item. The storm begins 1 to 3 rounds after ERound, because Next(3) returns 0, 1 or 2.
        /// For example, with ERound 10 and Next returning 1, the warning comes in round 10, the
        /// storm in round 12, and engineer messages run through round 17.
        /// </summary>
        public EventList InitMajorStormEvents(Random aRandom)
        {
            EventList EvList = new EventList();
            EventItem item;

            // Unit list
            MainDisplayUnitList unitList = new MainDisplayUnitList();

            // Determine when the storm starts
            int stormTurn = this.ERound + (aRandom.Next(3) + 1);

            logger.Info("InitMajorStormEvents:1: ERound=" + ERound + ", stormTurn=" + stormTurn);

            // Warning message, shown in the current round.
            item = new EventItem(EVENTTYPE.INFO, Player.SideColor.YELLOW, ERound, 
				"", "", "", 
				0, unitList, 
				"Weather Report: A major storm is brewing. Be prepared",false);
            EvList.AddItem(item);

            // Storm round: the storm text, busy engineers, STORM weather with 100, and a -40
            // change in all eight supply categories.
            item = new EventItem(EVENTTYPE.STORM, Player.SideColor.YELLOW, stormTurn,
				"", "", "",	0, unitList,
				"The worst channel storm in 40 years hits, damaging the channel ports\r\n" +
				"and thus disrupting the supply system. The reduction of all supply sources\r\n" +
				"reflects this.",false);
            EvList.AddItem(item);

            item = new EventItem(EVENTTYPE.ENGR, Player.SideColor.YELLOW, stormTurn,
				"", "", "",	0, unitList,
				"Our Engineers are busy rescuing trapped people.",false);
            EvList.AddItem(item);

            item = new EventItem(EVENTTYPE.WEATHER, Player.SideColor.INVALID, stormTurn,
				"STORM", "", "",	100, unitList,"",false);
            EvList.AddItem(item);
            // Each of the eight categories gets the same -40 adjustment.
            item = CreateSupplyAdjustEvent(stormTurn, -40, -40, -40, -40, -40, -40, -40, -40);
            EvList.AddItem(item);

            // The round after the storm: STORM weather again, now with 70, and the engineers still
            // busy.
            item = new EventItem(EVENTTYPE.WEATHER, Player.SideColor.INVALID, stormTurn+1,
				"STORM", "", "",	70, unitList,"",false);
            EvList.AddItem(item);

            item = new EventItem(EVENTTYPE.ENGR, Player.SideColor.YELLOW, stormTurn + 1,
				"", "", "",	0, unitList,
				"Our Engineers are busy clearing wreckage in ports.",false);
            EvList.AddItem(item);

            // Two rounds after the storm the engineers become available (Eint 1), and the weather
            // event changes to CLOUD with 70.
            item = new EventItem(EVENTTYPE.ENGR, Player.SideColor.YELLOW, stormTurn + 2,
				"", "", "",	1, unitList,
				"Our Engineers are available to build a Source.",false);
            EvList.AddItem(item);

            item = new EventItem(EVENTTYPE.WEATHER, Player.SideColor.INVALID, stormTurn + 2,
				"CLOUD", "", "",	70, unitList,"",false);
            EvList.AddItem(item);

            // From here the engineers alternate between busy and available until five rounds after
            // the storm.
            item = new EventItem(EVENTTYPE.ENGR, Player.SideColor.YELLOW, stormTurn + 3,
				"", "", "",	0, unitList,
				"Our Engineers are busy clearing wreckage in ports.",false);
            EvList.AddItem(item);

            item = new EventItem(EVENTTYPE.ENGR, Player.SideColor.YELLOW, stormTurn + 4,
				"", "", "",	1, unitList,
				"Our Engineers are available to build a Source.",false);
            EvList.AddItem(item);

            item = new EventItem(EVENTTYPE.ENGR, Player.SideColor.YELLOW, stormTurn + 5,
				"", "", "",	0, unitList,
				"Our Engineers are busy clearing wreckage in ports.",false);
            EvList.AddItem(item);

            return EvList;
        }
        /// <summary>
        /// Packs eight supply-rate changes into an ADJUST_RATE event. Each value becomes the first
        /// constructor argument of a Squadron labelled with its category. The squadrons go into the
        /// cargo list of one placeholder WHITE unit at (-1,-1), which HandleAdjustRateEvent later
        /// reads as item 0.
        /// </summary>
        private EventItem CreateSupplyAdjustEvent(int aTurn, int aInfAdj, int aTankAdj, int aArtAdj, int aFoodAdj, int aFuelAdj, int aMedAdj, int aAmmoAdj, int aEntAdj)
        {
            MainDisplayUnitList aml = new MainDisplayUnitList();
            SquadronList sl = new SquadronList();
            sl.AddItem(new Squadron(aInfAdj, 0, "Infantry Squad", Player.SideColor.YELLOW, 1));
            sl.AddItem(new Squadron(aTankAdj, 0, "Tank Platoon", Player.SideColor.YELLOW, 1));
            sl.AddItem(new Squadron(aArtAdj, 0, "Artillery Bty", Player.SideColor.YELLOW, 1));
            sl.AddItem(new Squadron(aFoodAdj, 0, "Food", Player.SideColor.YELLOW, 1));
            sl.AddItem(new Squadron(aFuelAdj, 0, "Fuel", Player.SideColor.YELLOW, 1));
            sl.AddItem(new Squadron(aMedAdj, 0, "Medicine", Player.SideColor.YELLOW, 1));
            sl.AddItem(new Squadron(aAmmoAdj, 0, "Ammunition", Player.SideColor.YELLOW, 1));
            sl.AddItem(new Squadron(aEntAdj, 0, "Entertainment", Player.SideColor.YELLOW, 1));
			MainDisplayUnit mdu = new MainDisplayUnit(
				aUType: Unit.UType.COMBAT,
				aSubType: Unit.SType.C_INFANTRY,
				aMaxSubType: Unit.SType.C_INFANTRY,
				aCurrentRC: new IntPoint(-1, -1),
				aDestPath: new DestPath(),
				aUnitID: 1,
				aSide: Player.SideColor.WHITE,
				aName: "Supply holder",
				aShortName: "holder",
				aCargoList: sl,
				aEquipmentList: new SquadronList(),
				aInScannerRange: false,
				aConstructing: false,
				aPushFlags: 0,
				aFortLevel: 0,
				aMovement: 0,
				aDispPos: new Microsoft.Xna.Framework.Vector2(0, 0),
                aDestDispPos: new Vector2(0, 0),
				aFillBar: 0,
				aIsDefending: false
			);
            aml.AddItem(mdu);
			return new EventItem(EVENTTYPE.ADJUST_RATE, Player.SideColor.YELLOW, 
				aTurn, "", "", "", 0, aml, "", false);

        }
        /// <summary>
        /// Splits mText on '\n' and trims each part, which also removes the '\r' left by "\r\n"
        /// text. It then sends a blank "I:" line followed by each part. The storm text built in
        /// InitMajorStormEvents has three lines, so it produces four messages, and then the
        /// generators of aSide are knocked out.
        /// </summary>
        public void HandleStorm(MainDisplayUnitList aUnitList, Player.SideColor aSide)
        {
            logger.Info("HandleStorm:1: aSide=" + aSide + ", mText='" + mText + "'");
            char[] delimiter = {'\n'};
            string[] parts = mText.Split(delimiter);
            int i;

            for (i=0; i < parts.Length; i++)
            {
                parts[i] = parts[i].Trim();
            }
            Utility.HumanPlayerMessage("I:", false);
            for (i = 0; i < parts.Length; i++)
            {
                Utility.HumanPlayerMessage("I:"+parts[i], false);
            }

            // Knock out generators
            aUnitList.KnockOutGenerators(aSide);
        }
        /// <summary>
        /// Adds a new copy of every unit in mEMduList to the board, so the event's own list stays
        /// unchanged as a template.
        /// </summary>
        public void HandleNewUnits(MainDisplayUnitList aUnitList, Hexbrd aHbrd)
        {
            logger.Info("HandleNewUnits:1: mEMduList.Cnt=" + mEMduList.GetCount());
            for (int i = 0; i < mEMduList.GetCount(); i++)
            {
                mEMduList.Logit(LogLevel.Info, "", "HandleNewUnits: i=" + i);
                MainDisplayUnit aMdu = new MainDisplayUnit(mEMduList.GetItem(i));
                // assign a unit ID if not done in creation of the unit
                if (aMdu.UnitID == -1)
                    aMdu.UnitID = Utility.GetNextId();
                // If unit id already exists, assign new one
                if (aUnitList.FindUnitID(aMdu.UnitID) >= 0)
                {
                    int oldId = aMdu.UnitID;
                    // Keeps drawing IDs until FindUnitID no longer reports a match (a result of
                    // zero or more).
                    while (aUnitList.FindUnitID(aMdu.UnitID) >= 0)
                        aMdu.UnitID = Utility.GetNextId();
                    logger.Info("HandleNewUnits: UnitID=" + oldId + " already exists, assigning new #"+aMdu.UnitID);
                }
                // The destination is updated before the unit joins the list.
                aMdu.UpdateDestination(aHbrd, aUnitList);
                // Only allied arrivals are announced; other units are added without a message.
                if (Utility.IsUnitAllied(aMdu))
                    Utility.HumanPlayerMessage("I:New unit '" + aMdu.Name + "' arrives.", true);
                aUnitList.AddItem(aMdu);
            }
        }
        /// <summary>
        /// Parses mEstring as a side and mEstring2 as a superiority type, ignoring case. If either
        /// parse fails it logs the error, tells the player and returns before aValues is changed,
        /// so side and type are always set together.
        /// </summary>
        public void HandleAirSuperiority(WorkingValues aValues)
		{
            WorkingValues.AirSuperiority superType;
            Player.SideColor side;

	        try{
	        	side = (Player.SideColor)Enum.Parse(typeof(Player.SideColor), mEstring, true);
	        }
	        catch(Exception ex) {
	        	logger.Error("HandleAirSuperiority: mEstring='" + mEstring + "' got ex: " + ex);
                Utility.HumanPlayerMessage("I:Air superiority event error", true);
                return;
	        }
	        try{
	        	superType = (WorkingValues.AirSuperiority)Enum.Parse(typeof(WorkingValues.AirSuperiority), mEstring2, true);
	        }
	        catch(Exception ex) {
	        	logger.Error("HandleAirSuperiority: mEstring2='" + mEstring2 + "' got ex: " + ex);
                Utility.HumanPlayerMessage("I:Air superiority event error", true);
                return;
	        }
			aValues.SuperioritySide = side;
			aValues.SuperiorityType = superType;
            Utility.HumanPlayerMessage("I:Side " + aValues.SuperioritySide + " now has " + aValues.SuperiorityType + " air superiority", true);
			logger.Info("HandleAirSuperiority:2: new Superiority Side="+aValues.SuperioritySide+", Type="+superType);
		}
        /// <summary>
        /// Parses mEstring as a weather name, such as "STORM" or "CLOUD", and stores the result of
        /// AdjustWeatherByProbability with mEint. The stored value is that result, not the parsed
        /// name.
        /// </summary>
        public void HandleWeatherEvent(Random aRandom, WorkingValues aValues)
        {
            WorkingValues.Weather weather;
            WorkingValues.Weather adjWeather;

	        try{
	        	weather = (WorkingValues.Weather)Enum.Parse(typeof(WorkingValues.Weather), mEstring, true);
	        }
	        catch(Exception ex) {
	        	logger.Error("HandleWeatherEvent: mEstring='" + mEstring + "' got ex: " + ex);
                Utility.HumanPlayerMessage("I:Weather event error", true);
                return;
	        }
            adjWeather = WorkingValues.AdjustWeatherByProbability(aRandom, weather, mEint);
			aValues.WeatherValue = adjWeather;
			logger.Info("HandleWeatherEvent: Set WeatherValue to "+aValues.WeatherValue);
		}
        /// <summary>
        /// Applies item 0's cargo list to the production list and reports the total item count
        /// before and after.
        /// </summary>
        private void HandleAdjustRateEvent(WorkingValues aValues)
        {
            mEMduList.Logit(LogLevel.Info, "    ", "HandleAdjustRateEvent: prod:");
            aValues.ProductionList.Logit(LogLevel.Info, "    ", "HandleAdjustRateEvent: prod before:");
            int oldCount = aValues.ProductionList.GetTotalItemCount();

            MainDisplayUnit adjMdu = mEMduList.GetItem(0);
            // When there is no cargo to apply it only logs an error, but the player message is
            // still sent, with equal before and after counts.
            if (adjMdu == null || adjMdu.CargoList == null)
            {
                logger.Error("HandleAdjustRateEvent: either mdu or cargo list is empty");
            }
            else
            {
                aValues.ProductionList.AdjustListItems(adjMdu.CargoList);
            }
            aValues.ProductionList.Logit(LogLevel.Info, "    ", "HandleAdjustRateEvent: prod after:");
  			Utility.HumanPlayerMessage("I:Supply rate adjusted from "+oldCount+" to "+aValues.ProductionList.GetTotalItemCount(), true);
       }
        /// <summary>
        /// Finds the unit named mEstring and adjusts its cargo by the cargo of item 0 in mEMduList.
        /// A missing unit or an empty list ends the call with only a log line.
        /// </summary>
        private void HandleAdjustSupplyCountEvent(MainDisplayUnitList aUnitList)
        {
            logger.Info("HandleAdjustSupplyCountEvent:");
            MainDisplayUnit unit = aUnitList.GetUnitName(mEstring);
            if (unit == null)
            {
                logger.Error("HandleAdjustSupplyCountEvent: can't find unit '" + mEstring + "'");
                return;
            }
            if (mEMduList == null || mEMduList.GetCount() < 1)
            {
                logger.Error("HandleAdjustSupplyCountEvent: no supplies to load");
                return;
            }
            // adjust the unit's supplies by what is in the first MainDisplayUnit, ignore
            // the rest of the list
            MainDisplayUnit aMdu = mEMduList.GetItem(0);
            unit.CargoList.AdjustListItems(aMdu.CargoList);
            // The message is optional: it is sent only when mText has text, with the flag false.
            if (mText.Length > 0)
                Utility.HumanPlayerMessage("I:" + mText, false);
        }
        /// <summary>
        /// Renames the human player: both DisplayName and Name become mEstring, and the last
        /// message shows it in upper case.
        /// </summary>
        private void HandleChangeNameEvent(AllianceList aList)
        {
            logger.Info("HandleChangeNameEvent: change human player to '" + mEstring + "'");
            Player OldPl = aList.GetHumanPlayer();
            if (OldPl == null)
            {
                logger.Error("HandleChangeNameEvent: can't find human's player");
                return;
            }
            OldPl.DisplayName = mEstring;
            OldPl.Name = mEstring;            
            Utility.HumanPlayerMessage("I:You overhead a subordinate saying to 'red ball' something, a trucking", true);
            Utility.HumanPlayerMessage("I:term meaning 'priority shipment'. In a flash, it comes to you, you will call", false);
            Utility.HumanPlayerMessage("I:your organization: " + mEstring.ToUpper(), false);
       }
        /// <summary>
        /// Moves the unit named mEstring to the side named in mEstring2; StringToSideColor
        /// returning INVALID stops the change.
        /// </summary>
        private void HandleChownEvent(MainDisplayUnitList aUnitList)
        {
            logger.Info("HandleChownEvent: change unit '" + mEstring + "' to owner '" + mEstring2 + "'");
            MainDisplayUnit adjMdu = aUnitList.GetUnitName(mEstring);
            if (adjMdu == null)
            {
                logger.Error("HandleChownEvent: can't find unit '" + mEstring + "'");
                return;
            }
            Player.SideColor newOwner = Player.StringToSideColor(mEstring2);
            if (newOwner == Player.SideColor.INVALID)
            {
                logger.Error("HandleChownEvent: can't find side '" + mEstring2 + "'");
                return;
            }
            adjMdu.Side = newOwner;
            // Looks up the new owner through the global Utility.mAllList, since no alliance list
            // is passed in.
            Player NewOwnerPlayer = Utility.mAllList.GetPlayerFromSide(newOwner);
            Utility.HumanPlayerMessage("I: " + mEstring + " changed owner to " + NewOwnerPlayer.Name, true);
        }
        /// <summary>
        /// Sets or clears IsDefending on the unit named mEstring, which must belong to mESide.
        /// </summary>
        private void HandleDefendEvent(MainDisplayUnitList aUnitList)
        {
            logger.Info("HandleDefendEvent: change unit '" + mEstring + "' to defending '" + mEstring2 + "'");
            MainDisplayUnit adjMdu = aUnitList.GetUnitName(mEstring);
            if (adjMdu == null)
            {
                logger.Error("HandleDefendEvent: can't find unit '" + mEstring + "'");
                return;
            }
            if (adjMdu.Side != mESide)
            {
                logger.Error("HandleDefendEvent:  unit '" + mEstring + "' is not of side " + mESide);
                return;
            }
            // Only the exact strings "true" and "True" mean defend; any other value, for example
            // "TRUE" or "", switches the unit to offense.
            if (mEstring2 == "true" || mEstring2 == "True")
                adjMdu.IsDefending = true;
            else
                adjMdu.IsDefending = false;
            if (adjMdu.IsDefending)
                Utility.HumanPlayerMessage("I: " + mEstring + " goes over to defense", true);
            else
                Utility.HumanPlayerMessage("I: " + mEstring + " goes over to offense", true);
        }
        /// <summary>
        /// Passes the search on to the event's own unit list; HandleNewUnits treats a result of
        /// zero or more as found.
        /// </summary>
        public int FindUnitId(int aUnitId)
        {
            return mEMduList.FindUnitID(aUnitId);
        }
		/// <summary>
		/// Checks that mEstring holds exactly two comma-separated fields and that both convert to
		/// integers; on either failure it logs an error and returns.
		/// </summary>
		public void AddUnits(Player aPlayer, DateTime aCurDate, AllianceList aAllList, MainDisplayUnitList aMduList, EventList aEventList)
		{
            logger.Info("    AddUnits:1: R,C='" + this.Estring + "', Side=" + mESide);
            mEMduList.Logit(LogLevel.Debug, "    ", "EventItem.AddUnits:");
            char[] delimiter ={ ',' };
            string[] parts = mEstring.Split(delimiter);
            if (parts.Length != 2)
            {
                logger.Error("    AddUnits:2: Estring '" + mEstring + "' has invalid num of fields (" + parts.Length + ")");
                return;
            }
            try
            {
                int oldRow = Convert.ToInt32(parts[0]);
                int oldCol = Convert.ToInt32(parts[1]);
            }
            catch (Exception)
            {
                logger.Error("    AddUnits: Convert '" + parts[0] + "','" + parts[1] + "' got exception, returning");
                return;
            }
		}
		/// <summary>
		/// Only writes a trace line with the points in Eint and the side.
		/// </summary>
		public void ReinPoints(Player aPlayer)
		{			
			logger.Trace("    ReinPoints:1: Points='" + this.Eint + "', Side=" + mESide);
		}
		/// <summary>
		/// Gives the initiative to the given alliance by storing its AllNum in aVars.Initiative.
		/// </summary>
		public void Initiative(Alliance aAlliance, WorkingValues aVars)
		{
            logger.Info("    Initiative:1: Side=" + this.mESide + ", AllianceNum=" + aAlliance.AllNum);
            aVars.Initiative = aAlliance.AllNum;
		}
		/// <summary>
		/// Only writes an info line with the side, the alliance number, Estring and Eint.
		/// </summary>
		public void AirStrike(Alliance aAlliance, WorkingValues aVars)
		{					
            logger.Info("    AirStrike:1: Side=" + this.ESide + ", AllianceNum=" + aAlliance.AllNum + ", Estring='" + Estring + "', Eint=" + Eint);
 		}
    }
}
