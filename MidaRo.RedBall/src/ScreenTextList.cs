/*
 * Holds ScreenTextItem, a piece of text with its font, position, color and description that can
 * draw itself through a SpriteBatch, and ScreenTextList, an ordered list of those items. The list
 * supports foreach through ScreenTextEnum, lookup by description, deep copying, logging, and XML
 * round trips to a string or a file. ReadFile reads the text, parses it with FromXML into a new
 * list, and then copies that list into this one with Set. The font is not written to XML, so items
 * read back from XML have a null font until one is assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;		// List
using System.Linq;
using System.Text;
using System.Xml;									// XmlTextWriter
using System.Xml.Serialization;						// Serializer
using Microsoft.Xna.Framework;						// Vector2, Color
using Microsoft.Xna.Framework.Graphics;
using System.IO;					// SReader
using NLog;

namespace MidaRo.RedBall
{
	[Serializable]
	public class ScreenTextItem
	{
		public static string CLASS_NAME = typeof(ScreenTextItem).ToString();
		private static Logger logger = LogManager.GetCurrentClassLogger();

		private SpriteFont mFont;
		private string mText;
		private Vector2 mTextLoc;
		private Color mTextColor;
		private string mDescription;
		/// <summary>
		/// SpriteFont is left out of the XML. A deserialized item keeps the null font set by Reset,
		/// so assign a font before calling Draw or the no-argument GetTextWidth.
		/// </summary>
		[XmlIgnore]
		public SpriteFont Font
		{
			get { return mFont; }
			set { mFont = value; }
		}
		public string Text
		{
			get { return mText; }
			set { mText = value; }
		}
		public Vector2 TextLoc
		{
			get { return mTextLoc; }
			set { mTextLoc = value; }
		}
		public Color ColorValue
		{
			get { return mTextColor; }
			set { mTextColor = value; }
		}
		public string Description
		{
			get { return mDescription; }
			set { mDescription = value; }
		}

		#region Constructors

		public ScreenTextItem()
		{
			this.Reset();
		}

		/// <summary>
		/// An exception from Set is only logged and not rethrown, so the object is still created.
		/// </summary>
		public ScreenTextItem(SpriteFont aFont, string aText, Vector2 aTextLoc, Color aTextColor, string aDescription)
		{
			try
			{
				this.Set(aFont, aText, aTextLoc, aTextColor, aDescription);
			}
			catch (System.Exception ex)
			{
				logger.Error("ScreenTextItem: got ex: " + ex);
			}
		}

		public ScreenTextItem(ScreenTextItem aItem)
		{
			Set(aItem);
		}

		#endregion Constructors

		public void Reset()
		{
			mText = "";
			mFont = null;
			mTextLoc = Vector2.Zero;
			mTextColor = Color.Black;
			mDescription = "";
		}

		public void Set(SpriteFont aFont, string aText, Vector2 aTextLoc, Color aTextColor, string aDescription)
		{
			mFont = aFont;
			mText = aText;
			mTextLoc = aTextLoc;
			mTextColor = aTextColor;
			mDescription = aDescription;
		}

		/// <summary>
		/// Copies the fields one by one. The SpriteFont reference is shared with the source and not
		/// cloned. A null from throws NullReferenceException.
		/// </summary>
		public void Set(ScreenTextItem from)
		{
			mFont = from.mFont;
			mText = from.mText;
			mTextLoc = from.mTextLoc;
			mTextColor = from.mTextColor;
			mDescription = from.mDescription;
		}

		/// <summary>
		/// The font is shown by its line spacing. For example, a font with LineSpacing 20 gives
		/// "Font=20pixels", and a null font gives "Font=(null)".
		/// </summary>
		public override string ToString()
		{
			string fontStr = "(null)";
			if (mFont != null)
			{
				fontStr = "" + mFont.LineSpacing + "pixels";
			}
			return (
				"Font=" + fontStr +
				", Text='" + mText + "'" +
				", TextLoc=" + mTextLoc +
				", TextColor=" + mTextColor +
				", Description='" + mDescription + "'"
				);
		}

		public void Logit(LogLevel lvl, string indent, string hdr)
		{
			logger.Log(lvl, indent + hdr + " " + this.ToString());
		}

		/// <summary>
		/// Writes the same output as Logit. ScreenTextList.LogitL calls this method for each item.
		/// </summary>
		public void LogitL(LogLevel lvl, string indent, string hdr)
		{
			logger.Log(lvl, indent + hdr + " " + this.ToString());
		}
		/// <summary>
		/// All four fields go straight to DrawString, so the font and text must be non-null. The
		/// call must come between the sprite batch's Begin and End.
		/// </summary>
		public void Draw(SpriteBatch aSpriteBatch)
		{
			aSpriteBatch.DrawString(mFont, mText, mTextLoc, mTextColor);
		}



		#region write/read xml_mehods

		/// <summary>
		/// Writes through a StringWriter, so the XML declaration names UTF-16, unlike the list's
		/// ToXML, which declares UTF-8. Any failure is logged, then rethrown wrapped in an
		/// Exception.
		/// </summary>
		public string ToXML()
		{
			try
			{
				XmlSerializer x = new XmlSerializer(typeof(ScreenTextItem));
				StringWriter w = new StringWriter();
				x.Serialize(w, this);
				return (w.ToString());
			}
			catch (Exception ex)
			{
				logger.Error("ToXML: Exception '" + ex + "'");
				throw (new Exception("ToXML", ex));
			}
		}

		/// <summary>
		/// Returns a new instance and leaves this one unchanged, so the caller must use the return
		/// value. Null or empty input returns null without parsing.
		/// </summary>
		public ScreenTextItem FromXML(String xml)
		{
			ScreenTextItem p = null;
			if (xml != null && xml.Length > 0)
			{
				try
				{
					XmlSerializer x = new XmlSerializer(typeof(ScreenTextItem));
					StringReader reader = new StringReader(xml);
					p = (ScreenTextItem)x.Deserialize(reader);
				}
				catch (Exception ex)
				{
					logger.Error("FromXML: Got exception '" + ex + "'");
					throw (new Exception("FromXML", ex));
				}
			}
			return (p);
		}

		#endregion Methods on serialization

		/// <summary>
		/// mTextLoc is a struct field, so X can be changed in place here. Doing the same through
		/// the TextLoc property would change only a copy and does not compile.
		/// </summary>
		public void SetX(int aValue)
		{
			mTextLoc.X = aValue;
		}

		public void SetY(int aValue)
		{
			mTextLoc.Y = aValue;
		}

		/// <summary>
		/// Returns 1 rather than 0 when there is no font or no text. Otherwise the measured width
		/// is truncated, so 57.8 pixels becomes 57.
		/// </summary>
		public int GetTextWidth()
		{
			if ((mFont == null) || (mText == null) || (mText.Length < 1))
			{
				return (1);
			}
			Vector2 sz = mFont.MeasureString(mText);
			return ((int)sz.X);
		}

		/// <summary>
		/// Same as the method above, but measures with the given font, so a caller can size this
		/// text in another font without changing the item.
		/// </summary>
		public int GetTextWidth(SpriteFont aFont)
		{
			if ((aFont == null) || (mText == null) || (mText.Length < 1))
			{
				return (1);
			}
			Vector2 sz = aFont.MeasureString(mText);
			return ((int)sz.X);
		}
	}	// End of class ScreenTextItem

	[Serializable]
	public class ScreenTextList : IEnumerable
	{
		public static string CLASS_NAME = typeof(ScreenTextList).ToString();
		private static Logger logger = LogManager.GetCurrentClassLogger();

		private List<ScreenTextItem> mTheList;
		/// <summary>
		/// Set to -1 by Reset and copied by Set. Nothing else in this class reads it, changes it,
		/// or keeps it in range.
		/// </summary>
		private int mCurIdx;
		public List<ScreenTextItem> TheList
		{
			get { return mTheList; }
			set { mTheList = value; }
		}
		public int CurIdx
		{
			get { return mCurIdx; }
			set { mCurIdx = value; }
		}

		public ScreenTextList()
		{
			Reset();
		}

		/// <summary>	Nothing to Autotest, no dependencies.
		/// </summary>
		/// <param name="aList"></param>
		public ScreenTextList(ScreenTextList aList)
		{
			Set(aList);
		}

		/// <summary>	Nothing to Autotest, nothing to prop.
		/// </summary>
		public void Reset()
		{
			mTheList = new List<ScreenTextItem>();
			mCurIdx = -1;
		}

		/// <summary>	Am deep copying this list
		/// </summary>
		/// <param name="from"></param>
		public void Set(ScreenTextList from)
		{
            // A deep copy. Each item is rebuilt with the ScreenTextItem copy constructor, so later
            // edits to either list's items do not affect the other, apart from the shared font. A
            // null from throws before anything is changed.
            mCurIdx = from.mCurIdx;
			mTheList = new List<ScreenTextItem>();
			for (int ii = 0; ii < from.mTheList.Count; ii++)
			{
				ScreenTextItem sti = new ScreenTextItem(from.mTheList[ii]);
				mTheList.Add(sti);
			}
		}

		// These allow foreach to step through the list
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// foreach binds to this public, typed overload, so loop variables are ScreenTextItem. The
		/// enumerator walks the live list rather than a snapshot, and it checks Count on each step.
		/// </summary>
		public ScreenTextEnum GetEnumerator()
		{
			return new ScreenTextEnum(mTheList);
		}


		/// <summary>	Add an item to the end of the list.
		/// </summary>
		/// <param name="item"></param>
		public void AddItem(ScreenTextItem item)
		{
			// Stores the reference itself, not a copy, so later edits through the caller's
			// reference show up in the list.
			mTheList.Add(item);
		}

		/// <summary>	Return how many items we have.
		/// </summary>
		/// <returns></returns>
		public int GetCount()
		{
			return mTheList.Count;
		}

		/// <summary>	Return the item at idx, or null if idx is past the end of the list.
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public ScreenTextItem GetItem(int idx)
		{
			// Only the upper bound is checked. A negative idx reaches the List indexer, which
			// throws ArgumentOutOfRangeException.
			if (idx >= mTheList.Count)
			{
				return null;
			}
			else
			{
				return (mTheList[idx]);
			}
		}

		/// <summary>	Remove indicated item. Return true if was removed,
		/// false otherwise (like out of range)
		/// </summary>
		/// <param name="aIdx"></param>
		/// <returns></returns>
		public bool RemoveAt(int aIdx)
		{
			if ((aIdx < 0) || (aIdx >= mTheList.Count))
			{
				return false;
			}

			mTheList.RemoveAt(aIdx);
			return true;
		}

		/// <summary>	Nothing to autotest
		/// </summary>
		/// <param name="aDesc"></param>
		/// <returns></returns>
		public int FindDesc(string aDesc)
		{
			// A linear scan using ordinal, case-sensitive string equality. When several items
			// share a description, the lowest index wins. Returns -1 when none match.
			for (int ii = 0; ii < mTheList.Count; ii++)
			{
				if (mTheList[ii].Description == aDesc)
				{
					return (ii);
				}
			}
			// Didn't find it
			return (-1);
		}

		/// <summary>	Build a multi-line description of the list and its items.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string info;
			int ii;

			info = "ScreenTextList item count=" + mTheList.Count() + "\r\n";
			for (ii = 0; ii < mTheList.Count(); ii++)
			{
				info += "[" + ii + "]:" + mTheList[ii].ToString() + "\r\n";
			}
			info += "End of ScreenTextList";
			return info;
		}

		public void Logit(LogLevel lvl, string indent, string hdr)
		{
			logger.Log(lvl,
				indent + hdr + " ScreenTextList: item count=" + mTheList.Count() + ":");
			for (int ii = 0; ii < mTheList.Count(); ii++)
			{
				// Each item is indented two spaces deeper than the list header.
				mTheList[ii].Logit(lvl, indent + "  ", "[" + ii + "]:");
			}
			logger.Log(lvl, indent + "End of ScreenTextList\r\n");
		}

		public void LogitL(LogLevel lvl, string indent, string hdr)
		{
			logger.Log(lvl,
				indent + hdr + " ScreenTextList: item count=" + mTheList.Count() + ":");
			for (int ii = 0; ii < mTheList.Count(); ii++)
			{
				mTheList[ii].LogitL(lvl, indent + "  ", "[" + ii + "]:");
			}
			logger.Log(lvl, indent + "End of ScreenTextList\r\n");
		}

		#region write/read xml_methods
		public string ToXML()
		{
			try
			{
				MemoryStream memStream = new MemoryStream();
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(ScreenTextList));

				// UTF8Encoding(false) writes no byte-order mark, so the returned string does not
				// start with a BOM character. The output is indented two spaces per level.
				XmlTextWriter xmlTextWriter = new XmlTextWriter(memStream, new UTF8Encoding(false));
                xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.Indentation = 2;
				xmlSerializer.Serialize(xmlTextWriter, this);

				// BaseStream is the same MemoryStream passed to the writer. ToArray returns all
				// bytes written, whatever the stream position is.
				memStream = (MemoryStream)xmlTextWriter.BaseStream;
				return UTF8ByteArrayToString(memStream.ToArray());
			}
			catch (Exception ex)
			{
				logger.Error("ToXML: Exception '" + ex + "'");
				throw (new Exception("ToXML", ex));
			}
		}
		static private string UTF8ByteArrayToString(Byte[] characters)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return (constructedString);
		}

		/// <summary>
		/// Returns a new list and leaves this one unchanged. Null or empty input returns null.
		/// </summary>
		public ScreenTextList FromXML(String xml)
		{
			ScreenTextList l = null;
			if (xml != null && xml.Length > 0)
			{
				try
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(ScreenTextList));

					StringReader reader = new StringReader(xml);
					l = (ScreenTextList)xmlSerializer.Deserialize(reader);
				}
				catch (Exception ex)
				{
					logger.Error("FromXML: Got exception '" + ex + "'");
					throw (new Exception("FromXML", ex));
				}
			}
			return (l);
		}

		/// <summary>
		/// Any failure, including the wrapped exception from ToXML, is logged and reported as false
		/// rather than thrown. An existing file at fileName is overwritten.
		/// </summary>
		public bool WriteFile(string fileName)
		{
			try
			{
				StreamWriter writer = new StreamWriter(fileName);
				string w = ToXML();
				writer.Write(w);
				writer.Close();
			}
			catch (Exception ex)
			{
				logger.Error("WriteFile: Got exception '" + ex + "'");
				return (false);
			}

			return (true);
		}

		/// <summary>
		/// An empty file makes FromXML return null, and then Set throws before changing anything.
		/// Because of this, any failure returns false and leaves this list's previous contents in
		/// place.
		/// </summary>
		public bool ReadFile(string fileName)
		{
			try
			{
				StreamReader reader = new StreamReader(fileName);
				string x = reader.ReadToEnd();
				reader.Close();
				ScreenTextList aNewEnc = FromXML(x);
				Set(aNewEnc);
			}
			catch (Exception ex)
			{
				logger.Error("ReadFile: Got exception '" + ex + "'");
				return (false);
			}

			return (true);
		}

		#endregion

	}	// End of class ScreenTextList



}	// End of namespace MidaRo.RedBall
