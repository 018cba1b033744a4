/*
 * Keeps an ordered list of unit-class entries and looks up stats by side and class name, falling
 * back to UnitClassItem's defaults when no entry matches. Set builds new entries, but each entry
 * still shares its textures with the source. The list and CurIdx round-trip through ToXML/FromXML
 * and WriteFile/ReadFile. Entries lose their images and MaxHp on the way, so SetDerived must run
 * after a load before those images or FindMaxHp are used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using MidaRo.QuadaTor;
using MidaRo.BribeVan;

using NLog;

namespace MidaRo.RedBall
{
 [Serializable]
 public class UnitClassList
 {
  private List<UnitClassItem>		mTheList;
  /// <summary>
  /// Reset sets this to -1, and Set and XML carry it over, but nothing here reads it.
  /// </summary>
  private int						mCurIdx;


  public List<UnitClassItem> TheList
  {
   get {
    return mTheList;
   }
   set {
    mTheList = value;
   }
  }

  public int CurIdx
  {
   get {
    return mCurIdx;
   }
   set {
    mCurIdx = value;
   }
  }




  public UnitClassList()
  {
   Reset();
  }


  public UnitClassList(UnitClassList aList)
  {
   Set(aList);
  }


  public void Reset()
  {
   // Replaces the list object rather than clearing it, so anyone holding the old list keeps its
   // items.
   mTheList = new List<UnitClassItem>();
   mCurIdx = -1;
  }


  public void Set(UnitClassList from)
  {
   // A null argument throws. Because each entry goes through UnitClassItem's copy constructor,
   // changing a copied entry's stats leaves the source list unchanged.
   mCurIdx = from.mCurIdx;
   // Deep copy
   mTheList = new List<UnitClassItem>();
   for (int loop = 0; loop < from.mTheList.Count; loop++) {
    mTheList.Add(new UnitClassItem(from.mTheList[loop]));
   }
  }


  // Adds item to the end of the List
  public void AddItem(UnitClassItem item)
  {
   // There is no duplicate check, and FindClass returns the first of any duplicates.
   mTheList.Add(item);
  }


  public int GetCount()
  {
   return mTheList.Count;
  }


  public UnitClassItem GetItem(int idx)
  {
   // Any out-of-range index, including -1 from FindClass, returns null instead of throwing.
   if (idx < 0 || idx >= mTheList.Count) {
    return null;
   }
   return mTheList[idx];
  }


  public Boolean RemoveAt(int aIdx)
  {
   // Returns false when the index is out of range. On success, later items shift down by one.
   if (aIdx < 0 || aIdx >= mTheList.Count) {
    return false;
   }
   mTheList.RemoveAt(aIdx);
   return true;
  }


  public int FindClass(Player.SideColor aSide, String aClass)
  {
   // Linear search that requires both an exact, case-sensitive class name and the same side.
   // Returns the first matching index, or -1.
   for (int loop = 0; loop < mTheList.Count; loop++) {
    UnitClassItem		tuci = mTheList[loop];
    if (tuci.UnitClass == aClass && tuci.Side == aSide) {
     return loop;
    }
   }

   return -1;
  }


  public int FindAttack(Player.SideColor aSide, String aClass)
  {
   int		index;
   // With no match this returns DEFT_ATTACK, and FindDefense likewise returns DEFT_DEFENSE.
   index = FindClass(aSide, aClass);
   if (index < 0) {
    return UnitClassItem.DEFT_ATTACK;
   }
   return mTheList[index].Attack;
  }



  public int FindDefense(Player.SideColor aSide, String aClass)
  {
   int		index;
   index = FindClass(aSide, aClass);
   if (index < 0) {
    return UnitClassItem.DEFT_DEFENSE;
   }
   return mTheList[index].Defense;
  }



  public int FindMaxHp(Player.SideColor aSide, String aClass)
  {
   int		index;
   // Returns the stored MaxHp, which is -1 for entries loaded from XML until SetDerived runs.
   // Returns DEFT_MAXHP when nothing matches.
   index = FindClass(aSide, aClass);
   if (index < 0) {
    return UnitClassItem.DEFT_MAXHP;
   }
   return mTheList[index].MaxHp;
  }



  public override String ToString()
  {
   String		out_str;

   // Lists every entry with its index, followed by a closing marker.
   out_str =  "UnitClassList item count=" + mTheList.Count() + "\r\n";

   for (int loop = 0; loop < mTheList.Count(); loop++) {
    out_str += "[" + loop + "]:" + mTheList[loop].ToString() + "\r\n";
   }

   out_str += ("End of UnitClassList");
   return out_str;
  }


  // Log it, if log level is within current logger range.
  public void Logit(LogLevel aLevel, String aIndent, String aHeader)
  {
   String		out_str;

   out_str = LogitToString(aLevel, aIndent, aHeader);
   logger.Log(aLevel, out_str);
  }


  // Format it.  Return it.
  public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
  {
   StringBuilder		buff;

   if (!Utility.WithinLoggerLevel(logger, aLevel)) {
    return "";
   }

   buff = new StringBuilder();
   // Each entry is indented two spaces further than the header and labelled with its index. Each
   // entry checks the log level again itself.
   buff.Append(aIndent + aHeader + " UnitClassList: item count=" + mTheList.Count() + ":\r\n");

   for (int loop = 0; loop < mTheList.Count(); loop++) {
    buff.Append(mTheList[loop].LogitToString(aLevel,
	  aIndent + "  ", "[" + loop + "]:"));
   }
   buff.Append(aIndent + "End of UnitClassList\r\n");

   return buff.ToString();
  }


  public void LogitL(LogLevel aLevel, String aIndent, String aHeader)
  {
   String		out_str;

   out_str = LogitLToString(aLevel, aIndent, aHeader);
   logger.Log(aLevel, out_str);
  }


  public String LogitLToString(LogLevel aLevel, String aIndent, String aHeader)
  {
   StringBuilder		buff;

   if (!Utility.WithinLoggerLevel(logger, aLevel)) {
    return "";
   }

   buff = new StringBuilder();
   // Uses the same layout as LogitToString, but with each entry's short form.
   buff.Append(aIndent + aHeader + " UnitClassList: item count=" + mTheList.Count() + ":\r\n");

   for (int loop = 0; loop < mTheList.Count(); loop++) {
    buff.Append(mTheList[loop].LogitLToString(aLevel, aIndent + "  ", "[" + loop + "]:"));
   }
   buff.Append(aIndent + "End of UnitClassList\r\n");

   return buff.ToString();
  }





  // For Serialization
  public String ToXML()
  {
   try
   {
    // Output is indented UTF-8 without a byte-order mark, holding the entries as UnitClassItem
    // elements plus CurIdx. Failures are logged and rethrown wrapped.
    System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

    XmlSerializer 				xs = new XmlSerializer(typeof(UnitClassList));
    System.Xml.XmlTextWriter 	xmlIO = new System.Xml.XmlTextWriter(memoryStream, new UTF8Encoding(false));
    
    xmlIO.Formatting = System.Xml.Formatting.Indented;
    xmlIO.Indentation = 2;

    xs.Serialize(xmlIO, this);

    return UTF8ByteArrayToString(((System.IO.MemoryStream)xmlIO.BaseStream).ToArray());
   }
   catch (Exception ex)
   {
    logger.Error("ToXML: Exception '" + ex + "'");
    throw new Exception("ToXML", ex);
   }
  }


  static String UTF8ByteArrayToString(byte[] characters)
  {
   UTF8Encoding		encoding = new UTF8Encoding();

   String constructedString = encoding.GetString(characters);
   
   return (constructedString);
  }


  public UnitClassList FromXML(String xml)
  {
   // Returns a new list, or null for null or empty text, and leaves this one unchanged.
   UnitClassList out_list = null;

   if (xml != null && xml.Length > 0)
   {
    try
    {
     XmlSerializer xs = new XmlSerializer(typeof(UnitClassList));
     out_list = (UnitClassList) xs.Deserialize(new System.IO.StringReader(xml));
    }
    catch (Exception ex)
    {
     logger.Error("FromXML: Got exception '" + ex + "'");
     throw new Exception("FromXML", ex);
    }
   }

   return out_list;
  }



  public Boolean WriteFile(String fileName)
  {
   // Any exception, from opening the file or from ToXML, is logged and reported as false.
   try
   {
    System.IO.StreamWriter		writer;
    writer = new System.IO.StreamWriter(fileName);

    String		xml = ToXML();

    writer.Write(xml);
    writer.Close();
   }
   catch (Exception ex)
   {
    logger.Error("WriteFile: Got exception '" + ex + "'");
    return false;
   }

   return true;
  }


  public Boolean ReadFile(String fileName)
  {
   // An empty file makes FromXML return null, Set then throws, and the catch returns false. Run
   // SetDerived afterwards to restore the images and MaxHp.
   try
   {
    System.IO.StreamReader		reader;
    reader = new System.IO.StreamReader(fileName);
    String		xml = reader.ReadToEnd();
    reader.Close();

    Set(FromXML(xml));
   }
   catch (Exception ex)
   {
    logger.Error("ReadFile: Got exception '" + ex + "'");
    return false;
   }
   return true;
  }




  public static Boolean Tester()
  {
   // Exercises copying, searching, removal and a file round-trip, and returns false at the first
   // step that fails. Needs the named textures loaded, and writes unitclasslist.xml to the working
   // directory.
   UnitClassItem	ui1, ui2, ui3;

   ui1 = new UnitClassItem();
   logger.Info("Tester:2: empty ui1='" + ui1.ToString() + "'");

   ui2 = new UnitClassItem("Infantry Squad", Player.SideColor.BLUE,
     Utility.mTextureList.GetTexture2D("PlayerABack"),
     Utility.mTextureList.GetTexture2D("PlayerAForw"),
     5, 6, 7, 100);
   ui2.Logit(LogLevel.Info, "  ", "Tester:3: gi2:");

   ui1 = new UnitClassItem(ui2);
   // Only the copy is changed here, so ui2 keeps attack 5.
   ui1.Attack = 12;
   ui1.UnitClass = "UnitClassItem 1";
   ui1.Side = Player.SideColor.WHITE;
   ui1.LogitL(LogLevel.Info, "  ", "Tester:3.5: gi1:");

   ui3 = new UnitClassItem("Unit 3", Player.SideColor.RED,
	Utility.mTextureList.GetTexture2D("PlayerForw"),
	Utility.mTextureList.GetTexture2D("PlayerAForw"),
     2, 3, 3, 100);
   ui3.LogitL(LogLevel.Info, "  ", "Tester:3.7: ui3:");

   UnitClassList		gl1, gl2;

   gl1 = new UnitClassList();
   gl1.AddItem(ui1);
   gl1.Logit(LogLevel.Info, "  ", "Tester:4: 1 item list:");

   // gl2 copies gl1's one entry and then gains ui2 and ui3, so Unit 3 is found at index 2 and
   // removed.
   gl2 = new UnitClassList(gl1);
   gl2.AddItem(ui2);
   gl2.AddItem(ui3);

   logger.Info("Tester:4.5: 3 item list='" + gl2.ToString());
   int		ii;
   ii = gl2.FindClass(Player.SideColor.RED, "Unit 3");
   if (ii < 0) {
    logger.Info("Tester: FindClass(Unit 3) failed, returning false");
    return false;
   }
   if (gl2.FindClass(Player.SideColor.BLUE, "10") >= 0) {
    logger.Info("Tester: FindClass(10) succeeded, returning false");
    return false;
   }
   if (!gl2.RemoveAt(ii)) {
    logger.Info("Tester: gl2.RemoveAt(" + ii + ") failed, returning false");
    return false;
   }
   gl2.LogitL(LogLevel.Info, "  ", "Tester:5: After remove, gl2:");

   if (!gl2.WriteFile("unitclasslist.xml")) {
    logger.Info("Tester: gl2.WriteFile(unitclasslist.xml) failed, returning false");
    return false;
   }
   // Reading replaces gl1's contents with the two entries written from gl2.
   if (!gl1.ReadFile("unitclasslist.xml")) {
    logger.Info("Tester: gl1.ReadFile(unitclasslist.xml) failed, returning false");
    return false;
   }
   gl1.LogitL(LogLevel.Info, "  ", "Tester:6: After ReadFile, gl1:");

   return true;
  }

  internal void SetDerived(SpriteSheetList aUnitSheet)
  {
   // Rebuilds every entry's images and MaxHp from the sheet. Run this after ReadFile or FromXML.
   for (int loop = 0; loop < mTheList.Count; loop++) {
    mTheList[loop].SetDerived(aUnitSheet);
   }
  }


  public static string CLASS_NAME = typeof(UnitClassList).ToString();
  static Logger logger = LogManager.GetCurrentClassLogger();
 }
}
