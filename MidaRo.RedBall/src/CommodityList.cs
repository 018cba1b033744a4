#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using NLog;

using System.Xml;
using System.Xml.Serialization;

using MidaRo.BribeVan;
#endregion

namespace MidaRo.RedBall
{
    // Class to handle lists of Commodities, used for loading, unloading, etc.
    [Serializable()]
    public class CommodityList : SurfaceItem
    {
        public static string CLASS_NAME = "CommodityList";          // name of class

        private List<CommodityLine> mComList;  // List of supply types

        private int mCurIdx;    // Index of current location when cycling thru list. Starts at -1, becomes >= 0

        private Boolean mPointRight;    // true = arrows on CommodityLine lists point... -> right, false = <-

        public List<CommodityLine> ComList
        {
            get { return mComList; }
            set { mComList = value; }
        }

        public int CurIdx
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        public bool PointRight
        {
            get { return mPointRight; }
            // NO set{} !! Use SetPointRight() instead!
        }

        // Constructors / destructors 

        // Default constructor, initializes stuff
        public CommodityList()
        {
            Reset();
        }

        // initializes list from another list
        public CommodityList(CommodityList aList)
        {
            // Set is used instead of Reset here, so the base Reset is not run for copies.
            Set(aList);
        }

        // initializes memory
        public void Reset()
        {
            base.Reset();

            mComList = new List<CommodityLine>();

            // -1 means no line is current yet.
            mCurIdx = -1;
        }

        // sets to deep copy of from
        public void Set(CommodityList from)
        {
            // 1. create new list object
            mComList = new List<CommodityLine>(); 

            // 2. now, mirror in all the from items
            for (int i = 0; i < from.mComList.Count; ++i)
            {
                mComList.Add(new CommodityLine(from.mComList[i]));
            }

            mCurIdx = from.mCurIdx;
        }

        public void AddItem(CommodityLine item)
        {
            mComList.Add(item);
        }

        public int GetCount()
        {
            return mComList.Count;
        }

        public CommodityLine GetItem(int idx)
        {
            // Only the upper bound is checked. A negative index reaches the list indexer and
            // throws.
            if (idx >= mComList.Count)
            {
                return null;
            }

            return mComList[idx];
        }

        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mComList.Count)
            {
                return false;
            }

            mComList.RemoveAt(aIdx);

