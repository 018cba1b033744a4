/*
 * Holds help content as a list of named HelpPages, each a list of PageItems, together with a
 * ColorList and default color names and font size, and saves and loads it as indented UTF-8 XML
 * through XmlSerializer. Only the string and int settings go into the XML; the Color and
 * SpriteFont values are marked XmlIgnore and rebuilt by SetDerived. Loading runs ReadFile, then
 * FromXML into a fresh object, then SetDerived with the caller's font and texture lists, and
 * finally Set copies that object into this one. Writing calls Compress on each page's items before
 * ToXML. Set rebuilds page and item lists through copy constructors, so a copied list can be
 * edited apart from its source.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidaRo.QuadaTor;
using NLog;

/*----------------------------------------------------------------
 *  HelpList and HelpPage classes
 *    These are serializable xml objects (classes), with
 *      FromXML to populate an instance from an xml string
 *      and ToXML to write an instance to an xml string.
 */
namespace MidaRo.BribeVan {
   // --------------HelpList ------------------------------
   [Serializable()]
   public class HelpList {
      /// <summary>
      /// Full type name, used as the prefix of log messages.
      /// </summary>
      public static string CLASS_NAME = typeof(HelpList).ToString();
      private static Logger logger = LogManager.GetCurrentClassLogger();

      private ColorList mColorList;
      private List<HelpPage> mTheList;
      /// <summary>
      /// Color names; they are resolved against mColorList into mDeftBackC and mDeftTextC by
      /// SetColorFont.
      /// </summary>
      private string mDeftBackColor;
      private string mDeftTextColor;
      /// <summary>
      /// Size part of the font content name SetColorFont looks up; for example 12 gives
      /// "Arial12Bold" or "Arial12".
      /// </summary>
      private int mDeftFontSize;
      /// <summary>
      /// Index of the current page; InstrucScreen.EnterScreen sets it to 0 and reads the page at
      /// it.
      /// </summary>
      private int mCurIdx;
      private Color mDeftBackC;
      private Color mDeftTextC;
      /// <summary>
      /// Resolved from the font list by SetColorFont; null when no font list was given.
      /// </summary>
      private SpriteFont mDeftFont;

      public ColorList ColorListValue {
         get { return mColorList; }
         set { mColorList = value;}
      }

      public List<HelpPage> TheList {
         get { return mTheList; }
         set { mTheList = value; }
      }

      public string DeftBackColor {
         get { return mDeftBackColor; }
         set { mDeftBackColor = value; }
      }

      /// <summary>
      /// Not serialized; SetDerived rebuilds it from DeftBackColor after loading.
      /// </summary>
      [XmlIgnore()]
      public Color DeftBackC {
         get { return mDeftBackC; }
         set { mDeftBackC = value; }
      }

      public string DeftTextColor {
         get { return mDeftTextColor; }
         set { mDeftTextColor = value; }
      }

      [XmlIgnore()]
      public Color DeftTextC {
         get { return mDeftTextC; }
         set { mDeftTextC = value; }
      }

      public int DeftFontSize {
         get { return mDeftFontSize; }
         set { mDeftFontSize = value; }
      }

      /// <summary>
      /// Not serialized; with no font list given it stays null.
      /// </summary>
      [XmlIgnore()]
      public SpriteFont DeftFont {
         get { return mDeftFont; }
         set { mDeftFont = value; }
      }

      public int CurIdx {
         get { return mCurIdx; }
         set { mCurIdx = value; }
      }

      /// <summary>
      /// Reset leaves empty page and color lists, back color "tan", text color "black" and font
      /// size 0.
      /// </summary>
      public HelpList() {
         Reset();
      }

      /// <summary>
      /// Set does not run Reset, so aList must be non-null and have non-null page and color lists.
      /// </summary>
      public HelpList( HelpList aList ) {
         Set( aList );
      }

      /// <summary>
      /// Stores the page reference as given, with no copy and no check for a duplicate Name.
      /// </summary>
      public void AddItem( HelpPage item ) {
         mTheList.Add( item );
      }

