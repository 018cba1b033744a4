using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NLog;

namespace MidaRo.BribeVan
{
  /// <summary>Implements the idea of a drop down menu with children that are themselves
  /// drop lists</summary>
  [Serializable]
  public class DropMenuBar : SurfaceItem
  {
    //-------------------------------------------------------
    // the items saved in the file
    //-------------------------------------------------------
    public static String CLASS_NAME = typeof(DropMenuBar).Name;
    //---------------------------------------------------

    public const int INVALID = -1;
    /// <summary>
    /// Sentinel indexes. HEADER marks the header of a drop list, not one of its items.
    /// </summary>
    public const int HEADER = -2;

    /// <summary>
    /// These textures are drawn stretched as solid fills. The names say Color but the fields hold
    /// textures.
    /// </summary>
    Texture2D mBorderColor;
    Texture2D mInnerColor;
    SpriteFont mFont;
    Color mTextColor;
    /// <summary>
    /// Each entry is one drop-down, and the entries are laid out left to right in list order by
    /// Propagate.
    /// </summary>
    List<DropMenuList> mTheList;

    //-------------------------------------------------------
    // Public entry points
    //-------------------------------------------------------
    //---------------------------------------------------

    [XmlIgnore]
    public Texture2D BorderColor { set { mBorderColor = value; } get { return mBorderColor; } }
    [XmlIgnore]
    public Texture2D InnerColor { set { mInnerColor = value; } get { return mInnerColor; } }
    [XmlIgnore]
    public SpriteFont FontValue { set { mFont = value; } get { return mFont; } }
    public Color TextColor { set { mTextColor = value; } get { return mTextColor; } }
    public List<DropMenuList> TheList { set { mTheList = value; } get { return mTheList; } }

