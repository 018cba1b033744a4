/*
 * Holds one terrain type with red, green and blue channel values, keeps an XNA Color in step with
 * those channels, and maps each terrain type to a numeric cost. Reset, both Set overloads and the
 * constructors that call them all end in SetDerivedValues, so the Color matches the channels. The
 * Red, Green and Blue property setters do not, so callers changing them must call SetDerivedValues
 * themselves. Instances round-trip through XmlSerializer as strings or files, and ReadFile copies
 * the loaded item into this one.
 */
using System;
using System.Linq;
using System.IO;

using NLog;

using Microsoft.Xna.Framework;

namespace MidaRo.RedBall
{
[Serializable]
public class PixelTerrainItem
{
	#region class variables
	public static string CLASS_NAME = typeof( PixelTerrainItem ).ToString();
	private static Logger logger = LogManager.GetCurrentClassLogger();

	public enum TERRAINTYPE
	{
		/// <summary>
		/// CLEAR is fixed at 0 and the rest follow in order, so INVALID is 8.
		/// </summary>
		CLEAR = 0, MED_FOREST, HVY_FOREST, HILL, MOUNTAIN, RIVER, SHAL_OCEAN, DEEP_OCEAN, INVALID
	};
	#endregion

	#region instance variables
	private TERRAINTYPE mTerType;
	private int mRed;
	private int mGreen;
	private int mBlue;

	/// <summary>
	/// Rebuilt only by SetDerivedValues; the RGB property setter can make it differ from the stored
	/// channels.
	/// </summary>
	private Color mRGB;
	#endregion
		
	#region constructors
	public PixelTerrainItem()
	{
		Reset ();
	}

	public PixelTerrainItem( TERRAINTYPE aTerType, int aRed, int aGreen, int aBlue )
	{
		Set( aTerType, aRed, aGreen, aBlue );
	}

	public PixelTerrainItem( PixelTerrainItem aItem )
	{
		Set ( aItem );
	}

	#endregion
	#region instance methods
	public void Reset()
	{
		mTerType =  TERRAINTYPE.INVALID;
		mRed = 0;
		mBlue = 0;
		mGreen = 0;

		// Rebuilds the Color from the zeroed channels so it does not keep a value from before the
		// reset.
		SetDerivedValues();
	}

	public void Set( TERRAINTYPE aTerType, int aRed, int aGreen, int aBlue )
	{
		mTerType =  aTerType;
		mRed = aRed;
		mGreen = aGreen;
		mBlue = aBlue;

		SetDerivedValues();
	}

	public void Set( PixelTerrainItem from )
	{
		mTerType =  from.mTerType;
		mRed = from.mRed;
		mGreen = from.mGreen;
		mBlue = from.mBlue;

		SetDerivedValues();
	}

	public void SetDerivedValues()
	{
		mRGB = new Color( mRed,mGreen, mBlue );
	}

	/** properties */
	public TERRAINTYPE TerType{ get { return mTerType; } set { mTerType = value; } }
	public int Red{ get { return mRed; } set { mRed = value; } }
	public int Green{ get { return mGreen; } set { mGreen = value; } }
	public int Blue{ get { return mBlue; } set { mBlue = value; } }
	/// <summary>
	/// The Color is left out of the XML, so a freshly deserialized item keeps the colour Reset gave
	/// it until something calls SetDerivedValues.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public Color RGB{ get { return mRGB; } set { mRGB = value; } }

	/** to string */
	public override string ToString()
	{
		return "TerType=" + mTerType + ", Red=" + mRed + ", Green=" + mGreen + ", Blue=" + mBlue;
	}

	public void Logit( LogLevel lvl, string indent, string hdr ) 
	{
		logger.Log( lvl, indent + hdr + " PixelTerrainItem: TerType=" + mTerType + ", Red=" + mRed + ", Green=" + mGreen + ", Blue=" + mBlue );
	}
	
	public void LogitL( LogLevel lvl, string indent, string hdr ) 
	{
		logger.Log( lvl, indent + hdr + " PixelTerrainItem: TerType=" + mTerType + ", Red=" + mRed + ", Green=" + mGreen + ", Blue=" + mBlue );
	}

	/** IO Methods */
	public string ToXML()
	{
		try
		{
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer( typeof( PixelTerrainItem ) );
			StringWriter writer = new StringWriter();
			serializer.Serialize( writer, this );

			return writer.ToString();
		}
		catch (System.Exception e)
		{
			logger.Info( CLASS_NAME + ".ToXML: Exception '" + e + "'");
			// Rethrows with the original exception as the inner exception, so callers see which
			// step failed.
			throw new System.Exception( "ToXML", e );
		}
	}

	/// <summary>
	/// Uses nothing from this instance; null or empty input returns null instead of throwing.
	/// </summary>
	public PixelTerrainItem FromXML( string xml )
	{
		PixelTerrainItem obj = null;
		if ( xml != null && xml.Length > 0 )
		{
			try
			{
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer( typeof( PixelTerrainItem ) );
				obj = (PixelTerrainItem)serializer.Deserialize(new StringReader( xml ) );
			}
			catch (System.Exception e)
			{
				logger.Error("FromXML: Got exception '" + e + "'");
				throw new System.Exception( "FromXML", e );
			}
		}

		return obj;
	}

	public bool WriteFile( string fileName )
	{
		try
		{
			StreamWriter sw = new StreamWriter( fileName );
			sw.Write( ToXML() );
			sw.Close();
		}
		catch (System.Exception e)
		{
			logger.Info( "WriteFile: Got exception '" + e + "'");
			// Failures, including any exception from ToXML, are reported as false rather than
			// thrown.
			return false;
		}

		return true;
	}

	public bool ReadFile( string fileName )
	{
		try
		{
			StreamReader sr = new StreamReader( fileName );
			String slt = sr.ReadToEnd();
			sr.Close();
			// An empty file makes FromXML return null, and Set then throws on the null item; the
			// catch turns that into false.
			this.Set( FromXML( slt ) );
		}
		catch (System.Exception e)
		{
			logger.Info( "ReadFile: Got exception '" + e + "'");
			return false;
		}

		return true;
	}

	/// <summary>
	/// For example, HILL costs 6 and DEEP_OCEAN costs 16, while INVALID or any value outside the
	/// enum falls to 20.
	/// </summary>
	public static int GetTerrainCost( TERRAINTYPE aType )
	{
		switch (aType)
		{
		case TERRAINTYPE.CLEAR:
			return 4;
		case TERRAINTYPE.MED_FOREST:		
		case TERRAINTYPE.HILL:
			return 6;
		case TERRAINTYPE.RIVER:			
		case TERRAINTYPE.SHAL_OCEAN:	
		case TERRAINTYPE.HVY_FOREST:		
		case TERRAINTYPE.MOUNTAIN:							
			return 8;
		case TERRAINTYPE.DEEP_OCEAN:							
			return 16;
		case TERRAINTYPE.INVALID:							
		default:
			return 20;
		}
	}
}
#endregion

}
