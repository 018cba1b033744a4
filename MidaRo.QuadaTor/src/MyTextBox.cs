/*
 * A single-line text input drawn with SpriteBatch as a bordered box holding the text, with a '|'
 * caret spliced into the text at the caret index. Key input arrives through HandlePressedKey, and
 * clicks arrive through IndexOfMouse plus HandleMouseClick. Text edits, Set, SetText and Move all
 * call SetTextLoc, which recomputes where the text is drawn and the per-character rectangles that
 * IndexOfMouse tests against. Keyboard editing and the visible caret require the box to be both
 * active and selected. A font must be set before any call that reaches SetTextLoc, because it
 * measures strings with it.
 */
namespace MidaRo.QuadaTor
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;

    public class MyTextBox
    {
        public static string CLASS_NAME = typeof(MyTextBox).ToString();
        public const char CARET_CHAR = '|';
        /// <summary>
        /// Texture drawn across the whole box; the inner texture covers all of it except a 2-pixel
        /// edge, so this one shows as the border.
        /// </summary>
        private Texture2D mBorderColor;
        private Texture2D mInnerColor;
        private Rectangle mScreenArea;
        /// <summary>
        /// Top-left point the text is drawn from, computed by SetTextLoc.
        /// </summary>
        private Vector2 mTextLoc;
        /// <summary>
        /// Caret position as a gap between characters, from 0 (before the first) to Text.Length
        /// (after the last); Left, Right and Back keep it in that range.
        /// </summary>
        private int mCaretIdx;
        private bool mIsActive;
        private bool mIsSelected;
        private string mText;
        /// <summary>
        /// One rectangle per character of mText, laid out left to right from mTextLoc and used by
        /// IndexOfMouse; null while the text is empty.
        /// </summary>
        private Rectangle[] mTextAreas;
        private Color mTextColor;
        private SpriteFont mFont;
        /// <summary>
        /// Length cap checked only when a printable key is typed; Set, SetText and InsertChar
        /// accept longer text.
        /// </summary>
        private int mMaxLen;

        public MyTextBox()
        {
            this.Reset();
        }

        public MyTextBox(Texture2D aBorderColor, Texture2D aInnerColor, Rectangle aScreenArea, string aText, Color aTextColor, SpriteFont aFont, int aMaxLen)
        {
            this.Set(aBorderColor, aInnerColor, aScreenArea, aText, aTextColor, aFont, aMaxLen);
        }

        /// <summary>
        /// Copies every field, but the character-rectangle array is shared by reference until
        /// either box calls SetTextLoc and gets a fresh array.
        /// </summary>
        public MyTextBox(MyTextBox aFrom)
        {
            this.Reset();
            this.mBorderColor = aFrom.mBorderColor;
            this.mInnerColor = aFrom.mInnerColor;
            this.mScreenArea = aFrom.mScreenArea;
            this.mTextLoc = aFrom.mTextLoc;
            this.mText = aFrom.mText;
            this.mTextAreas = aFrom.mTextAreas;
            this.mTextColor = aFrom.mTextColor;
            this.mFont = aFrom.mFont;
            this.mCaretIdx = aFrom.mCaretIdx;
            this.mIsActive = aFrom.mIsActive;
            this.mIsSelected = aFrom.mIsSelected;
            this.mMaxLen = aFrom.mMaxLen;
        }

        /// <summary>
        /// Draws the text with the caret character inserted at mCaretIdx, e.g. text "abc" with
        /// index 1 draws "a|bc"; because the caret is part of the string, characters after it shift
        /// right by its width. The caret is empty unless the box is active and selected, and
        /// inactive boxes draw in light gray instead of the text color.
        /// </summary>
        private void CaretDraw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            string str;
            string text;
            string str3 = "";
            if (this.mIsActive && this.mIsSelected)
            {
                str3 = '|'.ToString();
            }
            Color lightGray = Color.LightGray;
            if (this.mIsActive)
            {
                lightGray = this.mTextColor;
            }
            // Empty text draws only the caret, or nothing, at the text location.
            if (this.mText.Length < 1)
            {
                aSpriteBatch.DrawString(this.mFont, str3, this.mTextLoc, lightGray);
            }
            else
            {
                if (this.mCaretIdx == 0)
                {
                    str = "";
                    text = this.mText;
                }
                else if (this.mCaretIdx >= this.mText.Length)
                {
                    // An index at or past the end puts the caret after the last character.
                    str = this.mText;
                    text = "";
                }
                else
                {
                    str = this.mText.Substring(0, this.mCaretIdx);
                    text = this.mText.Substring(this.mCaretIdx, this.mText.Length - this.mCaretIdx);
                }
                aSpriteBatch.DrawString(this.mFont, str + str3 + text, this.mTextLoc, lightGray);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            // The source rectangle equals the destination, so each texture is sampled at the same
            // coordinates it is drawn to.
            aSpriteBatch.Draw(this.mBorderColor, this.mScreenArea, new Rectangle?(this.mScreenArea), Color.White);
            // Inset 2 pixels on every side, e.g. area (100, 50, 200, 30) gives (102, 52, 196, 26),
            // leaving a 2-pixel frame of the border texture.
            Rectangle destinationRectangle = new Rectangle(this.mScreenArea.X + 2, this.mScreenArea.Y + 2, this.mScreenArea.Width - 4, this.mScreenArea.Height - 4);
            aSpriteBatch.Draw(this.mInnerColor, destinationRectangle, new Rectangle?(destinationRectangle), Color.White);
            // Text is drawn last so it sits on top of both fills.
            this.CaretDraw(gameTime, aSpriteBatch);
        }

        /// <summary>
        /// Marks the box selected and stores the argument unchanged as the caret index;
        /// IndexOfMouse yields a value of that kind.
        /// </summary>
        public void HandleMouseClick(int aCurrentX)
        {
            this.mIsSelected = true;
            this.mCaretIdx = aCurrentX;
        }

        /// <summary>
        /// Does nothing unless the box is active and selected. Printable characters are inserted at
        /// the caret while the text is shorter than mMaxLen; otherwise only Back, Left, Right and
        /// Delete act, and other keys fall through the switch with no effect.
        /// </summary>
        public void HandlePressedKey(KeyboardState aKeyboardStateCurrent, Keys aKey)
        {
            if (this.mIsActive && this.mIsSelected)
            {
                char ch;
                if (Globals.IsPrintableChar(aKeyboardStateCurrent, aKey, out ch))
                {
                    if (this.mText.Length < this.mMaxLen)
                    {
                        this.InsertChar(ch);
                    }
                }
                else
                {
                    switch (aKey)
                    {
                        case Keys.Back:
                            if (this.mCaretIdx >= 1)
                            {
                                // Back removes the character before the caret and steps the caret
                                // left, e.g. "abc" with caret 2 becomes "ac" with caret 1.
                                this.mText = this.mText.Remove(this.mCaretIdx - 1, 1);
                                this.mCaretIdx--;
                                this.SetTextLoc();
                            }
                            break;

                        // Left and Right only move the caret; the text and rectangles are
                        // unchanged, so no layout pass is needed.
                        case Keys.Left:
                            if (this.mCaretIdx >= 1)
                            {
                                this.mCaretIdx--;
                            }
                            break;

                        case Keys.Right:
                            if (this.mCaretIdx < this.mText.Length)
                            {
                                this.mCaretIdx++;
                            }
                            break;

                        case Keys.Delete:
                            if (this.mCaretIdx < this.mText.Length)
                            {
                                // Delete removes the character after the caret and leaves the
                                // caret where it is.
                                this.mText = this.mText.Remove(this.mCaretIdx, 1);
                                this.SetTextLoc();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts at the caret and advances it by one, e.g. "ac" with caret 1 and 'b' gives "abc"
        /// with caret 2; an index at or past the end appends. It checks neither mMaxLen nor the
        /// active and selected flags, which HandlePressedKey checks before calling it.
        /// </summary>
        public void InsertChar(char aChar)
        {
            if (this.mCaretIdx == 0)
            {
                this.mText = aChar.ToString() + this.mText;
                this.mCaretIdx++;
            }
            else if (this.mCaretIdx >= this.mText.Length)
            {
                this.mText = this.mText + aChar.ToString();
                this.mCaretIdx++;
            }
            else
            {
                string str = this.mText.Substring(0, this.mCaretIdx);
                string str2 = this.mText.Substring(this.mCaretIdx, this.mText.Length - this.mCaretIdx);
                this.mText = str + aChar.ToString() + str2;
                this.mCaretIdx++;
            }
            this.SetTextLoc();
        }

        /// <summary>
        /// Maps an x coordinate to a caret index: left of the first character gives 0, inside
        /// character i gives i (caret before it), and right of every character gives Text.Length.
        /// With an 8-pixel 'a' at x 105 and 'b' at 113, x 115 returns 1. aY is unused, and an
        /// inactive or empty box returns 0.
        /// </summary>
        public int IndexOfMouse(int aX, int aY)
        {
            if ((this.mTextAreas != null) && this.mIsActive)
            {
                if (aX < this.mTextAreas[0].X)
                {
                    return 0;
                }
                for (int i = 0; i < this.mText.Length; i++)
                {
                    if ((aX >= this.mTextAreas[i].X) && (aX < (this.mTextAreas[i].X + this.mTextAreas[i].Width)))
                    {
                        return i;
                    }
                }
                return this.mText.Length;
            }
            return 0;
        }

        /// <summary>
        /// Inactive boxes never report a hit.
        /// </summary>
        public bool LocInBox(int aX, int aY)
        {
            return (this.mIsActive && this.mScreenArea.Contains(aX, aY));
        }

        /// <summary>
        /// Moves the top-left corner to the given point, truncating to whole pixels and keeping the
        /// size, then lays out the text again.
        /// </summary>
        public void Move(Vector2 aNewLoc)
        {
            Rectangle rectangle = new Rectangle((int) aNewLoc.X, (int) aNewLoc.Y, this.mScreenArea.Width, this.mScreenArea.Height);
            this.mScreenArea = rectangle;
            this.SetTextLoc();
        }

        /// <summary>
        /// Restores defaults: empty text, caret 0, active but not selected, a length cap of 20, and
        /// no textures or font. Draw and SetTextLoc need those set first.
        /// </summary>
        public void Reset()
        {
            this.mBorderColor = null;
            this.mInnerColor = null;
            this.mScreenArea = new Rectangle(10, 10, 10, 10);
            this.mTextLoc = new Vector2(10f, 10f);
            this.mText = "";
            this.mTextAreas = null;
            this.mTextColor = Color.Black;
            this.mFont = null;
            this.mCaretIdx = 0;
            this.mIsActive = true;
            this.mIsSelected = false;
            this.mMaxLen = 20;
        }

        public void Set(Texture2D aBorderColor, Texture2D aInnerColor, Rectangle aScreenArea, string aText, Color aTextColor, SpriteFont aFont, int aMaxLen)
        {
            // Reset runs first, so the caret and the active and selected flags return to their
            // defaults on every Set.
            this.Reset();
            this.mBorderColor = aBorderColor;
            this.mInnerColor = aInnerColor;
            this.mScreenArea = aScreenArea;
            this.mText = aText;
            this.mTextColor = aTextColor;
            this.mFont = aFont;
            this.mMaxLen = aMaxLen;
            // Must follow the font and area assignments, because layout measures with mFont inside
            // mScreenArea.
            this.SetTextLoc();
        }

        /// <summary>
        /// Changes whether the box is active, and moves the caret to the start in both cases.
        /// </summary>
        public void SetActive(bool aNewValue)
        {
            this.mIsActive = aNewValue;
            if (this.mIsActive)
            {
                this.mCaretIdx = 0;
            }
            else
            {
                this.mCaretIdx = 0;
            }
        }

        public void SetSelected(bool aNewValue)
        {
            this.mIsSelected = aNewValue;
        }

        public void SetText(string aValue)
        {
            this.mText = aValue;
            this.SetTextLoc();
            // New text always puts the caret at the start.
            this.mCaretIdx = 0;
        }

        /// <summary>
        /// Places the text 5 pixels from the left edge and centers it vertically, then rebuilds the
        /// per-character rectangles. For example, area Y 50, height 30 and a 20-pixel line give
        /// text Y = 50 + (30 - 20) / 2 = 55.
        /// </summary>
        private void SetTextLoc()
        {
            string text = this.mText;
            if (text.Length < 1)
            {
                // Empty text is measured as "A" so vertical centering still uses a real line
                // height.
                text = "A";
            }
            Vector2 vector = this.mFont.MeasureString(text);
            this.mTextLoc = new Vector2(this.mScreenArea.X + 5, this.mScreenArea.Y + ((this.mScreenArea.Height - vector.Y) / 2f));
            if (this.mText.Length < 1)
            {
                this.mTextAreas = null;
            }
            else
            {
                int x = (int) this.mTextLoc.X;
                this.mTextAreas = new Rectangle[this.mText.Length];
                // Each character is measured on its own and its width is added to the running x,
                // so rectangle i starts where rectangle i - 1 ends.
                for (int i = 0; i < this.mText.Length; i++)
                {
                    string str2 = this.mText[i].ToString();
                    Vector2 vector2 = this.mFont.MeasureString(str2);
                    this.mTextAreas[i].X = x;
                    this.mTextAreas[i].Width = (int) vector2.X;
                    this.mTextAreas[i].Y = (int) this.mTextLoc.Y;
                    this.mTextAreas[i].Height = (int) vector2.Y;
                    x += this.mTextAreas[i].Width;
                }
            }
        }

        /// <summary>
        /// The setter stores the value as given; CaretDraw treats any index at or past the end as
        /// the end.
        /// </summary>
        public int CaretIdx
        {
            get
            {
                return this.mCaretIdx;
            }
            set
            {
                this.mCaretIdx = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.mIsActive;
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.mIsSelected;
            }
        }

        public Texture2D BorderColor
        {
            get
            {
                return this.mBorderColor;
            }
            set
            {
                this.mBorderColor = value;
            }
        }

        public Texture2D InnerColor
        {
            get
            {
                return this.mInnerColor;
            }
            set
            {
                this.mInnerColor = value;
            }
        }

        /// <summary>
        /// Unlike Move, setting this does not lay out the text again, so mTextLoc and the character
        /// rectangles keep their old positions until the next SetTextLoc.
        /// </summary>
        public Rectangle ScreenArea
        {
            get
            {
                return this.mScreenArea;
            }
            set
            {
                this.mScreenArea = value;
            }
        }

        /// <summary>
        /// Overwritten by the next layout pass from Set, SetText, Move or an edit.
        /// </summary>
        public Vector2 TextLoc
        {
            get
            {
                return this.mTextLoc;
            }
            set
            {
                this.mTextLoc = value;
            }
        }

        public string Text
        {
            get
            {
                return this.mText;
            }
        }

        public Color TextColor
        {
            get
            {
                return this.mTextColor;
            }
            set
            {
                this.mTextColor = value;
            }
        }

        /// <summary>
        /// Changing the font does not remeasure the text or the rectangles.
        /// </summary>
        public SpriteFont Font
        {
            get
            {
                return this.mFont;
            }
            set
            {
                this.mFont = value;
            }
        }
    }
}
