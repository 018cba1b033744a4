using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using NLog;

using MidaRo.QuadaTor;

namespace MidaRo.BribeVan
{

  /// <summary>
  /// A single drop-down: a header item plus the items shown beneath it when expanded, with shared
  /// font, colors and border textures.
  /// </summary>
  [Serializable]
  public class DropMenuList
  {
#region Class Info ....
    // static class info
    public static string CLASS_NAME = typeof(DropMenuList).ToString();
    static Logger logger = LogManager.GetCurrentClassLogger();
#endregion

#region Constructors....

    // defaut constructor
    public DropMenuList()
    {
      Reset();
    }

    // constructor with the header item
    public DropMenuList(DropMenuItem aHeaderItem, SpriteFont aFont, 
      Color aTextColor, Texture2D aBorderColor, Texture2D aInnerColor)
    {
      // Reset first so the list and header always exist even when a null header is passed.
      Reset();
      mFont = aFont;
      mTextColor = aTextColor;
      mBorderColor = aBorderColor;
      mInnerColor = aInnerColor;
      if (aHeaderItem != null)
        mHeader = new DropMenuItem(aHeaderItem);
      else
      {
        logger.Info("DropMenuList(HeaderItem): null HeaderItem passed. Reset.");
      }
    }
    // constructor with the header item
    public DropMenuList(DropMenuItem aHeaderItem)
    {
      Reset();
      if (aHeaderItem != null)
        mHeader = new DropMenuItem(aHeaderItem);
      else
      {
        logger.Warn("DropMenuList(HeaderItem): null HeaderItem passed. Reset.");
      }
    }

    // constructor with a full DropMenuList
    public DropMenuList(DropMenuList aList)
    {
      // Copies from another list, deep-copying its items and header.
      if (aList != null)
      {
        Set(aList);
      }
      else
        Reset();
    }
    #endregion

#region Accessors & Mutators .....
    // Font
    private SpriteFont mFont;
    [XmlIgnore]
    public SpriteFont FontValue
    {
      get { return mFont; }
      set { mFont = value; }
    }
    // TextColor
    private Color mTextColor;
    public Color TextColor
    {
      get { return mTextColor; }
      set { mTextColor = value; }
    }
    // Header
    private DropMenuItem mHeader;
    public DropMenuItem Header
    {
      get { return mHeader; }
      set { mHeader = value; }
    }
    // IsExpanded
    private bool mIsExpanded;
    public bool IsExpanded
    {
      get { return mIsExpanded; }
      set { mIsExpanded = value; }
    }
    // TheList
    private List<DropMenuItem> mTheList;
    public List<DropMenuItem> TheList
    {
      get { return mTheList; }
      set { mTheList = value; }
    }
#endregion
    //-----------------------------------------------------------------------
#region Basic Methods .....

    public void Reset()
    {
      mBorderColor = null;
      mInnerColor = null;
      mFont = null;
      mTextColor = Color.Black;
      mTheList = new List<DropMenuItem>();
      mHeader = new DropMenuItem();
      // Stays empty until Propagate runs, and Draw shows no list while its width is below one.
      mListRect = Rectangle.Empty;
      mIsExpanded = false;
    }

    // implement a complete copy
    public void Set(DropMenuList from)
    {
      // attempt a deep copy
      mTheList = new List<DropMenuItem>();
      // The item list is always rebuilt, so this list shares no item objects with the source.
      if (from == null)
      {
        mHeader = new DropMenuItem();
      }
      else // copy all the data from "from"
      {
        // Textures and font are shared references, not copied.
        mBorderColor = from.mBorderColor;
        mInnerColor = from.mInnerColor;
        mFont = from.mFont;
        mTextColor = from.mTextColor;
        mIsExpanded = from.mIsExpanded;
        for (int i = 0; i < from.mTheList.Count; i++)
          mTheList.Add(new DropMenuItem(from.mTheList[i]));
        if (from.mHeader != null)
          mHeader = new DropMenuItem(from.mHeader);
        else
          mHeader = new DropMenuItem();
      }
    }