    //---------------------------------------------------
    // Construction
    //---------------------------------------------------
    /// <summary>Constructor</summary>
    public DropMenuBar()
    {
      Reset();
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Constructor</summary>
    public DropMenuBar(Texture2D aBorderColor, Texture2D aInnerColor, SpriteFont aFont, Color aTextColor, int aClientWidth)
    {
      // Uses the fixed name "deftMenu" when the caller gives no name.
      Set("deftMenu", aBorderColor, aInnerColor, aFont, aTextColor, aClientWidth);
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Constructor</summary>
    public DropMenuBar(String aName, Texture2D aBorderColor, Texture2D aInnerColor, SpriteFont aFont, Color aTextColor, int aClientWidth)
    {
      Set(aName, aBorderColor, aInnerColor, aFont, aTextColor, aClientWidth);
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Constructor</summary>
    public DropMenuBar(DropMenuBar aBar)
    {
      Set(aBar);
    }
    //---------------------------------------------------

    private void CalcBorderBox(int aClientWidth)
    {
      // if we don't have a font then we can't do anything
      if (mFont == null)
      {
        logger.Warn(CLASS_NAME + ".CalcBorderBox: Font is null, using tiny box");
        // Without a font, the fallback box is the same one Reset uses.
        mScreenArea = new Rectangle(10, 10, 300, 50);
        return;
      }

      // calc the font height
      Vector2 size = mFont.MeasureString("File");
      mScreenArea = new Rectangle(0, 0, aClientWidth, (int)size.Y + 10);
    }
    //---------------------------------------------------

    //---------------------------------------------------
    // Resets data
    //---------------------------------------------------
    public void Reset()
    {
      // Reset leaves the textures and font null, so Draw would fail until Set supplies them.
      Set("", new Rectangle(10, 10, 300, 50));
      mBorderColor = null;
      mInnerColor = null;
      mFont = null;
      mTextColor = Color.Black;
      mTheList = new List<DropMenuList>();
    }
    //---------------------------------------------------

    //---------------------------------------------------
    // Sets the entire data
    //---------------------------------------------------
    public void Set(DropMenuBar from)
    {
      // Each drop list is deep-copied through its copy constructor, while the textures and font
      // are shared references.
      Set(from.mName, from.mScreenArea);
      mBorderColor = from.mBorderColor;
      mInnerColor = from.mInnerColor;
      mFont = from.mFont;
      mTextColor = from.mTextColor;

      mTheList = new List<DropMenuList>();
      for (int i = 0; i < from.mTheList.Count; i++) { mTheList.Add(new DropMenuList(from.mTheList[i])); }
    }
    //---------------------------------------------------

    //---------------------------------------------------
    private void Set(String aName, Texture2D aBorderColor, Texture2D aInnerColor, SpriteFont aFont, Color aTextColor, int aClientWidth)
    {
      // Reset runs first so that mTheList starts empty. Any items added earlier are dropped.
      Reset();
      Set(aName, new Rectangle());
      mBorderColor = aBorderColor;
      mInnerColor = aInnerColor;
      mFont = aFont;
      mTextColor = aTextColor;
      // Runs after mFont is assigned, because CalcBorderBox depends on it.
      CalcBorderBox(aClientWidth);
    }
    //---------------------------------------------------
    
    //---------------------------------------------------
    /// <summary>Adds the specified item to the menu</summary>
    public void AddItem(DropMenuList item)
    {
      mTheList.Add(item);
    }
    //---------------------------------------------------
    
    //---------------------------------------------------
    /// <summary>Returns the number of items in the List</summary>
    public int GetCount()
    {
      return mTheList.Count;
    }
    //---------------------------------------------------

    //---------------------------------------------------
    public DropMenuList GetItem(int idx)
    {
      // A negative idx is not checked and will throw.
      if (idx >= mTheList.Count) return null;
      return mTheList[idx];
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Removes the item specified from the list</summary>
    public bool RemoveAt(int aIdx)
    {
      if (aIdx < 0 || aIdx >= mTheList.Count) { return false; }
      mTheList.RemoveAt(aIdx);
      return true;
    }
    //---------------------------------------------------
    
    //---------------------------------------------------
    // returns the index of the list whose header matches, returns -1 if not found.
    public int FindHeader(String aHeader)
    {
      for (int i = 0; i < mTheList.Count; i++)
      {
        // Matching is exact and case-sensitive, and the first match wins when descriptions repeat.
        if (mTheList[i].Header.Desc == aHeader) { return i; }
      }
      return -1;
    }
    //---------------------------------------------------
    
    //---------------------------------------------------
    // returns the list whose header matches or null if not found.
    public DropMenuList GetHeader(String aHeader)
    {
      for (int i = 0; i < mTheList.Count; i++)
      {
        DropMenuList list = mTheList[i];
        if (list.Header.Desc == aHeader) { return list; }
      }
      return null;
    }
    //---------------------------------------------------

    //---------------------------------------------------
    override
    public String ToString()
    {
      String bClr = "(null)";
      if (mBorderColor != null) bClr = "(set)";
      String iClr = "(null)";
      if (mInnerColor != null) iClr = "(set)";
      String outS = "DropMenuBar: mBorderColor=" + bClr + ", mInnerColor=" + iClr +
                                               ", mFont=" + mFont + ", mTextColor=" + mTextColor + "\r\n";
      outS += "item count=" + mTheList.Count() + "\r\n";
      for (int i = 0; i < mTheList.Count(); i++) { outS += "[" + i + "]:" + mTheList[i].ToString() + "\r\n"; }
      outS += "End of DropMenuBar";
      return outS;
    }
    //---------------------------------------------------
    
    //---------------------------------------------------
    /// <summary>Logs out the drop menu to the log specified</summary>
    /// <param name="indent">The text written at the start of each line.</param>
    /// <param name="hdr">The header line.</param>
    /// <param name="lvl">The log level.</param>
    public void Logit(String indent, String hdr, LogLevel lvl)
    {
      String bClr = "(null)";
      if (mBorderColor != null) bClr = "(set)";
      String iClr = "(null)";
      if (mInnerColor != null) iClr = "(set)";
      logger.Log(lvl, indent + hdr + " DropMenuBar: BorderColor=" + bClr + ", InnerColor=" + iClr +
                                               ", Font=" + mFont + ", TextColor=" + mTextColor);
      logger.Log(lvl, indent + "  ScreenArea=" + mScreenArea + ", item count=" + mTheList.Count() + ":");
      for (int i = 0; i < mTheList.Count(); i++) { mTheList[i].Logit(indent + "    ", "[" + i + "]:", lvl); }
      logger.Log(lvl, indent + "  End of DropMenuBar\r\n");
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Logs out the drop menu to the log specified in an easy to read format.</summary>
    /// <param name="indent">The text written at the start of each line.</param>
    /// <param name="hdr">The header line.</param>
    /// <param name="lvl">The log level.</param>
    public void LogitL(String indent, String hdr, LogLevel lvl)
    {
      String bClr = "(null)";
      if (mBorderColor != null) bClr = "(set)";
      logger.Log(lvl, indent + hdr + " DropMenuBar: BorderColor=" + bClr + ", TextColor=" + mTextColor + ", item count=" + mTheList.Count() + ":");
      for (int i = 0; i < mTheList.Count(); i++) { mTheList[i].LogitL(indent + "  ", "[" + i + "]:", lvl); }
      logger.Log(lvl, indent + "End of DropMenuBar\r\n");
    }
    //---------------------------------------------------

    //---------------------------------------------------
    // Make it into an XML string
    //---------------------------------------------------
    public String ToXML()
    {
      try
      {
        MemoryStream memoryStream = new MemoryStream();
        // XmlSerializer writes only public read/write properties and public fields, so the lists
        // go through TheList. The textures and font cannot be restored from XML.
        XmlSerializer xs = new XmlSerializer(typeof(DropMenuBar));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));
        xmlTextWriter.Formatting = Formatting.Indented;
        xmlTextWriter.Indentation = 2;
        xs.Serialize(xmlTextWriter, this);
        // The writer emits no byte order mark, so FromXML can read the string back.
        string output = UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray());
        return output;
      }
      catch (Exception ex) { logger.Error("DropMenuBar.ToXML: Exception '" + ex + "'"); throw new Exception("DropMenuBar_ToXML", ex); }
    }
    //---------------------------------------------------

    //---------------------------------------------------
    // converts a UTF8 byte array to a string
    //---------------------------------------------------
    static String UTF8ByteArrayToString(Byte[] characters)
    {
      UTF8Encoding encoding = new UTF8Encoding();
      String constructedString = encoding.GetString(characters);
      return (constructedString);
    }
    //---------------------------------------------------

    //---------------------------------------------------
    // Builds a DropMenuBar from the XML string.
    //---------------------------------------------------
    public DropMenuBar FromXML(String xml)
    {
      DropMenuBar aBar = null;
      // Null or empty input returns null without throwing.
      if (xml == null || xml.Length <= 0) { return aBar; }
      try
      {
        XmlSerializer serializer = new XmlSerializer(typeof(DropMenuBar));
        // Deserialization runs the parameterless constructor, which calls Reset, and then fills in
        // properties from the XML.
        aBar = (DropMenuBar)serializer.Deserialize(new StringReader(xml));
      }
      catch (Exception ex) { logger.Error("DropMenuBar.FromXML: Got exception '" + ex + "'"); throw new Exception("DropMenuBar_FromXML", ex); }
      return aBar;
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Writes the current drop menu contents as an XML string to a raw file</summary>
    public bool WriteFile(String fileName)
    {
      try
      {
        // The file is overwritten if it already exists, using UTF-8.
        StreamWriter outFile = new StreamWriter(fileName);
        String theString = ToXML();
        outFile.Write(theString);
        outFile.Close();
        return true;
      }
      catch (Exception ex) { logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + ex + "'"); return false; }
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Reads an XML list for a DropMenuBar from a raw file</summary>
    /// <param name="fileName">The full path name of the file.</param>
    /// <returns>T if successful, F otherwise.</returns>
    public bool ReadFile(String fileName)
    {
      try
      {
        StreamReader inFile = new StreamReader(fileName);
        String theString = inFile.ReadToEnd();
        inFile.Close();
        // If the file is empty, FromXML returns null and Set throws. That exception is caught
        // below, and the method returns false.
        this.Set(FromXML(theString));
      }
      catch (Exception ex) { logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + ex + "'"); return false; }
      return true;
    }
    //---------------------------------------------------

    //---------------------------------------------------
    /// <summary>Recalculates the various area boundaries for the various objects</summary>
    /// <remarks>This should be called after being read from a file and BEFORE linking in the function
    /// call info</remarks>
    //---------------------------------------------------
    public void Propagate()
    {
      int pos;
      Vector2 aPosition = new Vector2(0, 0);
      for (pos = 0; pos < mTheList.Count(); pos++)
      {
        DropMenuList aList = mTheList[pos];
        aList.Propagate(mScreenArea, aPosition, mFont, mTextColor, mBorderColor, mInnerColor);
        // A header's width must be known once its Propagate call has run, because the next list's
        // position depends on it.
        aPosition.X += aList.Header.Rect.Width;
      }
    }
    //-------------------------------------------------------

    //-------------------------------------------------------
    /// <summary>Finds the drop down and the item the mouse is on</summary>
    /// <param name="aMouseState">The current position of the mouse</param>
    /// <param name="newX">The header we are under</param>
    /// <param name="newY">The one we are under in the drop down part</param>
    public void GetMouseArea(MouseState aMouseState, out int newX, out int newY)
    {
      // let them check using the header first
      for (int i = 0; i < mTheList.Count; i++)
      {
        DropMenuList aList = mTheList[i];
        // The first list that reports a hit wins. newX is its index, and newY is its item index or
        // HEADER.
        aList.GetMouseArea(aMouseState, out newY);
        if (newY != INVALID) { newX = i; return; }
      }
      newX = INVALID;
      newY = INVALID;
    }
    //-------------------------------------------------------

    //-------------------------------------------------------
    /// <summary>Clears the selection state of the item specified</summary>
    //-------------------------------------------------------
    public void ClearExisting(int aCurrentX, int aCurrentY)
    {
      // HEADER and INVALID values are ignored here, and an x index beyond the list throws.
      if (aCurrentX == INVALID || aCurrentX == HEADER || aCurrentY == INVALID) { return; }
      DropMenuList aList = mTheList[aCurrentX];
      aList.ClearExisting(aCurrentY);
    }
    //-------------------------------------------------------
    
    //-------------------------------------------------------
    public void ClearAllExisting()
    {
      for (int ii = 0; ii < mTheList.Count; ii++)
      {
        // tell the list to do the same
        DropMenuList aList = mTheList[ii];
        // Passing INVALID asks each list to clear its whole selection state.
        aList.ClearExisting(INVALID);
      }
    }
    //-------------------------------------------------------

    //-------------------------------------------------------
    /// <summary>Shows the new selected area</summary>
    //-------------------------------------------------------
    public void NewMouseLoc(int aCurrentX, int aCurrentY)
    {
      if (aCurrentX == INVALID || aCurrentX == HEADER || aCurrentY == INVALID) { return; }
      DropMenuList aList = mTheList[aCurrentX];
      aList.NewMouseLoc(aCurrentY);
    }
    //-------------------------------------------------------

    //---------------------------------------------------
    /// <summary>Draws the surface item.</summary>
    /// <param name="gameTime">The game time.</param>
    /// <param name="aSpriteBatch">The sprite batch.</param>
    //---------------------------------------------------
    public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
    {
      // first, draw the border
      aSpriteBatch.Draw(mBorderColor, mScreenArea, new Rectangle(mScreenArea.X, mScreenArea.Y, mScreenArea.Width, mScreenArea.Height), Color.White);
      // next, draw the inside color
      Rectangle innerArea = new Rectangle(mScreenArea.X + 2, mScreenArea.Y + 2, mScreenArea.Width - 4, mScreenArea.Height - 4);
      aSpriteBatch.Draw(mInnerColor, innerArea, new Rectangle(innerArea.X, innerArea.Y, innerArea.Width, innerArea.Height), Color.White);

      for (int i = 0; i < mTheList.Count; i++)
      {
        DropMenuList aList = mTheList[i];
        aList.Draw(gameTime, aSpriteBatch);
      }

    }
    //-------------------------------------------------------
    
    //-------------------------------------------------------
    /// <summary>Returns the command for the Drop and Item index specified</summary>
    /// <param name="aDropIdx">The index of the drop down that we are on</param>
    /// <param name="aItemIdx">The index of the item</param>
    /// <returns>The command string from the XML file</returns>
    public String GetCommand(int aDropIdx, int aItemIdx)
    {
      logger.Debug(CLASS_NAME + ".GetCommand:1: aDropIdx=" + aDropIdx + ", aItemIdx=" + aItemIdx);
      // These checks come before the header test, so a HEADER drop index is rejected while a
      // HEADER item index is allowed.
      if (aDropIdx == INVALID || aDropIdx == HEADER || aItemIdx == INVALID)
      {
        logger.Error(CLASS_NAME + ".GetCommand: invalid idx!");
        return null;
      }
      if (mTheList == null) { logger.Error(CLASS_NAME + ".GetCommand: mTheList is null!"); return null; }
      if (aDropIdx < 0 || aDropIdx >= mTheList.Count) { return null; }
      DropMenuList aLst = mTheList[aDropIdx];

      // header is special
      if (aItemIdx == HEADER)
      {
        // Headers with no command or an inactive header yield null, so a caller can treat null as
        // "nothing to run".
        if (aLst.Header == null || aLst.Header.Command == null || aLst.Header.Command.Length < 1) { return null; }
        if (!aLst.Header.IsActive) { return null; }
        return aLst.Header.Command;
      }
      if (aItemIdx >= aLst.GetCount())
      {
        logger.Error(CLASS_NAME + ".GetCommand: aItemIdx=" + aItemIdx + " out of range!");
        return null;
      }
      DropMenuItem aItem = aLst.GetItem(aItemIdx);
      if (aItem.Command == null || aItem.Command.Length < 1) { return null; }
      if (!aItem.IsActive) { return null; }
      return aItem.Command;
    }
    //-------------------------------------------------------
    
    //-------------------------------------------------------
    public void DeactivateNamedItems()
    {
      for (int i = 0; i < mTheList.Count; i++) { mTheList[i].DeactivateNamedItems(); }
    }
    //-------------------------------------------------------
    
    //-------------------------------------------------------
    public bool MakeCommandActive(String aCommand, bool aActiveFlag)
    {
      for (int i = 0; i < mTheList.Count; i++)
      {
        // Stops at the first list that reports a match, so only the first matching command
        // changes.
        if (mTheList[i].MakeCommandActive(aCommand, aActiveFlag)) { return true; }
      }
      return false;
    }
    //-------------------------------------------------------
    
    //-------------------------------------------------------
    override
    public String GetDerivedType() { return CLASS_NAME; }
    //-------------------------------------------------------
  }
}
