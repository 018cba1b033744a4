/*
 * A clickable sprite button that sits on a surface as a SurfaceItem. It owns a GmMultiSprite built
 * from a texture and a sprite sheet, and it keeps its location, the sprite's position and the base
 * screen area in step. It draws frame 1 when highlighted and frame 0 otherwise, and hover code
 * flips that flag through NewMouseLoc and ClearExisting. The button can be copied, logged and
 * round-tripped through XML strings or files, where reading builds a fresh instance and copies it
 * into this one.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NLog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.BribeVan
{
    [Serializable()]
    public class MyImageButton : SurfaceItem
    {
        /// <summary>
        /// Holds the texture and sheet frames; Width, Height, Draw and MoveTo dereference it, so
        /// one of the sprite-building Set overloads has to run before them.
        /// </summary>
        private MidaRo.QuadaTor.GmMultiSprite mImSprite;
        private Vector2 mLoc;
        private string mSheetName;
        private bool mIsHighlighted;

        public int Width { get { return mImSprite.Width; } }
        public int Height { get { return mImSprite.Height; } }
        public MidaRo.QuadaTor.GmMultiSprite ImSprite { get { return mImSprite; } set { mImSprite = value; } }
        public Vector2 Loc { get { return mLoc; } set { mLoc = value; } }
        public bool IsHighlighted { get { return mIsHighlighted; } set { mIsHighlighted = value; } }
        public string SheetName { get { return mSheetName; } set { mSheetName = value; } }

        /// <summary>
        /// XmlSerializer needs this parameterless form; it leaves the sprite null and the location
        /// at (10, 10).
        /// </summary>
        public MyImageButton() { Reset(); }
        public MyImageButton(Vector2 aLoc, Texture2D aImage, string aSheetName)
        {
            Set("deftName", aLoc, aImage, aSheetName);
        }
        public MyImageButton(string aName, Vector2 aLoc, Texture2D aImage, string aSheetName)
        {
            Set(aName, aLoc, aImage, aSheetName);
        }
        public MyImageButton(Vector2 aLoc, Texture2D aImage, MidaRo.QuadaTor.SpriteSheetList aList)
        {
            Set("deftName", aLoc, aImage, aList);
        }
        public MyImageButton(string aName, Vector2 aLoc, Texture2D aImage, MidaRo.QuadaTor.SpriteSheetList aList)
        {
            Set(aName, aLoc, aImage, aList);
        }
        public MyImageButton(MyImageButton aButton)
        {
            Set(aButton);
        }
        /// <summary>
        /// Clears the base name and area through the base Set(name, area) and drops the sprite, so
        /// GetRect returns Rectangle.Empty until a Set overload builds one.
        /// </summary>
        public void Reset()
        {
            Set("", Rectangle.Empty);
            mSheetName = "";
            mImSprite = null;
            mIsHighlighted = false;
            mLoc = new Vector2(10, 10);
        }
        /// <summary>
        /// Reset runs first, so the highlight flag is always cleared; the sheet name gets the
        /// "XML/" folder prefix only when passed to the sprite, and SheetName keeps the bare name.
        /// </summary>
        public void Set(string aName, Vector2 aLoc, Texture2D aImage, string aSheetName)
        {
            Reset();
            mLoc = aLoc;
            mSheetName = aSheetName;
            mImSprite = new MidaRo.QuadaTor.GmMultiSprite(mLoc, false, aImage, "XML/" + aSheetName);
            // The base area is taken from the sprite after it is built, so the area LocInButton
            // tests matches the image size placed at aLoc.
            Set(aName, mImSprite.ScreenArea);
        }
        public void Set(string aName, Vector2 aLoc, Texture2D aImage, MidaRo.QuadaTor.SpriteSheetList aList)
        {
            Reset();
            mLoc = aLoc;
            // With a prebuilt sheet list, SheetName records the list's FileName instead of a
            // caller-supplied name.
            mSheetName = aList.FileName;
            mImSprite = new MidaRo.QuadaTor.GmMultiSprite(mLoc, false, aImage, aList);
            Set(aName, mImSprite.ScreenArea);
        }
        /// <summary>
        /// Unlike the other overloads this one skips Reset, because it overwrites each of this
        /// class's fields from the source. The sprite is rebuilt with the GmMultiSprite copy
        /// constructor, so the two buttons hold separate sprite objects. A null source throws here.
        /// </summary>
        public void Set(MyImageButton from)
        {
            mSheetName = from.mSheetName;
            mLoc = from.mLoc;
            mImSprite = new MidaRo.QuadaTor.GmMultiSprite(from.mImSprite);
            Set(from.mName, mImSprite.ScreenArea);
            mIsHighlighted = from.mIsHighlighted;
        }
        public override string ToString()
        {
            string imstr = "(null)";
            string txstr = "Tx null";
            string sheetstr = "Sheet null";
            if (mImSprite != null)
            {
                if (mImSprite.Tx != null) txstr = "Tx set";
                if (mImSprite.Sheet != null) sheetstr = "Sheet cnt=" + mImSprite.Sheet.GetCount();
                imstr = mImSprite.ScreenArea.ToString() + "," + txstr + "," + sheetstr;
            }
            return "MyImageButton: ImSprite=[" + imstr + "], IsHighlighted=" + mIsHighlighted.ToString() +
                ", Name='" + mName + "'";
        }
        /// <summary>
        /// Writes three log lines that include the sprite's own ToString; LogitL writes one line
        /// and leaves out the highlight and sheet name.
        /// </summary>
        public void Logit(string indent, string hdr, LogLevel lvl)
        {
            string imstr = "(null)";
            if (mImSprite != null) imstr = mImSprite.ToString();
            logger.Log(lvl, indent + hdr + " MyImageButton: Loc=" + mLoc + ", Name='" + mName + "', IsHigh=" + mIsHighlighted.ToString() +
                ", SheetName='" + mSheetName + "'");
            logger.Log(lvl, indent + "  ImSprite=[" + imstr + "]");
            logger.Log(lvl, indent + "End of MyImageButton");
        }
        public void LogitL(string indent, string hdr, LogLevel lvl)
        {
            string imstr = "(null)";
            if (mImSprite != null) imstr = mImSprite.ToString();
            logger.Log(lvl, indent + hdr + " MyImageButton: Loc=" + mLoc + ", ImSprite=" + imstr + ", Name='" + mName + "'");
        }

        public static String CLASS_NAME = typeof(MyImageButton).Name;

        /// <summary>
        /// XmlSerializer writes the public read/write properties into an indented stream. The UTF-8
        /// encoding has no byte-order mark, so the decoded string starts with the XML declaration.
        /// Any failure is logged and rethrown wrapped.
        /// </summary>
        public string ToXML()
        {
            try
            {
                MemoryStream tMS = new MemoryStream();

                XmlSerializer xmls = new XmlSerializer(typeof(MyImageButton));
                XmlTextWriter xtw = new XmlTextWriter(tMS, new UTF8Encoding(false));
                xtw.Formatting = System.Xml.Formatting.Indented;
                xtw.Indentation = 2;

                xmls.Serialize(xtw, this);

                return UTF8ByteArrayToString(((MemoryStream)xtw.BaseStream).ToArray());
            }
            catch (Exception exc)
            {
                logger.Error("MyImageButton.ToXML: Exception '" + exc + "'");
                throw new System.Exception("MyImageButton_ToXML", exc);
            }
        }

        private static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Leaves this instance untouched and returns a new deserialized button, or null when xml
        /// is null or empty.
        /// </summary>
        public MyImageButton FromXML(string xml)
        {
            MyImageButton rv = null;
            if (xml != null && xml.Length > 0)
                try
                {
                    XmlSerializer xmls = new XmlSerializer(typeof(MyImageButton));
                    rv = (MyImageButton)xmls.Deserialize(new StringReader(xml));
                }
                catch (Exception exc)
                {
                    logger.Error("MyImageButton.FromXML: Got exception '" + exc + "'");
                    throw new System.Exception("MyImageButton_FromXML", exc);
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
        /// Reads the whole file, deserializes it into a temporary button and copies that into this
        /// one with Set(from). An empty file makes FromXML return null, Set then throws, and the
        /// catch turns that into false.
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

        public bool LocInButton(int aX, int aY)
        {
            return CoordinatesWithinArea(aX, aY);
        }
        /// <summary>
        /// Both coordinates are ignored; the call only drops the highlight so the next Draw shows
        /// frame 0.
        /// </summary>
        public void ClearExisting(int aCurrentX, int aCurrentY)
        {
            mIsHighlighted = false;
        }
        public void NewMouseLoc(int aCurrentX)
        {
            mIsHighlighted = true;
        }
        public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
        {
            if (mIsHighlighted)
                mImSprite.Draw(aSpriteBatch, 1);
            else
                mImSprite.Draw(aSpriteBatch, 0);
        }
        /// <summary>
        /// Returns Rectangle.Empty while no sprite exists, otherwise the stored base area rather
        /// than asking the sprite.
        /// </summary>
        public Rectangle GetRect()
        {
            if (mImSprite == null) return Rectangle.Empty;
            return mScreenArea;
        }
        /// <summary>
        /// All three positions move together: Loc for the serialized property and logs, the
        /// sprite's UpLeftPoint for drawing, and mScreenArea so LocInButton follows the move.
        /// </summary>
        public void MoveTo(int aX, int aY)
        {
            mLoc = new Vector2(aX, aY);
            mImSprite.UpLeftPoint = new Vector2(aX, aY);
            mScreenArea = mImSprite.ScreenArea;
        }
        public override string GetDerivedType()
        {
            return CLASS_NAME;
        }
    }
}