    public void AddItem(DropMenuItem item)
    {
      mTheList.Add(item);
    }

    public int GetCount()
    {
      // Returns minus one when there is no list, which differs from the zero returned for an empty
      // one.
      if (mTheList == null)
      {
        return -1;
      }
      else
        return mTheList.Count;
    }

    // return item at index "idx"
    public DropMenuItem GetItem(int idx)
    {
      if (mTheList == null)
      {
        return null;
      }
      // Out-of-range indexes return null rather than throwing.
      if ((idx < 0) || (idx >= mTheList.Count))
      {
        return null;
      }
      else
        return mTheList[idx];
    }

    // get rid of this item
    public bool RemoveAt(int aIdx)
    {
      if ((mTheList == null) || (aIdx < 0) || (aIdx >= mTheList.Count))
      {
        return false;
      }
      mTheList.RemoveAt(aIdx);
      return true;
    }

    // locate the specified item by its desc
    public int FindDropMenuDesc(string aDropMenuDesc)
    {

      if ((aDropMenuDesc == null) || (mTheList == null))
      {
        return -1;
      }

      // Returns the first match only when descriptions repeat.
      for (int i = 0; i < mTheList.Count; i++)
      {
        if (mTheList[i].Desc == aDropMenuDesc)
        {
          return i;
        }
      }

      return -1;
    }

    // return the named desc
    public DropMenuItem GetDropMenuDesc(string aDropMenuDesc)
    {

      if ((aDropMenuDesc == null) || (mTheList == null))
      {
        return null;
      }

      for (int i = 0; i < mTheList.Count; i++)
      {
        DropMenuItem aItem = mTheList[i];

        if (aItem.Desc == aDropMenuDesc)
        {
          return (aItem);
        }
      }

      return (null);
    }

    // only affect those elements with actual actions
    public void DeactivateNamedItems()
    {
      // now search the ones with something in mCommand
      for (int idx = 0; idx < mTheList.Count; idx++)
      {
        // turn off "mIsActive" but ensure we check for things like 'Load...'
        DropMenuItem aItem = mTheList[idx];
        // Items with an empty command stay as they are; a null command would throw here.
        if (aItem.Command.Length > 0)
          aItem.IsActive = false;
      }
    }

    // implement the ToString Overloaded method for debug/monitoring purposes
    public override string ToString()
    {
      // deal with the Header first
      string headerStr = "(null)";
      if (mHeader != null)
        headerStr = mHeader.ToString();

      // the font just prints out right now, need a more integrated approach here
      string fontStr = "(null)";
      if (mFont != null)
        fontStr = mFont.ToString();

      // and the Count too
      string countStr = "(null)";
      if (mTheList != null)
        countStr = mTheList.Count.ToString();

      // now the start of the return string
      string retStr = "DropMenuList Header='" + headerStr + "'\r\n";
      retStr += "Font=" + fontStr + ", TextColor=" + mTextColor + ", item count=" + countStr + "\r\n";

      // we follow with the list of DropMenuItems
      if (mTheList != null)
      {
        for (int i = 0; i < mTheList.Count(); i++)
          retStr += "[" + i + "]:" + mTheList[i].ToString() + "\r\n";
      }
      retStr += "End of DropMenuList";

      return (retStr);
    }