      public int GetCount() {
         return mTheList.Count;
      }

      // Returns null if no item at specified position (index in the List).
      public HelpPage GetItem( int idx ) {
         // Only the upper bound is checked; a negative index reaches the List indexer, which
         // throws ArgumentOutOfRangeException.
         if( idx>=mTheList.Count ) {
            return null;
         }
         return mTheList[idx];
      }

      // Returns false if index isn't within the List.
      public bool RemoveAt( int aIdx ) {
         if( aIdx<0 || aIdx>=mTheList.Count ) {
            return false;
         }
         mTheList.RemoveAt( aIdx );
         return true;
      }

      // Finds the index in the ColorList of the color with the specified name.  If the Color
      // isn't present, returns -1.
      public int FindColor( string aColor ) {
         // Names are compared with ordinal, case-sensitive string equality, and the first match
         // wins.
         for( int i=0; i<mColorList.GetCount(); i++ ) {
            if( mColorList.GetItem(i).Name==aColor ) {
               return i;
            }
         }
         return -1;
      }

      // Finds the index of the HelpPage with the specified Link.  If the Link isn't present,
      // returns -1.
      public int FindLink( string aLink ) {
         // A link matches a page by the page's Name; with duplicate names the lowest index wins.
         for( int i=0; i<mTheList.Count; i++ ) {
            if( mTheList[i].Name==aLink ) {
               return i;
            }
         }
         return -1;
      }

      public override string ToString() {
         // "null" is shown for a missing list so this can be called on a partly built object.
         string tmpCnt = "null";
         string colorCnt = "null";
         if( mTheList!=null ) {
            tmpCnt = mTheList.Count().ToString(); 
         }
         if( mColorList!=null ) {
            colorCnt = mColorList.GetCount().ToString();
         }
         return "HelpList cnt="+tmpCnt+", ColorList cnt="+colorCnt+", DeftBackColor='"+mDeftBackColor+
                 "', DeftTextColor='"+mDeftTextColor+"', DeftFontSize="+mDeftFontSize+
                 ", CurIdx="+mCurIdx;
      }

      /// <summary>
      /// Pages are logged two spaces deeper than the header; mTheList must be non-null, unlike
      /// mColorList, which is checked.
      /// </summary>
      public void Logit( string indent, string hdr, LogLevel lvl ) {
         logger.Log( lvl, indent+hdr+" HelpList:");
         logger.Log( lvl, indent+"DeftBackColor='"+mDeftBackColor+"', DeftTextColor='"+mDeftTextColor+"', DeftFontSize="+mDeftFontSize+", CurIdx="+mCurIdx);
         if( mColorList!=null ) {
            mColorList.Logit( indent, "", lvl );
         } else {
            logger.Log( lvl, indent + "  ColorList is null" );
         }
         logger.Log( lvl, indent+"HelpPages: item count="+mTheList.Count()+":");
         for( int i=0; i<mTheList.Count(); i++ ) {
            mTheList[i].Logit( indent+"  ", "["+i+"]:", lvl );
         }
         logger.Log( lvl, indent + "End of HelpList" );
      }

      /// <summary>
      /// Same layout as Logit, but the header is left out when hdr is empty, and members log
      /// through their LogitL.
      /// </summary>
      public void LogitL( string indent, string hdr, LogLevel lvl ) {
         if( hdr=="" ) {
            logger.Log( lvl, indent+"HelpList:");
         } else {
            logger.Log( lvl, indent+hdr+" HelpList:");
         }
         logger.Log( lvl, indent+"DeftBackColor='"+mDeftBackColor+"', DeftTextColor='"+mDeftTextColor+"', DeftFontSize="+mDeftFontSize+", CurIdx="+mCurIdx);
         if( mColorList!=null ) {
            mColorList.LogitL( indent, "", lvl );
         } else {
            logger.Log( lvl, indent + "ColorList is null" );
         }
         logger.Log( lvl, indent+"HelpPages: item count="+mTheList.Count()+":");
         for( int i=0; i<mTheList.Count(); i++ ) {
            mTheList[i].LogitL( indent+"  ", "["+i+"]:", lvl );
         }
         logger.Log( lvl, indent + "End of HelpList" );
      }

