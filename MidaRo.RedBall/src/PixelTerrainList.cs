using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;						// StreamWriter, StreamReader
using System.Xml;						// XmlTextWriter
using System.Xml.Serialization;			// XmlSerializer
using NLog;

namespace MidaRo.RedBall
{
	/// <summary>
	/// Maps map pixel colours to terrain types. CurIdx is -1 when nothing is selected.
	/// XmlSerializer saves and loads the list through the public TerrainList and CurIdx properties,
	/// not the private fields, so those properties need public getters and setters.
	/// </summary>
	[Serializable]
	public class PixelTerrainList
	{
		private List<PixelTerrainItem> mTerrainList;
		private static Logger logger = LogManager.GetCurrentClassLogger();
		public static string CLASS_NAME = "PixelTerrainList";

		private int mCurIdx;
		public List<PixelTerrainItem> TerrainList
		{
			get { return mTerrainList; }
			set { mTerrainList = value; }
		}
		public int CurIdx
		{
			get { return mCurIdx; }
			set { mCurIdx = value; }
		}

		public PixelTerrainList()
		{
			Reset();
		}

		/// <summary>	Nothing to Autotest, no dependencies.
		/// </summary>
		/// <param name="aList"></param>
		public PixelTerrainList(PixelTerrainList aList)
		{
			Set(aList);
		}

		/// <summary>	Nothing to Autotest, nothing to prop.
		/// </summary>
		public void Reset()
		{
			mTerrainList = new List<PixelTerrainItem>();
			mCurIdx = -1;
		}

		/// <summary>	Am deep copying this list
		/// </summary>
		/// <param name="from"></param>
		public void Set(PixelTerrainList from)
		{
			mTerrainList = new List<PixelTerrainItem>();
			// Each item goes through the PixelTerrainItem copy constructor, so the two lists do
			// not share items and editing one leaves the other alone.
			for (int ii=0; ii<from.mTerrainList.Count; ii++)
			{
				PixelTerrainItem sti = new PixelTerrainItem(from.mTerrainList[ii]);
				mTerrainList.Add(sti);
			}
			mCurIdx = from.mCurIdx;
		}

		/// <summary>	Add an item to the end of the list.
		/// </summary>
		/// <param name="item"></param>
		public void AddItem(PixelTerrainItem item)
		{
			// The item is stored by reference, not copied, so later changes to it show up in the
			// list.
			mTerrainList.Add(item);
		}

		/// <summary>	Return how many items we have.
		/// </summary>
		/// <returns></returns>
		public int GetCount()
		{
			return mTerrainList.Count;
		}

		/// <summary>	Return the item at idx, or null if idx is past the end of the list.
		/// </summary>
		/// <param name="idx"></param>
		/// <returns></returns>
		public PixelTerrainItem GetItem(int idx)
		{
			if (idx >= mTerrainList.Count)
			{
				return null;
			}
			else
			{
				return (mTerrainList[idx]);
			}
		}

		/// <summary>	Remove indicated item. Return true if was removed,
		/// false otherwise (like out of range)
		/// </summary>
		/// <param name="aIdx"></param>
		/// <returns></returns>
		public bool RemoveAt(int aIdx)
		{
			if ((aIdx < 0) || (aIdx >= mTerrainList.Count))
			{
				return false;
			}

			// CurIdx is not adjusted here. After a removal it may point at a different item or
			// past the end, which GetCurPixelTerrainItem treats as no selection.
			mTerrainList.RemoveAt(aIdx);
			return true;
		}

		/// <summary>	Nothing to autotest
		/// </summary>
		/// <param name="aTerType"></param>
		/// <returns></returns>
		public int FindTerrainType(PixelTerrainItem.TERRAINTYPE aTerType)
		{
			// Returns the first match, so a later item with the same terrain type is never found
			// by this or by GetTerrainType.
			for (int ii = 0; ii < mTerrainList.Count; ii++)
			{
				if (mTerrainList[ii].TerType == aTerType)
				{
					return ii;
				}
			}
			// Did not find it.
			return -1;
		}

		/// <summary>	Nothing to automatically test
		/// </summary>
		/// <param name="aColor"></param>
		/// <returns></returns>
		public int FindColor(Color aColor)
		{
			// First match wins here as well; a repeated colour later in the list is shadowed.
			for (int ii = 0; ii < mTerrainList.Count; ii++)
			{
				if (mTerrainList[ii].RGB == aColor)
				{
					return ii;
				}
			}
			// Did not find it.
			return -1;
		}