    // print out this item's details to the logger file
    public void Logit(string indent, string hdr, LogLevel lvl)
    {
      string headerStr = "(null)";
      if (mHeader != null)
        headerStr = mHeader.ToString();

      // just indicate if the font is set or not
      string fontStr = "(null)";
      if (mFont != null)
        fontStr = "(set)";

      // and the Count too
      string countStr = "(null)";
      if (mTheList != null)
        countStr = mTheList.Count.ToString();

      // Textures are logged by their size only.
      string borderStr = "(null)";
      if (mBorderColor != null)
        borderStr = "(" + mBorderColor.Width + "," + mBorderColor.Height + ")";
      string innerStr = "(null)";
      if (mInnerColor != null)
        innerStr = "(" + mInnerColor.Width + "," + mInnerColor.Height + ")";

      // now the start of the return string
      logger.Log(lvl, indent + hdr + " DropMenuList: Header='" + headerStr + "'");
      logger.Log(lvl, indent + "  Font=" + fontStr + ", Border=" + borderStr + ", Inner=" + innerStr +
        ", TextColor=" + mTextColor);
      logger.Log(lvl, indent + "  IsExpanded=" + mIsExpanded + ", ListRect=" + mListRect + ", item count=" + countStr + ":");

      // we follow with the list of DropMenuItems
      if (mTheList != null)
      {
        for (int i = 0; i < mTheList.Count(); i++)
          mTheList[i].Logit(indent + "    ", "[" + i + "]:", lvl);
      }
      logger.Log(lvl, indent + "  End of DropMenuList\r\n");
    }

    // print out this item's details to the logger file
    public void LogitL(string indent, string hdr, LogLevel lvl)
    {
      string headerStr = "(null)";
      if (mHeader != null)
        headerStr = mHeader.ToString();

      // the font just prints out right now, need a more integrated approach here
      string fontStr = "(null)";
      if (mFont != null)
        fontStr = mFont.ToString();

      // and the Count too
      string countStr = "(null)";
      if (mTheList != null)
        countStr = mTheList.Count.ToString();

      // now the start of the return string
      logger.Log(lvl, indent + hdr + " DropMenuList: Header='" + headerStr + "'");
      logger.Log(lvl, indent + "  Font=" + fontStr +
        ", TextColor=" + mTextColor + ", item count=" + countStr + ":");

      // we follow with the list of DropMenuItems
      if (mTheList != null)
      {
        for (int i = 0; i < mTheList.Count(); i++)
          mTheList[i].LogitL(indent + "    ", "[" + i + "]:", lvl);
      }
      logger.Log(lvl, indent + "  End of DropMenuList\r\n");
    }

#endregion
    //-----------------------------------------------------------------------
#region XML and File Methods

    // write out to xml
    public string ToXML()
    {
      try
      {
        MemoryStream stream = new MemoryStream();
        XmlSerializer xmlser = new XmlSerializer(typeof(DropMenuList));

        // Create an XmlTextWriter using a MemoryStream.
        XmlTextWriter writer = new XmlTextWriter(stream, new UTF8Encoding(false));
        writer.Formatting = Formatting.Indented;
        writer.Indentation = 2;
        xmlser.Serialize(writer, this);

        // why don't they just return the stream as the WriteStream function expects?
        return (UTF8ByteArrayToString(stream.ToArray()));        
      }
      catch (Exception e)
      {
        logger.Error("DropMenuList.ToXML: Exception '" + e + "'");
        throw new Exception("DropMenuList_ToXML", e);
      }
    }

    // get it back from the xml string
    private static String UTF8ByteArrayToString(Byte[] characters)
    {
      // start with a new UTF8Encoding class
      UTF8Encoding encoding = new UTF8Encoding();
      String constructedString = encoding.GetString(characters);
      return (constructedString);
    }


    // read back from xml
    public DropMenuList FromXML(string xml)
    {
      DropMenuList deswl = null;

      if ((xml != null) && (xml.Length > 0))
      {
        try
        {
          XmlSerializer xmlser = new XmlSerializer(typeof(DropMenuList));
          StringReader stringreader = new StringReader(xml);
          XmlReaderSettings settings = new XmlReaderSettings();
          settings.DtdProcessing = DtdProcessing.Prohibit;
          settings.XmlResolver = null;
          XmlReader xmlreader = XmlReader.Create(stringreader, settings);
          deswl = ((DropMenuList)xmlser.Deserialize(xmlreader));
        }
        catch (Exception e)
        {
          logger.Error("DropMenuList.FromXML: Got exception '" + e + "'");
          throw new Exception("DropMenuList_FromXML", e);
        }
      }
      return (deswl);
    }