            return true;
        }

        public int FindName(string aName)
        {
            for (int i = 0; i < mComList.Count; ++i)
            {
                if (mComList[i].ComName == aName)
                {
                    return i;
                }
            }

            return -1;
        }

        // Debug dump of information

        public override String ToString()
        {
            String str = "CommodityList. CurIdx=" + mCurIdx 
                          + ", item count=" + mComList.Count() + "\r\n";

            for (int i = 0; i < mComList.Count(); ++i)
            {
                str += "[" + i + "]:" + mComList[i] + "\r\n";
            }

            str += "End of CommodityList";

            return str;
        }

        public void Logit(NLog.LogLevel lvl, String indent, String hdr)
        {
            logger.Log(lvl, "");
            logger.Log(lvl, indent + hdr + " CommodityList. CurIdx=" + mCurIdx
                          + ", item count=" + mComList.Count() + ":");

            for (int i = 0; i < mComList.Count(); ++i)
            {
                mComList[i].Logit(lvl, indent, "[" + i + "]:");
            }

            logger.Log(lvl, indent + "End of CommodityList\r\n");
        }

        // variant, uses LogitL
        public void LogitL(NLog.LogLevel lvl, String indent, String hdr)
        {
            logger.Log(lvl, "");
            logger.Log(lvl, indent + hdr + " CommodityList. CurIdx=" + mCurIdx
                          + ", item count=" + mComList.Count() + ":");

            for (int i = 0; i < mComList.Count(); ++i)
            {
                mComList[i].LogitL(lvl, indent, "[" + i + "]:");
            }

            logger.Log(lvl, indent + "End of CommodityList\r\n");
        }


        // Conversion routines

        // Convert to XML string
        public string ToXML()
        {
            try
            {
                MemoryStream memoryWriter = new MemoryStream();
                XmlSerializer serializer
                  = new XmlSerializer(typeof(CommodityList));
                XmlTextWriter w = new XmlTextWriter(memoryWriter, new UTF8Encoding(false));
                w.Formatting = Formatting.Indented;
                w.Indentation = 2;

                serializer.Serialize(w, this);

                // The bytes are taken from the underlying stream after Serialize without an
                // explicit Flush.
                return UTF8ByteArrayToString(((MemoryStream)w.BaseStream).ToArray());
            }
            catch (Exception eX)
            {
                logger.Error("ToXML: Exception '" + eX + "'");
                throw new Exception(CLASS_NAME + ".ToXML", eX);
            }
        }

        //Converts an array containing UTF8 bytes to a string
        private static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString(characters);
        }

        // build commodity list from a string
        public CommodityList FromXML(string xml)
        {
            CommodityList z = null;

            // Null or empty input gives null rather than an exception.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(CommodityList));
                    z = (CommodityList)serializer.Deserialize(new StringReader(xml));
                }
                catch (Exception eX)
                {
                    logger.Error("FromXML: Got exception '" + eX + "'");
                    throw new Exception("FromXML", eX);
                }
            }

            return z;
        }

        public bool WriteFile(string fileName)
        {
            try
            {
                // An exception from ToXML lands in the catch below, so failure shows up as false
                // rather than as a throw.
                TextWriter w = new StreamWriter(fileName);
                string s = ToXML();

                w.Write(s);
                w.Close();
            }
            catch (Exception eX)
            {
                logger.Error("WriteFile: Got exception '" + eX + "'");
                return false;
            }

            return true;
        }

        public bool ReadFile(string fileName)
        {
            try
            {
                TextReader w = new StreamReader(fileName);
                string s = w.ReadToEnd();
                w.Close();

                // If the file's text is empty, FromXML returns null and Set then throws on it.
                // That exception is caught below, so the call returns false.
                Set(FromXML(s));
            }
            catch (Exception eX)
            {
                logger.Error("ReadFile: Got exception '" + eX + "'");
                return false;
            }

            return true;
        }

        // routines to support displaying and updating the list via time-honored Load/Unload/Equip art

        // given a list of commodity lines, find out what is the widest string length
        public void GetLongestItem(bool aUseLeft, out int aWidestWidth, out String aWidestText, SpriteFont aFont)
        {
            int width;
            String text;

            int widestWidth = 0;   // longest length
            String widestText = "";

            for (int i = 0; i < mComList.Count; ++i)
            {
                // Only a strictly wider line replaces the current one, so on a tie the earlier
                // line wins. With an empty list the result is width 0 and an empty string.
                mComList[i].RecordFromToWidth(aUseLeft, out width, out text, aFont);
                if (width > widestWidth)
                {
                    widestWidth = width;
                    widestText = text;
                }
            }

            aWidestWidth = widestWidth;
            aWidestText = widestText;
        }

        public SpriteFont DetermineLargestFont(string aWidestText, int aMaxLineHeight, int aDescWidth,
                                               SpriteFont aXLargeFont, SpriteFont aLargeFont,
                                               SpriteFont aMediumFont, SpriteFont aSmallFont)
        {
            // Fonts are tried from largest to smallest. A font is chosen only if its width and
            // height are both strictly below the limits. If none fits, the small font is returned
            // even though the text will not fit.
            int txtWidthXLarge = (int)aXLargeFont.MeasureString(aWidestText).X;
            int txtHeightXLarge = (int)aXLargeFont.MeasureString(aWidestText).Y;
            if (txtWidthXLarge < aDescWidth && txtHeightXLarge < aMaxLineHeight)
            {   // found one 
                return aXLargeFont;
            }

            int txtWidthLarge = (int)aLargeFont.MeasureString(aWidestText).X;
            int txtHeightLarge = (int)aLargeFont.MeasureString(aWidestText).Y;
            if (txtWidthLarge < aDescWidth && txtHeightLarge < aMaxLineHeight)
            {   // found one 
                return aLargeFont;
            }

            int txtWidthMedium = (int)aMediumFont.MeasureString(aWidestText).X;
            int txtHeightMedium = (int)aMediumFont.MeasureString(aWidestText).Y;
            if (txtWidthMedium < aDescWidth && txtHeightMedium < aMaxLineHeight)
            {   // found one 
                return aMediumFont;
            }

            return aSmallFont;  // has to be the small font, will truncate.
        }

        // Debug routine, GOOGS/TRUCKS A/D...
        public int GetTotalTrucks()
        {
            int i;
            int val;

            val = 0;

            for (i = 0; i < mComList.Count; ++i)
            {
                val += mComList[i].TransAmt;
            }

            return val;
        }

        /// <summary>
        /// The setting is pushed to every existing line. Lines added later do not pick it up by
        /// themselves.
        /// </summary>
        public void SetPointRight(bool aValue)
        {
            mPointRight = aValue;
            for (int i = 0; i < mComList.Count; ++i)
            {
                mComList[i].SetPointRight(aValue);
            }
        }

        // given the mouse state, and a list of CommodityLine, see which the mouse is currently in.
        // Also, move the mouse cursor such that the newX, newY position is precisely, and only, in the item!
        // In some cases, it returns null as there is no item that contains the mouse cursor
        public SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY, bool aCheckCenter)
        {
            SurfaceItem theArea;

            for (int i = 0; i < mComList.Count; ++i)
            {
                // Lines are checked in list order and the first hit wins. The line's own index is
                // passed in so it can report which row was hit. When nothing matches, both
                // coordinates come back as -1.
                theArea = mComList[i].GetMouseArea(i, aMouseState, out newX, out newY, aCheckCenter);
                if (theArea != null)
                {
                    return theArea;
                }
            }

            newX = -1;
            newY = -1;
            return null;        // nothing there
        }

        // use when transitioning between elements: Need to clear any existing assumptions of the element
        public void ClearExisting(SurfaceItem aCurrentArea, int aCurrentX)
        {
            if (null == aCurrentArea)
            {
                return;
            }

            // aCurrentX is used as a row index here, so it has to lie in 0..Count-1 whenever
            // aCurrentArea is not null.
            mComList[aCurrentX].ClearExisting(aCurrentArea);
        }

        public void NewMouseLoc(SurfaceItem aCurrentArea, int aCurrentX)
        {
            if (null == aCurrentArea)
            {
                return;
            }

            String txt = aCurrentArea.NameValue;

            // Only the arrow buttons are forwarded for hover. Any other area name is ignored.
            switch (txt)
            {
                case "backbutton":
                case "sbackbutton":
                case "abackbutton":
                case "forwbutton":
                case "sforwbutton":
                case "aforwbutton":
                    mComList[aCurrentX].NewMouseLoc(aCurrentArea);
                    break;
            }
        }

        public void HandleMouseClick(SurfaceItem aCurrentArea, int aCurrentX, int aCurrentY)
        {
            if (null == aCurrentArea)
            {
                return;
            }

            String txt = aCurrentArea.NameValue;

            // A click also reaches the line for the transfer surface, which hover does not.
            // aCurrentY goes on to the line as well.
            switch (txt)
            {
                case "transferSurface":
                case "backbutton":
                case "sbackbutton":
                case "abackbutton":
                case "forwbutton":
                case "sforwbutton":
                case "aforwbutton":
                    mComList[aCurrentX].HandleMouseClick(aCurrentArea, aCurrentY);
                    break;
            }
        }

        // keyboard event to the rest button of the hacked pnlTransferSurface object
        public void HandlePressedKey(KeyboardState aKeyboardStateCurrent, Keys aKey)
        {
            // Every selected line gets the key, so if several are selected, all of them react to
            // the same key press.
            for (int i = 0; i < mComList.Count; ++i)
            {
                if (mComList[i].TransIsSelected)
                {
                    mComList[i].HandlePressedKey(aKeyboardStateCurrent, aKey);
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch, bool aTransferFlag)
        {
            foreach (CommodityLine comLine in mComList)
            {                
                comLine.Draw(gameTime, aSpriteBatch, aTransferFlag);
            }
        }

        // To support unit transfer, unit equipment and cargo list have to be combined into a single superset.
        // This routine does that, and loads per the percent full
        public bool LoadFromUnits(SpriteFont aLineFont, SpriteFont aBoxFont, 
                                  Unit aFrom, Unit aTo, 
                                  int aStartY, int aYinc, 
                                  int aLeftX, int aRightX, 
                                  int aPercentFill) 
        {
            int i;

            // 1. First, build the superset, fill commdoity list with it
            List<String> combinedList = BuildSuperlist(aFrom, aTo);
            SquadronList needsList = aTo.MinimumNeedList();
            needsList.Logit(LogLevel.Trace, "", "LoadFromUnits Needlist");

            // 2. compare various commodities
            this.mComList.Clear();

            int liney = aStartY;

            for (i = 0; i < combinedList.Count; ++i)
            {
                int foundIdx;
                Squadron fromSqd = null;
                Squadron toSqd = null;

                // 2. get from and to values for the commodity classes
                foundIdx = aFrom.FindCargoClass(combinedList[i]);
                if (foundIdx >= 0)
                {
                    fromSqd = aFrom.GetCargoItem(foundIdx);
                }
                    
                int soldierCount;
                soldierCount = fromSqd == null ? 0 : fromSqd.CurAmt;

                // Convoys and depots are matched against their cargo, every other unit type
                // against its equipment. BuildSuperlist makes the same choice, so every name in
                // the combined list has been looked up in the list it came from.
                if (aTo.Type == Unit.UType.CONVOY || aTo.Type == Unit.UType.DEPOT)
                {   // get target's current and max load
                    foundIdx = aTo.FindCargoClass(combinedList[i]);
                    if (foundIdx >= 0)
                    {
                        toSqd = aTo.GetCargoItem(foundIdx);
                    }
                }
                else
                {
                    foundIdx = aTo.FindEquipmentClass(combinedList[i]);
                    if (foundIdx >= 0)
                    {
                        toSqd = aTo.GetEquipmentItem(foundIdx);
                    }
                }

                // find target soldier count
                Unit.SupplyColor supplyColor;
                int targCurAmt, adjMaxAmt, targMaxAmt, stockRoom;

                // if nobody in target, load it.. ALWAYS load next to empty target squadrons
                if (toSqd == null)
                {
                    targCurAmt = 0;
                    targMaxAmt = 0;
                    supplyColor = Unit.SupplyColor.FULL;
                }
                else
                {
                    targMaxAmt = toSqd.MaxAmt;
                    // A negative MaxAmt is treated as zero capacity, so stock room cannot come out
                    // positive from it except in a depot.
                    if (targMaxAmt < 0)
                    {   // down not load anything
                        targMaxAmt = 0;
                    }

                    targCurAmt = toSqd.CurAmt;

                    // determine colors of squadron
                    Squadron needSqd = needsList.GetUnitClass(toSqd.UnitClass);
                    supplyColor = toSqd.DetermineSupplyColor(needSqd);
                }

                logger.Debug("LoadFromUnits: i=" + i
                             + ", fromSqd=[" + (fromSqd == null ? "null" : fromSqd.UnitClass)
                             + "], toSqd=[" + (toSqd == null ? "null" : toSqd.UnitClass) + "]");

                // for depots, keep max squaddy count at 100 per sqd. Note that squadron max is usually NOT mAmt.
                adjMaxAmt = targMaxAmt;
                // For a depot the cap used for stock room is always 100, whatever the squadron's
                // MaxAmt. targMaxAmt itself is left unchanged and still goes to the CommodityLine
                // for display.
                if (aTo.Type == Unit.UType.DEPOT)
                {   // 100 per sqd in depots
                    adjMaxAmt = 100;
                }

                // Stock room is the fill target minus what the target already holds, never below
                // zero. Example: adjMaxAmt 100, aPercentFill 75, targCurAmt 60 gives 75 - 60 = 15;
                // with targCurAmt 80 it is clamped to 0. Fractions are truncated toward zero
                // before the subtraction.
                stockRoom = (int)(adjMaxAmt * (aPercentFill / 100.0)) - targCurAmt;
                if (stockRoom < 0)
                {
                    stockRoom = 0;
                }

                // load one of them
                CommodityLine cl = new CommodityLine(aLineFont, aBoxFont, combinedList[i], liney, aYinc,
                                                     soldierCount, targCurAmt, targMaxAmt, 
                                                     supplyColor, 
                                                     aLeftX, aRightX, stockRoom);
                // Called with 0 after construction so that the line's transfer amount starts from
                // a value derived from its own limits rather than unset.
                cl.AdjustTransferAmt(0);   // initialize mTransAmt

                mComList.Add(cl);

                liney += aYinc;
            }

            return true;
        }

        // turn the commodity list into a unit cargo list
        public void LoadCargoList(ref SquadronList aCargoList, Player.SideColor aSide)
        {
            for (int i = 0; i < mComList.Count; ++i)
            {
                CommodityLine cl = mComList[i];
                // A new id is taken per line, so repeating the call adds new squadrons with new
                // ids rather than updating earlier ones.
                int id = Utility.GetNextId();

                // Each transfer amount becomes a new squadron with a fresh id, including lines
                // whose amount is 0. The second argument is passed as a fixed 9999 for every
                // entry.
                aCargoList.AddItem(new Squadron(cl.TransAmt, Squadron.DEFT_MAX, cl.ComName, aSide, id));
            }
        }

        public void UnselectAllTransferBoxes()
        {
            foreach (CommodityLine comLine in mComList)
            {
                comLine.SetTransferSelected(false);
                // The amount is refreshed after deselecting, so the box shows its final value.
                comLine.UpdateTransAmt();
            }
        }

        public void SetAllTransferBoxes( int aAmt )
        {
            foreach (CommodityLine comLine in mComList)
            {
                comLine.AdjustTransferToAmt(aAmt);
            }
        }

        public CommodityLine GetCurCommodityLine()
        {
            // A negative mCurIdx, such as the initial -1, is caught here, since GetItem does not
            // check for it.
            if (mCurIdx < 0 || mCurIdx >= mComList.Count)
            {
                return null;
            }

            return GetItem(mCurIdx);
        }

        // check the fonts for each commodity comparison
        bool CheckFontFit(int aDescWidth, SpriteFont aCheckFont)
        {
            for (int i = 0; i < mComList.Count; ++i)
            {
                if (!mComList[i].CheckFontFit(aDescWidth, aCheckFont))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the list of class names without duplicates: first every class in the source's
        /// cargo, in order, then those in the target's cargo (depot or convoy) or equipment not
        /// already present. If both lists are empty the result is empty and LoadFromUnits produces
        /// no lines.
        /// </summary>
        List<string> BuildSuperlist(Unit aFrom, Unit aTo)
        {
            List<string> superList = new List<string>();

            // jam entries from the FROM list...
            for (int i = 0; i < aFrom.CargoList.GetCount(); ++i)
            {
                Squadron sqd = aFrom.CargoList.GetItem(i);
                // Find returns null when no element matches, which is the "not yet added" test
                // here.
                string str = superList.Find(item => item == sqd.UnitClass);
                if (null == str)
                {   // does not exist, add it
                    superList.Add(sqd.UnitClass);
                }
            }

            //  ... and from the TO list
            SquadronList toList;
            if (aTo.Type == Unit.UType.DEPOT || aTo.Type == Unit.UType.CONVOY)
            {
                toList = aTo.CargoList;
            }
            else
            {
                toList = aTo.EquipmentList;
            }

            for (int i = 0; i < toList.GetCount(); ++i)
            {
                Squadron sqd = toList.GetItem(i);
                string str = superList.Find(item => item == sqd.UnitClass);
                if (null == str)
                {   // does not exist, add it
                    superList.Add(sqd.UnitClass);
                }
            }

            // dump list
            logger.Trace("BuildSuperlist: cnt=" + superList.Count);

            for (int i = 0; i < superList.Count; ++i)
            {
                logger.Trace("[" + i + "]: '" + superList[i] + "'");
            }

            return superList;
        }

    } // end of CommodityList
}