		/// <summary>	Nothing to automatically test
		/// </summary>
		/// <param name="aRed"></param>
		/// <param name="aGreen"></param>
		/// <param name="aBlue"></param>
		/// <returns></returns>
		public int FindRGB(int aRed, int aGreen, int aBlue)
		{
			for (int ii = 0; ii < mTerrainList.Count; ii++)
			{
				PixelTerrainItem pti = mTerrainList[ii];
				if (pti.Red == aRed && pti.Green == aGreen && pti.Blue == aBlue)
				{
					return ii;
				}
			}
			// Did not find it.
			return -1;
		}

		/// <summary>	Nothing to Autotest
		/// </summary>
		/// <param name="aTerType"></param>
		/// <returns></returns>
		public PixelTerrainItem GetTerrainType(PixelTerrainItem.TERRAINTYPE aTerType)
		{
			for (int ii = 0; ii < mTerrainList.Count; ii++)
			{
				PixelTerrainItem pti = mTerrainList[ii];
				if (pti.TerType == aTerType)
				{
					return pti;
				}
			}
			// Did not find it.
			return null;
		}

		/// <summary>	Nothing to Autotest
		/// </summary>
		/// <param name="aColor"></param>
		/// <returns></returns>
		public PixelTerrainItem GetColor(Color aColor)
		{
			for (int ii = 0; ii < mTerrainList.Count; ii++)
			{
				PixelTerrainItem pti = mTerrainList[ii];
				if (pti.RGB == aColor)
				{
					return pti;
				}
			}
			// Did not find it.
			return null;
		}

		/// <summary>	Nothing to Autotest
		/// </summary>
		/// <param name="aRed"></param>
		/// <param name="aGreen"></param>
		/// <param name="aBlue"></param>
		/// <returns></returns>
		public PixelTerrainItem GetRGB(int aRed, int aGreen, int aBlue)
		{
			for (int ii = 0; ii < mTerrainList.Count; ii++)
			{
				PixelTerrainItem pti = mTerrainList[ii];
				if ((pti.Red == aRed) && (pti.Green == aGreen) && (pti.Blue == aBlue))
				{
					return pti;
				}
			}
			// Did not find it.
			return null;
		}

		/// <summary>	Build a multi-line description of the list and its items.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string info;
			int ii;

			info = "PixelTerrainList. CurIdx=" + mCurIdx + ", item count=" + mTerrainList.Count() + "\r\n";
			for (ii = 0; ii < mTerrainList.Count(); ii++)
			{
				info += "[" + ii + "]:" + mTerrainList[ii].ToString() + "\r\n";
			}
			info += "End of PixelTerrainList";
			return info;
		}

		public void Logit(LogLevel lvl, string indent, string hdr)
		{
			int ii;

			logger.Log(lvl, "");
			logger.Log(lvl, indent + hdr + " PixelTerrainList. CurIdx=" + mCurIdx + ", item count=" + mTerrainList.Count() + ":");

			for (ii = 0; ii < mTerrainList.Count(); ii++)
			{
				mTerrainList[ii].Logit(lvl, indent, "[" + ii + "]:");
			}

			logger.Log(lvl, indent + "End of PixelTerrainList\r\n");
		}


		/// <summary>
		/// Same as Logit except each item logs through LogitL with four extra spaces of indent.
		/// </summary>
		public void LogitL(LogLevel lvl, string indent, string hdr)
		{
			int ii;

			logger.Log(lvl, "");
			logger.Log(lvl, indent + hdr + " PixelTerrainList. CurIdx=" + mCurIdx + ", item count=" + mTerrainList.Count() + ":");

			for (ii = 0; ii < mTerrainList.Count(); ii++)
			{
				mTerrainList[ii].LogitL(lvl, indent + "    ", "[" + ii + "]:");
			}

			logger.Log(lvl, indent + "End of PixelTerrainList\r\n");
		}