      public string ToXML() {
         try {
            MemoryStream ms = new MemoryStream();
            // Serializes the whole object graph; XmlIgnore members are skipped.
            XmlSerializer xml = new XmlSerializer( typeof( HelpList ) );
            // The writer emits no byte order mark, so FromXML can read the string back.
            XmlTextWriter xmlData = new XmlTextWriter( ms, new UTF8Encoding(false) );
            xmlData.Formatting = Formatting.Indented;
            xmlData.Indentation = 2;
            xml.Serialize( xmlData, this );
            // The bytes are decoded back to a string so callers get text, not a byte array.
            return UTF8ByteArrayToString( ms.ToArray() );
        } catch( Exception ex ) {
            logger.Error( "HelpList.ToXML: Exception '"+ex+"'" );
            // The wrapped exception is caught by WriteFile, which logs it and returns false.
            throw new Exception( "HelpList_ToXML", ex );
        }
      }

      static string UTF8ByteArrayToString( byte[] characters ) {
         UTF8Encoding encoding = new UTF8Encoding();
         string constructedString = encoding.GetString(characters);
         return (constructedString);
      }
      /// <summary>
      /// Does not change this object; it returns a new HelpList, or null when xml is null or empty.
      /// XmlSerializer builds the result through the public parameterless constructor, so Reset
      /// runs first.
      /// </summary>
      public HelpList FromXML( string xml ) {
         HelpList temp = null;
         if( xml!=null && xml.Length>0 ) {
            try {
               XmlSerializer xmlStream = new XmlSerializer( typeof ( HelpList ) );
               temp = ( HelpList )xmlStream.Deserialize(new StringReader( xml ) );
            } catch( Exception ex ) {
               logger.Error( "HelpList.FromXML: Got exception '"+ex+"'" );
               // Malformed XML ends up here; ReadFile catches the wrapper and returns false.
               throw new Exception( "HelpList_FromXML", ex );
            }
         }
         return temp;
      }

      public bool WriteFile( string fileName ) {
         try {
            int i;
            // Opening the writer creates the file or overwrites an existing one before any XML is
            // built.
            StreamWriter sw = new StreamWriter( fileName );
            for( i=0; i<mTheList.Count; i++) {
               // Items are compressed in this list's own pages, so the in-memory items also stay
               // in compressed form after the call.
               mTheList[i].Compress();
            }
            string xmlstr = ToXML();
            sw.Write( xmlstr );
            sw.Close();
         } catch( Exception ex ) {
            logger.Error( CLASS_NAME+".WriteFile: Got exception '"+ex+"'" );
            return false;
         }
         return true;
      }

      /// <summary>
      /// Returns false on any exception; a failure before the final Set leaves this object's fields
      /// untouched.
      /// </summary>
      public bool ReadFile( 
            string          fileName, 
            SpriteFontList  aFontList,
            TextureList     aTextureList ) {
         try {
            StreamReader sr = new StreamReader( fileName );
            string xmlstr = sr.ReadToEnd();
            sr.Close();
            // An empty file gives null here, so the SetDerived call that follows throws and the
            // method returns false.
            HelpList tmpHl = FromXML( xmlstr );
            // Derived colors and fonts are built on the temporary object first, so Set copies them
            // along with the stored values.
            tmpHl.SetDerived( aFontList, aTextureList );
            Set( tmpHl );
         } catch( Exception ex ) {
            logger.Error( CLASS_NAME+".ReadFile: Got exception '"+ex+"'" );
            return false;
         }
         return true;
      }

