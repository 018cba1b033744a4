/*
 * A scrollable, clickable list of text rows drawn inside a border rectangle, with up and down
 * arrow buttons and optional check-box sprites on each row. Set copies the arrow and check-box
 * buttons and calls PlacePieces. PlacePieces places the arrows, derives the inner item area and
 * lays out the visible rows from mCurIdx; rows that do not fit are parked at negative coordinates
 * so Draw skips them. The caller maps the mouse to a code with GetMouseArea and passes that code
 * to ClearExisting and NewMouseLoc for hover and to MouseClick. MouseClick either scrolls by mStep
 * or checks the clicked row and reports whether the selection changed. Rows can also be sorted,
 * searched, logged and saved as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using NLog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MidaRo.BribeVan
{
    [Serializable()]
    public class SelectBox : SurfaceItem
    {
        /// <summary>
        /// GetMouseArea returns either a row index or one of these negative codes, so a code never
        /// collides with an index.
        /// </summary>
        public const int INVALID = -1;
        public const int UPARROW = -2;
        public const int DOWNARROW = -3;

        private MyImageButton mUpArrow;
        /// <summary>
        /// PlacePieces sets these flags and Reset and Set(from) clear them; while a flag is false
        /// its arrow is neither drawn nor hit-tested.
        /// </summary>
        private bool mUpActive;
        private MyImageButton mDownArrow;
        private bool mDownActive;
        /// <summary>
        /// Template check box handed to each row AddNewItem creates; its height also feeds the row
        /// height in SetAllItemRect.
        /// </summary>
        private MyImageButton mCheckBox;

        /// <summary>
        /// Rows scrolled per arrow click; the full Set overload raises it to at least 1.
        /// </summary>
        private int mStep;
        private SpriteFont mFont;
        private Color mTextColor;
        private Color mInactiveColor;
        /// <summary>
        /// First row SetAllItemRect shows; MouseClick also sets it to the clicked row, and
        /// ClearAllCheckBoxes sets it to INVALID.
        /// </summary>
        private int mCurIdx;
        private Rectangle mInnerRect;     // how much part of the height is for the items?
        private List<SelectItem> mTheList;

        /// <summary>
        /// The font is excluded from XML, so a deserialized box has a null font.
        /// </summary>
        [XmlIgnore]
        public SpriteFont FontValue { get { return mFont; } set { mFont = value; } }
        public Color TextColor { get { return mTextColor; } set { mTextColor = value; } }
        public Color InactiveColor { get { return mInactiveColor; } set { mInactiveColor = value; } }
        public int CurIdx { get { return mCurIdx; } set { mCurIdx = value; } }
        public List<SelectItem> TheList { get { return mTheList; } set { mTheList = value; } }

        public static String CLASS_NAME = typeof(SelectBox).Name;

        public SelectBox() { Reset(); }
        // if aCheckBox is null, the AddItem will need the checkbox for each item added
        public SelectBox(MyImageButton aUpArrow, MyImageButton aDownArrow, int aStep, MyImageButton aCheckBox, SpriteFont aFont, Color aTextColor, Color aInactiveColor, Rectangle aBorderBox)
        {
            Set("deftName", aUpArrow, aDownArrow, aStep, aCheckBox, aFont, aTextColor, aInactiveColor, aBorderBox);
        }
        // if aCheckBox is null, the AddItem will need the checkbox for each item added
        public SelectBox(string aName, MyImageButton aUpArrow, MyImageButton aDownArrow, int aStep, MyImageButton aCheckBox, SpriteFont aFont, Color aTextColor, Color aInactiveColor, Rectangle aBorderBox)
        {
            Set(aName, aUpArrow, aDownArrow, aStep, aCheckBox, aFont, aTextColor, aInactiveColor, aBorderBox);
        }

        /// <summary>
        /// Needs the arrows and font to be set, as the full Set overload provides. For a border of
        /// (100, 50, 300, 400) with 20-pixel arrows, the up arrow goes to (140, 60) and the down
        /// arrow to (140, 420). The inner area then runs from y 90 to y 410, a height of 320.
        /// </summary>
        public void PlacePieces()
        {
            int OFFSET = 40;

            // Left most element for the inner area of the Select Box will be X + OFFSET
            int X0 = OFFSET + mScreenArea.X;
            int Y0 = 10 + mScreenArea.Y;

            mUpArrow.MoveTo(X0, Y0);
            // The up arrow is live whenever rows exist above the first one shown.
            if (mCurIdx > 0)
                mUpActive = true;
            else
                mUpActive = false;

            X0 = OFFSET + mScreenArea.X;
            int Ylast = mScreenArea.Y + mScreenArea.Height;
            Y0 = Ylast - 10 - mDownArrow.ImSprite.ScreenArea.Height;
            mDownArrow.MoveTo(X0, Y0);

            Y0 = mScreenArea.Y + 20 + mUpArrow.ImSprite.ScreenArea.Height;
            int Ybottom = Ylast - 20 - mDownArrow.ImSprite.ScreenArea.Height;

            // The inner area keeps the full border width; only its vertical extent is squeezed
            // between the arrows.
            mInnerRect = new Rectangle(mScreenArea.X, Y0, mScreenArea.Width, (Ybottom - Y0));

            SetAllItemRect();
            // The down arrow is live when the last row still carries the negative X from
            // SetAllItemRect's first loop, meaning it was not laid out. An empty list leaves the
            // arrow off.
            if (mTheList.Count > 0 && mTheList[mTheList.Count - 1].Rect.X < 0) mDownActive = true;
            else mDownActive = false;
        }

        // mCurIdx is the first one we show
        private void SetAllItemRect()
        {
            // Two passes: every row is first parked off screen, then rows from mCurIdx onward are
            // aligned one line apart until the next row would reach the inner area's bottom.
            int tY, tLineHght, i;

            int WIDTH = mScreenArea.Width;
            int X0 = mScreenArea.X;

            tY = mInnerRect.Y;

            // now align all the list items
            // This first loop sets the item locations off screen for all items before the mCurIdx
            for (i = 0; i < mTheList.Count; i++)
            {
                // The -1 X hides rows above mCurIdx and below the last fitting row, because Draw
                // and PlacePieces both test Rect.X < 0.
                mTheList[i].Rect = new Rectangle(-1, -1, -1, -1);
                if (mTheList[i].CheckBox != null) mTheList[i].CheckBox.MoveTo(-1, -1);
            }
            // For each item, we try to use the same height for each.
            // We need a min of max(height of text, height of the CheckBox (if any))
            int lineHght = (int)mFont.MeasureString("File").Y;
            if (mCheckBox == null)
                tLineHght = lineHght + 2;
            else if (lineHght >= mCheckBox.ImSprite.ScreenArea.Height)
                tLineHght = lineHght + 6;
            else
                tLineHght = mCheckBox.ImSprite.ScreenArea.Height + 6;

            // Now place the items, starting where mCurIdx indicates
            for (i = mCurIdx; i < mTheList.Count; i++)
            {
                mTheList[i].AlignTo(X0, tY, WIDTH, tLineHght);
                tY += tLineHght;
                // The test runs after placing, so the row at mCurIdx is always placed. With an
                // inner area from 90 to 410 and 26-pixel rows, rows land at 90, 116, up to 376.
                // The next row would end at 428, so the loop stops with 12 rows shown.
                if ((tY + tLineHght) >= (mInnerRect.Y + mInnerRect.Height)) break;
            }
        }

        public SelectBox(SelectBox aBar)
        {
            Set(aBar);
        }

        public void Reset()
        {
            // Default border is (10, 10, 300, 50); arrows and font stay null, so PlacePieces
            // cannot run until the full Set supplies them.
            Set("", new Rectangle(10, 10, 300, 50));
            mUpArrow = null;
            mUpActive = false;
            mDownArrow = null;
            mDownActive = false;
            mStep = 1;
            mCheckBox = null;
            mFont = null;
            mTextColor = Color.Black;
            mInactiveColor = Color.Gray;
            mCurIdx = 0;
            mInnerRect = Rectangle.Empty;
            mTheList = new List<SelectItem>();
        }
        public void Set(string aName, MyImageButton aUpArrow, MyImageButton aDownArrow, int aStep, MyImageButton aCheckBox,
          SpriteFont aFont, Color aTextColor, Color aInactiveColor, Rectangle aBorderBox)
        {
            Reset();
            Set(aName, aBorderBox);
            // The arrows are copied through the MyImageButton copy constructor, so moving them
            // here does not move the caller's buttons.
            mUpArrow = new MyImageButton(aUpArrow);
            mDownArrow = new MyImageButton(aDownArrow);
            mStep = aStep;
            if (mStep < 1) mStep = 1;
            if (aCheckBox != null)
                mCheckBox = new MyImageButton(aCheckBox);
            else
                mCheckBox = null;
            mFont = aFont;
            mTextColor = aTextColor;
            mInactiveColor = aInactiveColor;

            PlacePieces();
        }
        /// <summary>
        /// Rows are copied with the SelectItem copy constructor. This overload calls neither Reset
        /// nor PlacePieces, so mCurIdx and mInnerRect keep this box's values and both arrows stay
        /// inactive until PlacePieces runs.
        /// </summary>
        public void Set(SelectBox from)
        {
            Set(from.mName, from.mScreenArea);
            mUpArrow = new MyImageButton(from.mUpArrow);
            mUpActive = false;
            mDownArrow = new MyImageButton(from.mDownArrow);
            mDownActive = false;
            mStep = from.mStep;
            if (from.mCheckBox != null)
                mCheckBox = new MyImageButton(from.mCheckBox);
            else
                mCheckBox = null;
            mFont = from.mFont;
            mTextColor = from.mTextColor;
            mInactiveColor = from.mInactiveColor;

            mTheList = new List<SelectItem>();
            for (int i = 0; i < from.mTheList.Count; i++)
                mTheList.Add(new SelectItem(from.mTheList[i]));
        }

        /// <summary>
        /// AddItem, RemoveAt and EmptyList do not lay the rows out again; calling PlacePieces
        /// afterwards brings positions and arrow states in line with the list.
        /// </summary>
        public void AddItem(SelectItem item)
        {
            mTheList.Add(item);
        }
        public void EmptyList()
        {
            mTheList.Clear();
        }
        public int GetCount()
        {
            return (mTheList.Count);
        }
        public SelectItem GetItem(int idx)
        {
            // Only the upper bound is tested; a negative index reaches the List indexer, which
            // throws ArgumentOutOfRangeException.
            if (idx >= mTheList.Count) return null;
            return mTheList[idx];
        }
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count) return false;
            mTheList.RemoveAt(aIdx);
            return true;
        }
        /// <summary>
        /// Takes the first row whose Desc equals aDesc by ordinal string comparison and returns its
        /// index or INVALID; GetHeader does the same search but returns the row or null.
        /// </summary>
        public int FindDesc(string aDesc)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].Desc == aDesc) return i;
            }
            return INVALID;
        }
        public SelectItem GetHeader(string aDesc)
        {
            int cnt = mTheList.Count;
            for (int i = 0; i < cnt; i++)
            {
                SelectItem tSI = mTheList[i];
                if (tSI.Desc == aDesc) return tSI;
            }
            return null;
        }
        /// <summary>
        /// The border is copied, then everything inside it is laid out again.
        /// </summary>
        public void MoveBorderBox(Rectangle aBorder)
        {
            mScreenArea = new Rectangle(aBorder.X, aBorder.Y, aBorder.Width, aBorder.Height);
            PlacePieces();
        }
        public override string ToString()
        {
            string tupstr = "(null)";
            if (mUpArrow != null) tupstr = "(set)";
            string tdownstr = "(null)";
            if (mDownArrow != null) tdownstr = "(set)";
            string tfntstr = "(null)";
            if (mFont != null) tfntstr = "(set)";
            string str = "SelectBox: UpArrow=" + tupstr + ", DownArrow=" + tdownstr +
              ", Font=" + tfntstr + ", TextColor=" + mTextColor + ", InactiveColor=" + mInactiveColor +
              ", ScreenArea=" + mScreenArea + "\r\n";
            str += "item count=" + mTheList.Count() + "\r\n";
            for (int i = 0; i < mTheList.Count(); i++)
                str += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
            str += "End of SelectBox";
            return str;
        }
        /// <summary>
        /// Multi-line dump that nests the arrows' and rows' own Logit output under a deeper indent;
        /// LogitL gives one line per row instead.
        /// </summary>
        public void Logit(string indent, string hdr, LogLevel lvl)
        {
            string fntstr = "(null)";
            if (mFont != null) fntstr = "(set)";
            logger.Log(lvl, indent + hdr + " SelectBox:");
            logger.Log(lvl, indent + "  Name='" + mName + "', ScreenArea=" + mScreenArea + ", InnerRect=" + mInnerRect);
            logger.Log(lvl, indent + "  UpActive=" + mUpActive.ToString() + ", DownActive=" + mDownActive.ToString());
            if (mUpArrow == null)
                logger.Log(lvl, indent + "  UpArrow=(null)");
            else
                mUpArrow.Logit(indent + "  ", "UpArrow:", lvl);
            if (mDownArrow == null)
                logger.Log(lvl, indent + "  DownArrow=(null)");
            else mDownArrow.Logit(indent + "  ", "DownArrow:", lvl);
            logger.Log(lvl, indent + "  Font=" + fntstr + ", TextColor=" + mTextColor + ", InactiveColor=" + mInactiveColor + ", CurIdx=" + mCurIdx);
            logger.Log(lvl, "");
            logger.Log(lvl, indent + "  item count=" + mTheList.Count() + ":");
            for (int i = 0; i < mTheList.Count(); i++)
                mTheList[i].Logit(indent + "    ", "[" + i + "]:", lvl);
            logger.Log(lvl, indent + "End of SelectBox");
        }
        public void LogitL(string indent, string hdr, LogLevel lvl)
        {
            string tupstr = "(null)";
            if (mUpArrow != null) tupstr = "(set)";
            string tdownstr = "(null)";
            if (mDownArrow != null) tdownstr = "(set)";
            logger.Log(lvl, indent + hdr + " SelectBox: UpArrow=" + tupstr + ", DownArrow=" + tdownstr + ", ScreenArea=" + mScreenArea + ", item count=" + mTheList.Count() + ":");
            for (int i = 0; i < mTheList.Count(); i++)
                mTheList[i].LogitL(indent + "  ", "[" + i + "]:", lvl);
            logger.Log(lvl, indent + "End of SelectBox\r\n");
        }

        /// <summary>
        /// XmlSerializer writes public read/write properties only. TextColor, InactiveColor, CurIdx
        /// and TheList are stored, along with what the base class exposes, while the arrows,
        /// check-box template, step and font are not.
        /// </summary>
        public string ToXML()
        {
            try
            {
                MemoryStream tMS = new MemoryStream();

                XmlSerializer xmls = new XmlSerializer(typeof(SelectBox));
                XmlTextWriter xtw = new XmlTextWriter(tMS, new UTF8Encoding(false));
                xtw.Formatting = System.Xml.Formatting.Indented;
                xtw.Indentation = 2;

                xmls.Serialize(xtw, this);

                return UTF8ByteArrayToString(((MemoryStream)xtw.BaseStream).ToArray());
            }
            catch (Exception exc)
            {
                logger.Error("SelectBox.ToXML: Exception '" + exc + "'");
                throw new System.Exception("SelectBox_ToXML", exc);
            }
        }

        private static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Returns a new box, or null for null or empty input; this instance is left unchanged.
        /// </summary>
        public SelectBox FromXML(string xml)
        {
            SelectBox rv = null;
            if (xml != null && xml.Length > 0)
                try
                {
                    XmlSerializer xmls = new XmlSerializer(typeof(SelectBox));
                    rv = (SelectBox)xmls.Deserialize(new StringReader(xml));
                }
                catch (Exception exc)
                {
                    logger.Error("SelectBox.FromXML: Got exception '" + exc + "'");
                    throw new System.Exception("SelectBox_FromXML", exc);
                }
            return rv;
        }

        public bool WriteFile(string fileName)
        {
            try
            {
                StreamWriter sw = new StreamWriter(fileName);
                string xml = ToXML();
                sw.Write(xml);
                sw.Close();
            }
            catch (Exception exc)
            {
                logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + exc + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// The deserialized box is copied into this one with Set(from); any exception, including
        /// one from a null result, is logged and turned into false.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                String tStr = sr.ReadToEnd();
                sr.Close();
                Set(FromXML(tStr));
            }
            catch (Exception exc)
            {
                logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + exc + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The active arrows are checked first. After that the result is the first row whose
        /// rectangle holds the mouse and whose text colour differs from InactiveColor, so rows
        /// added as inactive cannot be picked. Anything else gives INVALID.
        /// </summary>
        public void GetMouseArea(MouseState aMouseState, out int newX)
        {
            if (mUpActive && mUpArrow.LocInButton(aMouseState.X, aMouseState.Y))
            {
                newX = UPARROW;
            }
            else if (mDownActive && mDownArrow.LocInButton(aMouseState.X, aMouseState.Y))
            {
                newX = DOWNARROW;
            }
            else
            {
                int i = 0;
                for (i = 0; i < mTheList.Count; i++)
                {
                    if (mTheList[i].MouseInRect(aMouseState) &&
                        mTheList[i].TextColor != InactiveColor)
                    {
                        newX = i;
                        return;
                    }
                }
                newX = INVALID;
            }
        }
        /// <summary>
        /// Only the arrow codes have an effect; INVALID and row indexes change nothing here, since
        /// rows show selection through their check boxes in MouseClick.
        /// </summary>
        public void ClearExisting(int aCurrentX)
        {
            if (aCurrentX == INVALID || aCurrentX >= mTheList.Count) return;
            if (aCurrentX == UPARROW)
            {
                mUpArrow.ClearExisting(aCurrentX, 0);
                return;
            }
            else if (aCurrentX == DOWNARROW)
            {
                mDownArrow.ClearExisting(aCurrentX, 0);
                return;
            }
        }

        public void NewMouseLoc(int aCurrentX)
        {
            // Same filtering as ClearExisting; only hovering an arrow turns a highlight on.
            if (aCurrentX == INVALID || aCurrentX >= mTheList.Count) return;
            if (aCurrentX == UPARROW)
            {
                mUpArrow.NewMouseLoc(aCurrentX);
                return;
            }
            else if (aCurrentX == DOWNARROW)
            {
                mDownArrow.NewMouseLoc(aCurrentX);
                return;
            }
        }
        /// <summary>
        /// UPARROW and DOWNARROW are negative, so they pass the upper-bound test. Scroll clicks
        /// always return INVALID.
        /// </summary>
        public int MouseClick(int aCurrentX)
        {
            if (aCurrentX == INVALID || aCurrentX >= mTheList.Count) return INVALID;
            if (aCurrentX == UPARROW)
            {
                if (mCurIdx > 0)
                {
                    // Scrolling up clamps at 0: with mCurIdx 2 and step 3 the start becomes 0.
                    mCurIdx -= mStep;
                    if (mCurIdx < 0) mCurIdx = 0;
                    PlacePieces();
                }
                return INVALID;
            }
            else if (aCurrentX == DOWNARROW)
            {
                if (mCurIdx < mTheList.Count - 1)
                {
                    mCurIdx += mStep;
                    // With 10 rows, step 3 and mCurIdx 6, the new start of 9 is cut back to 7.
                    // With 2 rows and step 3, the result of -1 is raised to 0.
                    if (mCurIdx > mTheList.Count - mStep) mCurIdx = mTheList.Count - mStep;
                    if (mCurIdx < 0) mCurIdx = 0;
                    PlacePieces();
                }
                return INVALID;
            }


            // The previously checked row is captured before clearing. The clicked row then becomes
            // both the checked row and mCurIdx, which a later PlacePieces treats as the first row
            // to show.
            int curcb = ClearAllCheckBoxes();
            int newcb = aCurrentX;
            mCurIdx = newcb;
            if (mTheList[newcb].CheckBox != null) mTheList[newcb].CheckBox.IsHighlighted = true;
            // Only reset the text if the values changed
            if (newcb != curcb)
                return newcb;
            else
                return INVALID;
        }

        /// <summary>
        /// Unchecks every row and returns the index of the last row that was checked, or INVALID if
        /// none was. It also sets mCurIdx to INVALID, which MouseClick then overwrites.
        /// </summary>
        public int ClearAllCheckBoxes()
        {
            int rv = INVALID;
            int i;

            mCurIdx = INVALID;
            for (i = 0; i < mTheList.Count; i++)
                if (mTheList[i].CheckBox != null)
                {
                    if (mTheList[i].CheckBox.IsHighlighted) rv = i;
                    mTheList[i].CheckBox.IsHighlighted = false;
                }

            return rv;
        }
        /// <summary>
        /// Arrows are drawn only while active, and rows parked at negative X are skipped.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            if (mUpActive)
                mUpArrow.Draw(gameTime, aSpriteBatch);
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].Rect.X >= 0) mTheList[i].Draw(gameTime, aSpriteBatch);
            }
            if (mDownActive)
                mDownArrow.Draw(gameTime, aSpriteBatch);
        }

        /// <summary>
        /// Each new row gets the template check box and this box's font. An inactive row is
        /// coloured InactiveColor, which GetMouseArea treats as unselectable. Passing false for
        /// aPlacePieces lets a caller add many rows and lay out once.
        /// </summary>
        public void AddNewItem(string aDesc, bool aPlacePieces, bool aIsActive)
        {
            SelectItem tItem;
            if (aIsActive)
            {
                tItem = new SelectItem(aDesc, mCheckBox, Rectangle.Empty, mFont, mTextColor);
            }
            else
            {
                tItem = new SelectItem(aDesc, mCheckBox, Rectangle.Empty, mFont, mInactiveColor);
            }
            AddItem(tItem);
            if (aPlacePieces) PlacePieces();
        }
        /// <summary>
        /// Same as the other overload except active rows use aTextColor; a colour equal to
        /// InactiveColor also makes the row unselectable.
        /// </summary>
        public void AddNewItem(string aDesc, bool aPlacePieces, bool aIsActive, Color aTextColor)
        {
            SelectItem tItem;
            if (aIsActive)
            {
                tItem = new SelectItem(aDesc, mCheckBox, Rectangle.Empty, mFont, aTextColor);
            }
            else
            {
                tItem = new SelectItem(aDesc, mCheckBox, Rectangle.Empty, mFont, mInactiveColor);
            }
            AddItem(tItem);
            if (aPlacePieces) PlacePieces();
        }
        /// <summary>
        /// Sorts by Desc in descending order with string.CompareTo, which is culture-sensitive.
        /// Rows keep their old rectangles until PlacePieces runs again.
        /// </summary>
        public void SortAlphaDown()
        {
            mTheList.Sort(CompareAlphaDown);
        }
        private static int CompareAlphaDown(SelectItem x, SelectItem y)
        {
            return y.Desc.CompareTo(x.Desc);
        }
        public void SortAlphaUp()
        {
            mTheList.Sort(CompareAlphaUp);
        }
        private static int CompareAlphaUp(SelectItem x, SelectItem y)
        {
            return x.Desc.CompareTo(y.Desc);
        }
        /// <summary>
        /// Measures each row's Desc with that row's own font and returns the widest in pixels, or 0
        /// for an empty list.
        /// </summary>
        public int FindLongestLine()
        {
            int i;
            int maxWidth = 0;
            // Need to size the width of the select box to the longest line:
            for (i = 0; i < mTheList.Count; i++)
            {
                SelectItem tSI = mTheList[i];
                int width = (int)tSI.FontValue.MeasureString(tSI.Desc).X;
                if (width > maxWidth) maxWidth = width;
            }
            return maxWidth;
        }
        public override string GetDerivedType()
        {
            return CLASS_NAME;
        }
    }
}
