/*
 * Holds one on-screen sprite whose image is a single frame of a sprite-sheet texture. The
 * SpriteSheetList supplies frame rectangles and a current index, and the sprite keeps a float
 * centre plus a screen rectangle sized to the current frame. Changes of centre or frame made
 * through CenterVector2, UpLeftPoint, MoveSprite, ChangeSheetIdx and both Set methods go through
 * MoveScreenArea, which recomputes that rectangle; the CurIdx setter and IncrIdx change the frame
 * without it. The texture has to be assigned before positioning, because with no texture the
 * rectangle collapses to zero. The Draw variants take a frame's source rectangle and draw it into
 * the screen rectangle, optionally faded, clipped, scaled or rotated, and ToXML/FromXML carry the
 * public settable properties except the texture.
 */
#region using
using System;
using System.Collections.Generic;

using MidaRo;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Security.Cryptography;
using NLog;
using System.Xml.Serialization;
using System.IO;
#endregion

namespace MidaRo.QuadaTor
{
    [Serializable]
    public class GmMultiSprite
    {
        #region attributes
        /// <summary>
        /// Used as the prefix of this class's log messages.
        /// </summary>
        public static String CLASS_NAME = typeof(GmMultiSprite).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();
        //----------------------------------------------------------------------------
        private Rectangle       mScreenArea;
        /// <summary>
        /// Float centre of the sprite; mScreenArea is derived from it and the current frame size,
        /// never the reverse.
        /// </summary>
        protected Vector2       mCenterVector2;
        protected Texture2D     mTx;
        /// <summary>
        /// Frame list with its own current index; when null, CurIdx reads -1 and drawing falls back
        /// to a 10x10 source area.
        /// </summary>
        protected SpriteSheetList mSheet;
        protected String        mName;


        //----------------------------------------------------------------------------
        // Property Getter/Setters (proxies)
        //----------------------------------------------------------------------------
        public int Width { get { return mScreenArea.Width; } }
        /// <summary>
        /// Width and Height report the last computed screen rectangle, so both are 0 while no
        /// texture is set.
        /// </summary>
        public int Height { get { return mScreenArea.Height; } }

        /// <summary>
        /// XmlSerializer cannot handle Texture2D, so it is left out of the XML; after
        /// deserialization the texture is null and the screen rectangle stays zero until Tx is
        /// assigned and the sprite is moved again.
        /// </summary>
        [XmlIgnore]
        public Texture2D Tx 
        {
            get { return mTx; }
            // Assigning a texture does not resize ScreenArea; move the sprite or change frame
            // afterwards to size it.
            set { mTx = value; }
        }
        public SpriteSheetList Sheet 
        {
            get { return mSheet; }
            // Replaces the frame list without recomputing ScreenArea.
            set { mSheet = value; }
        }

        public Vector2 CenterVector2
        {
            get { return mCenterVector2; }
            // Each assignment re-derives ScreenArea from the new centre and the current frame.
            set { mCenterVector2 = value; MoveScreenArea(mCenterVector2); }
        }
        public Point CenterPoint
        {
            // Casts truncate toward zero, so a centre of (12.7, -3.9) gives (12, -3).
            get { return new Point((int)mCenterVector2.X, (int)mCenterVector2.Y); }
        }

        public int CurIdx
        {
            get
            {
                // -1 marks that no sheet is loaded.
                if (mSheet == null)
                    return -1;
                return mSheet.CurIdx;
            }
            set
            {
                // Out-of-range or sheet-less assignments are ignored silently, and ScreenArea is
                // not resized; ChangeSheetIdx resizes and logs instead.
                if (mSheet != null && (value >= 0 && value < mSheet.GetCount()))
                    mSheet.CurIdx = value;
            }
        }
        // Points are upper-left of the sprite
        public Vector2 UpLeftPoint
        {
            get
            {
                return GetUpperLeft();
            }
            set
            {
                // We set largest "lower right" so that the rounded "upper left" is same value, assuming height/width > 0
                CenterVector2 = new Vector2((int)(value.X + mScreenArea.Width / 2), (int)(value.Y + mScreenArea.Height / 2));
            }
        }

        public Rectangle ScreenArea
        {
            get { return mScreenArea; }
        }

        //----------------------------------------------------------------------------
        // functions
        //----------------------------------------------------------------------------
        public GmMultiSprite()
        {
            // Leaves a sprite with no texture, sheet or size; XmlSerializer also uses this
            // constructor.
            Reset();
        }

