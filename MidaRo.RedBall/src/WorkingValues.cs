using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using NLog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidaRo.RedBall
{
	/// <summary>
	/// The game's working state: turn phase, round, zoom, map position, weather, air superiority,
	/// the truck pool, objectives, engineer use, production and the id counter. It is saved with
	/// every scenario and save game as Scenario.MiscVarsValue, so each public read/write property
	/// is an XML element name.
	/// </summary>
	[Serializable()]
	public class WorkingValues
	{
		public static string CLASS_NAME = typeof(WorkingValues).ToString();
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private int mCurrentRound;
		private int mNextId;
		private TurnPhase mTurnPhase;
		private int mInitiative;
		private ZoomLevel mZoom;
		private Vector2 mMapPos;
		private int mTrucksAvail;
		private int mTrucksMaint;
		private int mTrucksProdPerTurn;
		private int mTrucksRepairedPerTurn;
		private int mCurrentObj;
		private int mTotalObj;
		private Weather mWeather;
		private SquadronList mProductionList;
		private Player.SideColor mSuperioritySide;
		private AirSuperiority mSuperiorityType;
		private bool mEngineerUsed;
		private int mMaxSupplySources;
		private Unit.FillBarType mFillBarType;

		public int CurrentRound
		{
			set { mCurrentRound = value; }
			get { return mCurrentRound; }
		}

		public int NextId
		{
			set { mNextId = value; }
			get { return mNextId; }
		}

		public TurnPhase TurnPhaseValue
		{
			set { mTurnPhase = value; }
			get { return mTurnPhase; }
		}

		public int Initiative
		{
			set { mInitiative = value; }
			get { return mInitiative; }
		}

		public ZoomLevel Zoom
		{
			set { mZoom = value; }
			get { return mZoom; }
		}

		public Vector2 MapPos
		{
			set { mMapPos = value; }
			get { return mMapPos; }
		}

		public int TrucksAvail
		{
			set { mTrucksAvail = value; }
			get { return mTrucksAvail; }
		}

		public int TrucksMaint
		{
			set { mTrucksMaint = value; }
			get { return mTrucksMaint; }
		}

		public int TrucksProdPerTurn
		{
			set { mTrucksProdPerTurn = value; }
			get { return mTrucksProdPerTurn; }
		}

		public int TrucksRepairedPerTurn
		{
			set { mTrucksRepairedPerTurn = value; }
			get { return mTrucksRepairedPerTurn; }
		}

		public int CurrentObj
		{
			set { mCurrentObj = value; }
			get { return mCurrentObj; }
		}

		public int TotalObj
		{
			set { mTotalObj = value; }
			get { return mTotalObj; }
		}

		public Weather WeatherValue
		{
			set { mWeather = value; }
			get { return mWeather; }
		}

		public SquadronList ProductionList
		{
			set { mProductionList = value; }
			get { return mProductionList; }
		}

		public Player.SideColor SuperioritySide
		{
			set { mSuperioritySide = value; }
			get { return mSuperioritySide; }
		}

		public AirSuperiority SuperiorityType
		{
			set { mSuperiorityType = value; }
			get { return mSuperiorityType; }
		}

		public bool EngineerUsed
		{
			set { mEngineerUsed = value; }
			get { return mEngineerUsed; }
		}

		public int MaxSupplySources
		{
			set { mMaxSupplySources = value; }
			get { return mMaxSupplySources; }
		}

		public Unit.FillBarType FillBarTypeValue
		{
			set { mFillBarType = value; }
			get { return mFillBarType; }
		}

		//********************************
		// Constructors
		//
		public WorkingValues()
		{
			// XmlSerializer creates instances through this constructor, so any value missing from
			// a file keeps its Reset default.
			Reset();
		} // empty constructor

		/// <summary>
		/// The ints are taken in the order of the int properties: current round, next id,
		/// initiative, trucks available, in maintenance, produced and repaired per turn, current
		/// and total objectives, and last the most supply sources; the bool is EngineerUsed.
		/// These values only stand until a scenario loads.
		/// </summary>
		public WorkingValues(int aCurrentRound, int aNextId, TurnPhase aTurnPhase, int aInitiative,
			ZoomLevel aZoom, Vector2 aMapPos, int aTrucksAvail, int aTrucksMaint,
			int aTrucksProdPerTurn, int aTrucksRepairedPerTurn, int aCurrentObj, int aTotalObj,
			Weather aWeather, SquadronList aProductionList, Player.SideColor aSuperioritySide,
			AirSuperiority aSuperiorityType, bool aEngineerUsed, int aMaxSupplySources,
			Unit.FillBarType aFillBarType)
		{
			mCurrentRound = aCurrentRound;
			mNextId = aNextId;
			mTurnPhase = aTurnPhase;
			mInitiative = aInitiative;
			mZoom = aZoom;
			mMapPos = aMapPos;
			mTrucksAvail = aTrucksAvail;
			mTrucksMaint = aTrucksMaint;
			mTrucksProdPerTurn = aTrucksProdPerTurn;
			mTrucksRepairedPerTurn = aTrucksRepairedPerTurn;
			mCurrentObj = aCurrentObj;
			mTotalObj = aTotalObj;
			mWeather = aWeather;
			mProductionList = new SquadronList(aProductionList);
			mSuperioritySide = aSuperioritySide;
			mSuperiorityType = aSuperiorityType;
			mEngineerUsed = aEngineerUsed;
			mMaxSupplySources = aMaxSupplySources;
			mFillBarType = aFillBarType;
		}

		/// <summary>
		/// The copy gets its own ProductionList, since events change that list in place. A null
		/// source throws NullReferenceException.
		/// </summary>
		public WorkingValues(WorkingValues from)
			: this(from.mCurrentRound, from.mNextId, from.mTurnPhase, from.mInitiative, from.mZoom,
				from.mMapPos, from.mTrucksAvail, from.mTrucksMaint, from.mTrucksProdPerTurn,
				from.mTrucksRepairedPerTurn, from.mCurrentObj, from.mTotalObj, from.mWeather,
				from.mProductionList, from.mSuperioritySide, from.mSuperiorityType,
				from.mEngineerUsed, from.mMaxSupplySources, from.mFillBarType)
		{
		}

		//********************************
		// Resets the attribute values
		//
		public void Reset()
		{
			mCurrentRound = 1;
			mNextId = 1;
			mTurnPhase = TurnPhase.START;
			mInitiative = 1;
			mZoom = ZoomLevel.Strategic;
			mMapPos = Vector2.Zero;
			mTrucksAvail = 0;
			mTrucksMaint = 0;
			mTrucksProdPerTurn = 0;
			mTrucksRepairedPerTurn = 0;
			mCurrentObj = 0;
			mTotalObj = 0;
			mWeather = Weather.CLEAR;
			mProductionList = new SquadronList();
			mSuperioritySide = Player.SideColor.WHITE;
			mSuperiorityType = AirSuperiority.STRONG;
			mEngineerUsed = false;
			mMaxSupplySources = 0;
			mFillBarType = Unit.FillBarType.NONE;
		}

		/// <summary>
		/// Keeps aWeather with aPercent chance (100: always). Otherwise the weather moves one step:
		/// CLEAR and STORM to CLOUD, CLOUD to CLEAR or STORM.
		/// </summary>
		public static Weather AdjustWeatherByProbability(Random aRandom, Weather aWeather, int aPercent)
		{
			if (aRandom.Next(100) < aPercent)
			{
				return aWeather;
			}
			if (aWeather != Weather.CLOUD)
			{
				return Weather.CLOUD;
			}
			return (aRandom.Next(2) == 0) ? Weather.CLEAR : Weather.STORM;
		}

		//********************************
		public void Logit(LogLevel aLevel, String aIndent, String aHeader)
		{
			string tmp = LogitToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, tmp);
		}

		//********************************
		public String LogitToString(LogLevel aLevel, String aIndent, String aHeader)
		{
			// speedup by seeing if we meet the logger level
			if (!Utility.WithinLoggerLevel(logger, aLevel))
			{
				return "";
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(LogitLToString(aLevel, aIndent, aHeader));
			sb.Append(aIndent + "    mTrucksAvail=" + mTrucksAvail + ", mTrucksMaint=" + mTrucksMaint +
				", mTrucksProdPerTurn=" + mTrucksProdPerTurn +
				", mTrucksRepairedPerTurn=" + mTrucksRepairedPerTurn + "\r\n");
			sb.Append(aIndent + "    mCurrentObj=" + mCurrentObj + ", mTotalObj=" + mTotalObj +
				", mMaxSupplySources=" + mMaxSupplySources + ", mEngineerUsed=" + mEngineerUsed +
				", mInitiative=" + mInitiative + "\r\n");
			sb.Append(aIndent + "    mSuperioritySide=" + mSuperioritySide +
				", mSuperiorityType=" + mSuperiorityType + ", mFillBarType=" + mFillBarType + "\r\n");
			if (mProductionList != null)
			{
				sb.Append(mProductionList.LogitToString(aLevel, aIndent + "    ", "ProductionList:"));
			}
			sb.Append(aIndent + "    End of WorkingValues\r\n");

			return sb.ToString();
		} //Logit

		//********************************
		public String LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
		{
			// speedup by seeing if we meet the logger level
			if (!Utility.WithinLoggerLevel(logger, aLevel))
			{
				return "";
			}

			return aIndent + aHeader + " WorkingValues: mCurrentRound=" + mCurrentRound +
				", mTurnPhase=" + mTurnPhase + ", mNextId=" + mNextId + ", mZoom=" + mZoom +
				", mMapPos=" + mMapPos + ", mWeather=" + mWeather + "\r\n";
		} //LogitL

		/// <summary>
		/// XmlSerializer stores the enums below by name. Weather's value is also the starting
		/// darkness level, so CLEAR must stay 0.
		/// </summary>
		public enum TurnPhase
		{
			START,
			ORDERS_S,
			ORDERS,
			AIR_TAKEOFF_S,
			AIR_MOVEMENT1,
			AIR_ATTACK_S,
			AIR_ATTACK,
			AIR_LANDING_S,
			AIR_MOVEMENT2,
			ATTACK_S,
			ATTACK,
			MOVEMENT_S,
			MOVEMENT,
			FINISH,
			IDLE
		}

		public enum ZoomLevel
		{
			Tactical,
			Operational,
			Strategic
		}

		public enum Weather
		{
			CLEAR = 0,
			CLOUD = 1,
			STORM = 2
		}

		public enum AirSuperiority
		{
			STRONG,
			WEAK,
			NONE
		}
	} // class WorkingValues
} // namespace