      /// <summary>
      /// Self-test that logs each step and returns false at the first failed check; it writes
      /// helplist.xml in the current directory and reads it back.
      /// </summary>
      public static bool Tester() {
         PageItem pg1 = new PageItem( 5, 7, "link1", 12, "green", "text1", "image1", null, null );
         PageItem pg2 = new PageItem( 15, 7, "link2", 14, "green", "text2", "image2", null, null );
         PageItem pg3 = new PageItem( 25, 7, "link3", 16, "green", "text3", "image3", null, null );
         HelpPage hp1;
         HelpPage hp2;
         HelpPage hp3;
         ColorList cl1 = new ColorList();
         cl1.AddItem( new ColorItem( "red", 255, 0, 0 ) );
         cl1.AddItem( new ColorItem( "green", 0, 255, 0 ) );
         cl1.AddItem( new ColorItem( "blue", 0, 0, 255 ) );
         int     pi;

         logger.Info("");

         hp1  = new HelpPage();
         logger.Info(CLASS_NAME + ".Tester:2: empty hp1='" + hp1.ToString() + "'");

         hp2 = new HelpPage();
         hp2.AddItem( pg1 );
         hp2.AddItem( pg2 );
         hp2.AddItem( pg3 );
         hp2.Logit( "  ", CLASS_NAME+".Tester:3: pi2:", LogLevel.Info );

         // hp3 starts as a copy of hp2 and then gets changed text on its first item; logging both
         // shows how far the copy is separate.
         hp3 = new HelpPage( hp2 );
         hp3.GetItem(0).Text = "CHanged text";
         hp3.Compress();
         hp3.LogitL( "  ", CLASS_NAME+".Tester:3.5: pi3:", LogLevel.Info );

         logger.Info("");
         HelpList gl1 = new HelpList();
         gl1.ColorListValue = cl1;
         gl1.AddItem( hp1 );
         gl1.Logit( "  ", CLASS_NAME+".Tester:4: 1 item list:", LogLevel.Info );

         logger.Info("");
         // gl2 copies gl1's single page and then gets hp2 and hp3, giving three pages.
         HelpList gl2 = new HelpList( gl1 );
         gl2.AddItem( hp2 );
         gl2.AddItem( hp3 );
         logger.Info("  "+ CLASS_NAME+".Tester:4.5: 3 item list='" + gl2.ToString() );

         logger.Info("");
         // "blue" is the third color added, so pi is 2; that index is then passed to RemoveAt,
         // which removes page index 2 (hp3).
         pi = gl2.FindColor( "blue" );
         if( pi<0 ) {
            logger.Info( CLASS_NAME+".Tester: FindColor(blue) failed, returning false" );
            return false;
         }
         if( gl2.FindColor( "gold" )>=0 ) {
            logger.Error( CLASS_NAME+".Tester: FindColor(gold) succeeded, returning false" );
            return false;
         }
         if( !gl2.RemoveAt( pi ) ) {
            logger.Error( CLASS_NAME+".Tester: gl2.RemoveAt("+pi+") failed, returning false" );
            return false;
         }
         gl2.LogitL( "  ", CLASS_NAME+".Tester:5: After remove, gl2:", LogLevel.Error );
         logger.Info("");

         if( !gl2.WriteFile( "helplist.xml" ) ) {
            logger.Error( CLASS_NAME+".Tester:6: WriteFile(helplist.xml) failed, returning false" );
            return false;
         }
         // Reading replaces gl1's content with the written three-page list minus the removed page.
         if( !gl1.ReadFile( "helplist.xml", null, null ) ) {       // No fonts or textures, ok for test.
            logger.Error( CLASS_NAME+".Tester:7: ReadFile(helplist.xml) failed, returning false" );
            return false;
         }
         gl1.Logit( "  ", "After ReadFile:", LogLevel.Info );
         return true;
      }

      /// <summary>
      /// Looks the name up through ColorList.FindName and returns Color.Black for a name that is
      /// not found.
      /// </summary>
      public Color GetColor( string aName ) {
         int pi = mColorList.FindName( aName );
         if( pi<0 ) {
            return Color.Black;
         }
         return mColorList.GetItem( pi ).ColorValue;
      }