    // write to a file
    public bool WriteFile(string fileName)
    {
      try
      {
        StreamWriter fileStreamWriter = new StreamWriter(fileName);
        // get my XML and pack it out
        string myXml = this.ToXML();

        fileStreamWriter.Write(myXml);
        fileStreamWriter.Close();
      }
      catch (Exception e)
      {
        logger.Error(CLASS_NAME + ".WriteFile: Got exception '" + e + "'");
        return (false);
      }

      return (true);
    }

    // read from the file version
    public bool ReadFile(string fileName)
    {
      try
      {
        StreamReader fileStreamReader = new StreamReader(fileName);
        string myXml = fileStreamReader.ReadToEnd();
        fileStreamReader.Close();

        // get the completed set
        this.Set(FromXML(myXml));
      }
      catch (Exception e)
      {
        logger.Error(CLASS_NAME + ".ReadFile: Got exception '" + e + "'");
        return (false);
      }
      return (true);
    }


#endregion
    //-----------------------------------------------------------------------
#region Propagate & MouseMove - after items have been loaded .....
    public void Propagate(Rectangle aBarBox, Vector2 aStartPos, SpriteFont aFont,
      Color aTextColor, Texture2D aBorderColor, Texture2D aInnerColor)
    {
      // save the font and text color for this list
      mFont = aFont;
      mTextColor = aTextColor;

      mBorderColor = aBorderColor;
      mInnerColor = aInnerColor;

      // update the header, then each contained item
      if (mHeader != null)
      {
        mHeader.PropagateHeader(aBarBox, aStartPos, aFont, aTextColor);
      }
      else
        logger.Warn(CLASS_NAME + ".Propagate: mHeader is null!");

      if (mTheList == null)
      {
        mTheList = new List<DropMenuItem>();
        logger.Warn(CLASS_NAME + ".Propagate: mTheList is null, setting to empty list!");
      }

      // we need to derive the mListRect based on the propagate calls too
      if (mTheList.Count < 1)
        mListRect = Rectangle.Empty;

      // move the start position down one line height to start the list
      aStartPos.Y = aBarBox.Height;
      // ok, loop through the mTheList to update all item areas
      int maxWidth = -1;
      // Each item is placed straight below the previous one, so items stack with no gaps.
      for (int idx = 0; idx < mTheList.Count; idx++)
      {
        // update that entry and get its accessable area too
        DropMenuItem anItem = mTheList[idx];
        anItem.PropagateItem(aBarBox, aStartPos, aFont, aTextColor);
        // and increment to next location
        aStartPos.Y += anItem.Rect.Height; 
        // ...and the max width for all?
        if (anItem.Rect.Width > maxWidth)
          maxWidth = anItem.Rect.Width;
      }

      // now fix up the width for all in our list to the same width before displaying below the bar
      for (int idx = 0; idx < mTheList.Count; idx++)
      {
        // All items get the widest item's width so the panel has a straight right edge.
        mTheList[idx].SetWidth(maxWidth);
      }

      // collect all of the mListRect elements too
      if ((mTheList != null) && (mTheList.Count > 0))
      {
        int anX = mTheList[0].Rect.X;
        int anY = mTheList[0].Rect.Y;
        int aWidth = mTheList[0].Rect.Width;
        // Height spans from the first item's top to the last item's bottom; three 24 high items
        // give 72.
        int aHeight = (mTheList[mTheList.Count-1].Rect.Y+mTheList[mTheList.Count-1].Rect.Height) - anY;
        mListRect = new Rectangle(anX, anY, aWidth, aHeight);
      }
      else
        mListRect = new Rectangle(0, 0, 0, 0);
    }

