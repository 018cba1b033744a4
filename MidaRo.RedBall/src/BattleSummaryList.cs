using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using NLog;

namespace MidaRo.RedBall
{
    [System.Serializable]
    public class BattleSummaryList
    {
        public static string CLASS_NAME = typeof(BattleSummaryList).ToString();
        static private Logger logger = LogManager.GetCurrentClassLogger();

        private List<BattleSummaryItem> mTheList;         //!< The list items. Can be sparse.
        private int mCurIdx;                              //!< The last item that was looked at
        private string mHeader;                           //!< Optional header (reserved for future use). 

        public List<BattleSummaryItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }

        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        public string HeaderValue
        {
            get { return mHeader; }
            set { mHeader = value; }
        }

        /**
        * Get/set the item at index.  
        *  'idx' < 0 or >= mTheList.Count, get()==null; set is ignored.
        *  @note The mTheList may be a sparse list, where some items may be null.
        */
        [XmlIgnore]
        public BattleSummaryItem this[int index]
        {
            get
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return null;
                }
                return mTheList[index]; 
            }
            set
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return;
                }
                mTheList[index] = value; 
            }
        }

        /// default creator
        public BattleSummaryList()
        {
            Reset();
        }

        /// Copy constructor
        public BattleSummaryList(List<BattleSummaryItem> aTheList, int aCurIdx, string aHeader)
        {
            Set(aTheList, aCurIdx, aHeader);
        }

        /// Copy constructor
        public BattleSummaryList(BattleSummaryList aItem)
        {
            Set(aItem);
        }

        /**
        * Assigns default values. Use to get a clean BattleSummaryList
        */
        public void Reset()
        {
            mTheList = new List<BattleSummaryItem>();
            mCurIdx = -1;
            mHeader = "unused";
        }

        /// Copies 'aTheList, aCurIdx, aHeader" into our member vars.
        public void Set(List<BattleSummaryItem> aTheList, int aCurIdx, string aHeader)
        {
            mTheList = new List<BattleSummaryItem>(aTheList);
            mCurIdx = aCurIdx;
            mHeader = aHeader;
        }

        /// Copies 'aFrom' into our member vars.
        public void Set(BattleSummaryList aFrom)
        {
            mTheList = new List<BattleSummaryItem>(aFrom.mTheList);
            mCurIdx = aFrom.mCurIdx;
            mHeader = aFrom.mHeader;
        }

        /**
         * Add a new item to the end of the list
         */
        public void AddItem(BattleSummaryItem item)
        {
            BattleSummaryItem x = new BattleSummaryItem(item);
            mTheList.Add(x);
        }

        /// Returns number of items in the list.
        public int GetCount()
        {
            return mTheList.Count;
        }

        /**
         * Returns null on idx error.
         */
        public BattleSummaryItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

        /**
         * Removes item at index 'aIdx'.
         * 
         * @param aIdx  The index of the item to be removed.
         * @returns True on success, else false.
         */
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /**
        * Returns an enumerator.
        */
        public IEnumerator GetEnumerator()
        {
            foreach (BattleSummaryItem item in mTheList)
            {
                yield return item;
            }
            yield break;
        }

        /**
        *  Returns index of name 'aName' in mTheList, else -1 on error or not found.
        */
        public int FindAtkName(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                if (mTheList[idx].AtkNameValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }

        /**
        * Returns item of name AtkNameValue of its value 'aValue'.
        */
        public BattleSummaryItem GetAtkName(string aValue)
        {
            foreach (BattleSummaryItem item in mTheList)
            {
                if (item.AtkNameValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        /**
        *  Returns index of name 'aName' in mTheList, else -1 on error or not found.
        */
        public int FindDefName(string aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                if (mTheList[idx].DefNameValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }

        /**
        * Returns item of name DefNameValue of its value 'aValue'.
        */
        public BattleSummaryItem GetDefName(string aValue)
        {
            foreach (BattleSummaryItem item in mTheList)
            {
                if (item.DefNameValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }


        /**
        *  Returns index of name 'aName' in mTheList, else -1 on error or not found.
        */
        public int FindRounds(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                if (mTheList[idx].RoundsValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }

        /**
        * Returns item of name RoundsValue of its value 'aValue'.
        */
        public BattleSummaryItem GetRounds(int aValue)
        {
            foreach (BattleSummaryItem item in mTheList)
            {
                if (item.RoundsValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        /**
        *  Returns index of name 'aName' in mTheList, else -1 on error or not found.
        */
        public int FindAtkEqLoss(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                if (mTheList[idx].AtkEqLossValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }

        /**
        * Returns item of name AtkEqLossValue of its value 'aValue'.
        */
        public BattleSummaryItem GetAtkEqLoss(int aValue)
        {
            foreach (BattleSummaryItem item in mTheList)
            {
                if (item.AtkEqLossValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        /**
        *  Returns index of name 'aName' in mTheList, else -1 on error or not found.
        */
        public int FindAtkCargoLoss(int aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                if (mTheList[idx].AtkCargoLossValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }

        /**
        * Returns item of name AtkCargoLossValue of its value 'aValue'.
        */
        public BattleSummaryItem GetAtkCargoLoss(int aValue)
        {
            foreach (BattleSummaryItem item in mTheList)
            {
                if (item.AtkCargoLossValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        /**
        *  Returns index of name 'aName' in mTheList, else -1 on error or not found.
        */
        public int FindAtkDest(bool aValue)
        {
            for (int idx = 0; idx < mTheList.Count; idx++)
            {
                if (mTheList[idx].AtkDestValue == aValue)
                {
                    return idx;
                }
            }
            return -1;
        }

        /**
        * Returns item of name AtkDestValue of its value 'aValue'.
        */
        public BattleSummaryItem GetAtkDest(bool aValue)
        {
            foreach (BattleSummaryItem item in mTheList)
            {
                if (item.AtkDestValue == aValue)
                {
                    return item;
                }
            }
            return null;
        }

        /**
        * Returns item 
        */
        public BattleSummaryItem GetAtkDefName(string aAtkName, string aDefName)
        {
            foreach (BattleSummaryItem item in mTheList)
            {
                if (item.AtkNameValue == aAtkName
                    && item.DefNameValue == aDefName)
                {
                    return item;
                }
            }

            // Not found
            return null;
        }


        /// Gets and returns the mItemIdx item, else null on error.
        public BattleSummaryItem GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return null;
            }

            return mTheList[mCurIdx];
        }

        ///// Similar to ToString, except allow handling of null values.
        public static string ToStringP(BattleSummaryList aValue)
        {
            if (aValue == null)
            {
                return "null";
            }

            return aValue.ToString();
        }

        /**
         * Returns base values in a string. 
         * */
        public override string ToString()
        {
            return "mTheList='" + mTheList.ToString()
                + "', mCurIdx=" + mCurIdx
                + ", mHeader='" + mHeader + "'";
        }


        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            string s = LogitToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, s);
        }


        /*** Logit a paraphased ToString ***/
        public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
        {
            string s = LogitLToString(aLevel, aIndent, aHeader);
            logger.Log(aLevel, s);
        }

        /**
         * Returns a string (a multiline string) showing this object.
         */
        public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!IdLibrary.WithinLoggerLevel(aLevel)) return "";

            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " BattleSummaryList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");

            for (int i = 0; i < mTheList.Count; i++)
            {
                sb.AppendLine(mTheList[i].LogitToString(aLevel, aIndent + "    ", "[" + i + "]:"));
            }

            sb.AppendLine(aIndent + "    mHeader='" + mHeader + "'");

            sb.Append(aIndent + "End of BattleSummaryList");
            return sb.ToString();
        }

        /**
         * Returns a string (a multiline string) showing this object.
         */
        public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
        {
            if (!IdLibrary.WithinLoggerLevel(aLevel)) return "";

            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " BattleSummaryList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");

            for (int i = 0; i < mTheList.Count; i++)
            {
                sb.AppendLine(mTheList[i].LogitLToString(aLevel, aIndent + "    ", "[" + i + "]:"));
            }

            sb.AppendLine(aIndent + "    mHeader='" + mHeader + "'");

            sb.Append(aIndent + "End of BattleSummaryList");
            return sb.ToString();
        }

        /**
        * Returns a BattleSummaryList as an XML string
        */
        public string ToXML()
        {
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(BattleSummaryList));
                using (StringWriter sw = new IdLibrary.Utf8StringWriter())
                {
                    s.Serialize(sw, this);
                    return sw.ToString();
                }
            }
            catch (System.Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new System.Exception("ToXML", ex);
            }
        }


        /**
        * Returns a BattleSummaryList.  BattleSummaryList is created from an XML
        *   string (does not have to be of class BattleSummaryList).
        */
        public BattleSummaryList FromXML(string xml)
        {
            BattleSummaryList rr = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer deserializer = new XmlSerializer(typeof(BattleSummaryList));
                    StringReader mem = new StringReader(xml);
                    rr = (BattleSummaryList)deserializer.Deserialize(mem);
                }
                catch (System.Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new System.Exception("FromXML", ex);
                }
            }
            return rr;
        }


        /**
        * Saves this BattleSummaryList in XML format to file fileName
        * 
        * @returns false on error, else true.
        * @note    Do not use Path.DirectorySeparator in fileName, as we use only one format for all computers.
        */
        public bool WriteFile(string fileName)
        {
        #if !AnXBox
            try
            {
                // Write it out
                StreamWriter bsw = new StreamWriter(fileName);
                bsw.Write(ToXML());
                bsw.Close();
            }
            catch (System.Exception ex)
            {
                // It is ok if this function fails, as we will use the code-generated settings if it fails.
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
        #endif
            return true;
        }


        /**
        * Retrieves a BattleSummaryList from an XML file.
        * 
        * @returns false on error, else true.
        * @note    On any file error, "this" BattleSummaryList is unchanged.
        * @note    Do not use Path.DirectorySeparator in fileName, as we use only one format for all computers.
        */
        public bool ReadFile(string fileName)
        {
        #if !AnXBox
            try
            {
                // Get and deserialize the hand-edited settings.
                StreamReader sr = new StreamReader(fileName);
                string newXml = sr.ReadToEnd();
                sr.Close();

                BattleSummaryList obj = FromXML(newXml);
                Set(obj);
            }
            catch (System.Exception ex)
            {
                // It is ok if this function fails, as we will use the hard-coded settings if it fails.
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
        #endif
            return true;
        }

        /**
        * Self test. Returns true on success.
        **/
        public static bool Tester()
        {
            string fileName = "testBattleSummary.xml";
            BattleSummaryItem bsi;
            BattleSummaryItem bsi2;
            BattleSummaryItem bsi3;
            BattleSummaryList bsl;
            BattleSummaryList bsl2;
            int i;

            try
            {
                logger.Info("");

                bsl = new BattleSummaryList(new List<BattleSummaryItem>(), 2, "bbb");

                bsi = BattleSummaryItem.BuildSample(1);
                bsl.AddItem(bsi);
                logger.Info("Tester:2: 1 item list string=[" + bsl.ToString() + "]");

                bsl2 = new BattleSummaryList(bsl);
                bsi2 = BattleSummaryItem.BuildSample(2);
                bsl2.AddItem(bsi2);
                bsi3 = BattleSummaryItem.BuildSample(3);
                bsl2.AddItem(bsi3);

                bsl2.Logit(NLog.LogLevel.Info, "", "Tester:3: List2:");
            }
            catch (System.Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                bsl2.Logit(NLog.LogLevel.Info, "", "Tester:4: created list:");

                i = bsl2.FindAtkCargoLoss(999);
                if (i >= 0)
                {
                    logger.Info("Tester: FindAtkCargoLoss(999) succeeded, returning false");
                    return false;
                }

                i = bsl2.FindAtkName(bsl2[0].AtkNameValue);
                if (i < 0)
                {
                    logger.Info("Tester:5: FindAtkName(list2[0].AtkNameValue) failed, returning false");
                    return false;
                }

                if (!bsl2.RemoveAt(i))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + i + ") failed, returning false");
                    return false;
                }

                bsl2.LogitL(NLog.LogLevel.Info, "", "Tester: After remove, list2:");
            }
            catch (System.Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                // Write the list as an XML file
                if (!bsl2.WriteFile(fileName))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fileName + ") failed, returning false");
                    return false;
                }

                // Now try reading the file 
                if (!bsl.ReadFile(fileName))
                {
                    logger.Info("Tester:8: ReadFile(" + fileName + ") failed, returning false");
                    return false;
                }

                bsl.Logit(NLog.LogLevel.Info, "", "Tester:9: Read " + fileName + ":");
            }
            catch (System.Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }

            return true;
        }

        /**
        * Build a sample BattleSummaryList 
        */
        public static BattleSummaryList BuildSample(int aValue)
        {
            BattleSummaryItem bsi;
            BattleSummaryList rr = new BattleSummaryList(new List<BattleSummaryItem>(), 1, "aaa");

            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                // Add three, all the same
                bsi = BattleSummaryItem.BuildSample(aValue);
                rr.AddItem(bsi);
                bsi = BattleSummaryItem.BuildSample(aValue);
                rr.AddItem(bsi);
                bsi = BattleSummaryItem.BuildSample(aValue);
                rr.AddItem(bsi);
            }
            else
            {
                // Add three, with variations
                bsi = BattleSummaryItem.BuildSample(-1);
                rr.AddItem(bsi);
                bsi = BattleSummaryItem.BuildSample(-1);
                rr.AddItem(bsi);
                bsi = BattleSummaryItem.BuildSample(-1);
                rr.AddItem(bsi);
            }

            return rr;
        }

        /**
        * Updates every item with sample values. Returns false if any item fails, else true.
        */
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            foreach (BattleSummaryItem oneBsi in mTheList)
            {
                if (!oneBsi.UpdateSample())
                {
                    return false;
                }
            }
            return true;
        }

        /// Adds aBsi, either by appending a new item, or by checking to see if an existing item can be updated.
        internal void AddUpdate(BattleSummaryItem aBsi)
        {
            BattleSummaryItem oneBsi;
            oneBsi = GetAtkDefName(aBsi.AtkNameValue, aBsi.DefNameValue);
            if (oneBsi == null)
            {
                // Append
                AddItem(aBsi);
                return;
            }

            // Update
            oneBsi.RoundsValue += aBsi.RoundsValue;
            oneBsi.AtkEqLossValue += aBsi.AtkEqLossValue;
            oneBsi.AtkCargoLossValue += aBsi.AtkCargoLossValue;
            if (aBsi.AtkDestValue)
            {
                oneBsi.AtkDestValue = true;
            }
            if (aBsi.AtkRoutsValue)
            {
                oneBsi.AtkRoutsValue = true;
            }
            oneBsi.DefEqLossValue += aBsi.DefEqLossValue;
            oneBsi.DefCargoLossValue += aBsi.DefCargoLossValue;
            if (aBsi.DefDestValue)
            {
                oneBsi.DefDestValue = true;
            }
            if (aBsi.DefRoutsValue)
            {
                oneBsi.DefRoutsValue = true;
            }
            if (aBsi.DefRetValue)
            {
                oneBsi.DefRetValue = true;
            }
        }

        /// Appends our summary as messages
        public void AppendEvents(Player aCurPlayer)
        {
            foreach (BattleSummaryItem bsi in mTheList)
            {
                bsi.AppendEvents(aCurPlayer.MessageL, "i:");
            }

            // Handle the summary
            BattleSummaryItem bsiSum = new BattleSummaryItem("All Convoys", "accident",
                0, 0, 0, false, false, 0, 0, false, false, false);
            foreach (BattleSummaryItem bsi in mTheList)
            {
                if (bsi.DefNameValue != "accident")
                {
                    continue;
                }

                bsiSum.RoundsValue += bsi.RoundsValue;
                bsiSum.AtkEqLossValue += bsi.AtkEqLossValue;
                bsiSum.DefEqLossValue += bsi.DefEqLossValue;
                bsiSum.AtkCargoLossValue += bsi.AtkCargoLossValue;
                bsiSum.DefCargoLossValue += bsi.DefCargoLossValue;
            }

            aCurPlayer.ConvoyPicSumL.Reset();
            aCurPlayer.NewTruckSumL.Reset();
            Microsoft.Xna.Framework.Graphics.Texture2D picture
                = Utility.mTextureList.GetTexture2D("trkaccident");
            if (bsiSum.RoundsValue > 0)
            {
                string nm = (bsiSum.RoundsValue != 1) ? "accidents" : "accident";
                PictureSummaryItem psm = new PictureSummaryItem("All Convoys: ", nm, picture, bsiSum.RoundsValue);
                aCurPlayer.ConvoyPicSumL.TheListValue.Add(psm);

                Texture2D picture2 = Utility.mTextureList.GetTexture2D("truckDestMsg");
                psm = new PictureSummaryItem("", "trucks destroyed", picture2, bsiSum.AtkEqLossValue);
                aCurPlayer.ConvoyPicSumL.TheListValue.Add(psm);

                Texture2D picture3 = Utility.mTextureList.GetTexture2D("truckMaintMsg");
                psm = new PictureSummaryItem("", "under repair", picture3, bsiSum.DefEqLossValue);
                aCurPlayer.ConvoyPicSumL.TheListValue.Add(psm);

                Texture2D picture4 = Utility.mTextureList.GetTexture2D("supplyDestMsg");
                psm = new PictureSummaryItem("", "supplies destroyed", picture4, bsiSum.AtkCargoLossValue);
                aCurPlayer.ConvoyPicSumL.TheListValue.Add(psm);
            }

            if (bsiSum.RoundsValue > 0)
            {
                bsiSum.AppendEvents(aCurPlayer.MessageL, "i:");
            }

            // Handle enemy casualities:
            Player enemyPlayer = Utility.mAllList.GetHumanPlayer();
            if (enemyPlayer == null)
            {
                // Blows up if there is none
                return;

            }
            int enemyKills = 0;
            foreach (string enemyMsg in enemyPlayer.MessageL)
            {
                if (enemyMsg.StartsWith("i:") && enemyMsg.Contains(" destroyed."))
                {
                    enemyKills++;
                }
            }

            PictureSummaryItem pmsEnemy = new PictureSummaryItem("All Convoys: ", "enemies killed", picture, enemyKills);
            aCurPlayer.ConvoyPicSumL.TheListValue.Add(pmsEnemy);
            if (enemyKills == 1)
            {
                Utility.HumanPlayerMessage("i:" + enemyKills + " Axis unit destroyed.", true);
            }
            else if (enemyKills > 0)
            {
                Utility.HumanPlayerMessage("i:" + enemyKills + " Axis units destroyed.", true);
            }
        }

        /// Appends our delivery summary as messages
        public void AppendDeliveryEvents(Player aCurPlayer)
        {
            // Handle the summary
            BattleSummaryItem bsiSum = new BattleSummaryItem("All Convoys", "deliver",
                0, 0, 0, false, false, 0, 0, false, false, false);
            foreach (BattleSummaryItem bsi in mTheList)
            {
                if (bsi.DefNameValue != "deliver")
                {
                    continue;
                }

                bsiSum.RoundsValue += bsi.RoundsValue;
                bsiSum.AtkEqLossValue += bsi.AtkEqLossValue;
                bsiSum.DefEqLossValue += bsi.DefEqLossValue;
                bsiSum.AtkCargoLossValue += bsi.AtkCargoLossValue;
                bsiSum.DefCargoLossValue += bsi.DefCargoLossValue;
            }

            if (bsiSum.RoundsValue > 0)
            {
                Texture2D picture = null;
                PictureSummaryItem psm = new PictureSummaryItem("", "sent maint", picture, bsiSum.DefEqLossValue);
                aCurPlayer.ConvoyPicSumL.AddItem(psm);

                bsiSum.AppendEvents(aCurPlayer.MessageL, "i:");
            }

            // Handle the summary
            bsiSum = new BattleSummaryItem("All Supply bases", "generate",
                0, 0, 0, false, false, 0, 0, false, false, false);
            foreach (BattleSummaryItem bsi in mTheList)
            {
                if (bsi.DefNameValue != "generate")
                {
                    continue;
                }

                bsiSum.RoundsValue += bsi.RoundsValue;
                bsiSum.AtkEqLossValue += bsi.AtkEqLossValue;
                bsiSum.DefEqLossValue += bsi.DefEqLossValue;
                bsiSum.AtkCargoLossValue += bsi.AtkCargoLossValue;
                bsiSum.DefCargoLossValue += bsi.DefCargoLossValue;
            }

            if (bsiSum.RoundsValue > 0)
            {
                bsiSum.AppendEvents(aCurPlayer.MessageL, "i:");
            }
        }

    }  // End of class BattleSummaryList
}  // End of namespace