      private void Reset() {
         mColorList = new ColorList();
         mTheList = new List<HelpPage>();
         mDeftBackColor = "tan";
         mDeftTextColor = "black";
         mDeftFontSize  = 0;
         mCurIdx        = 0;
         // Run last so the derived colors and font match the defaults just set.
         SetDerived( null, null );
      }

      /// <summary>
      /// Overwrites every field. Pages and the ColorList are new copies, but mDeftFont and the
      /// Color values are taken over as they are.
      /// </summary>
      private void Set( HelpList from ) {
          mTheList = new List<HelpPage>(); 
          for (int i = 0; i < from.mTheList.Count; i++) {
              mTheList.Add(new HelpPage(from.mTheList[i])); 
          }

         mColorList     = new ColorList( from.mColorList );
         mDeftBackColor = from.mDeftBackColor;
         mDeftBackC     = from.mDeftBackC;
         mDeftTextColor = from.mDeftTextColor;
         mDeftTextC     = from.mDeftTextC;
         mDeftFontSize  = from.mDeftFontSize;
         mDeftFont      = from.mDeftFont;
         mCurIdx        = from.mCurIdx;
      }

      /// <summary>
      /// Default colors and font are resolved first; then each ColorItem is uncompressed and each
      /// page passes the font and texture lists on to its items.
      /// </summary>
      private void SetDerived( SpriteFontList aFontList, TextureList aTextureList ) {
         SetColorFont( aFontList );
         for( int i=0; i<mColorList.GetCount(); i++ ) {
            mColorList.GetItem(i).Uncompress();
         }
         foreach( HelpPage gi in mTheList ) {
            gi.SetDerived( aFontList, aTextureList ); 
         }
      }

      private void SetColorFont( SpriteFontList aFontList ) {
         mDeftBackC = GetColor( mDeftBackColor );
         mDeftTextC = GetColor( mDeftTextColor );
         if( aFontList!=null ) {
            // The bold variant is preferred; for size 14 this tries "Arial14Bold", then "Arial14".
            SpriteFontItem fontItem = aFontList.GetContentName( "Arial"+mDeftFontSize+"Bold" );
            if( fontItem==null ) {
               fontItem = aFontList.GetContentName( "Arial"+mDeftFontSize );
            }
            // If neither name exists, fontItem is null and this line throws, which ReadFile
            // catches.
            mDeftFont = fontItem.SpriteFontValue;
         } else {
            mDeftFont = null;
         }
      }
   }

   // ---------------HelpPage ---------------------
   // Named list of PageItems.
   [Serializable()]
   public class HelpPage {
      /// <summary>
      /// Full type name, used as the prefix of log messages.
      /// </summary>
      public static string CLASS_NAME = typeof(HelpPage).ToString();
      private static Logger logger = LogManager.GetCurrentClassLogger();

      /// <summary>
      /// HelpList.FindLink matches a PageItem's Link against this value.
      /// </summary>
      private string mName;
      private List<PageItem> mTheList;

      public List<PageItem> TheList {
         get { return mTheList; }
         set { mTheList = value; }
      }

      public string Name {
         get { return mName; }
         set { mName = value; }
      }

      /// <summary>
      /// Starts with an empty item list and an empty Name.
      /// </summary>
      public HelpPage() {
         Reset();
      }

      public HelpPage( HelpPage aList ) {
         Set( aList );
      }

      /// <summary>
      /// Stores the item reference without copying it.
      /// </summary>
      public void AddItem( PageItem item ) {
         mTheList.Add( item );
      }

      public int GetCount() {
         return mTheList.Count;
      }

      // Returns null if no item at specified position (index in the List).
      public PageItem GetItem( int idx ) {
         // Only the upper bound is checked; a negative index makes the List indexer throw.
         if( idx>=mTheList.Count ) {
            return null;
         }
         return mTheList[idx];
      }

      // Returns false if index isn't within the List.
      public bool RemoveAt( int aIdx ) {
         if( aIdx<0 || aIdx>=mTheList.Count ) {
            return false;
         }
         mTheList.RemoveAt( aIdx );
         return true;
      }