		#region write/read xml_methods
		public string ToXML()
		{
			try
			{
				MemoryStream memStream = new MemoryStream();
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(PixelTerrainList));

				XmlTextWriter xmlTextWriter = new XmlTextWriter(memStream, new UTF8Encoding(false));
                xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.Indentation = 2;
				xmlSerializer.Serialize(xmlTextWriter, this);
				// BaseStream is the same MemoryStream handed to the writer above, so the
				// serialized bytes are read straight from it.
				memStream = (MemoryStream)xmlTextWriter.BaseStream;
				return UTF8ByteArrayToString(memStream.ToArray());
			}
			catch (Exception ex)
			{
				logger.Error("ToXML: Exception '" + ex + "'");
				throw (new Exception(CLASS_NAME + ".ToXML", ex));
			}
		}
		static private string UTF8ByteArrayToString(Byte[] characters)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return (constructedString);
		}

		/// <summary>
		/// Does not touch this instance. It returns a new list, or null for null or empty input;
		/// parse errors are logged and rethrown wrapped.
		/// </summary>
		public PixelTerrainList FromXML(String xml)
		{
			PixelTerrainList l = null;
			if (xml != null && xml.Length > 0)
			{
				try
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(PixelTerrainList));
					StringReader reader = new StringReader(xml);
					l = (PixelTerrainList)xmlSerializer.Deserialize(reader);
				}
				catch (Exception ex)
				{
					logger.Error("FromXML: Got exception '" + ex + "'");
					throw (new Exception("FromXML", ex));
				}
			}
			return (l);
		}

		public bool WriteFile(string fileName)
		{
			try
			{
				// Any failure, including one thrown by ToXML, is logged and turned into false
				// rather than an exception.
				StreamWriter writer = new StreamWriter(fileName);
				string w = this.ToXML();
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

		public bool ReadFile(string fileName)
		{
			try
			{
				StreamReader reader = new StreamReader(fileName);
				string x = reader.ReadToEnd();
				reader.Close();
				// An empty file gives null here, so Set throws and ReadFile returns false.
				PixelTerrainList aNewEnc = FromXML(x);
				this.Set(aNewEnc);
			}
			catch (Exception ex)
			{
				logger.Error("ReadFile: Got exception '" + ex + "'");
				return (false);
			}

			return (true);
		}

		#endregion

		public PixelTerrainItem GetCurPixelTerrainItem()
		{
			// The explicit range check also covers a negative CurIdx, which GetItem alone would
			// pass on to the list indexer.
			if ((mCurIdx < 0) || (mCurIdx >= mTerrainList.Count))
			{
				return null;
			}

			return GetItem(mCurIdx);
		}

		// Return true if passes all tests, false otherwise
		public static bool Tester()
		{
			string testXmlFileName = "testter.xml";
			PixelTerrainList al = new PixelTerrainList();

			logger.Info("");

			PixelTerrainItem a1 = new PixelTerrainItem(PixelTerrainItem.TERRAINTYPE.CLEAR, 0, 255, 0);
			logger.Info("Tester: a1='" + a1.ToString() + "'");

			PixelTerrainItem a2 = new PixelTerrainItem(a1);
			a2.TerType = PixelTerrainItem.TERRAINTYPE.MOUNTAIN;
			a2.Logit(LogLevel.Info, "", "Tester:a2:");

			PixelTerrainItem a3 = new PixelTerrainItem(PixelTerrainItem.TERRAINTYPE.MED_FOREST, 64, 200, 64);

			PixelTerrainList al1 = new PixelTerrainList();
			al1.AddItem(a1);
			logger.Info("Tester:4: 1 item list='" + al1.ToString() + "'");
			// al2 is a copy of al1, so adding a2 and a3 to it leaves al1 with one item.
			PixelTerrainList al2 = new PixelTerrainList(al1);
			al2.AddItem(a2);
			al2.AddItem(a3);
			al2.Logit(LogLevel.Info, "", "Tester:5:");
			int idx = al2.FindTerrainType(PixelTerrainItem.TERRAINTYPE.MOUNTAIN);
			if (idx < 0)
			{
				logger.Info("Tester: FindEvType(MOUNTAIN) failed, returning false");
				return (false);
			}
			if (al2.FindTerrainType(PixelTerrainItem.TERRAINTYPE.HILL) >= 0)
			{
				logger.Info("Tester: FindEvType(HILL) succeeded, returning false");
				return (false);
			}

			if (al2.RemoveAt(idx) == false)
			{
				logger.Info("Tester: al2.RemoveAt(" + idx + ") failed, returning false");
				return (false);
			}

			al2.LogitL(LogLevel.Info, "", "Tester:6: After remove, al2:");

			if (al2.WriteFile(testXmlFileName) == false)
			{
				logger.Info("Tester: al2 WriteFile(" + testXmlFileName + ") failed, returning false");
				return (false);
			}

			// Reading into al1 replaces its single item with what al2 saved, which tests the write
			// and read round trip.
			if (al1.ReadFile(testXmlFileName) == false)
			{
				logger.Info("Tester: Read " + testXmlFileName + " failed, returning false");
				return (false);
			}

			al1.Logit(LogLevel.Info, "", "Tester: Read " + testXmlFileName + ":");

			return (true);
		}

	}	// End of class PixelTerrainList
}	// End of namespace MidaRo.RedBall
