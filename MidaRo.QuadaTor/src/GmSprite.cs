/*
 * Places a whole texture on screen around a centre point. MoveScreenArea sizes the screen
 * rectangle from the texture's own width and height, and the centre setter, Set and the copy
 * constructor all go through it. The texture has to be assigned before the centre for the
 * rectangle to be non-zero, and the ScreenArea setter writes the rectangle directly without
 * touching the centre. Draw stretches the texture into that rectangle, and ToXML/FromXML carry the
 * centre and rectangle but not the texture or the name.
 */
#region using
using System;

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
    public class GmSprite
    {
        #region attributes
        public static String CLASS_NAME = typeof(GmSprite).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();
        //----------------------------------------------------------------------------
        private Rectangle       mScreenArea;
        /// <summary>
        /// Float centre; ScreenArea is derived from it unless overwritten through the ScreenArea
        /// setter.
        /// </summary>
        private Vector2         mCenterVector2;
        private Texture2D       mTx;
        private String          mName;

        //----------------------------------------------------------------------------
        // Property Getter/Setters (proxies)
        //----------------------------------------------------------------------------
        public Vector2 CenterVector2
        {
            get { return mCenterVector2; }
            set { mCenterVector2 = value; MoveScreenArea(mCenterVector2); }
        }
        public Point CenterPoint
        {
            get { return new Point((int)mCenterVector2.X, (int)mCenterVector2.Y); }
        }
        public Rectangle ScreenArea
        {
            get { return mScreenArea; }
            // Bypasses MoveScreenArea, so the centre and rectangle can disagree until the centre
            // is set again.
            set { mScreenArea = value;  }
        }
        /// <summary>
        /// Left out of the XML, so a deserialized sprite has no texture.
        /// </summary>
        [XmlIgnore]
        public Texture2D Tx
        {
            get { return mTx; }
            set { mTx = value; }
        }

        //----------------------------------------------------------------------------
        // functions
        //----------------------------------------------------------------------------
        public GmSprite()
        {
            // Needed by XmlSerializer as well as by callers wanting an empty sprite.
            Reset();
        }

        public GmSprite(Vector2 aCenterPoint, Texture2D aTx, String aName)      
        {
            Set(aCenterPoint, aTx, aName);
        }
        public GmSprite(GmSprite aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mScreenArea = new Rectangle(0, 0, 0, 0);
            mCenterVector2 = Vector2.Zero;
            mTx = null;
            mName = "";
        }
        public void Set(Vector2 aCenterPoint, Texture2D aTx, String aName)
        {
            // The texture is stored first because MoveScreenArea sizes the rectangle from it.
            mTx = aTx;
            mCenterVector2 = aCenterPoint;
            MoveScreenArea(aCenterPoint);
            mName = aName;
        }

        private void MoveScreenArea(Vector2 aCenterPoint)
        {
            if (mTx != null)
            {
                // Example: a 64x48 texture centred at (200,100) gives (168,76,64,48); halves use
                // integer division and Convert.ToInt32 rounds to nearest, halves to even.
                mScreenArea = new Rectangle(Convert.ToInt32(aCenterPoint.X - mTx.Width / 2),
                                            Convert.ToInt32(aCenterPoint.Y - mTx.Height / 2),
                                            mTx.Width, mTx.Height);
            }
            else
            {
                mScreenArea = new Rectangle(0, 0, 0, 0);
            }
        }
        /// <summary>
        /// The texture reference is shared with the source sprite, and the area is recomputed
        /// rather than copied.
        /// </summary>
        public void Set(GmSprite from)
        {
            mName = from.mName;
            mCenterVector2 = from.mCenterVector2;
            mTx = from.mTx;
            MoveScreenArea(mCenterVector2);
        }
        public override String ToString()
        {
            String lTxString = "null";
            if (mTx != null)
            {
                lTxString = "<set>";
            }

            return "ScreenArea=" + mScreenArea + ", CenterPoint=" + mCenterVector2 + ", Tx=" + lTxString +
                ", Name='" + mName + "'";
        }
        /// <summary>
        /// Logit and LogitL write identical text at the given level.
        /// </summary>
        public void Logit(String indent, String hdr, LogLevel lvl)
        {
            String lTxString = "null";
            if (mTx != null)
            {
                lTxString = "<set>";
            }

            logger.Log(lvl, indent + hdr + " ScreenArea=" + mScreenArea + ", CenterPoint=" + mCenterVector2 + ", Tx=" + lTxString +
                ", Name='" + mName + "'");
        }
        public void LogitL(String indent, String hdr, LogLevel lvl)
        {
            String lTxString = "null";
            if (mTx != null)
            {
                lTxString = "<set>";
            }

            logger.Log(lvl, indent + hdr + " ScreenArea=" + mScreenArea + ", CenterPoint=" + mCenterVector2 + ", Tx=" + lTxString +
                ", Name='" + mName + "'");
        }

        public String ToXML()
        {
            try
            {
                // Only CenterVector2 and ScreenArea are public read/write, so mName never reaches
                // the XML.
                XmlSerializer xsSubmit = new XmlSerializer(typeof(GmSprite));
                var subReq = this;
                StringWriter sww = new StringWriter();
                xsSubmit.Serialize(sww, subReq);
                String xml = sww.ToString();
                return xml;
            }
            catch (Exception ex)
            {
                logger.Error("GmSprite.ToXML: Exception '" + ex + "'");
                throw new Exception("GmSprite_ToXML", ex);
            }
        }
        /// <summary>
        /// Returns a new sprite and leaves this one untouched; null or empty input returns null.
        /// </summary>
        public GmSprite FromXML(String xml)
        {
            GmSprite ldto = null;
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(GmSprite));
                    ldto = (GmSprite)ser.Deserialize(new StringReader(xml));
                }
                catch (Exception ex)
                {
                    logger.Error("GmSprite.FromXML: Got exception '" + ex + "'");
                    throw new Exception("GmSprite_FromXML", ex);
                }
            }
            return ldto;
        }

        public Vector2 GetUpperLeft()
        {
            return new Vector2(mScreenArea.X, mScreenArea.Y);
        }

        public bool Contains(int aX, int aY)
        {
            // Right and bottom edges are excluded, as in Rectangle.Contains.
            return mScreenArea.Contains(aX, aY);
        }

        public void Draw(SpriteBatch aSpriteBatch)
        {
            // Stretches the whole texture into ScreenArea, which matches the texture size unless
            // ScreenArea was set directly.
            aSpriteBatch.Draw(mTx, mScreenArea, Color.White);
        }
        #endregion functions
    }
}