      // Finds the index of the PageItem at the Over (left) position.  If not present,
      // returns -1.
      public int FindOver( int aOver ) {
         // Returns the first match in list order. Over can be rewritten by InstrucScreen's layout,
         // so after layout this compares resolved positions.
         for( int i=0; i<mTheList.Count; i++ ) {
            if( mTheList[i].Over==aOver ) {
               return i;
            }
         }
         return -1;
      }

      public override string ToString() {
         // One line per item, separated by CR LF, between a header line and an end marker.
         string outstr = "HelpPage: Name='"+mName+"', item count="+mTheList.Count()+"\r\n";
         for( int i=0; i<mTheList.Count(); i++ ) {
            outstr += "["+i+"]:"+mTheList[i].ToString()+"\r\n";
         }
         outstr += "End of HelpPage";
         return outstr;
      }

      public void Logit( string indent, string hdr, LogLevel lvl ) {
         logger.Log( lvl, indent+hdr+" HelpPage: Name='"+mName+"', item count="+mTheList.Count()+":");
         for( int i=0; i<mTheList.Count(); i++ ) {
            mTheList[i].Logit( indent+"  ", "["+i+"]:", lvl );
         }
         logger.Log( lvl, indent + "End of HelpPage" );
      }

      public void LogitL( string indent, string hdr, LogLevel lvl ) {
         logger.Log( lvl, indent+hdr+" HelpPage: Name='"+mName+"', item count="+mTheList.Count()+":");
         for( int i=0; i<mTheList.Count(); i++ ) {
            mTheList[i].LogitL( indent+"  ", "["+i+"]:", lvl );
         }
         logger.Log( lvl, indent + "End of HelpPage" );
      }

      /// <summary>
      /// Same scheme as HelpList.ToXML: indented UTF-8 without a byte order mark, and failures are
      /// wrapped and rethrown.
      /// </summary>
      public string ToXML() {
         try {
            MemoryStream ms = new MemoryStream();
            XmlSerializer xml = new XmlSerializer( typeof( HelpPage ) );
            XmlTextWriter xmlData = new XmlTextWriter( ms, new UTF8Encoding(false) );
            xmlData.Formatting = Formatting.Indented;
            xmlData.Indentation = 2;
            xml.Serialize( xmlData, this );
            return UTF8ByteArrayToString( ms.ToArray() );
        } catch( Exception ex ) {
            logger.Error( "HelpPage.ToXML: Exception '"+ex+"'" );
            throw new Exception( "HelpPage_ToXML", ex );
        }
      }

      static string UTF8ByteArrayToString( byte[] characters ) {
         UTF8Encoding encoding = new UTF8Encoding();
         string constructedString = encoding.GetString(characters);
         return (constructedString);
      }

      /// <summary>
      /// Leaves this object alone and returns a new HelpPage, or null for null or empty input.
      /// </summary>
      public HelpPage FromXML( string xml ) {
         HelpPage temp = null;
         if( xml!=null && xml.Length>0 ) {
            try {
               XmlSerializer xmlStream = new XmlSerializer( typeof ( HelpPage ) );
               temp = ( HelpPage )xmlStream.Deserialize(new StringReader( xml ) );
            } catch( Exception ex ) {
               logger.Error( "HelpPage.FromXML: Got exception '"+ex+"'" );
               throw new Exception( "HelpPage_FromXML", ex );
            }
         }
         return temp;
      }

      public bool WriteFile( string fileName ) {
         try {
            int i;
            StreamWriter sw = new StreamWriter( fileName );
            // Items are compressed in place before serializing, so they stay compressed
            // afterwards.
            for( i=0; i<mTheList.Count; i++) {
               mTheList[i].Compress();
            }
            string xmlstr = ToXML();
            sw.Write( xmlstr );
            sw.Close();
         } catch( Exception ex ) {
            logger.Error( CLASS_NAME+".WriteFile: Got exception '"+ex+"'" );
            return false;
         }
         return true;
      }

