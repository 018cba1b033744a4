/*
 * Holds one unit type's stats for one side, its left and right images, and its maximum hit points,
 * and builds those images from a sprite sheet. Only the class name, side, attack, defense and
 * movement go to XML. The images and MaxHp are marked XmlIgnore, so after loading they stay at
 * Reset's null and -1 until SetDerived runs. SetDerived chooses the icon for the current zoom
 * through FindClassItemIcon, recolours it with BuildColorAdjustmentList's lists, and then derives
 * MaxHp from the stats.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;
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
 public class UnitClassItem
 {
  /// <summary>
  /// UnitClassList returns these defaults when no entry matches.
  /// </summary>
  public const int DEFT_ATTACK				= 5;
  public const int DEFT_DEFENSE				= 5;
  public const int DEFT_MOVEMENT			= 5;
  public const int DEFT_MAXHP				= 100;
  /// <summary>
  /// Constant term of the formula in SetMaxHp.
  /// </summary>
  public const int BASE_HP					= 50;
  public const String STD_TANK				= "Tank Platoon";
  public const String STD_INF				= "Infantry Squad";
  public const String STD_ARTY				= "Artillery Bty";
  public const String STD_ETRUCK			= "Empty Truck";
  public const String STD_FOOD				= "Food";
  public const String STD_FUEL				= "Fuel";
  public const String STD_MED				= "Medicine";
  public const String STD_AMMO				= "Ammunition";
  public const String STD_ENT				= "Entertainment";

  private String			mUnitClass;
  private Player.SideColor	mSide;
  private Texture2D			mRUnitImage;
  private Texture2D			mLUnitImage;
  private int				mAttack;
  private int				mDefense;
  private int				mMovement;
  private int				mMaxHp;


  public Player.SideColor Side
  {
   get {
    return mSide;
   }
   set {
    mSide = value;
   }
  }

  [XmlIgnore]
  public Texture2D RUnitImage
  {
   get {
    return mRUnitImage;
   }
   set {
    mRUnitImage = value;
   }
  }

  [XmlIgnore]
  public Texture2D LUnitImage
  {
   get {
    return mLUnitImage;
   }
   set {
    mLUnitImage = value;
   }
  }

  public String UnitClass
  {
   get {
    return mUnitClass;
   }
   set {
    mUnitClass = value;
   }
  }

  public int Attack
  {
   get {
    return mAttack;
   }
   set {
    mAttack = value;
   }
  }

  public int Defense
  {
   get {
    return mDefense;
   }
   set {
    mDefense = value;
   }
  }

  public int Movement
  {
   get {
    return mMovement;
   }
   set {
    mMovement = value;
   }
  }

  /// <summary>
  /// Left out of XML because SetMaxHp recomputes it from the stats.
  /// </summary>
  [XmlIgnore]
  public int MaxHp
  {
   get {
    return mMaxHp;
   }
   set {
    mMaxHp = value;
   }
  }



  /// <summary>
  /// XmlSerializer uses this constructor and then overwrites the members it finds in the XML.
  /// </summary>
  public UnitClassItem()
  {
   Reset();
  }


  public UnitClassItem(String aUnitClass, Player.SideColor aSide,
    Texture2D aLUnitImage, Texture2D aRUnitImage,
    int aAttack, int aDefense, int aMovement, int aMaxHp)
  {
   Set(aUnitClass, aSide, aLUnitImage, aRUnitImage, aAttack, aDefense, aMovement, aMaxHp);
  }


  public UnitClassItem(UnitClassItem aItem)
  {
   Set(aItem);
  }


  public void Reset()
  {
   mUnitClass = "";
   mSide = Player.SideColor.INVALID;
   mLUnitImage = null;
   mRUnitImage = null;
   // The -1 values, the INVALID side and the empty name all mark an unset item.
   mAttack = -1;
   mDefense = -1;
   mMovement = -1;
   mMaxHp = -1;
  }


  public void Set(String aUnitClass, Player.SideColor aSide,
    Texture2D aLUnitImage, Texture2D aRUnitImage,
    int aAttack, int aDefense, int aMovement, int aMaxHp)
  {
   mUnitClass = aUnitClass;
   mSide = aSide;
   mLUnitImage = aLUnitImage;
   mRUnitImage = aRUnitImage;
   mAttack = aAttack;
   mDefense = aDefense;
   mMovement = aMovement;
   mMaxHp = aMaxHp;
  }


  public void Set(UnitClassItem from)
  {
   // Texture fields are reference assignments, so both items share the same textures. A null
   // argument throws.
   mUnitClass = from.mUnitClass;
   mSide = from.mSide;
   mLUnitImage = from.mLUnitImage;
   mRUnitImage = from.mRUnitImage;
   mAttack = from.mAttack;
   mDefense = from.mDefense;
   mMovement = from.mMovement;
   mMaxHp = from.mMaxHp;
  }


  public override String ToString()
  {
   String		out_str, l_ui_desc, r_ui_desc;

   // Images are shown only by their width and height, or as null.
   l_ui_desc = "null";
   if (mLUnitImage != null) {
    l_ui_desc = "(" + mLUnitImage.Width + "," + mLUnitImage.Height + ")";
   }
   r_ui_desc = "null";
   if (mRUnitImage != null) {
    r_ui_desc = "(" + mRUnitImage.Width + "," + mRUnitImage.Height + ")";
   }

   out_str =  "UnitClass=" + mUnitClass
     + ", Side=" + mSide
     + ", UnitLImage=" + l_ui_desc
     + ", UnitRImage=" + r_ui_desc
     + ", Attack=" + mAttack
     + ", Defense=" + mDefense
     + ", Move=" + mMovement
     + ", MaxHP=" + mMaxHp;
   return out_str;
  }


  public void Logit(LogLevel aLevel, String aIndent, String aHeader)
  {
   String	out_str;

   out_str = LogitToString(aLevel, aIndent, aHeader);
   logger.Log(aLevel, out_str);
  }


  public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
  {
   String			l_ui_desc, r_ui_desc;
   StringBuilder	buff;

   // Returns an empty string when aLevel is below the logger's threshold, which lets UnitClassList
   // skip formatting. MaxHp is not included here.
   if (!Utility.WithinLoggerLevel(logger, aLevel)) {
    return "";
   }

   buff = new StringBuilder();
   l_ui_desc = "null";
   if (mLUnitImage != null) {
    l_ui_desc = "(" + mLUnitImage.Width + "," + mLUnitImage.Height + ")";
   }
   r_ui_desc = "null";
   if (mRUnitImage != null) {
    r_ui_desc = "(" + mRUnitImage.Width + "," + mRUnitImage.Height + ")";
   }

   buff.Append(aIndent + aHeader + " UnitClass=" + mUnitClass
     + ", Side=" + mSide + " --- L" + l_ui_desc + ", R" + r_ui_desc
     + ", Attack=" + mAttack + ", Defense=" + mDefense + ", Move=" + mMovement + "\r\n");
   return buff.ToString();
  }


  public void LogitL(LogLevel aLevel, String aIndent, String aHeader)
  {
   String	out_str;

   out_str = LogitLToString(aLevel, aIndent, aHeader);
   logger.Log(aLevel, out_str);
  }


  public String LogitLToString(LogLevel aLevel, String aIndent, String aHeader)
  {
   StringBuilder	buff;

   if (!Utility.WithinLoggerLevel(logger, aLevel)) {
    return "";
   }
   buff = new StringBuilder();
   // Compact form that joins attack, defense and movement with slashes.
   buff.Append(aIndent + aHeader + " UnitClass=" + mUnitClass
     + ", Side=" + mSide + ", A/D/M=" + mAttack + "/" + mDefense + "/" + mMovement + "\r\n");
   return buff.ToString();
  }




  // Serialization Support
  public String ToXML()
  {
   try
   {
    // Because StringWriter is UTF-16, the XML declaration names utf-16, unlike the byte-based
    // output in UnitClassList. Failures are logged and rethrown wrapped.
    XmlSerializer 			xs = new XmlSerializer(typeof(UnitClassItem));
    System.IO.StringWriter	outStream = new System.IO.StringWriter();

    xs.Serialize(outStream, this);

    return outStream.ToString();
   }
   catch (Exception ex)
   {
    logger.Error("ToXML: Exception '" + ex + "'");
    throw new Exception("ToXML", ex);
   }
  }


  public UnitClassItem FromXML(String xml)
  {
   // Returns a new item, or null for null or empty text. This item is unchanged.
   UnitClassItem out_item = null;

   if (xml != null && xml.Length > 0)
   {
    try
    {
     XmlSerializer xs = new XmlSerializer(typeof(UnitClassItem));
     out_item = (UnitClassItem) xs.Deserialize(new System.IO.StringReader(xml));
    }
    catch (Exception ex)
    {
     logger.Error("FromXML: Got exception '" + ex + "'");
     throw new Exception("FromXML", ex);
    }
   }

   return out_item;
  }




  // Other functions

  internal void SetDerived(SpriteSheetList aUnitSheet)
  {
   // Both images are built with the same side and sheet. MaxHp is then recomputed from the current
   // stats, which restores it after an XML load.
   mLUnitImage = GenerateUnitImage(mSide, aUnitSheet);
   mRUnitImage = GenerateUnitImage(mSide, aUnitSheet);
   SetMaxHp();
  }


  private void SetMaxHp()
  {
   // Defense counts ten times as much as attack or movement. For example, attack 5, defense 6 and
   // movement 7 give 50 + (5 + 60 + 7) = 122.
   mMaxHp = BASE_HP + (mAttack + (10 * mDefense) + mMovement);
  }



  public Texture2D GenerateUnitImage(Player.SideColor aSide, SpriteSheetList aUnitSheet)
  {
   int				index;

   // Returns null when the sheet has no icon for the current zoom.
   index = FindClassItemIcon(aUnitSheet, aSide, Utility.GetZoom());
   if (index < 0) {
    return null;
   }

   logger.Trace("GenerateUnitImage: Side=" + aSide + ", ClassName='" + mUnitClass + "', Atk=" + mAttack + " (idx " + index + ")");
   String			content_name;
   content_name = Utility.StripFrontBack(aUnitSheet.FileName);

   // Looks up the texture by the sheet's file name after StripFrontBack. If it is missing, the
   // texture named error is used, so an image is still produced.
   TextureItem		fsprite = Utility.mTextureList.GetContentName(content_name);
   if (fsprite == null) {
    logger.Error("GenerateUnitImage: Can't find Content name='" + aUnitSheet.FileName + "'");
    fsprite = Utility.mTextureList.GetContentName("error");
   }
   Rectangle		the_rect;

   // Copies only the icon's rectangle and recolours it with the non-assault lists.
   the_rect = aUnitSheet.GetItem(index).Rect;
   List<Color>		rl_fromcolors;
   List<Color>		rl_tocolors;
   UnitClassItem.BuildColorAdjustmentList(out rl_fromcolors, out rl_tocolors, aSide, false);
   return MyGraphics.CopyTexture2D(fsprite.TextureValue, the_rect, rl_fromcolors, rl_tocolors);
  }



  public static int FindClassItemIcon(SpriteSheetList aUnitSheet, Player.SideColor aSide, WorkingValues.ZoomLevel mZoom)
  {
   // The name used for every zoom other than Tactical and Operational.
   String			side_string = "strat";

   // A null or empty sheet and a missing name both return -1, which callers treat as no image.
   if (aUnitSheet == null || aUnitSheet.GetCount() < 1) {
    logger.Error("FindClassItemIcon: Null/Empty unit sheet. returning -1");
    return -1;
   }
   if (mZoom == WorkingValues.ZoomLevel.Tactical) {
    side_string = "tac";
   } else if (mZoom == WorkingValues.ZoomLevel.Operational) {
    side_string = "oper";
   }
   int		index;
   index = aUnitSheet.FindName(side_string);
   if (index < 0) {
    logger.Error("FindClassItemIcon: Can't find '" + side_string + "' in unit sheet. returning -1");
    return -1;
   }

   return index;
  }



  public static void BuildColorAdjustmentList(
   out List<Color> fromColorList, out List<Color> toColorList,
   Player.SideColor aSide, Boolean aIsAssault)
  {
   // The two lists grow together, so they have equal lengths: one entry each when not an assault,
   // two each when an assault.
   fromColorList = new List<Color>();
   fromColorList.Add(new Color(0, 128, 255));
   // Black becomes a second source colour only for an assault.
   if (aIsAssault) {
    fromColorList.Add(Color.Black);
   }

   toColorList = new List<Color>();
   if (aIsAssault) {
    // Assault targets depend on the side: RED and WHITE each have their own pair, and every other
    // side uses the last pair.
    if (aSide == Player.SideColor.RED) {
     toColorList.Add(new Color(0, 0, 1));
     toColorList.Add(Color.Red);
    } else if (aSide == Player.SideColor.WHITE) {
     toColorList.Add(Color.Goldenrod);
     toColorList.Add(Color.White);
    } else {
     toColorList.Add(new Color(0, 64, 128));
     toColorList.Add(Color.White);
    }
   } else {
    // A non-assault image uses the side's own colour from Player.SideToColor.
    toColorList.Add(Player.SideToColor(aSide));
   }

  }


  public Texture2D GeneratePlayerUnitImage(Player.SideColor aSide,
    Texture2D aTransImage, SpriteSheetList aUnitSheet, Texture2D aUnitStrip)
  {
   int				index;
   Rectangle		the_rect;

   // The index comes from Utility.mInfantrySheet, but the rectangle is read from aUnitSheet at
   // that index, so it depends on both sheets listing their entries in the same order. Returns
   // null when no icon is found.
   index = FindClassItemIcon(Utility.mInfantrySheet, aSide, Utility.GetZoom());
   if (index < 0) {
    return null;
   }

   the_rect = aUnitSheet.GetItem(index).Rect;
   Texture2D		temp_texture;
   // Cuts the rectangle from aUnitStrip, then places it at offset (12, 12) onto the result of
   // CopyTexture2D(aTransImage).
   temp_texture = MyGraphics.CopyTexture2D(aUnitStrip, the_rect, 3);
   return MyGraphics.PlaceOntoImage(
     MyGraphics.CopyTexture2D(aTransImage), temp_texture, 12, 12);
  }


  public static string CLASS_NAME = typeof(UnitClassItem).ToString();
  static Logger logger = LogManager.GetCurrentClassLogger();
 }
}
