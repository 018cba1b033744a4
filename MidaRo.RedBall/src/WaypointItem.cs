/*
 * Represents a waypoint that is either a fixed map point or a unit, held as unit id, unit name and
 * location, where a unit id equal to INVALID marks a point. For XML, only the Compressed string is
 * serialized, since the other public properties carry XmlIgnore and the fields are private.
 * Compress packs the fields into "id:name:x:y", and Uncompress unpacks them. ToXML, FromXML,
 * WriteFile and ReadFile never call Compress or Uncompress themselves, so callers must pair them.
 * ResolveLocation turns a unit waypoint into that unit's current position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace MidaRo.RedBall
{
    [Serializable]
    public class WaypointItem
    {
        public static string CLASS_NAME = typeof(WaypointItem).ToString();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
            
        //=========================================================

        #region MEMBER_VARIABLES
        public const int INVALID = -1;

        /// <summary>
        /// SetDest and the location setter leave this unchanged, so after the destination changes,
        /// Compress must run again before serializing.
        /// </summary>
        private string mCompressed;
        #endregion

        #region MEMBER_PROPERTIES
        public string Compressed
        {
            get
            {
                logger.Trace("Compressed Property(get): mCompressed='" + mCompressed + "'");
                return mCompressed;
            }
            set
            {
                logger.Trace("Compressed Property(set): value='" + value + "'");
                mCompressed = value;
            }
        }

        [XmlIgnore]
        public IntPoint Location
        {
            get { return mLocation; }
            set { mLocation = value; }
        }
        [XmlIgnore]
        public int UnitId
        {
            get { return mUnitId; }
            set { mUnitId = value; }
        }
        [XmlIgnore]
        public string UnitName
        {
            get { return mUnitName; }
            set { mUnitName = value; }
        }

        //======

        //For convenience
        [XmlIgnore]
        public float X
        {
            get
            {
                return mLocation.X;
            }
        }
        [XmlIgnore]
        public float Y
        {
            get
            {
                return mLocation.Y;
            }
        }
        #endregion

        #region CONSTRUCTOR_METHODS
        /// <summary>
        /// XmlSerializer requires this parameterless constructor; a deserialized item is a point at
        /// (0,0) until Uncompress expands the Compressed text it received.
        /// </summary>
        public WaypointItem()
        {
            logger.Trace("WaypointItem(deft):1:");
            Reset();
        }
        public WaypointItem(int aX, int aY)
        {
            logger.Trace("WaypointItem(x,y):1:");
            Reset();
            mLocation = new IntPoint(aX, aY);
        }
        public WaypointItem(Vector2 aVector)
        {
            logger.Trace("WaypointItem(vector):1:");
            Reset();
            mLocation = new IntPoint(aVector);
        }
        public WaypointItem(IntPoint aPoint)
        {
            logger.Trace("WaypointItem(intpt):1:");
            Reset();
            mLocation = aPoint;
        }
        public WaypointItem(Unit aUnit)
        {
            logger.Trace("WaypointItem(unit):1:");
            Reset();
            SetDest(aUnit);
        }
        public WaypointItem(MainDisplayUnitList aList, int aUnitId)
        {
            logger.Trace("WaypointItem(mduL):1:");
            Reset();
            SetDest(aList, aUnitId);
        }
        /// <summary>
        /// Sets all four fields directly, without Reset; aCompressed is stored as given and is not
        /// checked against the other fields.
        /// </summary>
        public WaypointItem(int aUnitId, string aUnitName, IntPoint aLocation, string
            aCompressed)
        {
            logger.Trace("WaypointItem(unitId):1:");
            Set(aUnitId, aUnitName, aLocation, aCompressed);
        }
        public WaypointItem(WaypointItem aItem)
        {
            logger.Trace("WaypointItem(item):1:");
            Set(aItem);
        }
        #endregion

        #region MEMBER_METHODS
        /// <summary>
        /// Clears to a point waypoint at (0,0) with empty name and compressed text; Uncompress and
        /// SetDest(list, id) also use this to recover from bad input.
        /// </summary>
        public void Reset()
        {
            //Set to invalid.
            mLocation = (new IntPoint(0, 0));
            mUnitId = INVALID;
            mUnitName = "";
            mCompressed = "";
        }
        public void Set(int aUnitId, String aUnitName, IntPoint aLocation, string aCompressed)
        {
            mUnitId = aUnitId;
            mUnitName = aUnitName;
            mLocation = aLocation;
            mCompressed = aCompressed;
        }
        public void Set(WaypointItem from)
        {
            mLocation = from.mLocation;
            mUnitId = from.mUnitId;
            mUnitName = from.mUnitName;
            mCompressed = from.mCompressed;
        }
        /// <summary>
        /// Unit waypoints print the unit name; points print their coordinates, for example "(5,7)".
        /// </summary>
        public override string ToString()
        {
            if (mUnitId != INVALID)
            {
                return mUnitName;
            }
            return "(" + mLocation.X + "," + mLocation.Y + ")";
        }
        /// <summary>
        /// Accepts null, printing "null" for it.
        /// </summary>
        public static string ToStringP(WaypointItem aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }
        public void Logit(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            string output = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, output);
        }
        public string LogitToString(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            // Returns an empty string without building any text when Utility.WithinLoggerLevel
            // says aLevel is not within the logger's level; otherwise returns one line ending in
            // CRLF.
            if (!Utility.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(aIndent + aHeader + " WaypointItem: mUnitId=[" + mUnitId
                + "], Name=[" + mUnitName + "], Location=[" + mLocation
                + "], Compressed='" + mCompressed + "'\r\n");
            return sb.ToString();
        }
        /// <summary>
        /// Produces the same output as Logit.
        /// </summary>
        public void LogitL(NLog.LogLevel aLevel, string aIndent, string aHeader)
        {
            string output = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, output);
        }
        #endregion

        #region XML_COMP_METHODS
        /// <summary>
        /// Failures are logged and rethrown, wrapped in an Exception with the message "ToXML".
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(WaypointItem));

                StringWriter s = new StringWriter();
                ser.Serialize(s, this);
                return s.ToString();
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        }
        /// <summary>
        /// Returns a new item and leaves this one untouched; null or empty xml gives null. DTDs are
        /// prohibited and no resolver is set, so external entities are not fetched. Failures are
        /// wrapped in an Exception with the message "FromXML".
        /// </summary>
        public WaypointItem FromXML(string xml)
        {
            WaypointItem dest = null;

            if ((xml != null) && (0 < xml.Length))
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(WaypointItem));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    XmlReader rdr = XmlReader.Create(new StringReader(xml), settings);
                    dest = (WaypointItem)ser.Deserialize(rdr);
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return dest;
        }
        /// <summary>
        /// Example: unit 12 named Alpha at (5,7) gives "12:Alpha:5:7". A point at (5,7) gives
        /// "-1::5:7", which still splits into four fields.
        /// </summary>
        public void Compress()
        {
            mCompressed = mUnitId + ":" + mUnitName + ":" + mLocation.X + ":" +
                mLocation.Y;
        }
        public void Uncompress()
        {
            // Null text is logged and empty text is ignored; both leave the fields unchanged.
            if (mCompressed == null)
            {
                logger.Error("Uncompress: mCompressed is null. Logging and " +
                    "skipping...");
                Logit(NLog.LogLevel.Error, "    ", "Uncompress: Record with null " +
                    "mCompressed:");
                return;
            }
            if (mCompressed.Length < 1)
            {
                return;
            }

            char[] delims = { ':' };
            string[] fromRec = mCompressed.Split(delims);

            // Exactly four fields are required, so a unit name containing ':' produces too many
            // and the item is reset.
            if (fromRec.Length != 4)
            {
                logger.Error("Uncompress: WaypointItem '" + mCompressed +
                    "' has wrong num of fields (" + fromRec.Length + "), reseting");
                Reset();
                return;
            }
            // A failed integer parse resets every field, including an id that was already assigned
            // on the line before.
            try
            {
                mUnitId = Int32.Parse(fromRec[0]);
                mUnitName = fromRec[1];
                mLocation = new IntPoint(Int32.Parse(fromRec[2]), Int32.Parse(fromRec[3]));
            }
            catch (Exception ex)
            {
                logger.Error("Uncompress: got ex:" + ex + ", resetting");
                Reset();
            }
        }

        //======
        public bool 
            WriteFile(string fileName)
        {
            //This one writes the specified file. Please don't use
            //unless you know what you're doing.
            try
            {
                // Writes the ToXML output; any exception is logged and reported as false.
                StreamWriter wr = new StreamWriter(fileName);
                wr.Write(ToXML());
                wr.Close();
            }
            catch (Exception ex)
            {
                logger.Error("DestUnitOrLoc.WriteFile: Got exception '" + ex
                    + "'");
                return false;
            }
            return true;
        }
        public bool ReadFile(string fileName, bool translateClear)
        {
            try
            {
                // Loads the XML into this item through Set. An empty file makes FromXML return
                // null, Set then throws, and the method returns false. Compressed is copied but
                // not expanded.
                StreamReader rd = new StreamReader(fileName);
                string contents = rd.ReadToEnd();
                rd.Close();

                Set(FromXML(contents));
            }
            catch (Exception ex)
            {
                logger.Error("ReadFile: Got exception '" + ex
                    + "'");
                return false;
            }
            return true;
        }
        #endregion

        #region COMP_METHODS
        public bool IsUnitId()
        {
            if (mUnitId != INVALID)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares integer coordinates after truncating the vector, so (5.9, 7.2) matches a
        /// location of (5,7); unit ids are not considered.
        /// </summary>
        public bool EqualTo(Vector2 aLoc)
        {
            int myX = mLocation.X;
            int myY = mLocation.Y;
            int x = (int)aLoc.X;
            int y = (int)aLoc.Y;

            if ((myX == x) && (myY == y))
            {
                return true;
            }
            return false;
        }
        public bool EqualTo(IntPoint aLoc)
        {
            int myX = mLocation.X;
            int myY = mLocation.Y;
            int x = aLoc.X;
            int y = aLoc.Y;

            if ((myX == x) && (myY == y))
            {
                return true;
            }
            return false;
        }
        public bool EqualTo(WaypointItem aLoc)
        {
            // Matches if both name the same valid unit id. Otherwise it falls back to comparing
            // stored locations, so a unit waypoint and a point at the same stored location also
            // match.
            if ((aLoc.mUnitId != WaypointItem.INVALID)
                && (aLoc.mUnitId == mUnitId))
            {
                return true;
            }
            int myX = mLocation.X;
            int myY = mLocation.Y;
            int x = (int)aLoc.X;
            int y = (int)aLoc.Y;
    
            if ((myX == x) && (myY == y))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region COMPUTE_METHODS
        /// <summary>
        /// Points return the stored location. Units are looked up by id and return a new IntPoint
        /// from the unit's CurrentRC, or null after logging if aUnitList has no such id.
        /// </summary>
        public IntPoint ResolveLocation(MainDisplayUnitList aUnitList)
        {
            if (mUnitId == INVALID)
            {
                return mLocation;
            }
            int index = aUnitList.FindUnitID(mUnitId);
            if (index < 0)
            {
                logger.Error("ResolveLocation(mdu): Can't find uid " + mUnitId);
                return null;
            }
            MainDisplayUnit mdu = aUnitList.GetItem(index);
            return new IntPoint(mdu.CurrentRC.X, mdu.CurrentRC.Y);
        }
        /// <summary>
        /// Turns this into a point waypoint by clearing the unit id and name.
        /// </summary>
        public void SetDest(IntPoint aDest)
        {
            mLocation = aDest;
            mUnitId = INVALID;
            mUnitName = "";
        }
        public void SetDest(int aX, int aY)
        {
            mLocation = new IntPoint(aX, aY);
            mUnitId = INVALID;
            mUnitName = "";
        }
        public void SetDest(MainDisplayUnitList aUnitList, int aUnitId)
        {
            // Copies the id, short name and current position from the list entry; an unknown id is
            // logged and resets this to a point at (0,0).
            int index = aUnitList.FindUnitID(aUnitId);
            if (index < 0)
            {
                logger.Error("SetDest(mdu, uid): Can't find uid " + aUnitId);
                Reset();
                return;
            }
            MainDisplayUnit mdu = aUnitList.GetItem(index);
            mUnitId = aUnitId;
            mUnitName = mdu.ShortName;
            mLocation = new IntPoint(mdu.CurrentRC.X, mdu.CurrentRC.Y);
        }
        public void SetDest(Unit aUnit)
        {
            // Takes the id, short name and position straight from the unit, with no list lookup.
            mUnitId = aUnit.UnitID;
            mUnitName = aUnit.ShortName;
            mLocation = new IntPoint(aUnit.CurrentRC.X, aUnit.CurrentRC.Y);
        }

        //Mostly for backwards compatibility, where the IntPoint was what
        //was being used, we want to minimize code changes.
        public IntPoint ToIntPoint(MainDisplayUnitList aMduList)
        {
            // Gives the same result as ResolveLocation, including null for a unit missing from the
            // list.
            IntPoint ip = ResolveLocation(aMduList);
            return ip;
        }
        #endregion

        #region MEMBER_DATA
        /// <summary>
        /// INVALID here marks a point waypoint.
        /// </summary>
        private int mUnitId;

        private string mUnitName;

        /// <summary>
        /// For unit waypoints, this is the position when the destination was set; ResolveLocation
        /// supplies the current one.
        /// </summary>
        private IntPoint mLocation;
        #endregion
    }
}