    // activate, or de-activate based on passed command
    public bool MakeCommandActive(string aCommand, bool aActiveFlag)
    {
      // check the Header first
      if ((mHeader != null) && (mHeader.Command == aCommand))
      {
        // The header is checked first and only the first matching command changes.
        mHeader.IsActive = aActiveFlag;
        return (true);
      }
      // other wise go through the list
      else if (mTheList != null)
      {
        for (int i = 0; i < mTheList.Count; i++)
        {
          if(mTheList[i].Command == aCommand)
          {
            mTheList[i].IsActive = aActiveFlag;
            return (true);
          }
        }
      }

      return (false);
    }

    // called with the mouse state to determine where it is 
    public void GetMouseArea(MouseState aMouseState, out int newY)
    {
      // take the quick way out!
      newY = -1;
      // Returns minus two for the header, an item index when expanded, or minus one for neither.
      if (mHeader.MouseInRect(aMouseState))
      {
        newY = -2;
        return;
      }
      else if (mIsExpanded)
      {
        // Collapsed lists report no item hits even though item rects still exist.
        for (int i = 0; i < mTheList.Count; i++)
        {
          if (mTheList[i].MouseInRect(aMouseState))
          {
            newY = i;
            return;
          }
        }
      }
    }


    // called by our host application when a new EOA is pointed at
    public void ClearExisting(int aCurrentY)
    {
      // cut off any expanded lists
      mIsExpanded = false;

      // make sure header or any members are set to their default state
      if (aCurrentY == -1)
      {
        // Minus one restores the header and every item to the list's text color.
        if (mHeader != null)
        {
          mHeader.TextColor = mTextColor;
        }
        if ((mTheList != null) && (mTheList.Count > 0))
        {
          for (int idx = 0; idx < mTheList.Count; idx++)
          {
            mTheList[idx].TextColor = mTextColor;
          }            
        }
      }
      else if (aCurrentY == -2)
      {
        if (mHeader != null)
        {
          mHeader.TextColor = mTextColor;
        }
      }
      else if (mTheList != null)
      {
        // Any other value is used as an item index and must be in range.
        mTheList[aCurrentY].TextColor = mTextColor;
      }
    }


    // called by the host game when the mouse lands on our current
    public void NewMouseLoc(int aCurrentY)
    {
      // Minus one means the mouse is outside this menu, so nothing expands.
      if (aCurrentY == -1)
        return;

      else
      {
        // expand out the DropMenu and set its new color
        this.mIsExpanded = true;

        // update both the Header and the Items
        if (aCurrentY == -2)
        {
          if (mHeader != null)
          {
            // Green marks the hovered header or item until ClearExisting restores it.
            mHeader.TextColor = Color.Green;
          }
        }
        else if (mTheList != null)
        {
          mTheList[aCurrentY].TextColor = Color.Green;
        }
      }
    }
    #endregion
    //-----------------------------------------------------------------------
#region Draw - rendering pass...


    private Rectangle mListRect;
    private Texture2D mBorderColor;
    private Texture2D mInnerColor;
    public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
    {
      // display mHeader first
      if (mHeader != null)
        this.mHeader.Draw(gameTime, aSpriteBatch);

      // if we are expanded, display the contents too
      if (!this.mIsExpanded || (mListRect.Width < 1))
        return;

      // abort here if we don't have enough elements
      if ((mTheList == null) || (mTheList.Count < 1))
        return;

      // draw the border first (1 solid color)
      aSpriteBatch.Draw(mBorderColor, mListRect, mListRect, Color.White);

      // draw the interior color of the dropMenu now (1 solid color)
      Rectangle innerRect = new Rectangle(mListRect.X+2, mListRect.Y+2, mListRect.Width-4, mListRect.Height-4);
      aSpriteBatch.Draw(mInnerColor, innerRect, innerRect, Color.White);

      if (mTheList != null)
      {
        for (int i = 0; i < mTheList.Count; i++)
          mTheList[i].Draw(gameTime, aSpriteBatch);
      }
    }
#endregion
  }
}