      /// <summary>
      /// There is no SetDerived step here. An empty file gives null from FromXML, Set then throws,
      /// and the method returns false.
      /// </summary>
      public bool ReadFile( string fileName ) {
         try {
            StreamReader sr = new StreamReader( fileName );
            string xmlstr = sr.ReadToEnd();
            sr.Close();
            Set( FromXML( xmlstr ) );
         } catch( Exception ex ) {
            logger.Error( CLASS_NAME+".ReadFile: Got exception '"+ex+"'" );
            return false;
         }
         return true;
      }

      /// <summary>
      /// Self-test of copying, FindOver and RemoveAt; returns false at the first failed check.
      /// </summary>
      public static bool Tester() {
         logger.Info("");
         PageItem pi1 = new PageItem();
         logger.Info(CLASS_NAME+".Tester:2: empty pi1='" + pi1.ToString() + "'");

         PageItem pi2 = new PageItem( 5, 10, "", 12, "green", "text", "image", null, null );
         pi2.Logit( "  ", CLASS_NAME+".Tester:3: pi2:", LogLevel.Info );

         PageItem pi3 = new PageItem( pi2 );
         pi3.Link = "link";
         pi3.Over = 20;
         pi3.Compress();
         pi3.LogitL( "  ", CLASS_NAME+".Tester:3.5: pi3:", LogLevel.Info );

         HelpPage gl1 = new HelpPage();
         gl1.AddItem( pi1 );
         gl1.Logit( "  ", CLASS_NAME+".Tester:4: 1 item list:", LogLevel.Info );

         HelpPage gl2 = new HelpPage( gl1 );
         gl2.AddItem( pi2 );
         gl2.AddItem( pi3 );
         logger.Info("  "+ CLASS_NAME+".Tester:4.5: 3 item list='" + gl2.ToString() );

         // Expected to find pi2, whose Over is 5; pi3 was a copy of pi2 moved to Over 20.
         int pi = gl2.FindOver( 5 );
         if( pi<0 ) {
            logger.Error( CLASS_NAME+".Tester: FindOver(5) failed, returning false" );
            return false;
         }
         if( gl2.FindOver( 2 )>=0 ) {
            logger.Error( CLASS_NAME+".Tester: FindOver(2) succeeded, returning false" );
            return false;
         }
         if( !gl2.RemoveAt( pi ) ) {
            logger.Error( CLASS_NAME+".Tester: gl2.RemoveAt("+pi+") failed, returning false" );
            return false;
         }
         gl2.LogitL( "  ", CLASS_NAME+".Tester:5: After remove, gl2:", LogLevel.Info );
         return true;
      }

      /// <summary>
      /// Same search as FindOver, but returns the item itself, or null when no item matches.
      /// </summary>
      public PageItem GetOver( int aOver ) {
         for( int i=0; i<mTheList.Count; i++ ) {
            PageItem gi = mTheList[i];
            if( gi.Over==aOver ) {
               return gi;
            }
         }
         return null;
      }

      /// <summary>
      /// Passes the call on to each item; HelpList.WriteFile does the same before saving.
      /// </summary>
      public void Compress() {
         foreach( PageItem gi in mTheList ) {
            gi.Compress(); 
         }
      }

      /// <summary>
      /// Passes the font and texture lists on to each item; HelpList.SetDerived calls this after
      /// loading.
      /// </summary>
      public void SetDerived( SpriteFontList aFontList, TextureList aTextureList ) {
         foreach( PageItem gi in mTheList ) {
            gi.SetDerived( aFontList, aTextureList );
         } 
      }

      private void Reset() {
         mTheList = new List<PageItem>();
         mName    = "";
      }
      /// <summary>
      /// Each item is a new PageItem built from the source item, so the two lists are separate List
      /// objects.
      /// </summary>
      private void Set( HelpPage from ) {
          mTheList = new List<PageItem>(); 
          for (int i = 0; i < from.mTheList.Count; i++) {
            mTheList.Add(new PageItem( from.mTheList[i]) ); 
          }
         mName = from.mName;
      }

   }
}