        public GmMultiSprite(Vector2 aRefPoint, bool aIsCenter, Texture2D aTx, String aSheetName)
        {
            SpriteSheetList lSheet = new SpriteSheetList(aSheetName);
            // ReadFile loads the frame list from aSheetName; a false result aborts construction
            // with an exception naming the file.
            if (!lSheet.ReadFile(aSheetName))
            {
                throw new Exception("Failed to read file '" + aSheetName + "'");
            }
            GmMultiSpriteCommon(aRefPoint, aIsCenter, aTx, lSheet);
        }
        /// <summary>
        /// Reads the sheet exactly as the constructor above; the stored name is then taken from the
        /// sheet's FileName in Set.
        /// </summary>
        public GmMultiSprite(Vector2 aRefPoint, bool aIsCenter, Texture2D aTx, String aName, String aSheetName)
        {
            SpriteSheetList lSheet = new SpriteSheetList(aSheetName);
            if (!lSheet.ReadFile(aSheetName))
            {
                throw new Exception("Failed to read file '" + aSheetName + "'");
            }
            GmMultiSpriteCommon(aRefPoint, aIsCenter, aTx, lSheet);
        }
        public GmMultiSprite(Vector2 aRefPoint, bool aIsCenter, Texture2D aTx, SpriteSheetList aList)      
        {
            GmMultiSpriteCommon(aRefPoint, aIsCenter, aTx, aList);
        }
        /// <summary>
        /// Shared by the constructors that take a sheet: clears state, selects frame 0 and
        /// positions the sprite either by centre or by upper-left.
        /// </summary>
        public void GmMultiSpriteCommon(Vector2 aRefPoint, bool aIsCenter, Texture2D aTx, SpriteSheetList aList)
        {
            try
            {
                Reset();
                mSheet = aList;
                // A null aList fails here; the exception is logged and rethrown as a new Exception
                // carrying only the message, with mSheet left null.
                mName = mSheet.FileName;
            }
            catch (Exception ex)
            {
                logger.Error(CLASS_NAME + ".GmMultiSpriteCommon: Got ex: " + ex);
                mSheet = null;
                throw new Exception(ex.Message);
            }

            // Frame 0 is selected on the passed list, and frame 0's size is what the upper-left
            // branch uses to find the centre.
            mSheet.CurIdx = 0;
            if (aIsCenter)
            {
                Set(aRefPoint, aTx, mSheet);
            }
            else 
            {
                Rectangle lRect = mSheet.GetItem(0).Rect;
                // Converts an upper-left reference to a centre: reference (10,20) with a 33x20
                // frame 0 gives centre (26,30).
                Vector2 lPt = new Vector2((int)(aRefPoint.X + lRect.Width / 2), (int)(aRefPoint.Y + lRect.Height / 2));

                Set(lPt, aTx, mSheet);
            }
        }
        public GmMultiSprite(GmMultiSprite aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// Virtual so subclasses can clear their own state as well; the default constructor calls
        /// it.
        /// </summary>
        public virtual void Reset()
        {
            mScreenArea = new Rectangle(0, 0, 0, 0);
            mCenterVector2 = Vector2.Zero;
            mTx = null;
            mName = "";
            mSheet = null;
        }
        public virtual void Set(Vector2 aCenterPoint, Texture2D aTx, SpriteSheetList aSheet)
        {
            mTx = aTx;
            mCenterVector2 = aCenterPoint;
            // mSheet becomes a new object built from aSheet, not aSheet itself.
            mSheet = new SpriteSheetList(aSheet);
            // Runs after mTx and mSheet are assigned because it sizes the rectangle from both.
            MoveScreenArea(aCenterPoint);
            if (mSheet != null)
            {
                mName = mSheet.FileName;
            }
            else
            {
                mName = "";
            }
        }
        /// <summary>
        /// Same effect as assigning CenterVector2.
        /// </summary>
        public void MoveSprite(Vector2 aCenterPoint)
        {
            mCenterVector2 = aCenterPoint;
            MoveScreenArea(aCenterPoint);
        }

        public void ChangeSheetIdx(int aNewIdx)
        {
            // Needs a loaded sheet; an out-of-range index is logged as a warning and leaves frame
            // and area unchanged.
            if (aNewIdx < 0 || aNewIdx >= mSheet.GetCount())
            {
                logger.Warn(CLASS_NAME + ".ChangeSheetIndex: new idx " + aNewIdx + " out of range (Cnt=" + mSheet.GetCount() + ")");
                return;
            }
            mSheet.CurIdx = aNewIdx;
            // Frames can differ in size, so the area is re-centred on the unchanged centre for the
            // new frame.
            MoveScreenArea(mCenterVector2);
        }

        /// <summary>
        /// Centres a rectangle of the current frame's size on aCenterPoint; with no texture the
        /// area is empty, so nothing is hit-tested or sized.
        /// </summary>
        private void MoveScreenArea(Vector2 aCenterPoint)
        {
            if (mTx != null)
            {
                int wid, hgt;
                if (mSheet != null)
                {
                    int lCurIdx = mSheet.CurIdx;
                    if (lCurIdx >= 0 && lCurIdx < mSheet.GetCount())
                    {
                        wid = mSheet.GetItem(lCurIdx).Rect.Width;
                        hgt = mSheet.GetItem(lCurIdx).Rect.Height;
                    }
                    else
                    {
                        // 5x5 placeholder when the sheet's index is out of range.
                        wid = 5;
                        hgt = 5;
                    }
                }
                else
                {
                    // 1x1 placeholder when there is no sheet at all.
                    wid = 1;
                    hgt = 1;
                }
                // Half sizes use integer division and Convert.ToInt32 rounds to nearest with
                // halves to even: centre (100,50) with a 33x20 frame gives (84,40,33,20), and a
                // centre X of 100.5 gives 84.5, which rounds to 84.
                mScreenArea = new Rectangle( Convert.ToInt32(aCenterPoint.X - (wid)/2), 
                                             Convert.ToInt32(aCenterPoint.Y - (hgt)/2), 
                                             wid, hgt);
            }
            else
            {
                mScreenArea = new Rectangle(0, 0, 0, 0);
            }
        }
        /// <summary>
        /// Copies name, centre and texture reference from another sprite and builds a new
        /// SpriteSheetList object from its sheet, then re-derives the area.
        /// </summary>
        public virtual void Set(GmMultiSprite from)
        {
            mName = from.mName;
            mCenterVector2 = from.mCenterVector2;
            mTx = from.mTx;
            mSheet = new SpriteSheetList(from.mSheet);
            MoveScreenArea(mCenterVector2);
        }

        public virtual String ShortString()
        {
            // Reports "(null)" when either the texture or the sheet is missing, even if the other
            // is set.
            if (mTx == null || mSheet == null)
            {
                return "(null)";
            }
            return mSheet.FileName + "(CurIdx " + mSheet.CurIdx + "), ScrArea=" + ScreenArea;
        }
        public override String ToString()
        {
            // The texture is shown only as set or null, and the sheet by its frame count.
            String lTxString = "null";
            if (mTx != null)
            {
                lTxString = "<set>";
            }
            String lSheetString = "null";
            if (mSheet != null)
            {
                lSheetString = "(" + mSheet.GetCount() + ")";
            }

            return "ScreenArea=" + mScreenArea + ", CenterPoint=" + mCenterVector2 + ", Tx=" + lTxString + ", Sheet=" + lSheetString +
                ", Name='" + mName + "', CurIdx=" + CurIdx;
        }

        public virtual void LogitOld(String indent, String hdr, LogLevel lvl)
        {
            String lTxString = "null";
            if (mTx != null)
            {
                lTxString = "<set>";
            }
            String lSheetString = "null";
            if (mSheet != null)
            {
                lSheetString = "(" + mSheet.GetCount() + ")";
            }

            // Always logs at Info; lvl goes into the call as a message argument, not as the log
            // level.
            logger.Info(indent + hdr + " ScreenArea=" + mScreenArea + ", CenterPoint=" + mCenterVector2 + ", Tx=" + lTxString + 
                ", Sheet=" + lSheetString + "(idx "+CurIdx+"), Name='" + mName + "'", lvl);
        }
        /// <summary>
        /// Logit and LogitL write the same text at the given level; only the argument order
        /// differs.
        /// </summary>
        public virtual void Logit(LogLevel aLevel, String indent, String hdr)
        {
            String lTxString = "null";
            if (mTx != null)
            {
                lTxString = "<set>";
            }
            String lSheetString = "null";
            if (mSheet != null)
            {
                lSheetString = "(" + mSheet.GetCount() + ")";
            }

            logger.Log(aLevel, indent + hdr + " ScreenArea=" + mScreenArea + ", CenterPoint=" + mCenterVector2 + ", Tx=" + lTxString +
                ", Sheet=" + lSheetString + "(idx " + CurIdx + "), Name='" + mName + "'");
        }
        public virtual void LogitL(String indent, String hdr, LogLevel lvl)
        {
            String lTxString = "null";
            if (mTx != null)
            {
                lTxString = "<set>";
            }
            String lSheetString = "null";
            if (mSheet != null)
            {
                lSheetString = "(" + mSheet.GetCount() + ")";
            }

            logger.Log(lvl, indent + hdr + " ScreenArea=" + mScreenArea + ", CenterPoint=" + mCenterVector2 + ", Tx=" + lTxString +
                ", Sheet=" + lSheetString + "(idx " + CurIdx + "), Name='" + mName + "'");
        }


        public String ToXML()
        {
            try
            {
                // Writes the public read/write properties (Sheet, CenterVector2, CurIdx,
                // UpLeftPoint); the read-only ones and Tx are skipped. A plain StringWriter makes
                // the declaration say utf-16.
                XmlSerializer xsSubmit = new XmlSerializer(typeof(GmMultiSprite));
                var subReq = this;
                StringWriter sww = new StringWriter();
                xsSubmit.Serialize(sww, subReq);
                String xml = sww.ToString();
                return xml;
            }
            catch (Exception ex)
            {
                logger.Error("GmMultiSprite.ToXML: Exception '" + ex + "'");
                // The serializer's exception is logged and kept as the inner exception.
                throw new Exception("GmMultiSprite_ToXML", ex);
            }
        }

        /// <summary>
        /// Returns a new sprite and leaves this instance untouched; null or empty input returns
        /// null instead of throwing.
        /// </summary>
        public GmMultiSprite FromXML(String xml)
        {
            GmMultiSprite ldto = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(GmMultiSprite));
                    ldto = (GmMultiSprite)ser.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("GmMultiSprite.FromXML: Got exception '" + ex + "'");
                    throw new Exception("GmMultiSprite_FromXML", ex);
                }
            }
            return ldto;
        }

        public void ChangeColors(List<Color> aFromColor, List<Color> aToColor)
        {
            // Needs a texture, since its Bounds set the copied area; mTx is replaced by what
            // CopyTexture2D returns for the colour mapping.
            mTx = MyGraphics.CopyTexture2D(mTx, mTx.Bounds, aFromColor, aToColor);
        }

        public void IncrIdx()
        {
            if (mSheet == null)
                return;

            // Advances the sheet's index without resizing ScreenArea.
            mSheet.IncrIdx();
        }

        public Vector2 GetUpperLeft()
        {
            return new Vector2(mScreenArea.X, mScreenArea.Y);
        }

        public bool Contains(int aX, int aY)
        {
            // Rectangle.Contains includes the left and top edges but not the right and bottom: for
            // (84,40,33,20), x 84 to 116 hit and 117 misses.
            return mScreenArea.Contains(aX, aY);
        }

        public virtual void Draw(SpriteBatch aSpriteBatch)
        {
            // With no sheet CurIdx is -1, which selects the 10x10 fallback source.
            Draw(aSpriteBatch, CurIdx);
        }

        public virtual void DrawTransparent(SpriteBatch aSpriteBatch, int aOpaqueness)
        {
            Draw(aSpriteBatch, CurIdx, aOpaqueness);
        }

        /// <summary>
        /// Draws only the part of the sprite inside aClipRegion by trimming the destination and
        /// source rectangles by the same amounts, which keeps the frame drawn at 1:1 when
        /// ScreenArea matches the frame's size.
        /// </summary>
        public virtual void DrawClipped(SpriteBatch aSpriteBatch, Rectangle aClipRegion, int aIdx)
        {
            Rectangle lSrcRect;
            if (mSheet != null && aIdx >= 0 && aIdx < mSheet.GetCount())
            {
                lSrcRect = mSheet.GetItem(aIdx).Rect;
            }
            else 
            {
                // Fallback source taken from the texture's top-left corner when the index is
                // invalid.
                lSrcRect = new Rectangle(0, 0, 10, 10);
            }

            //// ScreenArea - Clipping Region
            Rectangle lDestRect = new Rectangle(mScreenArea.X, mScreenArea.Y, mScreenArea.Width, mScreenArea.Height);

            // Determine out of Left bound

            if (lDestRect.X < aClipRegion.X)
            {
                // Example: destination X 90 with width 30 against a clip starting at X 100 moves
                // both rectangles right by 10, leaving destination X 100, width 20 and source X
                // +10, width 20.
                int lDiff = aClipRegion.X - lDestRect.X;

                lDestRect.X += lDiff;
                lDestRect.Width -= lDiff;
                lSrcRect.X += lDiff;
                lSrcRect.Width -= lDiff;
            }

            // Determine out of Right bound

            if ((lDestRect.X + lDestRect.Width) > (aClipRegion.X + aClipRegion.Width))
            {
                // Only width shrinks here, since the left edge is already inside; the same pattern
                // repeats for top and bottom.
                int lDiff = (lDestRect.X + lDestRect.Width) - (aClipRegion.X + aClipRegion.Width);

                lDestRect.Width -= lDiff;
                lSrcRect.Width -= lDiff;
            }

            // Determine out of Top bound

            if (lDestRect.Y < aClipRegion.Y)
            {
                int lDiff = aClipRegion.Y - lDestRect.Y;

                lDestRect.Y += lDiff;
                lDestRect.Height -= lDiff;
                lSrcRect.Y += lDiff;
                lSrcRect.Height -= lDiff;
            }

            // Determine out of Bottom bound

            if ((lDestRect.Y + lDestRect.Height) > (aClipRegion.Y + aClipRegion.Height))
            {
                int lDiff = lDestRect.Y + lDestRect.Height - (aClipRegion.Y + aClipRegion.Height);

                lDestRect.Height -= lDiff;
                lSrcRect.Height -= lDiff;
            }

            // After trimming, a destination still starting left of or beyond the clip lies wholly
            // outside it and is not drawn.
            if (lDestRect.X < aClipRegion.X || lDestRect.X >= aClipRegion.X + aClipRegion.Width)
                return;
            if (lDestRect.Y < aClipRegion.Y || lDestRect.Y >= aClipRegion.Y + aClipRegion.Height)
                return;

            // Negative sizes mean the sprite was trimmed past its own extent, so nothing is drawn.
            if (lSrcRect.Width < 0 || lSrcRect.Height < 0 || lDestRect.Width < 0 || lDestRect.Height < 0)
                return;

            aSpriteBatch.Draw(mTx, lDestRect, lSrcRect, Color.White);
        }

        public virtual void Draw(SpriteBatch aSpriteBatch, int aIdx)
        {
            Draw(aSpriteBatch, aIdx, 100);
        }

        /// <summary>
        /// aOpaqueness is a percentage; 100 or more draws fully opaque.
        /// </summary>
        public virtual void Draw(SpriteBatch aSpriteBatch, int aIdx, int aOpaqueness)
        {
            Rectangle lSrcRect;
            if (mSheet != null && aIdx >= 0 && aIdx < mSheet.GetCount())
            {
                lSrcRect = mSheet.GetItem(aIdx).Rect;
            }
            else
            {
                lSrcRect = new Rectangle(0, 0, 10, 10);
            }
            Color lColor = Color.White;
            if (aOpaqueness < 100)
            {
                // XNA colours are premultiplied, so scaling White fades the whole sprite: 40 gives
                // White * 0.4.
                lColor = lColor * ((float)aOpaqueness / 100);
            }

            // The frame is stretched into ScreenArea, which is sized from CurIdx; an aIdx of a
            // different size is scaled to fit.
            aSpriteBatch.Draw(mTx, mScreenArea, lSrcRect, lColor);
        }

        public void RotateStretchDraw(SpriteBatch aSpriteBatch, float aRotation, int aScale)
        {
            RotateStretchDraw(aSpriteBatch, CurIdx, aRotation, aScale);
        }
        /// <summary>
        /// aScale is an integer factor, so 2 doubles the size; the origin is the centre of the source frame.
        /// </summary>
        public void RotateStretchDraw(SpriteBatch aSpriteBatch, int aIdx, float aRotation, int aScale)
        {
            Rectangle lSrcRect;
            if (mSheet != null && aIdx >= 0 && aIdx < mSheet.GetCount())
            {
                lSrcRect = mSheet.GetItem(aIdx).Rect;
            }
            else
            {
                lSrcRect = new Rectangle(0, 0, 10, 10);
            }

            // The destination grows from ScreenArea's upper-left by the integer factor, and the
            // centre-of-frame origin is placed at that corner, so the sprite rotates about a point
            // on its upper-left.
            aSpriteBatch.Draw(mTx, new Rectangle(mScreenArea.X, mScreenArea.Y, mScreenArea.Width * aScale, mScreenArea.Height * aScale), 
                                        lSrcRect, Color.White, aRotation,
                                        new Vector2(lSrcRect.Width / 2, lSrcRect.Height / 2),
                                        SpriteEffects.None, 0);
        }

        #endregion functions
    }
}
