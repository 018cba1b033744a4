/*
 * Holds the outcome of one engagement or logistics event as flat fields: two names, a round count,
 * equipment and supply losses for each side, and flags for destruction, routing and retreat.
 * AppendEvents turns these fields into readable report lines. It treats three special defender
 * names, "accident", "deliver" and "generate", as non-combat events that reuse the loss fields for
 * other counts. Like AnimEventList, it copies through Set, renders itself for NLog at a chosen
 * level, and round-trips through XmlSerializer to a string or a file. Tester and BuildSample
 * exercise those paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.QuadaTor;
using NLog;

namespace MidaRo.RedBall
{
    /// <summary>
    /// A plain data object. Every field is set through the constructors, Reset, Set or the matching
    /// public property, and nothing is checked, so negative counts and null names are stored as
    /// given.
    /// </summary>
    [Serializable()]
    public class BattleSummaryItem
    {

        #region Constructors

        /// <summary>
        /// XmlSerializer uses this public parameterless constructor, so a deserialized object
        /// starts from Reset's defaults before the XML values are applied.
        /// </summary>
        public BattleSummaryItem()
        {
            Reset();
        }

        /// <summary>
        /// The argument order matches Set exactly. Swapping two arguments of the same type, such as
        /// the equipment and cargo losses, still compiles and stores them in each other's fields.
        /// </summary>
        public BattleSummaryItem(
                                    string aAtkName, 
                                    string aDefName,
                                    int aRounds, 
                                    int aAtkEqLoss,
                                    int aAtkCargoLoss,
                                    bool aAtkDest,
                                    bool aAtkRouts,
                                    int aDefEqLoss,
                                    int aDefCargoLoss,
                                    bool aDefDest,
                                    bool aDefRouts,
                                    bool aDefRet)
        {
            Set(    aAtkName  , 
                    aDefName,
                    aRounds, 
                    aAtkEqLoss,
                    aAtkCargoLoss,
                    aAtkDest,
                    aAtkRouts,
                    aDefEqLoss,
                    aDefCargoLoss,
                    aDefDest,
                    aDefRouts,
                    aDefRet);
        }

        /// <summary>
        /// Copies every field of aItem. The strings are shared, and since strings are immutable the
        /// copy still changes independently of aItem.
        /// </summary>
        public BattleSummaryItem(
                                    BattleSummaryItem aItem)
        {
            Set(aItem);
        }

        #endregion

        #region Reset, Set and Accessors

        /// <summary>
        /// Default state: both names are "unused", all counts 0 and all flags false. Passed to
        /// AppendEvents, it produces an attack report "unused attacks unused (0 Rounds):" with zero
        /// losses on both sides.
        /// </summary>
        public void Reset()
        {
            mAtkName = "unused";
            mDefName = "unused";
            mRounds = 0;
            mAtkEqLoss = 0;
            mAtkCargoLoss = 0;
            mAtkDest = false;
            mAtkRouts = false;
            mDefEqLoss = 0;
            mDefCargoLoss = 0;
            mDefDest = false;
            mDefRouts = false;
            mDefRet = false;
        }

        /// <summary>
        /// Stores the twelve values as given, in the same order as the full constructor.
        /// </summary>
        public void Set(
                                   string aAtkName, 
                                    string aDefName,
                                    int aRounds, 
                                    int aAtkEqLoss,
                                    int aAtkCargoLoss,
                                    bool aAtkDest,
                                    bool aAtkRouts,
                                    int aDefEqLoss,
                                    int aDefCargoLoss,
                                    bool aDefDest,
                                    bool aDefRouts,
                                    bool aDefRet)
        {
            mAtkName                = aAtkName;
            mDefName                = aDefName;
            mRounds                 = aRounds;
            mAtkEqLoss              = aAtkEqLoss;
            mAtkCargoLoss           = aAtkCargoLoss;
            mAtkDest                = aAtkDest;
            mAtkRouts               = aAtkRouts;
            mDefEqLoss              = aDefEqLoss;
            mDefCargoLoss           = aDefCargoLoss;
            mDefDest                = aDefDest;
            mDefRouts               = aDefRouts;
            mDefRet                  = aDefRet;
        }

        /// <summary>
        /// A null aFrom throws NullReferenceException, and ReadFile relies on its catch to turn
        /// that into false.
        /// </summary>
        public void Set(
                                    BattleSummaryItem aFrom)
        {
            mAtkName                = aFrom.mAtkName;
            mDefName                = aFrom.mDefName;
            mRounds                 = aFrom.mRounds;
            mAtkEqLoss              = aFrom.mAtkEqLoss;
            mAtkCargoLoss           = aFrom.mAtkCargoLoss;
            mAtkDest                = aFrom.mAtkDest;
            mAtkRouts               = aFrom.mAtkRouts;
            mDefEqLoss              = aFrom.mDefEqLoss;
            mDefCargoLoss           = aFrom.mDefCargoLoss;
            mDefDest                = aFrom.mDefDest;
            mDefRouts               = aFrom.mDefRouts;
            mDefRet                 = aFrom.mDefRet;
        }

        /// <summary>
        /// These public read/write properties are what XmlSerializer writes and reads, one element
        /// per property named after it. The private fields behind them are not serialized directly.
        /// </summary>
        public string AtkNameValue
        {
            get { return mAtkName; }
            set { mAtkName = value; }
        }

        /// <summary>
        /// Besides naming the defender, the values "accident", "deliver" and "generate" select a
        /// non-combat report in AppendEvents.
        /// </summary>
        public string DefNameValue
        {
            get { return mDefName; }
            set { mDefName = value; }
        }

        /// <summary>
        /// In the non-combat cases this is the number of accidents, convoys or supply bases, and it
        /// picks singular or plural wording. Only exactly 1 is singular, so 0 reads as plural.
        /// </summary>
        public int RoundsValue
        {
            get { return mRounds; }
            set { mRounds = value; }
        }

        public int AtkEqLossValue
        {
            get { return mAtkEqLoss; }
            set { mAtkEqLoss = value; }
        }

        public int AtkCargoLossValue
        {
            get { return mAtkCargoLoss; }
            set { mAtkCargoLoss = value; }
        }

        public bool AtkDestValue
        {
            get { return mAtkDest; }
            set { mAtkDest = value; }
        }

        public bool AtkRoutsValue
        {
            get { return mAtkRouts; }
            set { mAtkRouts = value; }
        }

        public int DefEqLossValue
        {
            get { return mDefEqLoss; }
            set { mDefEqLoss = value; }
        }

        public int DefCargoLossValue
        {
            get { return mDefCargoLoss; }
            set { mDefCargoLoss = value; }
        }

        public bool DefDestValue
        {
            get { return mDefDest; }
            set { mDefDest = value; }
        }

        public bool DefRoutsValue
        {
            get { return mDefRouts; }
            set { mDefRouts = value; }
        }

        public bool DefRetValue
        {
            get { return mDefRet; }
            set { mDefRet = value; }
        }
        #endregion

        #region DumpLog and ToString()

        public static string ToStringP(BattleSummaryItem aValue)
        {
            if (null == aValue)
            {
                return ("null");
            }
            else
            {
                return aValue.ToString();
            }
        }

        /// <summary>
        /// One-line summary of the names, the round count, both sides' losses, the two destroyed
        /// flags and the retreat flag. The two routs flags are not part of it.
        /// </summary>
        public override string ToString()
        {

            return (
                            "mAtkName='" + mAtkName
                     + "', mDefName='" + mDefName
                     + "', mRounds=" + mRounds
                     + ", mAtkEqLoss=" + mAtkEqLoss
                     + ", mAtkCargoLoss=" + mAtkCargoLoss
                     + ", mAtkDest=" + mAtkDest.ToString()
                     + ", mDefEqLoss=" + mDefEqLoss
                     + ", mDefCargoLoss=" + mDefCargoLoss
                     + ", mDefDest=" + mDefDest.ToString()
                     + ", mDefRet=" + mDefRet.ToString()
                    );
        }

        /// <summary>
        /// Renders with LogitToString and sends the text to this class's logger at aLevel. When
        /// IdLibrary.WithinLoggerLevel rejects aLevel, the text passed on is the empty string.
        /// </summary>
        public void Logit(LogLevel aLevel, String aIndent, String aHeader)
        {
            String logString;

            logString = LogitToString(aLevel, aIndent, aHeader);
            BattleSummaryItem.logger.Log(aLevel, logString);
        }

        public void LogitL(LogLevel aLevel, String aIndent, String aHeader)
        {
            String logString;

            logString = LogitLToString(aLevel, aIndent, aHeader);
            BattleSummaryItem.logger.Log(aLevel, logString);
        }

        /// <summary>
        /// Returns an empty string without building anything when IdLibrary.WithinLoggerLevel
        /// rejects aLevel. Otherwise it builds a block of lines: aIndent plus aHeader, a type line
        /// four spaces deeper, three field lines eight spaces deeper, and a closing line four
        /// spaces deeper. With aIndent "  ", the type line starts with six spaces. The routs flags
        /// are not printed.
        /// </summary>
        public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
        {
            StringBuilder sb;

            if (!IdLibrary.WithinLoggerLevel(aLevel))
            {
                return "";
            }

            sb = new StringBuilder();

            sb.AppendLine(aIndent + aHeader);
            sb.AppendLine(aIndent + "    BattleSummaryItem:");
            sb.AppendLine(aIndent + "        mAtkName='" + mAtkName
                                    + "', mDefName='" + mDefName
                                    + "', mRounds=" + mRounds
                         );
            sb.AppendLine(aIndent + "        mAtkEqLoss=" + mAtkEqLoss
                                    + ", mAtkCargoLoss=" + mAtkCargoLoss
                                    + ", mAtkDest=" + mAtkDest.ToString()
                         );
            sb.AppendLine(aIndent + "        mDefEqLoss=" + mDefEqLoss
                                    + ", mDefCargoLoss=" + mDefCargoLoss
                                    + ", mDefDest=" + mDefDest.ToString()
                                    + ", mDefRet=" + mDefRet.ToString()
                         );

            sb.Append(aIndent + "    End of BattleSummaryItem");

            return (sb.ToString());
        }

        /// <summary>
        /// A shorter form of LogitToString with the same indentation, printing only the names and
        /// the round count.
        /// </summary>
        public string LogitLToString(LogLevel aLevel, String aIndent, String aHeader)
        {
            StringBuilder sb;

            if (!IdLibrary.WithinLoggerLevel(aLevel))
            {
                return "";
            }

            sb = new StringBuilder();

            sb.AppendLine(aIndent + aHeader);
            sb.AppendLine(aIndent + "    BattleSummaryItem:");
            sb.AppendLine(aIndent + "        mAtkName='" + mAtkName
                                    + "', mDefName='" + mDefName
                                    + "', mRounds=" + mRounds
                         );

            sb.Append(aIndent + "    End of BattleSummaryItem");

            return (sb.ToString());
        }
        #endregion

        #region Xml Serialization (write) and Deserialization (read)
        /*
         * public string ToXML()
         *
         * Take an object, and serialize it into an XML string
         */
        public string ToXML()
        {
            // Serializes this object with XmlSerializer into an IdLibrary.Utf8StringWriter.
            // Failures are logged at Error and rethrown wrapped in an Exception with the message
            // "ToXML", keeping the original as InnerException.
            try
            {
                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(BattleSummaryItem));

                using (StringWriter writer = new IdLibrary.Utf8StringWriter())
                {
                    serializer.Serialize(writer, this);
                    return writer.ToString();
                }
            }
            catch (Exception Ex)
            {
                BattleSummaryItem.logger.Error("ToXML: Exception '" + Ex + "'");
                throw new Exception("ToXML", Ex);
            }
        }

        /*
         * public BattleSummaryItem FromXML(string xml)
         *
         * Take an XML string and DEserialize it into an object
         */
        public BattleSummaryItem FromXML(string xml)
        {
            // Returns a new object parsed from xml and leaves this one alone, or returns null for
            // null or empty input. DTDs are prohibited and no resolver is set, so a DOCTYPE causes
            // an exception and nothing external is loaded. Errors are logged and rethrown wrapped
            // with the message "FromXML".
            BattleSummaryItem rd = null;

            if ((null != xml) &&
                (xml.Length > 0))
            {
                try
                {
                    XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(BattleSummaryItem));

                    rd = (BattleSummaryItem)serializer.Deserialize(XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                }
                catch (Exception Ex)
                {
                    BattleSummaryItem.logger.Error("FromXML: Got exception '" + Ex + "'");
                    throw new Exception("FromXML", Ex);
                }
            }

            return rd;
        }
        /*
         * bool WriteFile(String fileName)
         *
         * Write out this object to a file.
         */
        public bool WriteFile(String fileName)
        {

            // Replaces any existing file with the XML text. Instead of throwing, any failure is
            // logged at Info and reported as false.
            try
            {
                StreamWriter file = new StreamWriter(fileName);
                file.Write(ToXML());
                file.Close();
            }
            catch (System.Exception Ex)
            {
                BattleSummaryItem.logger.Info("WriteFile: Got exception '" + Ex + "'");
                return false;
            }
            return true;
        }

        /*
         * bool ReadFile(String fileName)
         *
         * Read a file and populate this object from it.
         */

        public bool ReadFile(String fileName)
        {

            // Reads the whole file, parses it and copies the values into this object with Set. An
            // empty file yields null from FromXML, so Set throws and the method returns false with
            // the fields unchanged; every other exception ends the same way.
            try
            {
                StreamReader file = new StreamReader(fileName);
                string theXml = file.ReadToEnd();
                file.Close();

                BattleSummaryItem theItem = FromXML(theXml);

                Set(theItem);
            }
            catch (System.Exception Ex)
            {
                BattleSummaryItem.logger.Info("ReadFile: Got exception '" + Ex + "'");
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Self-test that returns true only when all three stages pass without an exception. It
        /// builds a default item1, item2 from sample 1 and item3 as a copy of item2, then logs
        /// item2 and item3. It writes item2 to testBattleSummary.xml in the working directory and
        /// reads it back into item1. item1 then holds sample 1's values: names "aaa", round and
        /// loss counts 1, and all flags false.
        /// </summary>
        public static bool Tester()
        {
            String fileName = "testBattleSummary.xml";
            BattleSummaryItem item1;
            BattleSummaryItem item2;
            BattleSummaryItem item3;

            logger.Info("");

            logger.Info("Tester:1:");

            try // Build original section
            {
                item1 = new BattleSummaryItem();
                item2 = BuildSample(1);
                item3 = new BattleSummaryItem(item2);
            }
            catch (Exception Ex)
            {
                logger.Error("Tester: Constructor test got ex: " + Ex);
                return false;
            }

            try // ToStringP() static and DumpLog (Level = Info) section
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(item2) + "]");
                logger.Info("");

                item2.Logit(LogLevel.Info, "", "Tester: Logit without indent:");
                item3.LogitL(LogLevel.Info, "   ", "Tester: LogitL with indent:");
            }
            catch (Exception Ex)
            {
                logger.Error("Tester: Logit test got ex: " + Ex);
                return false;
            }


            try // FilRead/Write section
            {
                logger.Info("");

                if (!item2.WriteFile(fileName))
                {
                    logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                if (!item1.ReadFile(fileName))
                {
                    logger.Info("Tester: Read " + fileName + " failed, returning false");
                    return false;
                }

                item1.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":");
            }
            catch (Exception Ex)
            {
                logger.Error("Tester: Read/Write test got ex: " + Ex);
                return false;
            }

            logger.Info("Tester: tests completed successfully");
            return true;
        }

        /*
         * BuildSample() - Return a test object
         */
        public static BattleSummaryItem BuildSample(int aValue)
        {
            // Returns one of three fixed samples for aValue 1, 2 or 3, with both names set to
            // "aaa", "bbb" or "ccc", every count set to the same number, and all flags false. Case
            // 3 passes the attacker's loss values and destroyed flag into the defender slots. Any
            // other value gives names "unused", counts -1 and false flags. In each sample,
            // mDefRetreats fills both the defender routs and the retreat arguments.
            BattleSummaryItem retVal;

            if (1 == aValue)
            {
                string mAtkName         = "aaa";
                string mDefName         = "aaa";
                int mRounds             = 1;
                int mAtkEqLoss          = 1;
                int mAtkCargoLoss       = 1;
                bool mAtkDest           = false;
                bool mAtkRouts          = false;
                int mDefEqLoss          = 1;
                int mDefCargoLoss       = 1;
                bool mDefDest           = false;
                bool mDefRetreats            = false;
                retVal                  = new BattleSummaryItem(mAtkName, 
                                                                mDefName, 
                                                                mRounds, 
                                                                mAtkEqLoss,
                                                                mAtkCargoLoss,
                                                                mAtkDest,
                                                                mAtkRouts,
                                                                mDefEqLoss,
                                                                mDefCargoLoss,
                                                                mDefDest,
                                                                mDefRetreats,
                                                                mDefRetreats);
            }
            else if (2 == aValue)
            {
                string mAtkName         = "bbb";
                string mDefName         = "bbb";
                int mRounds             = 2;
                int mAtkEqLoss          = 2;
                int mAtkCargoLoss       = 2;
                bool mAtkDest           = false;
                bool mAtkRouts          = false;
                int mDefEqLoss          = 2;
                int mDefCargoLoss       = 2;
                bool mDefDest           = false;
                bool mDefRetreats            = false;
                retVal                  = new BattleSummaryItem(mAtkName, 
                                                                mDefName, 
                                                                mRounds, 
                                                                mAtkEqLoss,
                                                                mAtkCargoLoss,
                                                                mAtkDest,
                                                                mAtkRouts,
                                                                mDefEqLoss,
                                                                mDefCargoLoss,
                                                                mDefDest,
                                                                mDefRetreats,
                                                                mDefRetreats);
            }
            else if (3 == aValue)
            {
                string mAtkName         = "ccc";
                string mDefName         = "ccc";
                int mRounds             = 3;
                int mAtkEqLoss          = 3;
                int mAtkCargoLoss       = 3;
                bool mAtkDest           = false;
                bool mAtkRouts          = false;
                bool mDefRetreats            = false;
                retVal                  = new BattleSummaryItem(
                                                                mAtkName, 
                                                                mDefName, 
                                                                mRounds, 
                                                                mAtkEqLoss,
                                                                mAtkCargoLoss,
                                                                mAtkDest,
                                                                mAtkRouts,
                                                                mAtkEqLoss,
                                                                mAtkCargoLoss,
                                                                mAtkDest,
                                                                mDefRetreats,
                                                                mDefRetreats);
            }
            else
            {
                retVal                  = new BattleSummaryItem("unused", "unused", -1, -1, -1, false, false, -1, -1, false, false, false);
            }

            return retVal;
        }

        /*
         * UpdateSample() - Update a static test internbal object
         */
        public bool UpdateSample()
        {
            // Changes only the attacker name, to "bbb", logs the change and always reports
            // success.
            logger.Info("UpdateSample:1: mAtkName = bbb");
            mAtkName                = "bbb";
            return (true);
        }

        /// <summary>
        /// Appends lines describing this item to aEventReport, and each case first adds header
        /// alone as its own line. The defender names "accident", "deliver" and "generate" are
        /// matched exactly and case-sensitively, and each ends the method after two lines. Any
        /// other name is treated as an attack and adds four lines. For header "&gt; ", attacker
        /// "A", defender "B", 2 rounds and attacker losses 3 and 4, the lines are "&gt; ", "&gt; A
        /// attacks B (2 Rounds):", "&gt;     Attacker loses: 3 equipment, 4 supplies" and a
        /// defender line.
        /// </summary>
        internal void AppendEvents(List<String> aEventReport, String header)
        {
            String theEvent;

            /*
             * 1. Handle events that are not attacks
             */
            if (mDefName == "accident")
            {
                // In an accident report, rounds count accidents, and attacker equipment loss
                // counts trucks destroyed. Defender equipment loss counts damaged trucks, and
                // attacker cargo loss counts supplies destroyed. This line is prefixed with
                // header.
                if (mRounds == 1)
                {
                    theEvent = header + mAtkName + " had " + mRounds + " accident. " + mAtkEqLoss + " trucks destroyed, " + mDefEqLoss + " damaged. " + mAtkCargoLoss + " supplies destroyed";
                }
                else
                {
                    theEvent = header + mAtkName + " had " + mRounds + " accidents. " + mAtkEqLoss + " trucks destroyed, " + mDefEqLoss + " damaged. " + mAtkCargoLoss + " supplies destroyed";
                }

                aEventReport.Add(header);
                aEventReport.Add(theEvent);
                return;
            }

            if (mDefName == "deliver")
            {
                // Delivery and generation lines start with the fixed prefix "i:" rather than
                // header, though header still goes in as the line before. For a delivery, attacker
                // cargo loss counts loads delivered, attacker equipment loss counts trucks
                // recycled, and defender equipment loss counts trucks sent to maintenance.
                if (mRounds == 1)
                {
                    theEvent = "i:" + mRounds + " convoy delivered " + mAtkCargoLoss + " loads, " + mAtkEqLoss + " trucks recycled, " + mDefEqLoss + " sent to maintenance.";
                }
                else
                {
                    theEvent = "i:" + mRounds + " convoys delivered " + mAtkCargoLoss + " loads, " + mAtkEqLoss + " trucks recycled, " + mDefEqLoss + " sent to maintenance.";
                }

                aEventReport.Add(header);
                aEventReport.Add(theEvent);
                return;
            }

            if (mDefName == "generate")
            {
                // Only the round count and the attacker cargo loss, read as supplies generated,
                // are used.
                if (mRounds == 1)
                {
                    theEvent = "i:" + mRounds + " supply base generated " + mAtkCargoLoss + " supplies.";
                }
                else
                {
                    theEvent = "i:" + mRounds + " supply bases generated " + mAtkCargoLoss + " supplies.";
                }

                aEventReport.Add(header);
                aEventReport.Add(theEvent);
                return;
            }

            /*
             * We're here, so it must be an attack
             */
            theEvent = header   + mAtkName + " attacks " + mDefName
                                + " (" + mRounds + " Rounds):";
            aEventReport.Add(header);
            aEventReport.Add(theEvent);

            theEvent = header   + "    Attacker loses: " + mAtkEqLoss
                                + " equipment, " + mAtkCargoLoss
                                + " supplies";
            // Destroyed takes precedence over routs, so the routs marker shows only when mAtkDest
            // is false. The attacker line never has a retreat marker.
            if (mAtkDest)
            {
                theEvent += "  *** Unit destroyed ***";
            }
            else if (mAtkRouts)
            {
                theEvent += "  *** Unit routs ***";
            }
            aEventReport.Add(theEvent);

            theEvent = header + "    Defender loses: " + mDefEqLoss
                                + " equipment, " + mDefCargoLoss
                                + " supplies";
            // At most one marker appears, in the order destroyed, routs, retreats. With mDefRouts
            // and mDefRet both true, only "Unit routs" appears.
            if (mDefDest)
            {
                theEvent += "  *** Unit destroyed ***";
            }
            else if (mDefRouts)
            {
                theEvent += "  *** Unit routs ***";
            }
            else if (mDefRet)
            {
                theEvent += "  *** Unit retreats ***";
            }
            aEventReport.Add(theEvent);
        }

        /// <summary>
        /// Holds the full type name, "MidaRo.RedBall.BattleSummaryItem". It is public and not
        /// readonly.
        /// </summary>
        public static String CLASS_NAME = (typeof(BattleSummaryItem).ToString());
        /// <summary>
        /// NLog logger named after this class, shared by all instances and the static helpers.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string  mAtkName;
        /// <summary>
        /// Defender name, or one of the event markers that AppendEvents checks before treating the
        /// item as an attack.
        /// </summary>
        private string  mDefName;
        private int     mRounds;
        /// <summary>
        /// Attacker equipment lost in an attack. It is reused as trucks destroyed in an accident
        /// and trucks recycled in a delivery.
        /// </summary>
        private int     mAtkEqLoss;
        /// <summary>
        /// Attacker supplies lost in an attack. It is reused as supplies destroyed, loads delivered
        /// or supplies generated.
        /// </summary>
        private int     mAtkCargoLoss;
        private bool    mAtkDest;
        private bool    mAtkRouts;
        /// <summary>
        /// Defender equipment lost. It is reused as damaged trucks or trucks sent to maintenance.
        /// </summary>
        private int     mDefEqLoss;
        private int     mDefCargoLoss;
        private bool    mDefDest;
        private bool    mDefRouts;
        /// <summary>
        /// Retreat flag, shown only when the defender is neither destroyed nor routed.
        /// </summary>
        private bool    mDefRet;
    } 
}
