using System;
using System.Xml.Serialization;
using System.Text;
using System.Xml;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidaRo.QuadaTor;
using MidaRo.BribeVan;

namespace MidaRo.RedBall
{
  /// <summary>
  /// This sidebar is a vital part of the game. It displays all
  /// the unit specific information.
  /// </summary>
  [Serializable]
  public class IdentUnitSidebar
  {/// <summary>
    /// Classname for logging purposes.
    /// </summary>
    public static string CLASS_NAME = typeof(IdentUnitSidebar).Name;

    /// <summary>
    /// Initialize NLog.
    /// </summary>
    private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();


    /// <summary>
    /// Initializes a new instance of the <see cref="IdentUnitSidebar"/> class.
    /// </summary>
    public IdentUnitSidebar()
    {
      // XmlSerializer needs this public parameterless constructor, and FromXML builds its result
      // through it.
      Reset();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IdentUnitSidebar"/> class.
    /// </summary>
    /// <param name="aTitleFont">The title font.</param>
    /// <param name="aItemFont">The item font.</param>
    /// <param name="aTitleColor">Color of the title text.</param>
    /// <param name="aItemColor">Color of the item text.</param>
    /// <param name="aBorderBox">The border box.</param>
    public IdentUnitSidebar(SpriteFont aTitleFont, SpriteFont aItemFont, Color aTitleColor, Color aItemColor, Rectangle aBorderBox)
    {
      // Reset runs first and nulls the buttons, so the fields and buttons must be set after it.
      // PlacePieces at the end needs mTitleFont to be non-null, because it measures the "none"
      // placeholder texts.
      Reset();
      mTitleFont = aTitleFont;
      mItemFont = aItemFont;
      mTitleTextColor = aTitleColor;
      mItemTextColor = aItemColor;
      mBorderBox = aBorderBox;

      mIncludeArrivalsButton = new MyButton(Vector2.Zero, Utility.blackTx, Utility.redTx, Utility.ltgrayTx,
                                   mTitleFont,
                                   Color.Black, Color.Yellow, "No Arrivals");
      mIncludeArrivals = true;
      mOrdersButton = new MyButton(Vector2.Zero, Utility.blackTx, Utility.redTx, Utility.ltgrayTx,
                                   mTitleFont,
                                   Color.Black, Color.Yellow, "Orders");

      PlacePieces();
    }


    public const int INVALID = -1;
    /// <summary>
    /// Button codes are negative and distinct from INVALID (-1). They are passed back as the "X"
    /// value from GetMouseArea into ClearExisting, NewMouseLoc and MouseClick.
    /// </summary>
    public const int B_ORDERS = -2;
    public const int B_INCLUDE = -3;
    public const string TITLE = "Unit Report";

    private Rectangle mBorderBox;
    /// <summary>
    /// Gets/sets the border box.
    /// </summary>
    public Rectangle BorderBox
    {
      get { return mBorderBox; }
      set { mBorderBox = value; }
    }

    // display stuff
    // font used to draw most of the information onto the Sidebar
    private SpriteFont mTitleFont;
    /// <summary>
    /// Gets or sets the title font.
    /// </summary>
    [XmlIgnore]
    public SpriteFont TitleFont
    {
      get { return mTitleFont; }
      set { mTitleFont = value; }
    }

    // font used to draw most of the information onto the Sidebar
    private SpriteFont mItemFont;
    /// <summary>
    /// Gets or sets the item font.
    /// </summary>
    [XmlIgnore]
    public SpriteFont ItemFont
    {
      get { return mItemFont; }
      set { mItemFont = value; }
    }

    // draw the text rows with this color
    private Color mTitleTextColor;
    /// <summary>
    /// Gets or sets the color of the title text.
    /// </summary>
    public Color TitleTextColor
    {
      get { return mTitleTextColor; }
      set { mTitleTextColor = value; }
    }

    // draw the text rows with this color
    private Microsoft.Xna.Framework.Color mItemTextColor;
    /// <summary>
    /// Gets or sets the color of the item text.
    /// </summary>
    public Color ItemTextColor
    {
      get { return mItemTextColor; }
      set { mItemTextColor = value; }
    }

    // The PBEM Side text
    private ScreenTextItem mSideText;
    // The unit type text
    private Microsoft.Xna.Framework.Vector2 mTypeStringLoc;
    private string mTypeString;
    // The unit name text
    private Microsoft.Xna.Framework.Vector2 mNameStringLoc;
    private string mNameString;
    // pic of the selected unit
    private Texture2D mUnitPic;
    private Vector2 mUnitPicLoc;
    // The orders button
    private MyButton mOrdersButton;
    // The Show Arrivals button
    private MyButton mIncludeArrivalsButton;
    private bool mIncludeArrivals;

    // The Destination text
    private ScreenTextItem mTurnsToArriveLabel;

    private ScreenTextItem mInstruc1Text;
    private ScreenTextItem mInstruc2Text;

    private ScreenTextList mEquipmentTextL;
    private ScreenTextList mCargoTextL;

    private ScreenTextItem mDestText;

    private MainDisplayUnit mMdu;

    private SquadronList mRealSupply;
    private SquadronList mAugmentedSupply;

    private WaypointItem mProposedDest;
    /// <summary>
    /// Gets the proposed dest.
    /// </summary>
    public WaypointItem ProposedDest { get { return mProposedDest; } }

    private bool mIsEnemyUnit;
    private bool mIsControllableUnit;

    /// <summary>
    /// Sets the attributes for pieces already determined (Button and boundry box).
    /// </summary>
    public void PlacePieces()
    {
      // Lays everything out top to bottom from the border box, centring the side, type and name
      // lines. It assumes mTitleFont, the text items and both buttons are non-null. The default
      // constructor and Reset leave the buttons null.
      int curx, cury;
      int fntHeight, unitListHeight;
      int picY;
      bool isSmall = Utility.IsASmallScreen();

      // Row heights differ by screen size. For example, a large screen with box Y=10 puts the side
      // text at y 15, the type at y 45, the name at y 75 and the picture at y 115.
      fntHeight = 30;
      unitListHeight = 26;
      if (isSmall)
      {
        fntHeight = 25;
        unitListHeight = 22;
      }

      // starting point for list of items
      cury = mBorderBox.Y + 5;

      // ==========================
      // show the pbem player
      picY = cury;

      // Centring is X + (Width - textWidth) / 2. For example, X=10, Width=300 and a 120-pixel text
      // give x=100. Text wider than the box starts left of the box.
      curx = mBorderBox.X + (int)((mBorderBox.Width - mTitleFont.MeasureString(mSideText.Text).X) / 2.0);
      mSideText.TextLoc = new Vector2(curx, cury);

      // ==========================
      // show the unit type
      cury += fntHeight;

      curx = mBorderBox.X + (int)((mBorderBox.Width - mTitleFont.MeasureString(mTypeString).X) / 2.0);
      mTypeStringLoc = new Vector2(curx, cury);

      // ==========================
      // show the unit name
      cury += fntHeight;

      curx = mBorderBox.X + (int)((mBorderBox.Width - mTitleFont.MeasureString(mNameString).X) / 2.0);
      mNameStringLoc = new Vector2(curx, cury);

      // advance to the next block
      cury += fntHeight + 10;

      // ==========================
      // Show image of selected unit
      picY = cury;

      // With no picture yet, one row's height is reserved and x is centred as if the picture were
      // 10 pixels wide.
      if (mUnitPic == null)
      {
        // unit picture isn't there yet
        // little pad and center
        cury += fntHeight;
        curx = mBorderBox.X + (mBorderBox.Width - 10) / 2;
      }
      else
      {
        // center to the unit
        curx = mBorderBox.X + (mBorderBox.Width - mUnitPic.Width) / 2;
        cury += mUnitPic.Height + fntHeight;
      }

      // The picture uses picY, captured before cury moved past the picture's height.
      mUnitPicLoc = new Vector2(curx, picY);


      // ==========================
      // The equipment display. Not vital. If we run off the bottom of the sidebar,
      // no one will likely miss anything.
      curx = mBorderBox.X + 0;
      foreach (ScreenTextItem curEquipText in mEquipmentTextL)
      {
        curEquipText.TextLoc = new Vector2(curx, cury);
        cury += unitListHeight;
      }

      // advance to the next block
      cury += 20;


      // ==========================
      // The cargo display. Not vital. If we run off the bottom of the sidebar,
      // no one will likely miss anything.
      curx = mBorderBox.X + 0;
      foreach (ScreenTextItem curCargoText in mCargoTextL)
      {
        curCargoText.TextLoc = new Vector2(curx, cury);
        cury += unitListHeight;
      }

      // advance to the next block
      cury += 20;


      // ==========================
      // The destination text. 
      curx = mBorderBox.X + 0;
      mDestText.TextLoc = new Vector2(curx, cury);

      // create another line for other text
      cury += fntHeight;


      // ==========================
      // Control instructions, for controllable units

      if (!mIsControllableUnit)
      {
        // off screen for the uncontrollable units
        mInstruc1Text.TextLoc = new Vector2(-100, -100);
        // Non-controllable units get both instruction lines placed at (-100, -100), and Draw skips
        // them as well.
        mInstruc2Text.TextLoc = new Vector2(-100, -100);
      }
      else
      {
        // shift the drawing location
        cury += fntHeight;
        mInstruc1Text.TextLoc = new Vector2(curx, cury);

        cury += fntHeight;

        mInstruc2Text.TextLoc = new Vector2(curx, cury);
        cury += fntHeight;
      }

      // This runs after mDestText is positioned because the label's location is derived from it.
      SetTurnsToArriveLabel();




      // ==========================
      //Position the show arrivals button, on the
      // the bottom half of the bordered box, a little from the bottom
      if (isSmall)
      {
        // The buttons are anchored to the bottom of the box, independent of cury above. Long
        // equipment or cargo lists can therefore run under them.
        cury = mBorderBox.Y + mBorderBox.Height - 80;
      }
      else
      {
        cury = mBorderBox.Y + mBorderBox.Height - 100;
      }
      curx = mBorderBox.X + 50;
      mIncludeArrivalsButton.MoveTo(curx, cury);

      // ==========================
      //Position the orders button, on the
      // the bottom half of the bordered box, a little from the bottom
      if (isSmall)
      {
        cury = mBorderBox.Y + mBorderBox.Height - 40;
      }
      else
      {
        cury = mBorderBox.Y + mBorderBox.Height - 50;
      }
      curx = mBorderBox.X + 50;
      mOrdersButton.MoveTo(curx, cury);

      // visibility is controlled by the enabled flag
      // no need to turn off for unit that cannot take orders
      mOrdersButton.IsDisabled = !mIsControllableUnit;

      // The arrivals toggle is enabled only for combat units, and it is disabled when no unit is
      // set.
      if(mMdu != null && mMdu.IsCombat())
      {
        // only show for combat units
        mIncludeArrivalsButton.IsDisabled = false;
      }
      else
      {
        mIncludeArrivalsButton.IsDisabled = true;
      }
    }

    /// <summary>
    /// Calculates the Destination Label
    /// </summary>
    private void SetTurnsToArriveLabel()
    {
      int turnsToArrive;
      String msg;
      int yOffset = 40;

      if (mMdu != null)
      {
        // A convoy's label sits 80 below the destination text, and other units' labels sit 40
        // below. With no unit the count is 99.
        turnsToArrive = mMdu.TurnsToArrive();
        
        if (mMdu.Type == Unit.UType.CONVOY)
        {
          yOffset += 40;
        }
      }
      else
      {
        turnsToArrive = 99;
      }

      // Only exactly 1 uses the singular "turn".
      if (turnsToArrive == 1)
      {
        msg = turnsToArrive + " turn to arrive";
      }
      else
      {
        msg = turnsToArrive + " turns to arrive";
      }
      mTurnsToArriveLabel = new ScreenTextItem(mTitleFont,
                                               msg,
                                               new Vector2((int)mDestText.TextLoc.X,
                                                           (int)mDestText.TextLoc.Y + yOffset),
                                               Color.Blue,
                                               "lbl");
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IdentUnitSidebar"/> class.
    /// </summary>
    /// <param name="aBar">The sidebar to copy.</param>
    public IdentUnitSidebar(IdentUnitSidebar aBar)
    {
      // Fields that Set does not copy (the supply lists and the enemy and controllable flags) keep
      // their type defaults here.
      Set(aBar);
    }

    /// <summary>
    /// Resets for a new game.
    /// </summary>
    public void Reset()
    {
      mTitleFont = null;
      mItemFont = null;
      mTitleTextColor = Color.Black;
      mItemTextColor = Color.Black;
      mBorderBox = new Rectangle(10, 10, 300, 50);
      mProposedDest = new WaypointItem(-1, -1);

      mMdu = null;

      // These items are created while mTitleFont is still null, and they keep the null font until
      // SetBarValues replaces them.
      mSideText = new ScreenTextItem(mTitleFont, "none", new Vector2(40, 40), mTitleTextColor, "sidetext");
      mInstruc1Text = new ScreenTextItem(mTitleFont, "none", new Vector2(40, 50), mTitleTextColor, "instruc1text");
      mInstruc2Text = new ScreenTextItem(mTitleFont, "none", new Vector2(40, 60), mTitleTextColor, "instruc2text");
      mTypeString = "none";
      mTypeStringLoc = new Vector2(80, 40);
      mNameString = "none";
      mNameStringLoc = new Vector2(120, 40);

      mUnitPic = null;
      mUnitPicLoc = new Vector2(10, 10);

      mEquipmentTextL = new ScreenTextList();
      mCargoTextL = new ScreenTextList();

      mOrdersButton = null;
      mIncludeArrivalsButton = null;
      mIncludeArrivals = true;

      mRealSupply = null;
      mAugmentedSupply = null;

      mDestText = new ScreenTextItem(mTitleFont, "Unknown", new Vector2(160, 40), Color.Blue, "desttext");
    }

    /// <summary>
    /// Sets the sidebar from another.
    /// </summary>
    /// <param name="from">From.</param>
    public void Set(IdentUnitSidebar from)
    {
      // Only the equipment and cargo rows get new ScreenTextItem objects. The unit, the texts, the
      // picture and the buttons are shared with the source, so changing them through one sidebar
      // affects the other.
      mTitleFont = from.mTitleFont;
      mItemFont = from.mItemFont;
      mTitleTextColor = from.mTitleTextColor;
      mItemTextColor = from.mItemTextColor;
      mBorderBox = from.mBorderBox;
      mMdu = from.mMdu;
      mProposedDest = from.mProposedDest;

      mSideText = from.mSideText;
      mInstruc1Text = from.mInstruc1Text;
      mInstruc2Text = from.mInstruc2Text;
      mTypeString = from.mTypeString;
      mTypeStringLoc = from.mTypeStringLoc;
      mNameString = from.mNameString;
      mNameStringLoc = from.mNameStringLoc;

      mUnitPic = from.mUnitPic;
      mUnitPicLoc = from.mUnitPicLoc;

      mEquipmentTextL = new ScreenTextList();
      foreach (ScreenTextItem curTextItem in from.mEquipmentTextL)
      {
        logger.Info("Set: eqitem='" + curTextItem.ToString() + "'");
        mEquipmentTextL.AddItem(new ScreenTextItem(curTextItem));
      }

      mCargoTextL = new ScreenTextList();
      foreach (ScreenTextItem curTextItem in from.mCargoTextL)
      {
        logger.Info("Set: cgitem='" + curTextItem.ToString() + "'");
        mCargoTextL.AddItem(new ScreenTextItem(curTextItem));
      }

      mDestText = from.mDestText;

      // copy references
      mOrdersButton = from.mOrdersButton;
      mIncludeArrivalsButton = from.mIncludeArrivalsButton;
      mIncludeArrivals = from.mIncludeArrivals;
    }

    /// <summary>
    /// Prints out the values in a string.
    /// </summary>
    /// <returns>Informative message</returns>
    public override string ToString()
    {
      string t1, t2;

      if (mTitleFont == null)
        t1 = "(null)";
      else
        t1 = "(set)";

      if (mItemFont == null)
        t2 = "(null)";
      else
        t2 = "(set)";

      return "IdentSysSidebar: IncludeArrivals=" + mIncludeArrivals + ", TFont=" + t1 +
               ", IFont=" + t2 + ", TextColor=" + mTitleTextColor + ", BorderBox=" + mBorderBox + "\r\n";
    }

    /// <summary>
    /// Logits the specified LVL.
    /// </summary>
    /// <param name="lvl">The lvl.</param>
    /// <param name="hdr">The HDR.</param>
    public void Logit(NLog.LogLevel lvl, string indent, string hdr)
    {
      string t1, t2;

      if (mTitleFont == null)
        t1 = "(null)";
      else
        t1 = "(set)";

      if (mItemFont == null)
        t2 = "(null)";
      else
        t2 = "(set)";

      logger.Log(lvl, indent + hdr + " IdentUnitSidebar:");
      logger.Log(lvl, indent + "  BorderBox=" + mBorderBox + ", TFont=" + t1 + ", IFont=" + t2 + ", TextColor=" + mTitleTextColor +
                               ", IncludeArrivals=" + mIncludeArrivals);
      logger.Log(lvl, indent + "  EqTextL Cnt=" + mEquipmentTextL.GetCount() + "  CargoTextL Cnt=" + mCargoTextL.GetCount() +
                               ", DestText='" + mDestText + "'");

      logger.Log(lvl, indent + "End of IdentUnitSidebar");
    }

    /// <summary>
    /// Logits the ltrie.
    /// </summary>
    /// <param name="lvl">The LVL.</param>
    /// <param name="hdr">The HDR.</param>
    public void LogitL(NLog.LogLevel lvl, string indent, string hdr)
    {
      string t1, t2;

      if (mTitleFont == null)
        t1 = "(null)";
      else
        t1 = "(set)";

      if (mItemFont == null)
        t2 = "(null)";
      else
        t2 = "(set)";

      logger.Log(lvl, indent + hdr + " IdentUnitSidebar: BorderBox=" + mBorderBox + ", TFont=" + t1 + ", IFont=" + t2 + ", TextColor=" + mTitleTextColor);
    }

    /// <summary>
    /// Stores this object to XML.
    /// </summary>
    public string ToXML()
    {
      try
      {
        MemoryStream stream = new MemoryStream();
        // XmlSerializer writes only public read/write properties, so the result holds the border
        // box, the fonts and the colours. The unit, the lists and the arrivals flag are not
        // written.
        XmlSerializer serializer = new XmlSerializer(typeof(IdentUnitSidebar));
        XmlTextWriter writer = new XmlTextWriter(stream, new UTF8Encoding(false));
        writer.Formatting = Formatting.Indented;
        writer.Indentation = 2;

        // Serialize using the XmlTextWriter.
        serializer.Serialize(writer, this);

        return UTF8ByteArrayToString(stream.ToArray());
      }
      catch (Exception e)
      {
        logger.Error("ToXML: Exception '" + e + "'");
        throw new System.Exception(CLASS_NAME + ".ToXML", e);
      }
    }

    /// <summary>
    /// UTF8s the byte array to string.
    /// </summary>
    /// <param name="characters">The characters.</param>
    /// <returns>string</returns>
    private static string UTF8ByteArrayToString(Byte[] characters)
    {
      UTF8Encoding encoding = new UTF8Encoding();
      String constructedString = encoding.GetString(characters);
      return (constructedString);
    }



    /// <summary>
    /// Loads an object from an XML string.
    /// </summary>
    /// <param name="xml">The XML text.</param>
    public IdentUnitSidebar FromXML(string xml)
    {
      // Returns a new object and leaves this one unchanged. Null or empty input returns null
      // rather than throwing.
      IdentUnitSidebar matObject = null;

      if (xml != null && xml.Length > 0)
      {
        try
        {
          XmlSerializer serializer = new XmlSerializer(typeof(IdentUnitSidebar));
          matObject = (IdentUnitSidebar)serializer.Deserialize(new StringReader(xml));
        }
        catch (Exception e)
        {
          logger.Error("FromXML: Got exception '" + e + "'");
          throw new System.Exception(CLASS_NAME + ".FromXML", e);
        }
      }
      return matObject;
    }

    /// <summary>
    /// Writes the file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns>Returns true if successful.</returns>
    public bool WriteFile(string fileName)
    {
      // Failures, including ones thrown by ToXML, are logged and reported as false rather than
      // thrown.
      try
      {
        StreamWriter outfile = new StreamWriter(fileName);
        string objString = ToXML();
        outfile.Write(objString);
        outfile.Close();
      }
      catch (Exception e)
      {
        logger.Error("WriteFile: Got exception '" + e + "'");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Reads the file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns>Returns true if successful.</returns>
    public bool ReadFile(string fileName)
    {
      try
      {
        StreamReader infile = new StreamReader(fileName);
        string objString = infile.ReadToEnd();
        infile.Close();
        // An empty file gives null from FromXML, Set then throws, and the catch below reports
        // false.
        Set(FromXML(objString));
      }
      catch (Exception e)
      {
        logger.Error("ReadFile: Got exception '" + e + "'");
        return false;
      }
      return true;
    }



    /// <summary>
    /// Determines if the passed mouse state in in a button, and identified the button hit.
    /// </summary>
    /// <param name="aMouseState">Mouse position and button state.</param>
    /// <param name="newX">The new X value, negative of button, -1 if hit nothing.</param>
    /// <param name="newY">The new Y value, negative of button, -1 if hit nothing.</param>
    public SurfaceItem GetMouseArea(MouseState aMouseState, out int newX, out int newY)
    {
      // The orders button is tested first, so if the two buttons overlap the orders button wins.
      // Hits are reported as the negative codes in newX and never as coordinates.
      if (mOrdersButton.LocInButton(aMouseState.X, aMouseState.Y) == true)
      {
        // Orders button hit
        newX = B_ORDERS;
        newY = 0;
        return mOrdersButton;
      }
      else if (mIncludeArrivalsButton.LocInButton(aMouseState.X, aMouseState.Y) == true)
      {
        newX = B_INCLUDE;
        newY = 0;
        return mIncludeArrivalsButton;
      }
      else
      {
        // we are in no buttons
        newX = INVALID;
        newY = INVALID;
        return null;
      }
    }

    /// <summary>
    /// Clears the existing color from the rectangle.
    /// </summary>
    /// <param name="aCurrentX">A current X.</param>
    /// <param name="aCurrentY">A current Y.</param>
    public void ClearExisting(int aCurrentX, int aCurrentY)
    {
      // Any value other than the two button codes is ignored.
      if (aCurrentX == B_ORDERS)
      {
        mOrdersButton.ClearExisting(aCurrentX, aCurrentY);
      }

      if (aCurrentX == B_INCLUDE)
      {
        mIncludeArrivalsButton.ClearExisting(aCurrentX, aCurrentY);
      }
    }

    /// <summary>
    /// Does all the stuff that needs to be done when a new mouse location is reported.
    /// </summary>
    /// <param name="aCurrentX">A current X.</param>
    /// <param name="aCurrentY">A current Y.</param>
    public void NewMouseLoc(int aCurrentX, int aCurrentY)
    {
      if (aCurrentX == B_ORDERS)
      {
        mOrdersButton.NewMouseLoc(aCurrentX);
      }
      if (aCurrentX == B_INCLUDE)
      {
        mIncludeArrivalsButton.NewMouseLoc(aCurrentX);
      }
    }

    /// <summary>
    /// Does all the stuff that needs to be done when a mouse click is reported.
    /// </summary>
    /// <param name="aCurrentX">A current X.</param>
    /// <param name="aCurrentY">A current Y.</param>
    /// <returns></returns>
    public int MouseClick(int aCurrentX, int aCurrentY)
    {
      if (aCurrentX == B_ORDERS)
      {
        mOrdersButton.ClearExisting(aCurrentX, aCurrentY);
        // The orders click is returned for the caller to act on. The include toggle is handled
        // here and returns INVALID.
        return B_ORDERS;
      }

      if (aCurrentX == B_INCLUDE)
      {
        // flip the flag
        mIncludeArrivals = !mIncludeArrivals;

        mIncludeArrivalsButton.ClearExisting(aCurrentX, aCurrentY);
        // The label names the action the next click will take, so it reads "No Arrivals" while
        // arrivals are included.
        if (mIncludeArrivals)
        {
          mIncludeArrivalsButton.Text = "No Arrivals";
        }
        else
        {
          mIncludeArrivalsButton.Text = "Show Arriv";
        }


        // The rows are rebuilt with the other supply list and then repositioned, because the new
        // items are created at Vector2.Zero.
        SetInfo(mMdu);
        PlacePieces();
      }
      return INVALID;
    }


    /// <summary>
    /// Draw this object.
    /// </summary>
    /// <param name="gameTime">The game time.</param>
    /// <param name="aSpriteBatch">A sprite batch.</param>
    public void Draw(GameTime gameTime, SpriteBatch aSpriteBatch)
    {
      // ==========================
      // show who the player is
      mSideText.Draw(aSpriteBatch);


      // ==========================
      // show what type of unit it is
      aSpriteBatch.DrawString(mTitleFont, mTypeString, mTypeStringLoc, Color.Black);


      // ==========================
      // show what unit name
      aSpriteBatch.DrawString(mTitleFont, mNameString, mNameStringLoc, Color.Black);


      // ==========================
      // Show image of selected unit
      aSpriteBatch.Draw(mUnitPic, mUnitPicLoc, Color.White);


      // ==========================
      // The equipment display. Not vital. If we run off the bottom of the sidebar,
      // no one will likely miss anything.
      foreach (ScreenTextItem curEquipText in mEquipmentTextL)
      {
        curEquipText.Draw(aSpriteBatch);
      }


      // ==========================
      // The cargo display. Not vital. If we run off the bottom of the sidebar,
      // no one will likely miss anything.
      foreach (ScreenTextItem curCargoTextLoc in mCargoTextL)
      {
        curCargoTextLoc.Draw(aSpriteBatch);
      }

      // ==========================
      // Destination text, what they are doing
      mDestText.Draw(aSpriteBatch);

      if (mIsControllableUnit)
      {
        mInstruc1Text.Draw(aSpriteBatch);
        mInstruc2Text.Draw(aSpriteBatch);
      }

      // 40 below the destination text, the same offset the turns label uses for non-convoy units.
      Vector2 loc = new Vector2(mDestText.TextLoc.X, mDestText.TextLoc.Y + 40);


      // Draw needs SetBarValues to have run first. mMdu is used without a null check, and
      // mUnitPic, the fonts and the buttons must all be set.
      int turnsToArrive = mMdu.TurnsToArrive();

      // Convoys pass true and combat units pass false. Depots and engineers draw no rush flag.
      switch (mMdu.Type)
      {
        case Unit.UType.CONVOY:
          Utility.DrawRushFlagArrive(true, mMdu.PushFlags, turnsToArrive,
                                     mTitleFont, Color.Black,
                                     loc,
                                     aSpriteBatch);
          break;
        case Unit.UType.COMBAT:
        case Unit.UType.ASLT_COMBAT:
          Utility.DrawRushFlagArrive(false, mMdu.PushFlags, turnsToArrive,
                                     mTitleFont, Color.Black,
                                     loc,
                                     aSpriteBatch);
          break;
        default:
          break;
      }





      // ==========================
      // The orders button
      mOrdersButton.Draw(gameTime, aSpriteBatch);

      // ==========================
      // The Include Arrivals button
      mIncludeArrivalsButton.Draw(gameTime, aSpriteBatch);

    }




    /// <summary>
    /// Sets the values for eveything we'll be displaying in the side bar.
    /// </summary>
    /// <param name="aItem">A item.</param>
    public void SetBarValues(MainDisplayUnit aItem, WaypointItem aProposedDest)
    {
      mMdu = aItem;
      mProposedDest = aProposedDest;

      // Both buttons are rebuilt for every newly selected unit, so each selection starts with
      // arrivals included and the button labelled "No Arrivals".
      mOrdersButton = new MyButton(Vector2.Zero, Utility.blackTx, Utility.redTx, Utility.ltgrayTx,
                                   mTitleFont,
                                   Color.Black, Color.Yellow, "Orders");
      mIncludeArrivalsButton = new MyButton(Vector2.Zero, Utility.blackTx, Utility.redTx, Utility.ltgrayTx,
                                   mTitleFont,
                                   Color.Black, Color.Yellow, "No Arrivals");
mIncludeArrivals = true;

      // Only combat units get the real and augmented supply lists. mRealSupply refers to the
      // unit's own list, and the augmented list is built from it and then adjusted with the
      // supplies arriving this turn.
      if (mMdu.IsCombat())
      {
        // make reference first
        mRealSupply = mMdu.EquipmentList;
        mMdu.EquipmentList.Logit(NLog.LogLevel.Info, "    ", "SetBarValues: originalEquipList:");

        // make a copy to expand to include arrivals
        mAugmentedSupply = new SquadronList(mMdu.EquipmentList);

        SquadronList newList;

        // When no unit list is available, null is passed on as the arrivals list.
        if (Utility.mMduList == null)
          newList = null;
        else
          newList = Utility.mMduList.SuppliesArrivingThisTurn(mMdu);

        mAugmentedSupply.AdjustListItems(newList);
        mAugmentedSupply.Logit(NLog.LogLevel.Info, "    ", "SetBarValues: augmented supply:");
      }
      else
      {
        // mAugmentedSupply is not cleared here and keeps whatever the last combat unit left in it.
        mRealSupply = null;
      }

      // A side of INVALID gets a black title. Otherwise the title takes the owning side's colour,
      // and the side text below is created with it.
      if (aItem.Side == Player.SideColor.INVALID)
        mTitleTextColor = Color.Black;
      else
        mTitleTextColor = Player.SideToColor(aItem.Side);


      // who owns this unit
      Player plyr = Utility.mAllList.GetPlayerFromSide(aItem.Side);

      string playerName = "Unknown Unit";

      // If no player owns the side, the side text reads "Unknown Unit".
      if (plyr != null) playerName = plyr.Name;

      mSideText = new ScreenTextItem(mTitleFont, playerName, Vector2.Zero, mTitleTextColor, "side");


      mTypeString = aItem.BuildUnitTypeString();

      // What unit/depot/convoy is this
      mNameString = aItem.Name;


      // The picture is copied from the sprite sheet region of the tactical-zoom icon. The two
      // branches differ only in the extra argument 2 passed on large screens.
      int val = MainDisplayUnit.FindUnitIcon(aItem.SpriteValue.Sheet, WorkingValues.ZoomLevel.Tactical, false);

      Rectangle source = aItem.SpriteValue.Sheet.GetItem(val).Rect;
      if (Utility.IsASmallScreen())
      {
        mUnitPic = MyGraphics.CopyTexture2D(aItem.SpriteValue.Tx, source);
      }
      else
      {
        mUnitPic = MyGraphics.CopyTexture2D(aItem.SpriteValue.Tx, source, 2);
      }

      // Order matters here. SetFlags sets mIsEnemyUnit, which SetDestinationText reads. SetInfo
      // needs the supply lists built above. PlacePieces comes last because it positions every item
      // made before it and reads mIsControllableUnit.
      SetFlags(aItem);

      SetDestinationText(aItem);

      SetInfo(aItem);

      PlacePieces();
    }

    /// <summary>
    /// Sets of flags managing what the sidebar shows.
    /// </summary>
    /// <param name="aItem"></param>
    private void SetFlags(MainDisplayUnit aItem)
    {
      // is it the correct player?
      Alliance curAll;

      curAll = Utility.mAllList.GetCurAlliance();
      // A unit counts as enemy when its alliance number differs from the current alliance's. Units
      // of other players in the same alliance therefore count as friendly. GetAllianceFromSide
      // must return an alliance for the unit's side.
      mIsEnemyUnit = (Utility.mAllList.GetAllianceFromSide(aItem.Side).AllNum == curAll.AllNum) ? false : true;

      mIsControllableUnit = false;

      // only friendly units under my control shows these buttons
      if (mIsEnemyUnit == false)
      {
        // Only friendly depots and convoys are controllable, so combat units and engineers never
        // show instructions or an enabled orders button.
        if (aItem.Type == Unit.UType.DEPOT ||
            aItem.Type == Unit.UType.CONVOY)
        {
          mIsControllableUnit = true;
        }
      }
    }

    /// <summary>
    /// Sets the the string describing destination.
    /// </summary>
    /// <param name="aItem"></param>
    private void SetDestinationText(MainDisplayUnit aItem)
    {
      Alliance curAll;
      string destString;
      curAll = Utility.mAllList.GetCurAlliance();


      WaypointItem lastDest = null;

      logger.Debug("SetDestinationText:1: aItem.Name='" + aItem.Name + "', Type=" + aItem.Type +
                   ", CurAlliance='" + curAll.Name + "', Hex Cnt=" + aItem.DestPathValue.GetHexCount());

      // The instruction texts are reset to empty here, so unit types that never call
      // SetControlInstructions are left with blank lines.
      mInstruc1Text = new ScreenTextItem(mTitleFont, "", Vector2.Zero, Color.Black, "instruc1text");
      mInstruc2Text = new ScreenTextItem(mTitleFont, "", Vector2.Zero, Color.Black, "instruc2text");

      // The destination string is the last waypoint if there is one, otherwise the last hex as
      // "(C,R)", otherwise "unknown". Enemy combat units, convoys and depots show only
      // "Destination Unknown". Engineers always show their destination, whatever their side.
      switch (aItem.Type)
      {
        case Unit.UType.COMBAT:
        case Unit.UType.ASLT_COMBAT:
          if (mIsEnemyUnit == true)
          {
            mDestText = new ScreenTextItem(mTitleFont, "Destination Unknown", Vector2.Zero, Color.Black, "desttext");
          }
          else
          {
            // player with authority can see destination
            lastDest = aItem.DestPathValue.GetLastWaypoint();
            if (lastDest == null)
            {
              HexItem hex = aItem.DestPathValue.GetLastHex();
              if (hex == null)
              {
                destString = "unknown";
              }
              else
              {
                destString = "(" + hex.C + "," + hex.R + ")";
              }
            }
            else
            {
              destString = lastDest.ToString();
            }

            if (aItem.IsMoving())
            {
              // moving else standing by
              mDestText = new ScreenTextItem(mTitleFont, "Moving to " + destString, Vector2.Zero, Color.Blue, "desttext");
            }
            else
            {
              // moving else standing by
              mDestText = new ScreenTextItem(mTitleFont, "Standing By", Vector2.Zero, Color.Black, "desttext");
            }
          }
          break;

        case Unit.UType.CONVOY:
          if (mIsEnemyUnit == true)
          {
            mDestText = new ScreenTextItem(mTitleFont, "Destination Unknown", Vector2.Zero, Color.Black, "desttext");
          }
          else
          {
            // player with authority can see destination
            lastDest = aItem.DestPathValue.GetLastWaypoint();
            if (lastDest == null)
            {
              HexItem hex = aItem.DestPathValue.GetLastHex();
              if (hex == null)
              {
                destString = "unknown";
              }
              else
              {
                destString = "(" + hex.C + "," + hex.R + ")";
              }
            }
            else
            {
              destString = lastDest.ToString();
            }

            // moving or sleeping
            if (aItem.IsMoving())
            {
              mDestText = new ScreenTextItem(mTitleFont, "Moving to " + destString, Vector2.Zero, Color.Blue, "desttext");
            }
            else
            {
              mDestText = new ScreenTextItem(mTitleFont, "Sleeping", Vector2.Zero, Color.Red, "desttext");
            }
          }
          break;

        case Unit.UType.DEPOT:
          if (mIsEnemyUnit == true)
          {
            mDestText = new ScreenTextItem(mTitleFont, "Destination Unknown", Vector2.Zero, Color.Black, "desttext");
          }
          else
          {
            // player with authority can see destination
            lastDest = aItem.DestPathValue.GetLastWaypoint();
            if (lastDest == null)
            {
              HexItem hex = aItem.DestPathValue.GetLastHex();
              if (hex == null)
              {
                destString = "unknown";
              }
              else
              {
                destString = "(" + hex.C + "," + hex.R + ")";
              }
            }
            else
            {
              destString = lastDest.ToString();
            }

            // moving or sleeping
            if (aItem.IsMoving())
            {
              mDestText = new ScreenTextItem(mTitleFont, "Convoy dest " + destString, Vector2.Zero, Color.Blue, "desttext");
            }
            else
            {
              mDestText = new ScreenTextItem(mTitleFont, "Waiting for Orders", Vector2.Zero, Color.DarkGreen, "desttext");
            }
          }

          // This is called for depots of either side. The instructions are drawn only for
          // controllable units.
          SetControlInstructions();
          break;

        case Unit.UType.ENGINEER:
          lastDest = aItem.DestPathValue.GetLastWaypoint();
          if (lastDest == null)
          {
            HexItem hex = aItem.DestPathValue.GetLastHex();
            if (hex == null)
            {
              destString = "unknown";
            }
            else
            {
              destString = "(" + hex.C + "," + hex.R + ")";
            }
          }
          else
          {
            destString = lastDest.ToString();
          }

          if (aItem.IsMoving())
          {
            mDestText = new ScreenTextItem(mTitleFont, "Moving to " + destString, Vector2.Zero, Color.Blue, "desttext");
          }
          else
          {
            mDestText = new ScreenTextItem(mTitleFont, "Waiting for orders", Vector2.Zero, Color.DarkGreen, "desttext");
          }
          SetControlInstructions();
          break;

        default:
          mDestText = new ScreenTextItem(mTitleFont, "Destination Error", Vector2.Zero, Color.Red, "desttext");
          break;
      }
    }

    /// <summary>
    /// Sets the control instructions.
    /// </summary>
    private void SetControlInstructions()
    {
      // Shows the prompt to pick a destination when there is no proposal, or when the proposal is
      // the unit's current location. Otherwise it shows the proposal waiting to be committed.
      // Needs mMdu set.
      if (mProposedDest == null || mMdu.CurrentRC == mProposedDest.Location)
      {
        mInstruc1Text = new ScreenTextItem(mTitleFont, "Right-click to set Dest", Vector2.Zero, Color.Black, "instruc1text");
        mInstruc2Text = new ScreenTextItem(mTitleFont, "then click button", Vector2.Zero, Color.Black, "instruc2text");
      }
      else
      {
        mInstruc1Text = new ScreenTextItem(mTitleFont, "Proposed Dest: " + mProposedDest.ToString(), Vector2.Zero, Color.Blue, "instruc1text");
        mInstruc2Text = new ScreenTextItem(mTitleFont, "Click button to commit", Vector2.Zero, Color.Black, "instruc2text");
      }
    }

    /// <summary>
    /// Sets the information for the selected unit.
    /// </summary>
    private void SetInfo(MainDisplayUnit aItem)
    {
      // Rebuilds both text lists from scratch. The new items are at Vector2.Zero, so PlacePieces
      // must run afterwards to position them.
      Squadron aSquadron = null;
      int rowCnt;

      // clear the current equipment list
      mEquipmentTextL.Reset();

      // show the unit names and attributes 
      // do not show a HQ label, for the HQ unit itself, HQ are labes for attached units
      if (aItem.Type != Unit.UType.CONVOY && aItem.Type != Unit.UType.DEPOT)
      {
        //Output the column header, fixed column widths
        mEquipmentTextL.AddItem(new ScreenTextItem(mItemFont, "EQUIPMENT".PadRight(14) + " " + "CUR".PadLeft(4) + "/" + "MAX".PadLeft(4), Vector2.Zero, Color.DarkGreen, "edesc"));

        // Emptiness is tested on the unit's own list, but the rows come from the swapped-in list,
        // so with arrivals included the row count can differ from what this check saw.
        if (aItem.EquipmentList == null || aItem.EquipmentList.GetCount() < 1)
        {
          mEquipmentTextL.AddItem(new ScreenTextItem(mItemFont, "No Equipment", Vector2.Zero, Color.Red, "empty"));
        }
        else
        {
          // This is kept only so that it can be restored after the temporary swap below.
          SquadronList saveOrig = aItem.EquipmentList;

          if (!aItem.IsCombat())
          {
            // non-combat units have no supply lists built, so they keep their own list
          }
          else if (mIncludeArrivals == true)
          {
            // The unit's own equipment list is swapped out for the augmented or the real supply
            // list, so that MinimumNeedList and GetEquipmentItem below read the list the toggle
            // selects rather than the unit's stored one.
            aItem.EquipmentList = mAugmentedSupply;
          }
          else
          {
            aItem.EquipmentList = mRealSupply;
          }

          SquadronList neededList = aItem.MinimumNeedList();

          neededList.Logit(NLog.LogLevel.Trace, "", "SetInfo Needlist");

          //Output the data, row by row, fixed column widths
          for (rowCnt = 0; rowCnt < aItem.EquipmentList.GetCount(); rowCnt++)
          {
            aSquadron = aItem.GetEquipmentItem(rowCnt);

            // The need entry is looked up by UnitClass, so each row's colour compares this class's
            // amount with the minimum need for the same class.
            Squadron aNeed = neededList.GetUnitClass(aSquadron.UnitClass);

            // determine the needed color (available needed) 
            Unit.SupplyColor aSupplyColor = aSquadron.DetermineSupplyColor(aNeed);

            // Fixed-width row of class name padded to 14, a space, CUR padded to 4, a slash and
            // MAX padded to 4, giving 24 characters. For example, class "TANK" with CurAmt 12 and
            // MaxAmt 9999 gives "TANK" plus 10 spaces, then " ", "  12", "/", "   -". A MaxAmt of
            // exactly 9999 is shown as "-". Names longer than 14 characters or amounts over 4
            // digits push the columns out of line.
            ScreenTextItem newText = new ScreenTextItem(mItemFont,
                                                        aSquadron.UnitClass.PadRight(14) +
                                                          " " + aSquadron.CurAmt.ToString().PadLeft(4) + "/" + ((aSquadron.MaxAmt == Squadron.DEFT_MAX) ? "-" : aSquadron.MaxAmt.ToString()).PadLeft(4),
                                                        Vector2.Zero,
                                                        GetSupplyColor(aSupplyColor),
                                                        aSquadron.UnitClass
                                                        );
            mEquipmentTextL.AddItem(newText);
          }

          // The unit's own list must be put back before leaving, or the unit keeps the display
          // list as its equipment after this method returns.
          aItem.EquipmentList = saveOrig;
        }
      }

      // Equipment rows are built for every type except convoys and depots, and cargo rows only for
      // those two, so a unit shows one list or the other. Each shown list always starts with a
      // header row, followed by data rows or a single red "empty" row.
      mCargoTextL.Reset();

      // HQ units do not have cargo, only convoys and depots have cargo
      // space to output the label
      if (aItem.Type == Unit.UType.CONVOY || aItem.Type == Unit.UType.DEPOT)
      {
        //Output the column header, fixed column widths
        mCargoTextL.AddItem(new ScreenTextItem(mItemFont, "CARGO".PadRight(14) + " " + "CUR".PadLeft(4) + "/" + "MAX".PadLeft(4), Vector2.Zero, Color.DarkGreen, "desc"));

        if (aItem.CargoList == null || aItem.CargoList.GetCount() < 1)
        {
          mCargoTextL.AddItem(new ScreenTextItem(mItemFont, "No Cargo", Vector2.Zero, Color.Red, "empty"));
        }
        else
        {
          //Output the data, row by row, fixed column widths
          for (rowCnt = 0; rowCnt < aItem.CargoList.GetCount(); rowCnt++)
          {
            aSquadron = aItem.GetCargoItem(rowCnt);
            // Cargo rows are never coloured by supply state; FULL always maps to black.
            Unit.SupplyColor aSupplyColor = Unit.SupplyColor.FULL;

            ScreenTextItem newText = new ScreenTextItem(mItemFont,
                                                        aSquadron.UnitClass.PadRight(14) +
                                                          " " + aSquadron.CurAmt.ToString().PadLeft(4) + "/" + ((aSquadron.MaxAmt == Squadron.DEFT_MAX) ? "-" : aSquadron.MaxAmt.ToString()).PadLeft(4),
                                                        Vector2.Zero,
                                                        GetSupplyColor(aSupplyColor),
                                                        aSquadron.UnitClass
                                                        );
            mCargoTextL.AddItem(newText);
          }
        }
      }
    }

    /// <summary>
    /// Gets the color for the supply.
    /// 
    /// Repeated here to be independant of the Unit class, which is somewhat unstable right now.
    /// Also to prevent unit from depending on IdentUnitSidebar
    /// 
    /// </summary>
    /// <param name="aSColor">Supply color.</param>
    /// <returns></returns>
    public static Microsoft.Xna.Framework.Color GetSupplyColor(Unit.SupplyColor aSColor)
    {
      // return the right color based on the inventory level
      switch (aSColor)
      {
        case Unit.SupplyColor.FULL:
          return Color.Black;
        case Unit.SupplyColor.PINK:
          return Color.Pink;
        case Unit.SupplyColor.WHITE:
          return Color.White;
        case Unit.SupplyColor.YELLOW:
          return Color.Yellow;
        case Unit.SupplyColor.LTYELLOW:
          return Color.Khaki;
        case Unit.SupplyColor.ORANGE:
          return Color.Orange;
        case Unit.SupplyColor.RED:
          return Color.Red;
        // Unknown supply states fall back to red.
        default:
          return Color.Red;
      }
    }
  }
}
