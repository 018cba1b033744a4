/*
 * Keeps an ordered list of AnimEventItem objects plus the index of a current item, and advances
 * the items each frame through PerformUpdates, which drops any item that reports itself done.
 * Items are added as copies and can be looked up by the first item whose chosen property equals a
 * given value. They can also be reached by index, where an out-of-range read gives null and an
 * out-of-range write is ignored. The whole object round-trips through XmlSerializer, using its
 * public read/write properties, to a string or a file, and can be written to the NLog log at a
 * given level. Tester and BuildSample exercise these paths with sample items.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;

using MidaRo.QuadaTor;
using MidaRo.RedBall;

namespace MidaRo.RedBall
{
    /// <summary>
    /// Instances start with an empty list and a current index of -1. Every constructor goes through
    /// Reset or Set, so mTheList is assigned before any other member runs.
    /// </summary>
    [Serializable()]
    public class AnimEventList
    {
        #region Constructors

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, and Reset gives it an empty
        /// list to fill and -1 as the index.
        /// </summary>
        public AnimEventList()
        {
            Reset();
        }

        /// <summary>
        /// Copies the references in aTheList into a fresh list, so later adds or removals on either
        /// list do not affect the other, though the item objects themselves are shared. aCurIdx is
        /// stored without being checked against the count.
        /// </summary>
        public AnimEventList(
                            List<AnimEventItem> aTheList,
                            int aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }

        /// <summary>
        /// The same shallow copy as Set(AnimEventList): the new object gets its own list holding
        /// the same item objects as aItem.
        /// </summary>
        public AnimEventList(AnimEventList aItem)
        {
            Set(aItem);
        }

        #endregion

        #region Reset, Set and Accessors

        /// <summary>
        /// -1 marks no current item, and GetCurrentItem then returns null.
        /// </summary>
        public void Reset()
        {
            mTheList = new List<AnimEventItem>();
            mCurIdx = -1;
        }

        /// <summary>
        /// A null aTheList makes the List constructor throw ArgumentNullException before either
        /// field is assigned.
        /// </summary>
        public void Set(
                            List<AnimEventItem> aTheList,
                            int aCurIdx)
        {
            mTheList = new List<AnimEventItem>(aTheList);
            mCurIdx = aCurIdx;
        }

        /// <summary>
        /// ReadFile passes the result of FromXML here. A null aFrom throws NullReferenceException
        /// when its list is read.
        /// </summary>
        public void Set(AnimEventList aFrom)
        {
            mTheList = new List<AnimEventItem>(aFrom.mTheList);
            mCurIdx = aFrom.mCurIdx;
        }

        /// <summary>
        /// Unlike Set, the setter keeps the caller's list object itself, and the getter hands out
        /// the live list, so changes made through it change this object. XmlSerializer reads and
        /// writes the items through this property.
        /// </summary>
        public List<AnimEventItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        /// <summary>
        /// Serialized along with the list. Nothing here keeps it within the list bounds.
        /// </summary>
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        /// <summary>
        /// Bounds-checked access, kept out of XML. Reading outside 0..Count-1 returns null and
        /// writing there is ignored: for a two-item list, this[2] gives null and this[2] = x
        /// changes nothing.
        /// </summary>
        [XmlIgnore]
        public AnimEventItem this[int index]
        {
            get
            {
                if ((index < 0) ||
                    (index >= mTheList.Count))
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                if ((index < 0) ||
                    (index >= mTheList.Count))
                {
                    return;
                }
                mTheList[index] = value;
            }
        }

        #endregion

        #region Manage List

        /// <summary>
        /// Appends a new AnimEventItem built from item by its copy constructor, rather than item
        /// itself, so the stored entry is a separate object from the caller's.
        /// </summary>
        public void AddItem(AnimEventItem item)
        {
            AnimEventItem tempItem;

            tempItem = new AnimEventItem(item);
            mTheList.Add(tempItem);

        }

        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Only the upper bound is checked here. An index at or past Count gives null, while a
        /// negative index goes to the List indexer, which throws ArgumentOutOfRangeException.
        /// </summary>
        public AnimEventItem GetItem(int idx)
        {
            if (idx >= mTheList.Count)
            {
                return null;
            }
            else
            {
                return mTheList[idx];
            }
        }

        /// <summary>
        /// Returns false and leaves the list unchanged for an index outside 0..Count-1. A removal
        /// shifts later items down by one, and mCurIdx is not adjusted.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if ((aIdx < 0) ||
                (aIdx >= mTheList.Count))
            {
                return false;
            }

            mTheList.RemoveAt(aIdx);

            return true;
        }

        #endregion

        /// <summary>
        /// A non-generic enumerator, so foreach can run over the object directly, yielding each
        /// item as object in list order. It walks the live list, so adding or removing items during
        /// the loop makes List throw InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (object obj in mTheList)
                yield return obj;
        }

        #region TheList accessing

        /// <summary>
        /// Each Find method below returns the index of the first item whose named property equals
        /// aValue, or -1 if none does. Each Get method returns that first item or null. Comparison
        /// uses the == operator of the property's type: value equality for int, bool, DateTime and
        /// string, and that type's own == for GmMultiSprite, Unit and MultiColorString.
        /// </summary>
        public int FindType(
                                AnimEventItem.AnimType aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].TypeValue == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetType(
                                AnimEventItem.AnimType aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.TypeValue == aValue)
                    return (efi);

            return (null);
        }

        public int FindId(
                                int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].IdValue == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetId(
                                int aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.IdValue == aValue)
                    return (efi);

            return (null);
        }

        public int FindDelayMs(
                                int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].DelayMsValue == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetDelayMs(
                                int aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.DelayMsValue == aValue)
                    return (efi);

            return (null);
        }

        public int FindNumRepeats(
                                int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].NumRepeatsValue == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetNumRepeats(
                                int aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.NumRepeatsValue == aValue)
                    return (efi);

            return (null);
        }

        public int FindEndingSound(
                                string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].EndingSoundValue == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetEndingSound(
                                string aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.EndingSoundValue == aValue)
                    return (efi);

            return (null);
        }

        public int FindIsDone(
                                bool aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].IsDoneValue == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetIsDone(
                                bool aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.IsDoneValue == aValue)
                    return (efi);

            return (null);
        }

        /// <summary>
        /// DateTime == compares ticks only, so two values with equal ticks but a different Kind
        /// still match.
        /// </summary>
        public int FindLastUpdate(
                                DateTime aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].LastUpdateValue == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetLastUpdate(
                                DateTime aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.LastUpdateValue == aValue)
                    return (efi);

            return (null);
        }

        /// <summary>
        /// The Image1 and Image2 searches compare against Sprite1Value and Sprite2Value
        /// respectively.
        /// </summary>
        public int FindImage1(
                                GmMultiSprite aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].Sprite1Value == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetImage1(
                                GmMultiSprite aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.Sprite1Value == aValue)
                    return (efi);

            return (null);
        }

        public int FindImage2(
                                GmMultiSprite aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].Sprite2Value == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetImage2(
                                GmMultiSprite aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.Sprite2Value == aValue)
                    return (efi);

            return (null);
        }

        public int FindUnit(
                                Unit aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].UnitValue == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetUnit(
                                Unit aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.UnitValue == aValue)
                    return (efi);

            return (null);
        }

        public int FindMcs1(
                                MultiColorString aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].Mcs1Value == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetMcs1(
                                MultiColorString aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.Mcs1Value == aValue)
                    return (efi);

            return (null);
        }

        public int FindMcs2(
                                MultiColorString aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
                if (mTheList[idx].Mcs2Value == aValue)
                    return (idx);

            return (-1);
        }

        public AnimEventItem GetMcs2(
                                MultiColorString aValue)
        {
            foreach (AnimEventItem efi in mTheList)
                if (efi.Mcs2Value == aValue)
                    return (efi);

            return (null);
        }

        #endregion

        #region GetCurrentItem()

        /// <summary>
        /// Returns the item at mCurIdx only while that index lies inside the list. With mCurIdx 2
        /// and one item, as Tester builds it, the result is null.
        /// </summary>
        public AnimEventItem GetCurrentItem()
        {
            if ((mCurIdx < 0) ||
                (mCurIdx >= mTheList.Count))
            {
                return null;
            }
            else
            {
                return mTheList[mCurIdx];
            }
        }

        #endregion

        #region DumpLog and ToString()

        /// <summary>
        /// Static helper so a possibly null list can be logged: it returns the text "null" instead
        /// of throwing.
        /// </summary>
        public static string ToStringP(AnimEventList aValue)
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

        public override string ToString()
        {

            // List<T>.ToString returns the type name, so this shows the list type and not its
            // items, e.g.
            // mTheList='System.Collections.Generic.List`1[MidaRo.RedBall.AnimEventItem]',
            // mCurIdx=-1.
            return (
                        "mTheList='" + mTheList.ToString()
                                    + "', mCurIdx=" + mCurIdx
                    );
        }

        /// <summary>
        /// Builds the text with LogitToString and sends it to this class's logger at aLevel. LogitL
        /// does the same using the items' LogitLToString.
        /// </summary>
        public void Logit(LogLevel aLevel, String aIndent, String aHeader)
        {
            String            logString;

            logString = LogitToString(aLevel, aIndent, aHeader);
            AnimEventList.logger.Log(aLevel, logString);
        }

        public void LogitL(LogLevel aLevel, String aIndent, String aHeader)
        {
            String            logString;

            logString = LogitLToString(aLevel, aIndent, aHeader);
            AnimEventList.logger.Log(aLevel, logString);
        }

        /// <summary>
        /// Returns an empty string without building anything when IdLibrary.WithinLoggerLevel
        /// rejects aLevel. Otherwise it writes a blank line and a header line with the current
        /// index and count. Then comes one block per item, indented four spaces more than aIndent
        /// and labelled by position, and a closing line. With aIndent "", the first item is
        /// rendered with indent "    " and header "[0]:".
        /// </summary>
        public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
        {
            StringBuilder    sb;

            if (!IdLibrary.WithinLoggerLevel(aLevel))
            {
                return "";
            }

            sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " AnimEventList" 
                                    + ". CurIdx=" + mCurIdx
                                    + ", item count=" + mTheList.Count
                                    + ":"
                   );
            for ( int i=0 ; i<mTheList.Count ; i++ )
            {
                sb.AppendLine(
                        mTheList[i].LogitToString( 
                                                  aLevel, 
                                                  aIndent + "    ",
                                                  "["+i+"]:")
                     );
            }

            sb.Append(aIndent + "End of AnimEventList" );

            return (sb.ToString());
        }

        /// <summary>
        /// Same layout as LogitToString, but each item is rendered by its LogitLToString.
        /// </summary>
        public String LogitLToString(LogLevel aLevel, String aIndent, String aHeader)
        {
            StringBuilder    sb;

            if (!IdLibrary.WithinLoggerLevel(aLevel))
            {
                return "";
            }

            sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " AnimEventList" 
                                    + ". CurIdx=" + mCurIdx
                                    + ", item count=" + mTheList.Count
                                    + ":"
                   );
            for ( int i=0 ; i<mTheList.Count ; i++ )
            {
                sb.AppendLine(mTheList[i].LogitLToString( 
                                                  aLevel, 
                                                  aIndent + "    ",
                                                  "["+i+"]:")
                     );
            }

            sb.Append(aIndent + "End of AnimEventList" );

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
            // Serializes this object with XmlSerializer into an IdLibrary.Utf8StringWriter and
            // returns the text. Any failure is logged at Error and rethrown wrapped in an
            // Exception whose message is "ToXML", with the original as InnerException.
            try
            {
                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AnimEventList));

                using (StringWriter writer = new IdLibrary.Utf8StringWriter())
                {
                    serializer.Serialize(writer, this);
                    return writer.ToString();
                }
            }
            catch (Exception Ex)
            {
                AnimEventList.logger.Error("ToXML: Exception '" + Ex + "'");
                throw new Exception("ToXML", Ex);
            }
        }

        /*
         * public AnimEventList FromXML(string xml)
         *
         * Take an XML string and DEserialize it into an object
         */
        public AnimEventList FromXML(string xml)
        {
            // Does not touch this object: it returns a new instance parsed from xml, or null when
            // xml is null or empty. The reader prohibits DTDs and has no resolver, so a document
            // with a DOCTYPE raises an exception and no external resources are fetched. Any
            // failure is logged and rethrown wrapped with the message "FromXML".
            AnimEventList rd = null;

            if ((null != xml) &&
                (xml.Length > 0))
            {
                try
                {
                    XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AnimEventList));

                    rd = (AnimEventList)serializer.Deserialize(XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                }
                catch (Exception Ex)
                {
                    AnimEventList.logger.Error("FromXML: Got exception '" + Ex + "'");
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

            // Writes the XML from ToXML, replacing any existing file of that name. Instead of
            // throwing, any failure is logged at Info and reported by returning false.
            try
            {
                StreamWriter file = new StreamWriter(fileName);
                file.Write(ToXML());
                file.Close();
            }
            catch (System.Exception Ex)
            {
                AnimEventList.logger.Info("WriteFile: Got exception '" + Ex + "'");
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

            // Reads the whole file, parses it with FromXML and copies the result into this object
            // through Set, replacing the list and current index. An empty file makes FromXML
            // return null, so Set throws and the method returns false with this object unchanged.
            // Any exception, including the ones FromXML wraps, is logged at Info and turned into
            // false.
            try
            {
                StreamReader file = new StreamReader(fileName);
                string theXml = file.ReadToEnd();
                file.Close();

                AnimEventList theItem = FromXML(theXml);

                Set(theItem);
            }
            catch (System.Exception Ex)
            {
                AnimEventList.logger.Info("ReadFile: Got exception '" + Ex + "'");
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Self-test that returns true only if every stage passes. list1 gets one sample item and
        /// index 2, and list2 copies it and adds two more, giving three. FindType(INVALID) must
        /// find nothing, FindType of list2[0]'s type must find an item, and removing it leaves two.
        /// list2 is then written to testAnimEvent.xml in the working directory and read back into
        /// list1, which ends with those two items and index 2.
        /// </summary>
        public static bool Tester()
        {
            String              fileName = "testAnimEvent.xml";
            AnimEventItem       item1;
            AnimEventItem       item2;
            AnimEventItem       item3;
            AnimEventList       list1;
            AnimEventList       list2;
            int                 fidx;

            try // Build original section
            {
                logger.Info("");

                list1 = new AnimEventList(new List<AnimEventItem>(), 2);
                item1 = AnimEventItem.BuildSample(1);
                list1.AddItem(item1);

                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                // list2 gets its own List holding the same first item object as list1, so the adds
                // below leave list1 with one item.
                list2 = new AnimEventList(list1);
                item2 = AnimEventItem.BuildSample(2);
                list2.AddItem(item2);
                item3 = AnimEventItem.BuildSample(3);
                list2.AddItem(item3);

                list2.Logit(
                                LogLevel.Info,
                                "",
                                "Tester:3: List2:"
                           );
            }
            catch (Exception Ex)
            {
                logger.Error("Tester: Build list section got ex: " + Ex);
                return false;
            }

            try // FindType() section
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:");

                fidx = list2.FindType(AnimEventItem.AnimType.INVALID);
                if (fidx >= 0) // Should never match
                {
                    logger.Info("Tester: FindType(INVALID) succeeded, returning false");
                    return false;
                }

                // list2 has three items here, so list2[0] is not null, and a search for its own
                // type finds index 0 first.
                fidx = list2.FindType(list2[0].TypeValue);
                if (fidx < 0) // should match
                {
                    logger.Info("Tester:5: FindType(list2[0].TypeValue) failed, returning false");
                    return false;
                }
                if (!list2.RemoveAt(fidx))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + fidx + ") failed, returning false");
                    return false;
                }

                list2.LogitL(LogLevel.Info, "", "Tester: After remove, list2:");
            }
            catch (Exception Ex)
            {
                logger.Error("Tester: Build list section got ex: " + Ex);
                return false;
            }

            try // FilRead/Write section
            {
                if (!list2.WriteFile(fileName))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }
                if (!list1.ReadFile(fileName))
                {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false");
                    return false;
                }

                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + fileName + ":");
            }
            catch (Exception Ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + Ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a list of three items from AnimEventItem.BuildSample with aValue when it is 1, 2
        /// or 3, and with -1 for any other value. The current index is 1, so GetCurrentItem returns
        /// the second item.
        /// </summary>
        public static AnimEventList BuildSample(int aValue)
        {
            AnimEventItem   ttx;
            AnimEventList   ret = new AnimEventList(new List<AnimEventItem>(), 1);


            if ((1 == aValue) ||
                (2 == aValue) ||
                (3 == aValue))
            {

                ttx = AnimEventItem.BuildSample(aValue);
                ret.AddItem(ttx);
                ttx = AnimEventItem.BuildSample(aValue);
                ret.AddItem(ttx);
                ttx = AnimEventItem.BuildSample(aValue);
                ret.AddItem(ttx);
            }
            else
            {
                ttx = AnimEventItem.BuildSample(-1);
                ret.AddItem(ttx);
                ttx = AnimEventItem.BuildSample(-1);
                ret.AddItem(ttx);
                ttx = AnimEventItem.BuildSample(-1);
                ret.AddItem(ttx);
            }
            return ret;
        }

        /// <summary>
        /// Calls UpdateSample on each item in order and stops at the first one that returns false,
        /// leaving the items before it updated. The result is true only if all succeed, which
        /// includes an empty list.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");

            foreach (AnimEventItem efi in mTheList)
            {
                if (!efi.UpdateSample())
                {
                    return false;
                }
            }
            return (true);
        }

        /// <summary>
        /// Advances every item by gameTime, then keeps only those whose IsDoneValue is false
        /// afterwards. The survivors go into a new list that replaces mTheList once the loop ends,
        /// because removing from mTheList while iterating it would make List throw. A list obtained
        /// earlier from TheListValue still holds the finished items. mCurIdx is not changed, so it
        /// may now point at a different item or past the end.
        /// </summary>
        internal void PerformUpdates(GameTime gameTime)
        {
            List<AnimEventItem> NewList = new List<AnimEventItem>();

            foreach (AnimEventItem ei in mTheList)
            {
                ei.PerformUpdates(gameTime);
                if (!ei.IsDoneValue)
                {
                    NewList.Add(ei);
                }
            }
            mTheList = NewList;
        }

        /// <summary>
        /// Holds the full type name, "MidaRo.RedBall.AnimEventList". It is public and not
        /// readonly, so any code can reassign it.
        /// </summary>
        public static String CLASS_NAME = (typeof(AnimEventList).ToString());
        /// <summary>
        /// One NLog logger named after this class, shared by all instances and the static helpers.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Never null after a constructor runs, unless TheListValue is set to null.
        /// </summary>
        private List<AnimEventItem> mTheList;
        /// <summary>
        /// Index into mTheList used by GetCurrentItem; -1 means none.
        /// </summary>
        private int                 mCurIdx;
    } 
}
