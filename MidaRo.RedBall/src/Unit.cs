/*
 * Models one unit on the map (a combat unit, convoy, engineer or depot): its side, position,
 * planned path, the equipment it holds and the cargo it carries, plus status derived from these.
 * Per-turn costs for operating, attacking and moving are computed from the troop amounts in the
 * equipment list and checked against the supplies in that same list. SetOverallStatus ties them
 * together: it gets supplies arriving this turn, can refresh the issue flags through
 * SetCriticalIssues, and then sets the supply color through DetermineSupplyColor. Shared game
 * state is read through Utility: the alliance list, the displayed unit list, the hex board and the
 * working values. Units are saved as XML through ToXML and WriteFile and loaded through FromXML
 * and ReadFile.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace MidaRo.RedBall {
    /// <summary>
    /// Serialized with XmlSerializer in ToXML and FromXML, so public read/write properties are what
    /// reach the file. Those marked XmlIgnore (TargetID, FillBar, Power, IsVisible) are not saved,
    /// and SupplyColorValue has no setter, so it is recomputed after loading rather than restored.
    /// </summary>
    [Serializable]
    public class Unit {
        /// <summary>
        /// Selects which supply class SetFillBarLevel measures for the on-screen bar; NONE and any
        /// unlisted value give a bar of 0.
        /// </summary>
        public enum FillBarType { NONE, INFANTRY, ARMOR, ARTILLERY, FOOD, FUEL, AMMO, MEDICINE, ENTERTAINMENT };
        /// <summary>
        /// The C_ values are combat subtypes, V_TRUCK is the convoy subtype and the D_ values are
        /// depot levels, which GetSTypeNumber ranks 0 to 3. Reset uses D_LOC as the default
        /// subtype.
        /// </summary>
        public enum SType { C_INFANTRY, C_MOT_INF, C_ARMOR, C_REAR, C_FORT, C_PLANE, V_TRUCK, D_LOC, D_DEPOT, D_SOURCE, D_COMPLEX, INVALID }
        /// <summary>
        /// Order matters: DetermineSupplyColor keeps the smallest value found with the &lt;
        /// operator, so RED is the worst color and FULL the best.
        /// </summary>
        public enum SupplyColor { RED, ORANGE, PINK, YELLOW, LTYELLOW, WHITE, FULL };   // higher is more full
        public enum UType { COMBAT, ASLT_COMBAT, ENGINEER, DEPOT, CONVOY, INVALID };

        /// <summary>
        /// Used as the prefix of the log message in WriteFile.
        /// </summary>
        public static String CLASS_NAME = typeof(Unit).ToString();
        /// <summary>
        /// Sentinel for "no id", used for unit ids, target ids and the ids of cost squadrons.
        /// CheckValidity replaces an INVALID unit id with a fresh one.
        /// </summary>
        public const int INVALID = -1;
        /// <summary>
        /// Weight of one item in GetCombatPower. For example, 2 tanks, 3 infantry and 1 artillery
        /// give 2*40 + 3*20 + 1*30 = 170. The same three constants also serve as divisors in the
        /// supply cost formulas.
        /// </summary>
        public const int TANK_POWER = 40;
        public const int ARTY_POWER = 30;
        public const int INF_POWER = 20;
        /// <summary>
        /// Movement points per turn returned by GetMovementRate; TRUCK_SPEED is the convoy base
        /// rate before any push bonus is added.
        /// </summary>
        public const int INFANTRY_SPEED = 16;
        public const int ARMOR_SPEED = 24;
        public const int TRUCK_SPEED = 60;

        /// <summary>
        /// Each CRIT_ value is a distinct bit, so several can be combined in mIssueFlags with | and
        /// tested with &amp;; CRIT_NONE clears them all.
        /// </summary>
        public static int CRIT_NONE = 0x0;
        public static int CRIT_OPER = 0x1;
        public static int CRIT_ENEMY_NEAR = 0x2;
        public static int CRIT_ATTACK_SUPPLY = 0x4;
        public static int CRIT_MOVE_SUPPLY = 0x8;
        public static int CRIT_MOVE_POINTS = 0x10;

        protected bool mCanMove;
        protected bool mCanAttack;
        protected bool mIsDefending;
        /// <summary>
        /// Push level; only GetMovementRate for convoys turns it into extra movement points.
        /// </summary>
        protected int mPushFlags;
        /// <summary>
        /// Shown in HelpString only when above 0.
        /// </summary>
        protected int mFortLevel;
        protected Unit.UType mType;
        protected Unit.SType mSubType; 
        /// <summary>
        /// Compared against mSubType through GetSTypeNumber to tell whether a depot has reached its
        /// top level.
        /// </summary>
        protected Unit.SType mMaxSubType; // for depots, max-subtype
        /// <summary>
        /// Read by SetVisibility, which uses its X as a row for the ring lookup.
        /// </summary>
        protected IntPoint mCurrentRC;
        protected DestPath mDestPath;
        protected bool mConstructing;

        protected Player.SideColor mSide;
        protected String mName;
        protected String mShortName;
        /// <summary>
        /// Victory points; Reset sets 1, and HelpString shows the value for depots.
        /// </summary>
        protected int mVp;
        /// <summary>
        /// Bar level 0 to 3 set by SetFillBarLevel.
        /// </summary>
        protected int mFillBar;

        protected int mUnitID;
        /// <summary>
        /// The unit's own stock of troops and supplies. Every cost and supply check in this class
        /// reads this list.
        /// </summary>
        protected SquadronList mEquipmentList;
        /// <summary>
        /// Goods carried by convoys and held by depots. ConvoyTransfer delivers them, and
        /// LoseRandomCargo and ProductionAddSuppliesToCargo change them.
        /// </summary>
        protected SquadronList mCargoList;

        /// <summary>
        /// Remaining movement points. IsMoving requires at least 1, and SetCriticalIssues compares
        /// it with the terrain cost of the next hex.
        /// </summary>
        protected int mMovement;
        private bool mIsVisible;
        protected int mTargetID;
        private int mPower;
        /// <summary>
        /// Set only by SetOverallStatus; any later change to equipment leaves it stale until that
        /// method runs again.
        /// </summary>
        protected SupplyColor mSupplyColor;
        /// <summary>
        /// Written only by SetCriticalIssues, and read by IssuesToString and IsSituationRed, so
        /// those readers see the flags from the last refresh.
        /// </summary>
        protected int mIssueFlags = CRIT_NONE;

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public bool CanMove {
            get { return mCanMove; }
            set { mCanMove = value; }
        }
        public bool CanAttack {
            get { return mCanAttack; }
            set { mCanAttack = value; }
        }
        public bool IsDefending {
            get { return mIsDefending; }
            set { mIsDefending = value; }
        }

        public int PushFlags {
            get { return mPushFlags; }
            set { mPushFlags = value; }
        }

        public int FortLevel {
            get { return mFortLevel; }
            set { mFortLevel = value; }
        }
        public Unit.UType Type {
            get { return mType; }
            set { mType = value; }
        }
        public Unit.SType SubType {
            get { return mSubType; }
            set { mSubType = value; }
        }
        public Unit.SType MaxSubType {
            get { return mMaxSubType; }
            set { mMaxSubType = value; }
        }
        /// <summary>
        /// Read-only, so the stored color can only change by calling SetOverallStatus.
        /// </summary>
        [XmlIgnore]
        public SupplyColor SupplyColorValue {
            get { return mSupplyColor; }
        }
        public IntPoint CurrentRC {
            get { return mCurrentRC; }
            set { mCurrentRC = value; }
        }

        /// <summary>
        /// A non-null path is logged at Trace right after it is stored; a null is stored as is, and
        /// IsMoving later replaces it with an empty DestPath.
        /// </summary>
        public DestPath DestPathValue {
            get { return mDestPath; }
            set {
                mDestPath = value;
                if (value != null) {
                    mDestPath.Logit(NLog.LogLevel.Trace, "  ", "After set Property");
                }
            }
        }
        public int UnitID {
            get { return mUnitID; }
            set { mUnitID = value; }
        }

        /// <summary>
        /// Not persisted. Set(Unit) copies it, while the field-list Set resets it to INVALID.
        /// </summary>
        [XmlIgnore]
        public int TargetID {
            get { return mTargetID; }
            set { mTargetID = value; }
        }
        public Player.SideColor Side {
            get { return mSide; }
            set { mSide = value; }
        }
        public string Name {
            get { return mName; }
            set { mName = value; }
        }
        public int Vp {
            get { return mVp; }
            set { mVp = value; }
        }
        [XmlIgnore]
        public int FillBar {
            get { return mFillBar; }
            set { mFillBar = value; }
        }
            public string ShortName {
            get { return mShortName; }
            set { mShortName = value; }
        }
        public SquadronList CargoList {
            get { return mCargoList; }
            set { mCargoList = value; }
        }
        public SquadronList EquipmentList {
            get { return mEquipmentList; }
            set { mEquipmentList = value; }
        }
        public int Movement {
            get { return mMovement; }
            set { mMovement = value; }
        }

        public bool Constructing {
            get { return mConstructing; }
            set { mConstructing = value; }
        }
        [XmlIgnore]
        public int Power {
            get { return mPower; }
            set { mPower = value; }
        }
        [XmlIgnore]
        public bool IsVisible {
            get { return mIsVisible; }
            set { mIsVisible = value; }
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Reset gives every field its default
        /// first, and the deserializer then fills in the saved properties.
        /// </summary>
        public Unit() { Reset(); }

        /// <summary>
        /// Set builds new path and list objects from the arguments. CheckValidity may then swap a
        /// missing or duplicate id for a fresh one. Only an INVALID type makes it return false, and
        /// in that case construction fails with an exception. aInScannerRange ends up as the
        /// initial visibility.
        /// </summary>
        public Unit(Unit.UType aUType, Unit.SType aSubType, Unit.SType aMaxSubType,
                IntPoint aCurrentRC, DestPath aDestPath, int aUnitID, Player.SideColor aSide, String aName, String aShortName,
                SquadronList aCargoList, SquadronList aEquipmentList, bool aInScannerRange, bool aConstructing, int aPushFlags,
                int aFortLevel, int aMovement, int aFillBar, bool aIsDefending) {
            Set(aUType, aSubType, aMaxSubType, aCurrentRC, aDestPath, aUnitID, aSide, aName, aShortName,
                aCargoList, aEquipmentList, aInScannerRange, aConstructing, aPushFlags, aFortLevel, aMovement, aFillBar, aIsDefending);
            if (!CheckValidity(Utility.mMduList)) {
                throw new Exception("Invalid unit");
            }
        }

        /// <summary>
        /// Copies through Set(Unit); the supply color is recomputed there, and the issue flags keep
        /// their CRIT_NONE initializer rather than the source's flags.
        /// </summary>
        public Unit(Unit aItem) {
            Set(aItem);
        }

        /// <summary>
        /// Three lines of debug text; a list that is null shows "null" instead of a count. IsMoving
        /// is called here, so a null path gets replaced by an empty one as a side effect.
        /// </summary>
        public override string ToString() {
            String cargo = "null";
            if (mCargoList != null) {
                cargo = "(" + mCargoList.GetCount() + ")";
            }
            String equip = "null";
            if (mEquipmentList != null) {
                equip = "(" + mEquipmentList.GetCount() + ")";
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("Name='" + mName + "', Type=" + mType + ", SubType=" + mSubType
                    + ", CurrentRC=" + mCurrentRC + ", Dest=" + mDestPath);
            sb.Append("\r\n");
            sb.Append("UnitID=" + mUnitID
                    + ", FortLevel=" + mFortLevel + ", Vp=" + mVp + ", Side=" + mSide
                    + ", ShortName='" + mShortName + "'");
            sb.Append("\r\n");
            sb.Append("Cargo Cnt=" + cargo + ", Equip Cnt=" + equip + ", IsMoving=" + IsMoving()
                    + ", Constructing=" + mConstructing + ", Move=" + mMovement);
            return sb.ToString();
        }

        /// <summary>
        /// Tooltip text. Full detail (supply color, path and fort for combat units, VP for depots)
        /// is shown when the debug view is on or the unit's alliance number matches the current
        /// alliance. Other viewers see only the type, the depot level and either the fort level or,
        /// for depots, the VP.
        /// </summary>
        public String HelpString() {
            String playerName;
            Player player = Utility.mAllList.GetPlayerFromSide(mSide);
            Alliance un = Utility.mAllList.GetAllianceFromSide(mSide);
            Alliance h = Utility.mAllList.GetCurAlliance();
            if (player == null) {
                playerName = mSide.ToString();
            } else {
                playerName = player.Name;
            }
            String pathString = DestString(true);
            String depotLevel = "";
            // Depots on the RED side always show their max level. Other depots say "at max" once
            // their level number reaches the max; for example, D_SOURCE (2) against a max of
            // D_DEPOT (1) gives "at max".
            if (mType == Unit.UType.DEPOT) {
                if (mSide == Player.SideColor.RED) {
                    depotLevel = " - max " + mMaxSubType;
                } else if (GetSTypeNumber(mSubType) >= GetSTypeNumber(mMaxSubType)) {
                    depotLevel = " - at max";
                }
            }
            String fortString = "";
            if (mFortLevel > 0) {
                fortString = ", Fort=" + mFortLevel;
            }

            String extra = "";
            if (Utility.mDebugView || (un != null && h != null && un.AllNum == h.AllNum)) {
                if (IsCombat()) {
                    extra = ", Supply " + mSupplyColor + ", " + pathString + fortString;
                } else if (mType == Unit.UType.DEPOT) {
                    extra = ", " + mVp + " VP";
                }
                // Viewer on the same side: extra holds the supply and path details for combat
                // units, or the VP for depots.
                return playerName + " " + mShortName + " (" + BuildUnitTypeString() + depotLevel + ")" + extra;
            }
            // For depots the fort text is replaced by VP, so other viewers see VP instead of a
            // fort level.
            if (mType == Unit.UType.DEPOT) {
                fortString = ", " + mVp + " VP";
            }
            return playerName + " " + mShortName + " (" + BuildUnitTypeString() + depotLevel + ")" + fortString;
        }

        /// <summary>
        /// Short label, with the player's name when a player owns the side and the side's enum name
        /// otherwise. With aUseDash it shows the long name and no type.
        /// </summary>
        public String MiniHelpString(bool aUseDash) {
            String playerName;
            Player player = Utility.mAllList.GetPlayerFromSide(mSide);
            if (player == null) {
                playerName = mSide.ToString();
            } else {
                playerName = player.Name;
            }
            if (aUseDash) {
                return playerName + " --- " + mName;
            }
            return playerName + " " + mName + " (" + BuildUnitTypeString() + ")";
        }
        /// <summary>
        /// The label depends on the type and then the subtype. Engineers ignore the subtype, and a
        /// type not listed, such as INVALID, gives "UNKNOWN".
        /// </summary>
        public String BuildUnitTypeString() {
            switch (mType) {
                case UType.COMBAT:
                case UType.ASLT_COMBAT:
                    switch (mSubType) {
                        case SType.C_ARMOR:
                            return "ARMOR UNIT";
                        case SType.C_INFANTRY:
                            return "INFANTRY UNIT";
                        case SType.C_MOT_INF:
                            return "MOT INFANTRY UNIT";
                        case SType.C_REAR:
                            return "REAR GUARD";
                        case SType.C_FORT:
                            return "FORT";
                        case SType.C_PLANE:
                            return "AIR UNIT";
                        default:
                            return "UNKN COMBAT";
                    }
                case UType.CONVOY:
                    switch (mSubType) {
                        case SType.V_TRUCK:
                            return "TRUCK CONVOY";
                        default: return "UNKN CONVOY";
                    }
                case UType.ENGINEER:
                    return "ENGINEER";
                case UType.DEPOT:
                    switch (mSubType) {
                        case SType.D_LOC:
                            return "LOCATION";
                        case SType.D_DEPOT:
                            return "DEPOT";
                        case SType.D_SOURCE:
                            return "SOURCE";
                        case SType.D_COMPLEX:
                            return "COMPLEX";
                        default: return "UNKN DEPOT";
                    }
            }
            return "UNKNOWN";

        }

        /// <summary>
        /// While IsMoving holds, the target is the last waypoint, or else the last hex of the path,
        /// or else "unknown"; a unit that is not moving is "holding".
        /// </summary>
        public String DestString(bool aFull) {
            String pathString;
            if (IsMoving()) {
                if (mDestPath.WaypointListValue != null && mDestPath.GetWaypointCount() > 0) {
                    pathString = "moving to " + mDestPath.GetLastWaypoint().ToString();
                } else if (mDestPath.HexListValue != null && mDestPath.GetHexCount() > 0) {
                    pathString = "moving to " + mDestPath.GetLastHex().ToString();
                } else {
                    pathString = "moving to unknown";
                }
            } else {
                pathString = "holding";
            }
            return pathString;
        }

        public void Logit(NLog.LogLevel aLevel, String aIndent, String aHeader) {
            String outstr = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, outstr);
        }
        /// <summary>
        /// Returns an empty string without building anything when aLevel is below what the logger
        /// writes, so callers can pass it straight to a log call. The path is used without a null
        /// check and must be set.
        /// </summary>
        public String LogitToString(NLog.LogLevel aLevel, String aIndent, String aHeader) {
            if (!Utility.WithinLoggerLevel(logger, aLevel)) {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(aIndent + aHeader + " CurrentRC=" + mCurrentRC + ", FortL=" + mFortLevel + ", Supply=" + mSupplyColor + ", CanMove=" + mCanMove
                + ", Vp=" + mVp + "\r\n");
            sb.Append(aIndent + "  Type=" + mType + ", SubType=" + mSubType
                + "  Side=" + mSide + ", Name='" + mName + "', sName='" + mShortName + "'\r\n");
            sb.Append(aIndent + "  Constructing=" + mConstructing + ", UnitID=" + mUnitID
                 + ", TargetID=" + mTargetID + ", PushFlags=" + mPushFlags + ", Movement=" + mMovement + "\r\n");
            sb.Append(mDestPath.LogitToString(aLevel, aIndent + "    ", " DestPath"));
            if (mEquipmentList == null) {
                sb.Append(aIndent + "  EquipmentList: null");
            } else {
                sb.Append(mEquipmentList.LogitToString(aLevel, aIndent + "  ", "EquipmentList:"));
            }
            if (mCargoList == null) {
                sb.Append(aIndent + "  CargoList: null");
            } else {
                sb.Append(mCargoList.LogitToString(aLevel, aIndent + "  ", "CargoList:"));
            }
            return sb.ToString();
        }

        public void LogitL(NLog.LogLevel aLevel, String aIndent, String aHeader) {
            String outstr = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, outstr);
        }
        /// <summary>
        /// Single-line variant of LogitToString with counts instead of full lists; the path is
        /// again used without a null check.
        /// </summary>
        public String LogitLToString(NLog.LogLevel aLevel, String aIndent, String aHeader) {
            if (!Utility.WithinLoggerLevel(logger, aLevel)) {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            String cargo = "null";
            if (mCargoList != null) {
                cargo = "(" + mCargoList.GetCount() + ")";
            }
            String equip = "null";
            if (mEquipmentList != null) {
                equip = "(" + mEquipmentList.GetCount() + ")";
            }
            // A path with no waypoints shows an empty destination.
            sb.Append(aIndent
                + aHeader + "T: " + mType + ", Sub: " + mSubType + ", CurrentRC=" + mCurrentRC + ", Dest=" + mDestPath.GetLastWaypoint() + ", UnitID=" + mUnitID + ", Side=" + mSide + "', Cargo Cnt=" + cargo
                + ", Equip Cnt=" + equip + ", IsMoving=" + IsMoving() + ", Supply=" + mSupplyColor + "\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Linear search by exact class name in cargo, giving the index of the first match or -1.
        /// The cargo list must not be null.
        /// </summary>
        public int FindCargoClass(String aUnitClass) {
            for (int i = 0; i < mCargoList.GetCount(); i++) {
                if (mCargoList.GetItem(i).UnitClass == aUnitClass) {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same search over the equipment list.
        /// </summary>
        public int FindEquipmentClass(String aUnitClass) {
            for (int i = 0; i < mEquipmentList.GetCount(); i++) {
                if (mEquipmentList.GetItem(i).UnitClass == aUnitClass) {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Recomputes mIssueFlags from scratch. Non-combat units end with no flags. For combat
        /// units the checks run against the equipment list adjusted by arrivalL, so supplies
        /// arriving this turn count toward each check. The original list object is put back at the
        /// end.
        /// </summary>
        public void SetCriticalIssues(SquadronList arrivalL) {
            mIssueFlags = CRIT_NONE;
            if (!IsCombat()) {
                return;
            }

            // Keeps the real list so the adjusted one used by all the checks below can be dropped
            // afterwards.
            SquadronList saveEquipment = mEquipmentList;
            mEquipmentList = new SquadronList(mEquipmentList);

            if (arrivalL != null) {
                mEquipmentList.AdjustListItems(arrivalL);
            }
            // The fill bar is computed while the adjusted list is in place, so it also counts this
            // turn's arrivals.
            SetFillBarLevel();

            SquadronList curOperCostSL = GetOperateCost();
            if (!HaveTheseSupplies(curOperCostSL)) {
                mIssueFlags |= CRIT_OPER;
            }

            // Sets the flag when any enemy is found within range 2 of this unit.
            MainDisplayUnit mdu = MainScreen.GetClosestEnemyInRange(this, 99999, 2, false);
            if (mdu != null) {
                mIssueFlags |= CRIT_ENEMY_NEAR;
            }
            // The attack cost includes medicine (second argument false), which is the same cost
            // CanWeAttack checks.
            curOperCostSL = GetAttackCost(true, false);
            if (!HaveTheseSupplies(curOperCostSL)) {
                mIssueFlags |= CRIT_ATTACK_SUPPLY;
            }

            Hex curHex;
            IntPoint curCoord;
            Hex nextHex;
            IntPoint nextCoord;
            // Move costs are for the step from the path's current hex to its next hex. Both may be
            // null, which gives zero move cost and zero point cost.
            GetCurrentNextHex(out curHex, out curCoord, out nextHex, out nextCoord);
            curOperCostSL = GetSupplyMoveCost(curHex, nextHex);
            if (!HaveTheseSupplies(curOperCostSL)) {
                mIssueFlags |= CRIT_MOVE_SUPPLY;
            }
            if (mMovement < GetMovementPointCost(curHex, nextHex)) {
                mIssueFlags |= CRIT_MOVE_POINTS;
            }
            mEquipmentList = saveEquipment;

            logger.Trace("SetCriticalIssues: Un #" + mUnitID + " (" + mName + ") has these issues: " + IssuesToString());
        }

        /// <summary>
        /// Names each set flag in bit order, separated by single spaces; with no flags the result
        /// is "NONE". For example, CRIT_OPER | CRIT_MOVE_SUPPLY gives "OPER MVSUPPLY".
        /// </summary>
        public String IssuesToString() {
            StringBuilder sb = new StringBuilder();
            if ((mIssueFlags & CRIT_OPER) != 0) {
                if (sb.Length < 1) {
                    sb.Append("OPER");
                } else {
                    sb.Append(" OPER");
                }
            }
            if ((mIssueFlags & CRIT_ENEMY_NEAR) != 0) {
                if (sb.Length < 1) {
                    sb.Append("ENEMYNEAR");
                } else {
                    sb.Append(" ENEMYNEAR");
                }
            }
            if ((mIssueFlags & CRIT_ATTACK_SUPPLY) != 0) {
                if (sb.Length < 1) {
                    sb.Append("ATKSUPPLY");
                } else {
                    sb.Append(" ATKSUPPLY");
                }
            }
            if ((mIssueFlags & CRIT_MOVE_SUPPLY) != 0) {
                if (sb.Length < 1) {
                    sb.Append("MVSUPPLY");
                } else {
                    sb.Append(" MVSUPPLY");
                }
            }
            if ((mIssueFlags & CRIT_MOVE_POINTS) != 0) {
                if (sb.Length < 1) {
                    sb.Append("MVPOINTS");
                } else {
                    sb.Append(" MVPOINTS");
                }
            }
            if (sb.Length < 1) {
                sb.Append("NONE");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Uses the flags from the last SetCriticalIssues. The result is true when the unit cannot
        /// pay its operating cost, or when an enemy is near and the attack can't be supplied.
        /// Missing move points or move supply count only while the path has a next hex.
        /// </summary>
        public bool IsSituationRed() {
            if (IsIssueBitSet(CRIT_OPER)) {
                return true;
            }
            if (IsIssueBitSet(CRIT_ENEMY_NEAR) && IsIssueBitSet(CRIT_ATTACK_SUPPLY)) {
                return true;
            }

            Hex curHex;
            IntPoint curCoord;
            Hex nextHex;
            IntPoint nextCoord;
            GetCurrentNextHex(out curHex, out curCoord, out nextHex, out nextCoord);
            if (nextHex != null) {
                if (IsIssueBitSet(CRIT_MOVE_POINTS) || IsIssueBitSet(CRIT_MOVE_SUPPLY)) {
                    return true;
                }
            }
            return false;
        }
            
        private bool IsIssueBitSet(int aFlag) {
            return (mIssueFlags & aFlag) != 0 ? true : false;
        }



        /// <summary>
        /// Uses push level 0, so a convoy gets the base 60 points whatever its push flags are.
        /// </summary>
        internal void ResetMovement() {
            mMovement = this.GetMovementRate(0);
        }
        /// <summary>
        /// Only convoys have their push flags applied; for every other type the push level does not
        /// change the rate anyway.
        /// </summary>
        public int GetMovementRate() {
            if (mType == Unit.UType.CONVOY) {
                return this.GetMovementRate(true);
            }
            return this.GetMovementRate(false);
        }
        public int GetMovementRate(int aUsePushLevel) {
            return GetMovementRate(aUsePushLevel, mType, mSubType);
        }
        /// <summary>
        /// Convoy rate is 60 plus (int)(push*19.8), plus 19 when push is above 1 and another 19
        /// above 2. Push 1 gives 60+19 = 79, push 2 gives 60+39+19 = 118 and push 3 gives
        /// 60+59+19+19 = 157. Armor and motorized infantry move 24, infantry and rear guards 16,
        /// and forts, planes, engineers and depots 0.
        /// </summary>
        public static int GetMovementRate(int aUsePushLevel, Unit.UType aUType, Unit.SType aSType) {
            switch (aUType) {
                case Unit.UType.CONVOY:
                    int retval = TRUCK_SPEED;
                    retval += (int)(aUsePushLevel * 19.8);
                    if (aUsePushLevel > 1) {
                        retval += 19;
                    }
                    if (aUsePushLevel > 2) {
                        retval += 19;
                    }
                    return retval;
                case Unit.UType.COMBAT:
                case Unit.UType.ASLT_COMBAT:
                    switch (aSType) {
                        case SType.C_MOT_INF:
                        case Unit.SType.C_ARMOR:
                            return ARMOR_SPEED;
                        case Unit.SType.C_INFANTRY:
                            return INFANTRY_SPEED;
                        case Unit.SType.C_REAR:
                            return INFANTRY_SPEED;
                        case Unit.SType.C_FORT:
                            return 0;
                        default:
                            return 0;
                    }
                case Unit.UType.ENGINEER:
                    return 0;
                case Unit.UType.DEPOT:
                    return 0;
                default:
                    return 0;
            }
        }
        public int GetMovementRate(bool aUsePushFlags) {
            if (aUsePushFlags) {
                return this.GetMovementRate(mPushFlags);
            }
            return this.GetMovementRate(0);
        }



        /// <summary>
        /// The loss is first capped at the total item count, so the loop never asks for more items
        /// than exist. Each pass removes one item, and the before and after totals are logged at
        /// Trace.
        /// </summary>
        internal void LoseRandomCargo(int cargoLoss) {
            int i;

            int totalItemCount = mCargoList.GetTotalItemCount();
            if (cargoLoss > totalItemCount) {
                cargoLoss = totalItemCount;
            }
            for (i = 0; i < cargoLoss; i++) {
                Lose1RandomCargo();
            }
            int totalItemCount2 = mCargoList.GetTotalItemCount();
            logger.Trace("LoseRandomCargo: Name='" + mName + "', cargoLoss=" + cargoLoss + ", before cnt="
                            + totalItemCount + ", after cnt=" + totalItemCount2);
        }
        /// <summary>
        /// Picks a random index in [0, total) and walks the squadrons, subtracting each CurAmt. The
        /// squadron where the remainder fits loses one item. Example: amounts 5 and 3 with chosen 6
        /// give 6 &gt; 5, leaving remainder 1, so the second squadron loses one. Returns 0 when
        /// total is 0, because Next(0) yields 0 and every empty squadron is skipped.
        /// </summary>
        internal int Lose1RandomCargo() {
            int totalItemCount = mCargoList.GetTotalItemCount();
            // Next(n) returns a value from 0 up to n-1.
            int chosen = Utility.random.Next(totalItemCount);
            int run = chosen;
            int i;
            for (i = 0; i < mCargoList.GetCount(); i++) {
                Squadron curSq = mCargoList.GetItem(i);
                if (run >= curSq.CurAmt) {
                    run -= curSq.CurAmt;
                } else {
                    curSq.CurAmt--;
                    return 1;
                }
                if (run < 0) {
                    break;
                }
            }
            logger.Info("Lose1RandomCargo: chosen=" + chosen + ", max=" + totalItemCount + ", failed to find a cargo, returning 0");
            return 0;
        }


        /// <summary>
        /// Largest opposing power this unit should take on in a given round, as a multiple of its
        /// combat power. For 200 power: an allied unit gives 280 in round 0 and 240 after. An
        /// assault unit gives 600, 400 and then 280; other units give 360 and then 280.
        /// </summary>
        public int GetHighestPracticalOpponent(int aRound) {
            int power;
            if (Utility.IsUnitAllied(this)) {
                if (aRound == 0) {
                    power = (int)((GetCombatPower()) * 1.4);
                } else {
                    power = (int)((GetCombatPower()) * 1.2);
                }
                return power;
            }

            if (IsAssault()) {
                if (aRound == 0) {
                    power = (int)(GetCombatPower() * 3.0);
                } else if (aRound == 1) {
                    power = (int)(GetCombatPower() * 2.0);
                } else {
                    power = (int)(GetCombatPower() * 1.4);
                }
            } else if (aRound == 0) {
                power = (int)(GetCombatPower() * 1.8);
            } else {
                power = (int)(GetCombatPower() * 1.4);
            }
            return power;
        }
        /// <summary>
        /// Weighted sum of tanks, infantry and artillery in equipment; a missing class counts as 0.
        /// </summary>
        public int GetCombatPower() {
            int tankCurAmt = 0;
            int infCurAmt = 0;
            int artyCurAmt = 0;
            Squadron tank;
            Squadron inf;
            Squadron arty;

            GetNonNullAmts(mEquipmentList, out tank, out tankCurAmt, out inf, out infCurAmt, out arty, out artyCurAmt);
            int power = tankCurAmt * TANK_POWER + infCurAmt * INF_POWER + artyCurAmt * ARTY_POWER;
            logger.Debug("GetCombatPower: Name='" + mName + "', " + tankCurAmt + " tanks, " + infCurAmt + " inf, " + artyCurAmt + " arty, power=" + power);
            return power;
        }

        /// <summary>
        /// Looks up the three troop classes by name. A missing class gives a null squadron and an
        /// amount of 0, so callers can multiply the amounts without null checks. aEquipmentList
        /// itself must not be null.
        /// </summary>
        public static void GetNonNullAmts(SquadronList aEquipmentList, out Squadron tank, out int aTankCurAmt, out Squadron inf, out int aInfCurAmt,
                out Squadron arty, out int aArtyCurAmt) {
            tank = aEquipmentList.GetUnitClass("Tank Platoon");
            inf = aEquipmentList.GetUnitClass("Infantry Squad");
            arty = aEquipmentList.GetUnitClass("Artillery Bty");
            if (tank != null) {
                aTankCurAmt = tank.CurAmt;
            } else {
                aTankCurAmt = 0;
            }
            if (inf != null) {
                aInfCurAmt = inf.CurAmt;
            } else {
                aInfCurAmt = 0;
            }
            if (arty != null) {
                aArtyCurAmt = arty.CurAmt;
            } else {
                aArtyCurAmt = 0;
            }
        }



        /// <summary>
        /// Returns true and sets aLoss to the whole equipment list when the damage reaches the
        /// unit's power, or when the power is under 1, which also avoids dividing by zero below.
        /// Otherwise damage is split by each class's share of power, rounded half up, capped at
        /// that class's power and turned into whole items. For example, 5 tanks and 10 infantry
        /// give power 400, and 100 damage becomes 50 per class: 50/40 = 1 tank and 50/20 = 2
        /// infantry.
        /// </summary>
        public bool DistributeProportionalDamage(int aDamagePoints, out SquadronList aLoss) {
            aLoss = new SquadronList();
            int power = GetCombatPower();

            logger.Info("DistributeProportionalDamage:1: Name='" + mName + "', Damage=" + aDamagePoints + ", power=" + power);
            if (power <= aDamagePoints || power < 1) {
                logger.Info("DistributeProportionalDamage: Unit '" + mName + "' destroyed");
                aLoss = new SquadronList(mEquipmentList);
                return true;
            }

            Squadron tank;
            Squadron inf;
            Squadron arty;
            int tankCur;
            int infCur;
            int artyCur;
            GetNonNullAmts(mEquipmentList, out tank, out tankCur, out inf, out infCur, out arty, out artyCur);
            int tankPower = tankCur * TANK_POWER;
            int infPower = infCur * INF_POWER;
            int artyPower = artyCur * ARTY_POWER;

            double tankFrac = tankPower * 1.0 / power;
            double infFrac = infPower * 1.0 / power;
            double artyFrac = artyPower * 1.0 / power;
            int tankDamage = (int)(aDamagePoints * tankFrac + 0.5);
            int infDamage = (int)(aDamagePoints * infFrac + 0.5);
            int artyDamage = (int)(aDamagePoints * artyFrac + 0.5);
            // An entry is added for each class the unit has, even when its loss rounds to 0 items.
            // Loss squadrons use 999 as max and 1 as id.
            if (tank != null) {
                if (tankDamage > tankPower) {
                    tankDamage = tankPower;
                }
                Squadron aSq = new Squadron(tankDamage / TANK_POWER, 999, "Tank Platoon", mSide, 1);
                aLoss.AddItem(aSq);
            }
            if (inf != null) {
                if (infDamage > infPower) {
                    infDamage = infPower;
                }
                Squadron aSq = new Squadron(infDamage / INF_POWER, 999, "Infantry Squad", mSide, 1);
                aLoss.AddItem(aSq);
            }
            if (arty != null) {
                if (artyDamage > artyPower) {
                    artyDamage = artyPower;
                }
                Squadron aSq = new Squadron(artyDamage / ARTY_POWER, 999, "Artillery Bty", mSide, 1);
                aLoss.AddItem(aSq);
            }
            return false;
        }

        /// <summary>
        /// Reduces the losses in aLoss, not the unit's own lists. Infantry losses heal 30% and
        /// artillery and tank losses 20%, each truncated and taken from the unit's medicine in that
        /// order until it runs out. For example, with losses of 10 infantry and 6 tanks and 2
        /// medicine, infantry heals 2 and tanks heal none. The medicine spent is then added to
        /// aLoss as a Medicine entry.
        /// </summary>
        public void AdjustDamageForMedicine(ref SquadronList aLoss) {
            Squadron tank;
            Squadron inf;
            Squadron arty;
            int tankLoss;
            int infLoss;
            int artyLoss;
            GetNonNullAmts(aLoss, out tank, out tankLoss, out inf, out infLoss, out arty, out artyLoss);

            // No healing, and no Medicine entry in aLoss, when the unit holds no Medicine or holds
            // less than 1.
            Squadron medicine = mEquipmentList.GetUnitClass("Medicine");
            if (medicine == null || medicine.CurAmt < 1) {
                return;
            }
            if (medicine.CurAmt < 0) {
                medicine.CurAmt = 0;
            }
            int totalMedicine = 0;
            int supplyLeft = medicine.CurAmt;
            if (inf != null) {
                int percentHeal = (int)(infLoss * 0.3);
                if (percentHeal > supplyLeft) {
                    percentHeal = supplyLeft;
                }
                supplyLeft -= percentHeal;
                totalMedicine += percentHeal;
                inf.CurAmt -= percentHeal;
            }
            if (arty != null) {
                int percentHeal = (int)(artyLoss * 0.2);
                if (percentHeal > supplyLeft) {
                    percentHeal = supplyLeft;
                }
                supplyLeft -= percentHeal;
                totalMedicine += percentHeal;
                arty.CurAmt -= percentHeal;
            }
            if (tank != null) {
                int percentHeal = (int)(tankLoss * 0.2);
                if (percentHeal > supplyLeft) {
                    percentHeal = supplyLeft;
                }
                supplyLeft -= percentHeal;
                totalMedicine += percentHeal;
                tank.CurAmt -= percentHeal;
            }
            if (totalMedicine > 0) {
                aLoss.AddItem(new Squadron(totalMedicine, Squadron.DEFT_MAX, "Medicine", mSide, 1));
            }
        }
        

        /// <summary>
        /// A null cargo list counts as empty.
        /// </summary>
        public bool IsCargoEmpty() {
            if (mCargoList == null) {
                return true;
            }
            return mCargoList.IsEmpty();
        }
        /// <summary>
        /// True only for depots at the SOURCE or COMPLEX level.
        /// </summary>
        public bool IsGenerator() {
            if (mType != Unit.UType.DEPOT) {
                return false;
            }
            if (mSubType != Unit.SType.D_SOURCE && mSubType != Unit.SType.D_COMPLEX) {
                return false;
            }
            return true;
        }
                
        /// <summary>
        /// Replaces a null path with an empty DestPath before reading it. Depots never move. Any
        /// other unit moves only when its path says so, it has at least 1 movement point left, it
        /// may move, and it is not defending.
        /// </summary>
        public bool IsMoving() {
            if( mDestPath == null ) {
                mDestPath = new DestPath();
            }
            if( mType == Unit.UType.DEPOT ) {
                return false;
            }
            if( !mDestPath.IsMoving( mName, mCurrentRC ) ){
                return false;
            }
            if( mMovement < 1 ) {
                return false;
            }
            if( !mCanMove || mIsDefending ){
                return false;
            }
            return true;
        }

        public bool IsCombat() {
            if( mType == Unit.UType.COMBAT || mType == Unit.UType.ASLT_COMBAT ){
                return true;
            }
            return false;
        }

        /// <summary>
        /// ASLT_COMBAT is always an assault unit; a plain COMBAT unit also counts as one when its
        /// name contains " SS " or " Guards", with the spaces included in the match.
        /// </summary>
        public bool IsAssault() {
            if (mType == Unit.UType.ASLT_COMBAT) {
                return true;
            }
            if (mType != Unit.UType.COMBAT) {
                return false;
            }
            if (mName.Contains(" SS ") || mName.Contains(" Guards")) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The unit is visible in debug view, when it is not a combat unit, and when its side has
        /// no alliance or shares the viewer's alliance. Any other combat unit is visible only when
        /// a YELLOW unit, or failing that a BLUE unit (viewer alliance 3) or WHITE unit (any other
        /// viewer alliance), is within 3 hexes, or within 5 for forts.
        /// </summary>
        internal void SetVisibility(Alliance humanA) {
            if (Utility.mDebugView) {
                mIsVisible = true;
                return;
            }
            if (!IsCombat()) {
                mIsVisible = true;
                return;
            }
            Alliance un = Utility.mAllList.GetAllianceFromSide(mSide);
            if (un == null || un.AllNum == humanA.AllNum) {
                mIsVisible = true;
                return;
            }

            //  an enemy combat unit: find if any friendly unit within the scan range can see it
            int findRange = 3;
            if (mSubType == SType.C_FORT) {
                findRange = 5;
            }
            int curRow = CurrentRC.X;
            Player.SideColor curSide = Player.SideColor.YELLOW;
            if (Utility.GetRingList(curRow).GetClosestSideInRange(curSide, CurrentRC,
                    Utility.mMduList, Utility.mAllList, 99999, findRange) != null) {
                mIsVisible = true;
                return;
            }
            if (humanA.AllNum == 3) {
                curSide = Player.SideColor.BLUE;
            } else {
                curSide = Player.SideColor.WHITE;
            }
            if (Utility.GetRingList(curRow).GetClosestSideInRange(curSide, CurrentRC,
                    Utility.mMduList, Utility.mAllList, 99999, findRange) != null) {
                mIsVisible = true;
                return;
            }
            mIsVisible = false;
        }


        /// <summary>
        /// Depots have no path to repair. Other units have the path fixed against the current
        /// position, and then its current hex.
        /// </summary>
        public void FixPath() {
            if (mType != Unit.UType.DEPOT) {
                mDestPath.FixPath(mName, mCurrentRC);
                mDestPath.GetCurrentHexFix(mCurrentRC, mName);
            }
        }

        /// <summary>
        /// Runs when a convoy has used up its hexes. Truck recycling is counted first, so it is
        /// recorded even when the checks below stop the delivery. The convoy must stand on its last
        /// waypoint, and that waypoint's unit must be found by short name. Cargo then goes into the
        /// target's cargo when the target is a convoy or depot, and into its equipment otherwise.
        /// </summary>
        public void ConvoyTransfer() {
            int convoyTransferCount = 0;
            int recycleAvailCount;
            int recycleMaintCount;

            StartTruckRecycle(mCargoList, out recycleAvailCount, out recycleMaintCount);

            WaypointItem aDestination = mDestPath.GetLastWaypoint();
            if (aDestination == null) {
                logger.Error("ConvoyTransfer: Name '" + mName + "' has no last waypoint!");
                return;
            }
            IntPoint dest = aDestination.ToIntPoint(Utility.mMduList);
            logger.Trace("ConvoyTransfer: Convoy '" + mName + "' has no more hexes. Us '[" + mCurrentRC.ToString() + "], Dest '" + aDestination.UnitName + "' at [" + dest.ToString() + "]");
            if (!IntPoint.IsEqual(mCurrentRC, dest)) {
                logger.Error("ConvoyTransfer: Name '" + mName + "' not at dest '" + aDestination.ToString() + "!");
                return;
            }
            MainDisplayUnit dUnit = Utility.mMduList.GetUnitShortName(aDestination.UnitName);
            if (dUnit == null) {
                logger.Error("ConvoyTransfer: Name '" + mName + "' can't find '" + aDestination.ToString() + "!");
                return;
            }

            dUnit.mEquipmentList.Logit(NLog.LogLevel.Info, "", "ConvoyTransfer: Dest unit '" + dUnit.mName + "' before transfer:");
            mCargoList.Logit(NLog.LogLevel.Info, "    ", "ConvoyTransfer: convoy '" + mName + "' has supplies:");

            if (dUnit.mType == Unit.UType.CONVOY || dUnit.mType == Unit.UType.DEPOT) {
                convoyTransferCount = dUnit.CargoList.DeliverFrom(mCargoList);
            } else {
                SetOverallStatus(true);    // will re-evaluate all the bars
                convoyTransferCount = dUnit.EquipmentList.DeliverFrom(mCargoList);
            }
            // The target's bar is refreshed because its lists just changed.
            dUnit.SetFillBarLevel();

            // Records the delivery in the turn summary list that the game keeps.
            BattleSummaryItem bsi = new BattleSummaryItem("convoy", "deliver", 1, recycleAvailCount, convoyTransferCount, false, false, recycleMaintCount, 0, false, false, false);
            Utility.mDeliverySummaryList.AddItem(bsi);

            dUnit.mEquipmentList.Logit(NLog.LogLevel.Info, "", "ConvoyTransfer: Dest unit '" + dUnit.mName + "' after transfer:");
            Utility.HumanPlayerMessage("i:Convoy '" + mName + "' delivered " + convoyTransferCount + " loads to " + aDestination.ToString() + ". " + recycleAvailCount + " trucks recycled, " + recycleMaintCount + " under repair", true);
            logger.Info("ConvoyTransfer: Convoy '" + mName + "' delivered " + convoyTransferCount + " loads to " + aDestination.ToString() + ". Recycle: " + recycleAvailCount + " Avail, " + recycleMaintCount + " Maint");
        }
        /// <summary>
        /// Treats every cargo item as one truck and puts a truncated 10% under maintenance; for
        /// example, 25 items give 2 in maintenance and 23 available. Both counts are added to the
        /// global working values.
        /// </summary>
        private void StartTruckRecycle(SquadronList aCargo, out int aAvail, out int aMaint) {
            int total = aCargo.GetTotalItemCount();
            aMaint = (int)(0.1 * total);
            aAvail = total - aMaint;
            Utility.mWorkingValues.TrucksMaint += aMaint;
            Utility.mWorkingValues.TrucksAvail += aAvail;
        }

        /// <summary>
        /// Adds each class in aList scaled by aMult and truncated; for example, 10 items at 1.5
        /// give 15. A class not yet in cargo is added as a new squadron built from the source, with
        /// this unit's side. An existing class is capped at its MaxAmt. The reported total counts
        /// the full scaled amount, including any part the cap cuts off.
        /// </summary>
        public void ProductionAddSuppliesToCargo(SquadronList aList, double aMult) {
            logger.Trace("ProductionAddSuppliesToCargo:1: Name='" + mName + "', aMult=" + aMult);
            int curAmt = 0;
            int i;
            for (i = 0; i < aList.GetCount(); i++) {
                Squadron aSq = aList.GetItem(i);
                int cargoIdx = mCargoList.FindUnitClass(aSq.UnitClass);
                int newItems = (int)(aSq.CurAmt * aMult);
                curAmt += newItems;
                logger.Trace("ProductionAddSuppliesToCargo:2: Adding " + newItems + " to " + aSq.UnitClass);
                if (cargoIdx < 0) {
                    Squadron aCargo = new Squadron(aSq);
                    aCargo.Side = mSide;
                    aCargo.CurAmt = newItems;
                    mCargoList.AddItem(aCargo);
                } else {
                    Squadron aCargo = mCargoList.GetItem(cargoIdx);
                    if (aCargo.CurAmt + newItems > aCargo.MaxAmt) {
                        aCargo.CurAmt = aCargo.MaxAmt;
                    } else {
                        aCargo.CurAmt += newItems;
                    }
                }
            }
            logger.Info("ProductionAddSuppliesToCargo:2: un.Name='" + mName + "', aMult=" + aMult + " generated " + curAmt + " supplies.");

            BattleSummaryItem bsi = new BattleSummaryItem("producer", "generate", 1, 0, curAmt, false, false, 0, 0, false, false, false);
            Utility.mDeliverySummaryList.AddItem(bsi);
            Utility.HumanPlayerMessage("i:" + BuildUnitTypeString() + " " + mName + " generated " + curAmt + " supplies.", true);
        }
        /// <summary>
        /// Stores the given list object directly, while Set builds a new list from its argument.
        /// </summary>
        public void SetCargoList(SquadronList aList) {
            mCargoList = aList;
        }
        /// <summary>
        /// When no depot is reachable, the convoy's trucks are recycled and the convoy is removed
        /// from aMduList by id, and false is returned; the caller should then stop using this unit.
        /// </summary>
        public bool SetDestNearestDepot(MainDisplayUnitList aMduList) {
            DestPath dp = GetPathNearestDepot(aMduList);
            if (dp == null) {
                int recycleAvail;
                int recycleMaint;
                StartTruckRecycle(mCargoList, out recycleAvail, out recycleMaint);

                Utility.HumanPlayerMessage("i:Convoy " + mName + " could not find depot and disbanded, " + recycleAvail + " trucks recycled, " + recycleMaint + " being repaired", true);
                logger.Error("SetDestNearestDepot: Can't find a depot, so removing convoy " + mName + "(" + recycleAvail + " avail, " + recycleMaint + " maint)");
                aMduList.RemoveId(mUnitID);
                return false;
            }
            mDestPath = dp;
            return true;
        }
        /// <summary>
        /// Path from the current position to the nearest depot of the same side, built for the
        /// unit's movement rate; null when no such depot exists.
        /// </summary>
        public DestPath GetPathNearestDepot(MainDisplayUnitList aMduList) {
            MainDisplayUnit mdu = aMduList.FindNearestDepot(mCurrentRC, mSide);
            if (mdu == null) {
                return null;
            }
            WaypointItem nearest = new WaypointItem(aMduList, mdu.UnitID);
            DestPath dp = new DestPath();
            dp.BuildHexlistFromDestination(mCurrentRC, nearest, Utility.mHBrd, aMduList, mName, this.GetMovementRate());
            dp.Logit(NLog.LogLevel.Info, "", "GetPathtNearestDepot:");
            return dp;
        }
        /// <summary>
        /// Null when there is no path or the path has no hexes, even if it still holds waypoints.
        /// </summary>
        public WaypointItem GetFirstWayPointItem() {
            if (mDestPath == null || mDestPath.GetHexCount() < 1) {
                return null;
            }
            return mDestPath.GetFirstWaypoint();
        }
        /// <summary>
        /// Only the upper bound is checked; an index at or past the end gives null, and other
        /// values go straight to GetItem.
        /// </summary>
        public Squadron GetCargoItem(int idx) {
            if (idx >= mCargoList.GetCount()) {
                return null;
            }
            return mCargoList.GetItem(idx);
        }
        public Squadron GetEquipmentItem(int idx) {
            if (idx >= mEquipmentList.GetCount()) {
                return null;
            }
            return mEquipmentList.GetItem(idx);
        }
        /// <summary>
        /// Ranks depot levels LOC 0, DEPOT 1, SOURCE 2 and COMPLEX 3; any non-depot subtype gives
        /// -1.
        /// </summary>
        public static int GetSTypeNumber(Unit.SType aSType) {
            switch (aSType) {
                case Unit.SType.D_LOC:
                    return 0;
                case Unit.SType.D_DEPOT:
                    return 1;
                case Unit.SType.D_SOURCE:
                    return 2;
                case Unit.SType.D_COMPLEX:
                    return 3;
                default:
                    return -1;
            }
        }
        /// <summary>
        /// Rebuilds the path's hexes from the current position; a failed build is only logged, and
        /// the path keeps whatever state the build left.
        /// </summary>
        public void CreatePathToDestination(Hexbrd aHBrd, MainDisplayUnitList aMduList, WaypointItem aDestination) {
            logger.Info("CreatePathToDestination:1: mName='" + mName + "', CurRC=" + mCurrentRC + ", Dest=" + aDestination.ToString());
            if (!mDestPath.BuildHexlistFromDestination(mCurrentRC, aDestination, aHBrd, aMduList, mName, this.GetMovementRate())) {
                logger.Error("CreatePathToDestination: Failed to build hex list to " + aDestination.ToIntPoint(aMduList));
            }
        }
        /// <summary>
        /// With fewer than 2 waypoints the target is taken from the last hex (built from its C and
        /// R); otherwise it is the last waypoint.
        /// </summary>
        public WaypointItem GetCurrentDestination() {
            if (mDestPath.GetWaypointCount() < 2) {
                HexItem fhi = mDestPath.GetLastHex();
                return new WaypointItem(fhi.C, fhi.R);
            }
            return mDestPath.GetLastWaypoint();
        }
        /// <summary>
        /// With waypoints, the path is rebuilt from the current position to the current
        /// destination, on Utility.mHBrd. With hexes only, the current hex is re-fixed and the
        /// arrival estimate recomputed. With neither, or a null path, nothing changes.
        /// </summary>
        public void UpdateDestination(Hexbrd aHbrd, MainDisplayUnitList aUnitList) {
            logger.Trace("UpdateDestination:1: uName='" + mName + "', mCurrentRC=" + mCurrentRC);
            if (mDestPath != null) {
                if (mDestPath.GetWaypointCount() > 0) {
                    WaypointItem wi = GetCurrentDestination();
                    CreatePathToDestination(Utility.mHBrd, aUnitList, wi);
                } else if (mDestPath.GetHexCount() > 0) {
                    mDestPath.SetCurrentHexFix(mCurrentRC.X, mCurrentRC.Y, mName);
                    mDestPath.TurnsToArrive(this.GetMovementRate());
                }
            }
        }
        /// <summary>
        /// Rebuilds the hex list only when the path has waypoints.
        /// </summary>
        public void UpdateHexList(Hexbrd aHbrd, MainDisplayUnitList aMduList) {
            logger.Debug("UpdateHexList(m):1: uName='" + mName + "', mCurrentRC=" + mCurrentRC);
            if (mDestPath != null && mDestPath.GetWaypointCount() > 0) {
                mDestPath.BuildHexlistFromWaypoints(aHbrd, aMduList, mName);
            }
        }


        /// <summary>
        /// Arrival estimate at the unit's own rate (with push for convoys); the overload below uses
        /// a given push level instead.
        /// </summary>
        public int TurnsToArrive() {
            int pushMult = GetMovementRate();
            return mDestPath.TurnsToArrive(pushMult);
        }
        public int TurnsToArrive(int aRushLevel) {
            int pushMult = GetMovementRate(aRushLevel);
            return mDestPath.TurnsToArrive(pushMult);
        }

        /// <summary>
        /// All four outputs start as null. A hex is returned when the board has one at the path's
        /// current or next position, and each coordinate is set only together with its hex, as
        /// IntPoint(C, R). The path must not be null.
        /// </summary>
        public void GetCurrentNextHex(out Hex aCurHex, out IntPoint aCurCoord, out Hex aNextHex, out IntPoint aNextCoord) {
            String curInfo = "null";
            String nextInfo = "null";
            aCurHex = null;
            aCurCoord = null;
            aNextHex = null;
            aNextCoord = null;
            DestPath dp = mDestPath;
            HexItem phi = dp.GetCurrentHex();
            if (phi != null) {
                logger.Trace("GetCurrentNextHex: Un #" + mUnitID + " curHex.R=" + phi.R + ", C=" + phi.C);
                aCurHex = Utility.mHBrd.GetHex(phi.R, phi.C);
                if (aCurHex == null) {
                    curInfo = "no board square";
                } else {
                    curInfo = "R=" + phi.R + ", C=" + phi.C + ", Ter=" + aCurHex.terrain.ToString();
                    aCurCoord = new IntPoint(phi.C, phi.R);
                }
            } else {
                logger.Debug("GetCurrentNextHex: dp has no current hex");
            }

            phi = dp.GetNextHex();
            if (phi != null) {
                logger.Trace("GetCurrentNextHex: Un #" + mUnitID + " nextHex.R=" + phi.R + ", C=" + phi.C);
                aNextHex = Utility.mHBrd.GetHex(phi.R, phi.C);
                if (aNextHex == null) {
                    nextInfo = "no board square";
                } else {
                    nextInfo = "R=" + phi.R + ", C=" + phi.C + ", Ter=" + aNextHex.terrain.ToString();
                    aNextCoord = new IntPoint(phi.C, phi.R);
                }
            } else {
                logger.Debug("GetCurrentNextHex: dp has no next hex");
            }
            logger.Debug("GetCurrentNextHex: Un #" + mUnitID + ": Cur='" + curInfo + "', Next='" + nextInfo + "'");
        }

        /// <summary>
        /// Defending units never attack. The operating cost and the attack cost are each checked
        /// alone against current equipment, not as one sum.
        /// </summary>
        public bool CanWeAttack() {
            if (mIsDefending) {
                return false;
            }

            SquadronList regularCost = GetOperateCost();
            if (!HaveTheseSupplies(regularCost)) {
                return false;
            }
            SquadronList attackCost = GetAttackCost(true, false);
            if (!HaveTheseSupplies(attackCost)) {
                return false;
            }
            return true;    // he can attack
        }

        public bool CanWeMoveSupply() {
            Hex curHex;
            IntPoint curCoord;
            Hex nextHex;
            IntPoint nextCoord;
            GetCurrentNextHex(out curHex, out curCoord, out nextHex, out nextCoord);
            return CanWeMoveSupply(curHex, nextHex);
        }
        /// <summary>
        /// Non-combat units can always move. A combat unit must cover its operating cost and the
        /// cost of moving between the given hexes, each checked on its own.
        /// </summary>
        public bool CanWeMoveSupply(Hex aFromHex, Hex aToHex)
        {
            if (!IsCombat()) {
                return true;
            }

            SquadronList regularCost = GetOperateCost();
            if (!HaveTheseSupplies(regularCost)) {
                return false;
            }
            SquadronList moveCost = GetSupplyMoveCost(aFromHex, aToHex);
            if (!HaveTheseSupplies(moveCost)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For each class, the largest amount asked by the operating, move and attack costs. For
        /// example, Fuel 2 to move and 4 to attack gives a need of 4. Non-combat units need
        /// nothing.
        /// </summary>
        public SquadronList MinimumNeedList(){
    		if (!IsCombat()) {
    			return new SquadronList( );
    	    }

            Hex curHex;
            IntPoint curCoord;
            Hex nextHex;
            IntPoint nextCoord;
            SquadronList regularCost = GetOperateCost();
            SquadronList attackCost = GetAttackCost(true, false);
            GetCurrentNextHex(out curHex, out curCoord, out nextHex, out nextCoord);
            SquadronList moveCost = GetSupplyMoveCost(curHex, nextHex);
	
            SquadronList needList = new SquadronList( );
            CheckNeedList( ref needList, regularCost);
            CheckNeedList( ref needList, moveCost);
            CheckNeedList( ref needList, attackCost);
            return needList;
        }

        /// <summary>
        /// Self-test that replaces Utility.mWorkingValues, builds a small armor unit, writes it to
        /// unitTest.xml in the working directory, reads it back into a new Unit and logs both
        /// copies.
        /// </summary>
        public static void Tester() {
            logger.Info("Tester:1: starting test");
            WorkingValues wv = new WorkingValues(1, 2, WorkingValues.TurnPhase.START, 2, WorkingValues.ZoomLevel.Strategic,
                new Microsoft.Xna.Framework.Vector2( 1, 10 ), 50, 50, 25, 25, 100, 101, WorkingValues.Weather.CLEAR,
                new SquadronList( ), Player.SideColor.WHITE, WorkingValues.AirSuperiority.STRONG, false, 2, Unit.FillBarType.NONE );
            DestPath curDestPathValue;
            HexList hexList = new HexList();
            WaypointList wayptList = new WaypointList();
            Unit un;
            try {
                logger.Info("Tester:2: starting first try section");
                Utility.mWorkingValues = wv;
                hexList.AddItem( new HexItem( 1, 1 ) );
                hexList.AddItem( new HexItem( 2, 2, Hex.PathColor.GREEN ) );
                hexList.AddItem( new HexItem( 3, 3, Hex.PathColor.RED ) );
                wayptList.AddItem( new WaypointItem( 1, 1 ) );
                wayptList.AddItem( new WaypointItem( 3, 3) );
                curDestPathValue = new DestPath( wayptList, hexList );
                SquadronList cargo = new SquadronList();
                SquadronList equip = new SquadronList();
                un = new Unit( Unit.UType.COMBAT, Unit.SType.C_ARMOR, Unit.SType.C_ARMOR, new IntPoint( 2, 3 ), curDestPathValue, 1, Player.SideColor.WHITE,
                        "Armor 1", "Arm1", equip, cargo, true, false, 0, 0, Unit.ARTY_POWER, 0, false);
            }
            catch( Exception ex ) {
                logger.Error("Tester: Create unit got ex: " + ex);
                return;
            }
            try {
                logger.Info("Tester:3: starting write test");
                un.Logit( NLog.LogLevel.Info, "", "Before write:" );

                if( !un.WriteFile( "unitTest.xml" ) ) {
                    logger.Error("Tester: Write unitTest.xml failed");
                    return;
                }
                Unit un2 = new Unit();  // suck it back in as new object to test file I/O
                if( !un2.ReadFile( "unitTest.xml" ) ) {
                    logger.Error("Tester: Read unitTest.xml failed");
                    return;
                }
                un2.Logit( NLog.LogLevel.Info, "", "After read back in:" );
                logger.Info("Tester: returning success");
            } catch( Exception ex ) {
                logger.Error("Tester: Unit read/write got ex: " + ex );
            }
        }
        /// <summary>
        /// Compresses the path in place; WriteFile calls this before serializing.
        /// </summary>
        public void Compress() {
            logger.Info("Compress:1:");
            mDestPath.Compress( );
        }
        /// <summary>
        /// If uncompressing throws, the whole unit is reset to defaults, not just its path.
        /// </summary>
        public void Uncompress() {
            try {
                logger.Info("Uncompress:1:");
                mDestPath.Uncompress( );
            } catch (Exception ex) {
                logger.Info("Uncompress: got ex:" + ex + ", resetting");
                Reset();
            }
        }
        /// <summary>
        /// Serializes to indented XML (2-space indent) in UTF-8 without a byte-order mark. Any
        /// failure is logged and rethrown wrapped in an exception with the message "ToXML".
        /// </summary>
        public String ToXML() {
            try {
                MemoryStream memStream = new MemoryStream();
                XmlSerializer serializer = new XmlSerializer( typeof( Unit ) );
                XmlTextWriter textWriter = new XmlTextWriter( memStream, new UTF8Encoding(false) );
                textWriter.Formatting = Formatting.Indented;
                textWriter.Indentation = 2;
                serializer.Serialize( textWriter, this );
                return UTF8ByteArrayToString( ((MemoryStream)textWriter.BaseStream).ToArray() );
            }
            catch( Exception ex ) {
                logger.Info("ToXML: Exception '" + ex + "'" );
                throw new Exception( "ToXML", ex );
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8.
        /// </summary>
        static String UTF8ByteArrayToString(Byte[] characters) {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString( characters );
            return (constructedString);
        }

        /// <summary>
        /// Returns a new Unit and leaves this one unchanged; null or empty input gives null. The
        /// reader has DTD processing prohibited and no resolver, and parse errors are rethrown
        /// wrapped in an exception with the message "FromXML".
        /// </summary>
        public Unit FromXML(String xml) {
            Unit bo = null;
            if (xml != null && xml.Length > 0) {
                try {
                    logger.Info("FromXML:1:");

                    XmlSerializer serializer = new XmlSerializer( typeof( Unit ) );
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    bo = (Unit)serializer.Deserialize( XmlReader.Create( new StringReader( xml ), settings ) );
                    bo.Logit( NLog.LogLevel.Trace, "  ", "FromXML: after Deserialize" );
                }
                catch( Exception ex ) {
                    logger.Error("FromXML: Got exception '" + ex + "'" );
                    throw new Exception( "FromXML", ex );
                }
            }
            return bo;
        }

        /// <summary>
        /// Compresses this unit's path before writing and does not uncompress it afterwards, so the
        /// path stays compressed. Any exception gives false.
        /// </summary>
        public bool WriteFile( String fileName ) {
            try {
                StreamWriter sw = new StreamWriter( fileName );
                Compress();
                sw.Write( ToXML( ) );
                sw.Close( );
            }
            catch( Exception e ) {
                logger.Info(CLASS_NAME+ ".WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads into this instance by copying the parsed unit through Set and then uncompressing
        /// the path. An empty file makes FromXML return null, so the next call throws and ReadFile
        /// returns false, as it does for any other exception.
        /// </summary>
        public bool ReadFile( String fileName ) {
            try {
                StreamReader sr = new StreamReader( fileName );
                String xml = sr.ReadToEnd( );
                sr.Close( );

                Unit ucopy = FromXML( xml );
                ucopy.Logit( NLog.LogLevel.Info, "", "Readfile: After FromXML return:" );
                Set( ucopy );
                Logit( NLog.LogLevel.Info, "", "After Set:" );
                mDestPath.Uncompress();
                Logit( NLog.LogLevel.Info, "", "Readfile: After Uncompress:" );
                logger.Info("ReadFile: Returning");
            }
            catch (Exception e) {
                logger.Info("ReadFile: Got exception '" + e.Message + "'");
                return false;
            }
            return true;
        }


        public void SetUnitID( int aNewId ) {
            mUnitID = aNewId;
        }

        /// <summary>
        /// False only for an INVALID type. A valid id already present in aUnitList is replaced with
        /// a new one, and so is an INVALID id whether or not a list is given. A valid id with a
        /// null list is kept.
        /// </summary>
        public bool CheckValidity( MainDisplayUnitList aUnitList ) {
            if( mType == Unit.UType.INVALID ) {
                logger.Info("CheckValidity: UnitID " + mUnitID + " has INVALID type");
                return false;
            }
			// generate new Unit id if it already exists
            if( UnitID != Unit.INVALID && aUnitList != null ) {
                if (aUnitList.FindUnitID(UnitID) >= 0) {
                    int aNewId = Utility.GetNextId();
                    logger.Info("AddItem: New unit with ID " + mUnitID + " conflicts with existing unit, using ID " + aNewId + "instead!");
                    SetUnitID( aNewId );
                }
            } else if( UnitID == Unit.INVALID ){
                int aNewId = Utility.GetNextId();
                logger.Info("AddItem: New unit has no ID, using ID " + aNewId + "instead!");
                SetUnitID( aNewId );
            }
            return true;
        }

        // returning true, means no future need to call CheckCargoSlots(due to no cargo)
        public bool CleanSlots() {
            // True when the cargo list has no entries; entries whose amount is zero still count as
            // entries.
            if( mCargoList.GetCount() < 1 ) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// A class not yet carried gets a new squadron with a fresh id and the default max; an
        /// existing one has the items added to it.
        /// </summary>
        protected void AddNumCargoClassToUnit(int aNumItems, String aUnitClass ) {
            int cargoIdx = FindCargoClass( aUnitClass );
            if( cargoIdx < 0 ) {
                int newId = Utility.GetNextId();
                Squadron aCargo = new Squadron( aNumItems, Squadron.DEFT_MAX, aUnitClass, mSide, newId );
                mCargoList.AddItem( aCargo );
            }else {
                mCargoList.GetItem(cargoIdx).AddItems(aNumItems);
            }
        }
        protected void AddNumEquipmentClassToUnit(int aNumItems, String aUnitClass ) {
            int cargoIdx = FindEquipmentClass( aUnitClass );
            if( cargoIdx < 0 ) {
                int newId = Utility.GetNextId();
                Squadron aCargo = new Squadron( aNumItems, Squadron.DEFT_MAX, aUnitClass, mSide, newId );
                mEquipmentList.AddItem( aCargo );
            }else {
                mEquipmentList.GetItem(cargoIdx).AddItems(aNumItems);
            }
        }

        /// <summary>
        /// A class not present counts as success. When removal reports false, the entry can be
        /// dropped, and false is returned only if cargo and equipment together then hold less than
        /// 1 item.
        /// </summary>
        protected bool RemoveNumCargoClass( int aNumItems, String aUnitClass, bool aRemoveEmpty ) {
            int cargoIdx = FindCargoClass( aUnitClass );
            if( cargoIdx < 0 ) {
                logger.Info("RemoveNumClass: UnitClass '"+aUnitClass+"' not present. Returning true");
                return true;
            } 
            if( !mCargoList.GetItem(cargoIdx).RemoveNumClass( aNumItems ) ) {
                if( aRemoveEmpty ) {
                    mCargoList.RemoveAt( cargoIdx );
                }
                if (GetCurAmt() < 1) {
                    return false;   // no more units!
                }
            }
            return true;
        }
        /// <summary>
        /// Same rules as RemoveNumCargoClass, applied to equipment; the emptiness test still sums
        /// both lists.
        /// </summary>
        protected bool RemoveNumEquipmentClass( int aNumItems, String aUnitClass, bool aRemoveEmpty ) {
            int cargoIdx = FindEquipmentClass( aUnitClass );
            if( cargoIdx < 0 ) {
                logger.Info("RemoveNumEquipmentClass: UnitClass '"+aUnitClass+"' not present. Returning true");
                return true;
            } 
            if( !mEquipmentList.GetItem(cargoIdx).RemoveNumClass( aNumItems ) ) {
                if( aRemoveEmpty ) {
                    mEquipmentList.RemoveAt( cargoIdx );
                }
                if (GetCurAmt() < 1) {
                    return false;   // no more units!
                }
            }
            return true;
        }

        public void RepairHexlist() {
            mDestPath.RepairHexlist( mName, mCurrentRC );
        }
        /// <summary>
        /// Subtracts each cost from the matching equipment class, floored at 0. Classes the unit
        /// does not hold are skipped.
        /// </summary>
        protected void ExpendSupplies( SquadronList aExpendList ) {
            int i;
            for (i = 0; i < aExpendList.GetCount(); i++) {
                Squadron cost = aExpendList.GetItem(i);
                Squadron supply = mEquipmentList.GetUnitClass(cost.UnitClass);
                if (supply != null) {
                    if (supply.CurAmt < cost.CurAmt) {      // trap
                        supply.CurAmt = 0;
                    } else {
                        supply.CurAmt -= cost.CurAmt;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults used by both constructors and by Set: no position (-1, -1), an empty path and
        /// lists, INVALID ids and side, 1 VP, and a visible unit that may move and attack.
        /// </summary>
        protected void Reset() {
            mCurrentRC = new IntPoint( -1, -1 );
            mDestPath = new DestPath();
            mUnitID = Unit.INVALID;
            mTargetID = Unit.INVALID;
            mSide = Player.SideColor.INVALID;
            mName = "";
            mVp = 1;
            mFillBar = 0;
            mMovement = 0;
            mShortName = "";
            mCanAttack = true;
            mCanMove = true;
            mIsDefending = false;
            mPushFlags = 0;
            mFortLevel = 0;
            mSubType = Unit.SType.D_LOC;
            mMaxSubType = Unit.SType.D_LOC;
            mEquipmentList = new SquadronList();
            mCargoList = new SquadronList();
            mConstructing = false;
            mIsVisible = true;
            mPower = 0;
        }

		/// <summary>
		/// Reset runs first, so fields not in the argument list (VP, CanMove, CanAttack, Power) get
		/// defaults. The path and lists are built anew from the arguments, and null lists become
		/// empty ones. The color is computed at the end without refreshing the issue flags.
		/// </summary>
		protected void Set( Unit.UType aType, Unit.SType aSubType, Unit.SType aMaxSubType, IntPoint aCurrentRC, DestPath aDestPath, int aUnitID, Player.SideColor aSide, 
			String aName, String aShortName, SquadronList aCargoList, SquadronList aEquipmentList, bool aIsVisible, bool aConstructing, int aPushFlags,
			int aFortLevel, int aMovement, int aFillBar, bool aIsDefending ) {
            Reset();
            mType = aType;
            mSubType = aSubType;
            mMaxSubType = aMaxSubType;
            mFortLevel = aFortLevel;
            mFillBar = aFillBar;
            mIsDefending = aIsDefending;
            mCurrentRC = aCurrentRC;
            mDestPath = new DestPath( aDestPath );
            mUnitID = aUnitID;
            mTargetID = Unit.INVALID;
            mSide = aSide;
            mName = aName;
            mShortName = aShortName;
            mMovement = aMovement;
            if( aCargoList != null ) {
                mCargoList = new SquadronList( aCargoList );
            } else {
                mCargoList = new SquadronList( );
            }

            if( aEquipmentList != null ) {
                mEquipmentList = new SquadronList( aEquipmentList );
            } else {
                mEquipmentList = new SquadronList();
            }
            mIsVisible = aIsVisible;
            mConstructing = aConstructing;
            mPushFlags = aPushFlags;
            SetOverallStatus(false);
        }
        /// <summary>
        /// Non-combat units and units outside the human alliance always show FULL. When alliances
        /// are loaded, a unit whose side has no alliance counts as outside it. Issue flags are
        /// refreshed only when aSetIssues is true, and otherwise the old flags feed the color.
        /// </summary>
        public void SetOverallStatus(bool aSetIssues) {
            SquadronList arrivalSL = null;

            bool humanEnemy = true;
            // With no alliance list, or an empty one, humanEnemy stays true and every unit is set
            // to FULL.
            if (Utility.mAllList != null && Utility.mAllList.GetCount() > 0) {
                Alliance hal = Utility.mAllList.GetHumanAlliance();
                Alliance oal = Utility.mAllList.GetAllianceFromSide(mSide);
                humanEnemy = (hal == null || oal == null || hal.AllNum != oal.AllNum);
            }
            if( !IsCombat() || humanEnemy) {
                mSupplyColor = Unit.SupplyColor.FULL;
                return;
            }
            // Without the unit list no arrivals are known, so the checks use current equipment
            // only.
            if (Utility.mMduList == null) {
                arrivalSL = null;
            } else {
                arrivalSL = Utility.mMduList.SuppliesArrivingThisTurn(this);
            }
            if (aSetIssues) {
                SetCriticalIssues(arrivalSL);
            }

            mSupplyColor = DetermineSupplyColor( arrivalSL );
            logger.Debug("SetOverallStatus: Un #" + mUnitID + " (" + mName + ") has overall status " + mSupplyColor + " (Iss: " + IssuesToString() + ")");
        }
        /// <summary>
        /// Depots measure cargo in absolute steps, and combat units on the human's side measure
        /// equipment as a share of max; every other unit shows 0. The bar type comes from the
        /// global working values, and the alliance list must be set when a combat unit gets here.
        /// </summary>
        public void SetFillBarLevel() {
            SquadronList sl;
            bool computePercent = false;
            if (mType == Unit.UType.DEPOT) {
                sl = mCargoList;
            } else if (IsCombat() && Utility.mAllList.IsHumanAlly(mSide)) {
                sl = mEquipmentList;
                computePercent = true;
            } else {
                mFillBar = 0;
                return;
            }
            switch (Utility.mWorkingValues.FillBarTypeValue) {
                case FillBarType.NONE: mFillBar = 0; break;
                case FillBarType.AMMO: mFillBar = GetFillLevel(sl, "Ammunition", computePercent); break;
                case FillBarType.ARMOR: mFillBar = GetFillLevel(sl, "Tank Platoon", computePercent); break;
                case FillBarType.INFANTRY: mFillBar = GetFillLevel(sl, "Infantry Squad", computePercent); break;
                case FillBarType.ARTILLERY: mFillBar = GetFillLevel(sl, "Artillery Bty", computePercent); break;
                case FillBarType.FOOD: mFillBar = GetFillLevel(sl, "Food", computePercent); break;
                case FillBarType.FUEL: mFillBar = GetFillLevel(sl, "Fuel", computePercent); break;
                case FillBarType.MEDICINE: mFillBar = GetFillLevel(sl, "Medicine", computePercent); break;
                case FillBarType.ENTERTAINMENT: mFillBar = GetFillLevel(sl, "Entertainment", computePercent); break;
                default: mFillBar = 0; break;
            }
        }
        /// <summary>
        /// 0 when the class is missing or empty. Absolute mode gives 1 below 50, 2 below 100 and 3
        /// otherwise. Percent mode gives 1 below 50% of max, 2 below 75% and 3 otherwise; for
        /// example, 30 of 40 is 0.75, which gives 3. A max of 0 is treated as 1.
        /// </summary>
        private int GetFillLevel(SquadronList aList, String aUnitClass, bool aPercFlag) {
            Squadron ammo = aList.GetUnitClass(aUnitClass);
            if (ammo == null || ammo.CurAmt < 1) {
                return 0;
            }
            if (!aPercFlag) {
                if (ammo.CurAmt < 50) return 1;
                if (ammo.CurAmt < 100) return 2;
                return 3;
            }
            int max = ammo.MaxAmt;
            if (ammo.MaxAmt == 0) max = 1;
            if (ammo.CurAmt / (double)max < 0.50) return 1;
            if (ammo.CurAmt / (double)max < 0.75) return 2;
            return 3;
        }
        /// <summary>
        /// Copies every field except the issue flags and the supply color, which is recomputed from
        /// the copied lists; the path and lists are built anew. Power is copied after the status is
        /// set.
        /// </summary>
        public void Set( Unit from ) {
            mType = from.mType;
            mSubType = from.mSubType;
            mMaxSubType = from.mMaxSubType;
            mCanAttack = from.mCanAttack;
            mCanMove = from.mCanMove;
            mIsDefending = from.mIsDefending;
            mPushFlags = from.mPushFlags;
            mFortLevel = from.mFortLevel;
            mCurrentRC = from.mCurrentRC;
            mVp = from.mVp;
            mFillBar = from.mFillBar;
            if( from.mDestPath == null ) {
                mDestPath = new DestPath( );
            }else {
                mDestPath = new DestPath( from.mDestPath );
            }
            mUnitID = from.mUnitID;
            mTargetID = from.mTargetID;
            mSide = from.mSide;
            mName = from.mName;
            mShortName = from.mShortName;
            mMovement = from.mMovement;
            if( from.mEquipmentList != null ) {
                mEquipmentList = new SquadronList( from.mEquipmentList );
            }else {
                mEquipmentList = new SquadronList();
            }
            if( from.mCargoList != null ) {
                mCargoList = new SquadronList( from.mCargoList );
            }else {
                mCargoList = new SquadronList();
            }
            mIsVisible = from.mIsVisible;
            mConstructing = from.mConstructing;
            SetOverallStatus(false);
            mPower = from.mPower;
        }
        // aUseNoMedicine bypasses any medicine use
        protected SquadronList GetAttackCost(bool aIsAttacking, bool aUseNoMedicine) {
            SquadronList cost = new SquadronList();
            if (mSubType == SType.C_PLANE) {
                Squadron moveFuel = new Squadron(1, 1, "Ammunition", mSide, Unit.INVALID);
                cost.AddItem(moveFuel);
                return cost;
            }

            Squadron tank = mEquipmentList.GetUnitClass("Tank Platoon");
            Squadron inf = mEquipmentList.GetUnitClass("Infantry Squad");
            Squadron art = mEquipmentList.GetUnitClass("Artillery Bty");
            int tempAmt = 0;
            int r;
            if (tank != null) {
                r = tank.CurAmt / Unit.ARTY_POWER;
                if (r < 1 && tank.CurAmt > 0) r = 1;
                tempAmt += r;
            }
            if (inf != null) {
                r = inf.CurAmt / Unit.TANK_POWER;
                if (r < 1 && inf.CurAmt > 0) r = 1;
                tempAmt += r;
            }
            if (art != null) {
                r = art.CurAmt / Unit.ARTY_POWER;
                if (r < 1 && art.CurAmt > 0) r = 1;
                tempAmt += r;
            }
            Squadron ammo = new Squadron(tempAmt, tempAmt, "Ammunition", mSide, Unit.INVALID);
            cost.AddItem(ammo);

            // fuel is taken by the tanks only, at least one
            tempAmt = 0;
            if (tank != null) {
                r = tank.CurAmt / INF_POWER;
                if (r < 1 && tank.CurAmt > 0) r = 1;
                tempAmt += r;
            }
            Squadron fuel = new Squadron( tempAmt, tempAmt, "Fuel", mSide, Unit.INVALID );
            cost.AddItem( fuel );

            // Combined through AdjustListItems, so the entertainment entry is merged into the cost
            // list.
            SquadronList egs = GetEntertainmentCost( aIsAttacking );
            cost.AdjustListItems(egs);

            // add medicine cost
            if( !aUseNoMedicine ) {
                // one medicine per attack
                Squadron med = new Squadron(1, 1, "Medicine", mSide, Unit.INVALID);
                cost.AddItem(med);
            }
            return cost;
        }
        /// <summary>
        /// Empty for planes and for sides not allied with the human. Otherwise food is the
        /// truncated sum of each troop class divided by 40; for example, 30 tanks and 50 infantry
        /// give 0.75 + 1.25 = 2. Entertainment is then merged in at the 90 divisor.
        /// </summary>
        public SquadronList GetOperateCost() {
	        SquadronList cost = new SquadronList();
            if (mSubType == SType.C_PLANE || !Utility.mAllList.IsHumanAlly(mSide)) {
                return cost;
            }
            // food is at the rate of one per 40 men, tanks or arty
            int tempAmt = GetUnitCost("Food", 40, 40, 40);
            Squadron food = new Squadron(tempAmt, tempAmt, "Food", mSide, Unit.INVALID);
            cost.AddItem(food);

            SquadronList egs = GetEntertainmentCost(true);
            cost.AdjustListItems(egs);
            return cost;
        }

        // aDiv is the troops divisor!  lower value means bigger cost
        public int GetUnitCost(String aArea, double tankDiv, double infDiv, double artyDiv ) {
            Squadron tank = mEquipmentList.GetUnitClass("Tank Platoon");
            Squadron inf = mEquipmentList.GetUnitClass("Infantry Squad");
            Squadron arty = mEquipmentList.GetUnitClass("Artillery Bty");
            int tankAmt = 0;
            if (tank != null) {
                tankAmt = tank.CurAmt;
            }
            double tankCost = tankAmt / tankDiv;
            int infAmt = 0;
            if (inf != null) {
                infAmt = inf.CurAmt;
            }
            double infCost = infAmt / infDiv;
            int artyAmt = 0;
            if (arty != null) {
                artyAmt = arty.CurAmt;
            }
            double artyCost = artyAmt / artyDiv;
            int cost = (int)(tankCost + infCost + artyCost);
            logger.Debug("GetUnitCost: Unit '" + mName + "' has " + (tankAmt + infAmt + artyAmt) + " troops, " + aArea + " cost = " + cost);
            return cost;
        }
        /// <summary>
        /// Empty for planes and non-allied sides. With aUseHigherRate the divisor is 90, otherwise
        /// 45; for example, 90 troops cost 1 at 90 and 2 at 45.
        /// </summary>
        public SquadronList GetEntertainmentCost( bool aUseHigherRate ){
            SquadronList aCost = new SquadronList();
            if (mSubType == SType.C_PLANE || !Utility.mAllList.IsHumanAlly(mSide) ) {
                return aCost;
            }
            double tankDiv = 45.0;
            double infDiv = 45.0;
            double artyDiv = 45.0;
            if (aUseHigherRate) {
                tankDiv = 90.0;
                infDiv = 90.0;
                artyDiv = 90.0;
            }
            int aEntertainCost = GetUnitCost("Entertainment", tankDiv, infDiv, artyDiv );
            Squadron eg = new Squadron(aEntertainCost, aEntertainCost, "Entertainment", mSide, Unit.INVALID);
            aCost.AddItem(eg);
            return aCost;
        }
        /// <summary>
        /// Medicine equal to the given percent of all losses, in integer arithmetic; for example, 7
        /// losses at 30% give 210/100 = 2.
        /// </summary>
        protected SquadronList GetMedicalCost(int aTankLoss, int aInfLoss, int aArtyLoss, int aPercHeal) {
            SquadronList cost = new SquadronList();
            int amt = ((aTankLoss + aInfLoss + aArtyLoss)*aPercHeal)/100 ;
            Squadron med = new Squadron(amt, amt, "Medicine", mSide, Unit.INVALID);
            cost.AddItem(med);
            cost.Logit(NLog.LogLevel.Info, "    ", "GetMedicalCost finish:");
            return cost;
        }
        /// <summary>
        /// The destination hex's terrain value is the point cost; with no destination the cost is
        /// 0.
        /// </summary>
        protected int GetMovementPointCost(Hex aFromHex, Hex aToHex) {
            if (aToHex == null) {
                return 0;
            }
            int aCost = aToHex.terrain;
            return aCost;
        }

        /// <summary>
        /// Empty for planes and non-allied sides. fuelFactor is (3 + terrain)/4, and the base is
        /// tanks/20 + infantry/40 + artillery/20; the fuel is base*factor/6. For example, terrain 5
        /// gives a factor of 2, and 40 tanks, 80 infantry and 20 artillery give base 5, so 10/6 =
        /// 1. With no next hex the factor is 3/4 = 0, so the fuel is 0.
        /// </summary>
        protected SquadronList GetSupplyMoveCost(Hex aFromHex, Hex aToHex)
        {
            SquadronList cost = new SquadronList();
            if (mSubType == SType.C_PLANE || !Utility.mAllList.IsHumanAlly( mSide) ) {
                return cost;
            }

            int fuelFactor = (3 + GetMovementPointCost(aFromHex, aToHex)) / 4;   // soften the fuel-per-hex rates!
            Squadron tank = mEquipmentList.GetUnitClass("Tank Platoon");
            Squadron inf = mEquipmentList.GetUnitClass("Infantry Squad");
            Squadron arty = mEquipmentList.GetUnitClass("Artillery Bty");
            int tempAmt = 0;
            if (tank != null) {
                tempAmt += tank.CurAmt / Unit.INF_POWER;
            }
            if (inf != null) {
                tempAmt += inf.CurAmt / Unit.TANK_POWER;
            }
            if (arty != null) {
                tempAmt += arty.CurAmt / Unit.INF_POWER;
            }
            tempAmt = (tempAmt * fuelFactor) / 6;
            Squadron moveFuel = new Squadron(tempAmt, tempAmt, "Fuel", mSide, Unit.INVALID);
            cost.AddItem(moveFuel);
            return cost;
        }
        /// <summary>
        /// A class missing from equipment fails only when its cost is above 0.
        /// </summary>
        private bool HaveTheseSupplies(SquadronList aSupplyList) {
            int i;
            for (i = 0; i < aSupplyList.GetCount(); i++) {
                Squadron cost = aSupplyList.GetItem(i);
                Squadron supply = mEquipmentList.GetUnitClass(cost.UnitClass);
                if (supply == null) {
                    if (cost.CurAmt > 0) {
                        return false;
                    }
                    continue;
                }
                if (supply.CurAmt < cost.CurAmt) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Takes the worst color over all equipment classes, each judged against its minimum need,
        /// with this turn's arrivals counted in by a temporarily adjusted list. If IsSituationRed
        /// holds with the current flags, the result becomes PINK, whatever color was found. The
        /// real list is restored before returning.
        /// </summary>
        private SupplyColor DetermineSupplyColor(SquadronList arrivalL) {
            int j;
            SupplyColor aColor = SupplyColor.FULL;
            SupplyColor defColor;
            SquadronList saveList = null;

            if (!IsCombat()) {
                return Unit.SupplyColor.FULL;
            }
            logger.Debug("DetermineSupplyColor:1: mType=" + mType + ", mSType=" + mSubType + ", Name=" + mName);
            if (arrivalL != null && arrivalL.GetTotalItemCount() > 0) {
                mEquipmentList.Logit(NLog.LogLevel.Debug, "    ", "DetermineSupplyColor: starting EquipList:");
                arrivalL.Logit(NLog.LogLevel.Debug, "    ", "DetermineSupplyColor: arrivalL:");
                saveList = mEquipmentList;
                mEquipmentList = new SquadronList(mEquipmentList);
                mEquipmentList.AdjustListItems(arrivalL);
                mEquipmentList.Logit(NLog.LogLevel.Debug, "    ", "DetermineSupplyColor: adjustedEquipList:");
            }

            SquadronList needList = MinimumNeedList();
            needList.Logit(NLog.LogLevel.Debug, "", "DetermineSupplyColor Needlist");

            // needSq is null for classes that no cost asks for; the squadron's own
            // DetermineSupplyColor receives that null.
            for (j = 0; j < mEquipmentList.GetCount(); j++) {
                Squadron curSq = mEquipmentList.GetItem(j);
                Squadron needSq = needList.GetUnitClass(curSq.UnitClass);
                defColor = curSq.DetermineSupplyColor(needSq);
                logger.Trace("DetermineSupplyColor:2: i=" + j + "(" + curSq.UnitClass + "), CurAmt=" + curSq.CurAmt + "/" + curSq.MaxAmt + " (" + defColor + ")");
                if (defColor < aColor) {
                    aColor = defColor;
                }
            }
            logger.Debug("DetermineSupplyColor:3: Name='" + mName + "', Col=" + aColor + ", Issues=" + IssuesToString());
            if (IsSituationRed()) {
                aColor = SupplyColor.PINK;
            }
            if (arrivalL != null && arrivalL.GetTotalItemCount() > 0) {
                mEquipmentList = saveList;
            }
            logger.Debug("DetermineSupplyColor: unit '" + mName + "' returning SupplyColor=" + aColor);
            return aColor;
        }
        /// <summary>
        /// Merges an "Empty Truck" entry with the given count into equipment, with 99 as its id.
        /// </summary>
        private void AddEmptyTrucks( int aTruckCnt ) {
            SquadronList aSl = new SquadronList();
            aSl.AddItem(new Squadron(aTruckCnt, Squadron.DEFT_MAX, "Empty Truck", mSide, 99));
            mEquipmentList.AdjustListItems(aSl);
        }
        /// <summary>
        /// Total items across both cargo and equipment; RemoveNum* treats a total under 1 as a unit
        /// with nothing left.
        /// </summary>
        private int GetCurAmt() {
            int sum = 0;
            int i = 0;
            for (; i < mCargoList.GetCount(); i++) {
                sum += mCargoList.GetItem(i).CurAmt;
            }
            for (i = 0; i < mEquipmentList.GetCount(); i++) {
                sum += mEquipmentList.GetItem(i).CurAmt;
            }
            return sum;
        }

        /// <summary>
        /// Merges costs into aNeedList by class, keeping the larger amount when a class is already
        /// present. A new class is added as a squadron with this unit's side and an INVALID id,
        /// with the amount as both current and max.
        /// </summary>
        private void CheckNeedList(ref SquadronList aNeedList, SquadronList aFromList) {
            Squadron curNeed;
            int j;
            for (j = 0; j < aFromList.GetCount(); j++) {
                Squadron curAlert = aFromList.GetItem(j);
                string unitClass = aFromList.GetItem(j).UnitClass;
                curNeed = aNeedList.GetUnitClass(unitClass);
                if (curNeed != null) {      // need the biggest differential
                    if (aFromList.GetItem(j).CurAmt > curNeed.CurAmt) {
                        curNeed.CurAmt = aFromList.GetItem(j).CurAmt;
                    }
                } else {
                    aNeedList.AddItem(new Squadron(aFromList.GetItem(j).CurAmt, aFromList.GetItem(j).CurAmt, aFromList.GetItem(j).UnitClass, mSide, Unit.INVALID));
                }
            }
        }


    }

}
