/*
 * Holds an ordered list of map units and runs passes over them: movement and attack updates,
 * supply production and consumption, regeneration, reforming of routed or destroyed units,
 * visibility and objective counts. Lookups return an index (-1 when absent) or the unit itself
 * (null when absent). mCurIdx marks the selected unit by its position, so removals must shift it
 * to keep it on the same unit. Many passes read global state through Utility, such as alliances,
 * the current scenario, working values and the hex board. For persistence, WriteFile compresses
 * units before ToXML, and ReadFile runs FromXML, copies the result in with Set, then calls
 * Uncompress.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic; // For List<>
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using NLog;
using MidaRo.BribeVan;
using MidaRo.QuadaTor;

namespace MidaRo.RedBall
{
	/// <summary>
	/// XmlSerializer writes the public read/write properties TheList and CurIdx; the private fields
	/// behind them are saved only through those properties.
	/// </summary>
	[Serializable()]
	public class MainDisplayUnitList
	{
		public static string CLASS_NAME                   = typeof(MainDisplayUnitList).ToString();

		private static Logger logger                      = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Backing list for TheList. Reset and Set always replace it with a new list instance, so
		/// references taken earlier through TheList stop reflecting this object afterwards.
		/// </summary>
		private List<MainDisplayUnit> mTheList;
		/// <summary>
		/// Hands out the live list itself, so callers that add or remove through it bypass
		/// AddItem's checks and RemoveId's adjustment of CurIdx.
		/// </summary>
		public List<MainDisplayUnit> TheList
		{
			get { return mTheList;  }
			set { mTheList = value; }
		}

		/// <summary>
		/// Index of the selected unit in mTheList, or -1 for no selection; Reset, ClearUnitSelect
		/// and failed lookups all set it to -1.
		/// </summary>
		private int mCurIdx;
		public int CurIdx
		{
			get { return mCurIdx;  }
			set { mCurIdx = value; }
		}

		public MainDisplayUnitList()
		{
			Reset();
		}

		/// <summary>
		/// Builds a new copy of aList through Set, so the new list holds units built by the
		/// MainDisplayUnit copy constructor rather than aList's unit objects.
		/// </summary>
		public MainDisplayUnitList(MainDisplayUnitList aList)
		{
			Set(aList);
		}

		/// <summary>
		/// Null units and units whose CheckValidity fails are logged and rejected with false;
		/// duplicates are not checked, so the same unit can be added twice.
		/// </summary>
		public bool AddItem(MainDisplayUnit item)
		{
			if (item == null                                    ) { logger.Info(CLASS_NAME+".AddItem: Attempted to add null unit, returning!"); return false; }
			if (item.CheckValidity() == false                   ) { logger.Info(CLASS_NAME+".AddItem: Attempted to add invalid unit, returning!"); return false; }

			mTheList.Add(item);
			return true;
		}

		// remove the indicated item
		public bool RemoveId(int aUnitId)
		{
			// The lookup finds only the first unit with this UnitID; a missing ID returns false
			// before the list is touched.
			int itemIdx  = FindUnitID(aUnitId);
			if (itemIdx < 0 || mTheList == null)
			{
				return false;
			}

			// Keeps the selection pointing at the same unit. Removing the selected unit clears it,
			// and removing an earlier one moves it down by one: with mCurIdx 3, removing index 1
			// leaves mCurIdx at 2.
			if (itemIdx == mCurIdx)
				mCurIdx = -1;
			else if (itemIdx < mCurIdx)
				mCurIdx--;

			MainDisplayUnit aUnit = GetItem(itemIdx);
			// List.Remove deletes the first entry equal to this unit, which is the entry at
			// itemIdx because FindUnitID also returns the first match.
			mTheList.Remove(aUnit);
			return true;
		}


		public override string ToString()
		{
			string retStr = "MainDisplayUnit item count=" + mTheList.Count() + "\r\n";
			for (int i=0; i<mTheList.Count(); i++)
			{
				retStr += "["+i+"]:"+mTheList[i].ToString() + "\r\n";
			}
			retStr += "End of MainDisplayUnit";
			return retStr;
		}

		public void Logit(LogLevel aLevel, string aIndent, string aHeader)
		{
			string outStr = LogitToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, outStr);
		}

		public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
		{
			// When aLevel is not enabled for this logger, the text is never built and the empty
			// string is returned, so callers can log without first testing the level.
			if (!Utility.WithinLoggerLevel(logger, aLevel))
				return "";

			StringBuilder sb = new StringBuilder();
			sb.Append(aIndent + aHeader + " MainDisplayUnitList: item count=" + mTheList.Count() + ":\r\n");
			for (int i=0; i<mTheList.Count(); i++)
			{
				// Each unit writes its own block with four more spaces of indent and an "[i]:"
				// header, so nested lists stay readable in the log.
				sb.Append(mTheList[i].LogitToString(aLevel, aIndent+"    ", "["+i+"]:"));
			}
			sb.Append(aIndent + "End of MainDisplayUnitList\r\n");
			return sb.ToString();
		}

		public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
		{
			string outStr = LogitLToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, outStr);
		}

		/// <summary>
		/// Works like LogitToString but asks each unit for its LogitLToString form instead.
		/// </summary>
		public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
		{
			if (!Utility.WithinLoggerLevel(logger, aLevel))
				return "";

			StringBuilder sb = new StringBuilder();
			sb.Append(aIndent + aHeader + " MainDisplayUnitList item count=" + mTheList.Count() + ":\r\n");
			for (int i=0; i<mTheList.Count(); i++)
			{
				sb.Append(mTheList[i].LogitLToString(aLevel, aIndent+"    ", "["+i+"]:"));
			}
			sb.Append(aIndent + "End of MainDisplayUnitList\r\n");
			return sb.ToString();
		}

		// Call this whenever curStrength/startStrength changed
		public void SetFillBarLevel()
		{
			foreach (MainDisplayUnit anItem in mTheList)
			{
				anItem.SetFillBarLevel();
			}
		}

		public void SetDisplayPosition()
		{
			foreach (MainDisplayUnit anItem in mTheList)
			{
				anItem.SetDisplayPosition();
			}
		}

		public void FixPath()
		{
			// A null list is tolerated here, unlike most other passes in this class, which read
			// mTheList.Count directly.
			logger.Trace("FixPath:1:");
			if (mTheList == null)
			{
				return;
			}

			for (int i=0; i<mTheList.Count; i++)
			{
				mTheList[i].FixPath();
			}
		}


		/// <summary>
		/// Linear scan that returns the index of the first unit with this ID, or -1 when there is
		/// none; RemoveId, SetUnitSelect and GetNextUniqueID rely on the -1.
		/// </summary>
		public int FindUnitID(int aUnitID)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				if (mTheList[i].UnitID == aUnitID)
				{
					return i;
				}
			}

			return -1;
		}

		public MainDisplayUnit GetUnitID(int aUnitID)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit = mTheList[i];
				if (aUnit.UnitID == aUnitID)
				{
					return aUnit;
				}
			}

			return null;
		}

		/// <summary>
		/// Exact, case-sensitive string match on Name. The first match wins and -1 means not found.
		/// </summary>
		public int FindUnitName(string aName)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				if (mTheList[i].Name == aName)
				{
					return i;
				}
			}

			return -1;
		}

		public MainDisplayUnit GetUnitName(string aName)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit = mTheList[i];
				if (aUnit.Name == aName)
				{
					return aUnit;
				}
			}

			return null;
		}

		/// <summary>
		/// Same as FindUnitName but matches on ShortName.
		/// </summary>
		public int FindUnitShortName(string aShortName)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				if (mTheList[i].ShortName == aShortName)
				{
					return i;
				}
			}

			return -1;
		}

		public MainDisplayUnit GetUnitShortName(string aShortName)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit = mTheList[i];
				if (aUnit.ShortName == aShortName)
				{
					return aUnit;
				}
			}

			return null;
		}

		// Find nearest depot to the aCurrentRC
		public MainDisplayUnit FindNearestDepot(IntPoint aCurrentRC, Player.SideColor aSide)
		{
			// Starting at 999 means a depot at a distance of 999 or more is never chosen. The
			// strict < in the loop keeps the earliest depot when two are equally near.
			double minDistVal           = 999;
			double dist;
			int    retUnitIdx           = -1;

			logger.Info("MainDisplayUnitList.FindNearestDepot:1: aCurrentRC="+aCurrentRC+", aSide="+aSide);

			int    i;

			// Depots are matched by alliance number rather than by exact side, so a depot of any
			// allied side counts as friendly.
			Alliance aAlliance          = Utility.mAllList.GetAllianceFromSide(aSide);
			if (aAlliance                   == null)
			{
				logger.Error("MainDisplayUnitList.FindNearestDepot: Could not find alliance for side '"+aSide+"', return null");
				return null;
			}

			// A unit whose side has no alliance is skipped. If no friendly depot is found,
			// retUnitIdx stays -1 and null is returned.
			for (i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit nextUnit  = mTheList[i];
				Alliance unitAlliance     = Utility.mAllList.GetAllianceFromSide(nextUnit.Side);
				if (unitAlliance          != null
				    && aAlliance.AllNum   == unitAlliance.AllNum
				    && nextUnit.Type      == Unit.UType.DEPOT)
				{
					dist                  = Globals.Distance2D(aCurrentRC.X, aCurrentRC.Y,
			            						nextUnit.CurrentRC.X, nextUnit.CurrentRC.Y);
					logger.Info("FindNearestDepot:2: i="+i+", Name="+nextUnit.Name+", curRC.X="+nextUnit.CurrentRC.X+", curRC.Y="+nextUnit.CurrentRC.Y+", dist="+dist);

					if (dist < minDistVal)
					{
						retUnitIdx = i;
						minDistVal = dist;
					}
				}
			}

			logger.Info("FindNearestDepot:3: ending with retUnitIdx="+retUnitIdx);

			if (retUnitIdx >= 0)
			{
				return mTheList[retUnitIdx];
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// Returns the index of the closest unit of any side if it lies within aMaxDist, else -1.
		/// Example: with the nearest unit at distance 2.5, aMaxDist 3 returns its index and
		/// aMaxDist 2 returns -1. Units at distance 999 or more are never picked. enhancedLog
		/// raises the trace lines from Debug to Info.
		/// </summary>
		public int FindNearestUnit(bool enhancedLog, int aCurrentC, int aCurrentR, int aMaxDist)
		{
			double minDistVal   = 999;
			int    minDistIdx   = -1;
			int    retRC        = -1;
			double dist;
			int    i;
			MainDisplayUnit aUnit;
			LogLevel aLevel     = enhancedLog ? LogLevel.Info : LogLevel.Debug;

			logger.Log(aLevel, "FindNearestUnit:1: aCurrentC="+aCurrentC+", aCurrentR="+aCurrentR+", aMaxDist="+aMaxDist);
			for (i=0; i<mTheList.Count; i++)
			{
				aUnit = mTheList[i];
				dist  = Globals.Distance2D(aCurrentC,         aCurrentR,
							       aUnit.CurrentRC.X, aUnit.CurrentRC.Y);
				logger.Log(aLevel, "FindNearestUnit:2: i="+i+", Name="+aUnit.Name+", curRC.X="+aUnit.CurrentRC.X+", curRC.Y="+aUnit.CurrentRC.Y+", dist="+dist);

				if (dist < minDistVal)
				{
					minDistIdx = i;
					minDistVal = dist;
				}
			}

			// The distance limit is tested only after the loop, against the single closest unit.
			if (minDistVal <= aMaxDist)
				retRC = minDistIdx;
			logger.Log(aLevel, "FindNearestUnit:3: returning rc="+retRC);
			return retRC;
		}


		/// <summary>
		/// Collects units standing exactly on column aCurrentC and row aCurrentR. AddItem filters
		/// out invalid units, and null rather than an empty list comes back when nothing matches.
		/// </summary>
		public MainDisplayUnitList GetUnitsAt(int aCurrentC, int aCurrentR)
		{
			MainDisplayUnitList retList    = new MainDisplayUnitList();
			MainDisplayUnit aUnit;
			int    c;
			logger.Trace("GetUnitsAt:1: aCurrentC="+aCurrentC+", aCurrentR="+aCurrentR);
			for (c=0; c<mTheList.Count; c++)
			{
				aUnit = mTheList[c];
				if (  (aUnit.CurrentRC.X == aCurrentC)
				    &&(aUnit.CurrentRC.Y == aCurrentR))
				{
					retList.AddItem(aUnit);
				}
			}

			if (retList.GetCount() > 0)
				return retList;

			return null;
		}


		public int GetGeneratorCount()
		{
			int retVal = 0;

			for (int i=0; i<GetCount(); i++)
			{
				if (mTheList[i].IsGenerator())
					retVal++;
			}

			return retVal;
		}


		/// <summary>
		/// Only generator units of aSide produce supplies. Complex depots pass a divisor of 1.5
		/// instead of 1.0, and the fill bar is refreshed right after the cargo changes.
		/// </summary>
		public void GenerateProduction(SquadronList aList, Player.SideColor aSide)
		{
			logger.Info("GenerateProduction:1: aSide='"+aSide+"'");

			for (int i=0; i<GetCount(); i++)
			{
				double divValue = 1.0;              // Divisor increases if factoryComplex
				MainDisplayUnit aUnit   = mTheList[i];
				if (aUnit.Side == aSide
				    && aUnit.IsGenerator()
				    )
				{
					if (aUnit.SubType == Unit.SType.D_COMPLEX)
					{
						divValue         = 1.5;
					}
					aUnit.ProductionAddSuppliesToCargo(aList, divValue);
					aUnit.SetFillBarLevel();
				}
			}
		}


		/// <summary>
		/// YELLOW never regenerates. For BLUE or WHITE sides that are not allied with the human,
		/// every unit regenerates; otherwise only assault units do.
		/// </summary>
		public void RegenerateUnits(Player.SideColor aSide, bool aIsHumanAlly)
		{
			if (aSide == Player.SideColor.YELLOW)
			{
				return;
			}

			Boolean compMove      = ((aSide == Player.SideColor.BLUE || aSide == Player.SideColor.WHITE) && (!aIsHumanAlly));

			foreach (MainDisplayUnit aUnit in mTheList)
			{
				if (aUnit.Side == aSide)
				{
					if (aUnit.IsAssault() || compMove)
					{
						// Rates are passed per equipment class: 0.07 for infantry and tank classes
						// and 0.1 for artillery; the class names must match those the unit's
						// equipment uses.
						aUnit.RegenerateEquipmentClass("Infantry Squad", 0.07);
						aUnit.RegenerateEquipmentClass("Tank Platoon",   0.07);
						aUnit.RegenerateEquipmentClass("Artillery Bty",  0.1);
					}
				}
			}
		}


		public void ConsumeOperatingSupplies()
		{
			logger.Info("ConsumeOperatingSupplies:1:");
			for (int i=0; i<GetCount(); i++)
			{
				MainDisplayUnit aUnit   = mTheList[i];
				// Only combat units on sides allied with the human pay operating costs.
				if (Utility.mAllList.IsHumanAlly(aUnit.Side) && aUnit.IsCombat())
				{
					SquadronList costList  = aUnit.GetOperateCost();
					if (costList == null)
					{
						logger.Info("ConsumeOperatingSupplies: GetOperateCost returned null, skipping");
						continue;
					}

					logger.Info("ConsumeOperatingSupplies: Unit '"+aUnit.Name+"' uses "+costList.GetTotalItemCount()+" supplies");

					// Create negative entries for each class
					SquadronList newList   = costList.CreateNegativeList();
					// The negated cost list is added to the unit's equipment, which subtracts the
					// cost from it.
					aUnit.EquipmentList.AdjustListItems(newList);        // Can go negative, causing unit to 'dissolve' according to squadron
				}
			}
		}


		/// <summary>
		/// Queues one MOVE_UNIT delayed item per moving unit of aSide, each with a fresh ID, the
		/// unit's ID and name, and the current time. Only units moving at the moment of the call
		/// are queued.
		/// </summary>
		public void LoadMovingUnits(Player.SideColor aSide, DelayedProcList aDpl)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit   = mTheList[i];
				if (aUnit.Side == aSide && aUnit.IsMoving())
				{
					DelayedProcItem aItem = new DelayedProcItem(DelayedProcItem.GetNextId(),
						DelayedProcItem.PROC_TYPE.MOVE_UNIT, new List<int>(), false,
						aUnit.UnitID, 0, 0, aUnit.Name, "", false, System.DateTime.Now);
					aDpl.AddItem(aItem);
				}
			}
			aDpl.LogitL(LogLevel.Info, "", "LoadMovingUnit: after loading moving units");
		}


		public void PositionWayPoints(Player.SideColor aSide)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit   = mTheList[i];
				if (aUnit.Side == aSide)
				{
					// The unit's hex list is repaired before the path is read, and its display
					// position is snapped to the center of its current hex.
					aUnit.RepairHexlist();
					aUnit.DispPos          = Utility.BoardToScreenPosCentered(aUnit.CurrentRC);

					DestPath aPath     = aUnit.DestPathValue;
					// The unit is told to head for the center of its current hex when it has no
					// current path hex, no next hex, or a next hex whose column is -999. Otherwise
					// it heads for the center of the next hex.
					HexItem aHexItem   = aPath.GetCurrentHexFix(aUnit.CurrentRC, aUnit.Name);
					if (aHexItem       == null)
					{
						aUnit.DestDispPos = Utility.BoardToScreenPosCentered(aUnit.CurrentRC);  // Move to center of current position
					}
					else
					{
						HexItem nextHex    = aPath.GetNextHex();
						if (nextHex        == null || nextHex.C == -999)
						{
							aUnit.DestDispPos = Utility.BoardToScreenPosCentered(aUnit.CurrentRC);  // Move to center of current position
						}
						else
						{
							aUnit.DestDispPos = Utility.BoardToScreenPosCentered(nextHex.ToIntPoint());
						}
					}
				}
			}
		}


		/// <summary>
		/// Advances every moving unit of aSide by one frame and returns true if any unit moved.
		/// </summary>
		public bool PerformMoveUpdate(GameTime gameTime, Player.SideColor aSide, NlogStringLog aLog)
		{
			int numMoved = 0;
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit   = mTheList[i];
				if (aUnit.Side == aSide)
				{
					if (aUnit.IsMoving())
					{
						// When UpdateSpeedAngle returns true, MoveArrived decides arrival.
						// Otherwise the position simply steps by Speed.
						if (aUnit.UpdateSpeedAngle())
						{
							Boolean isDest;
							if (aUnit.MoveArrived(out isDest))
							{
								// An arrived unit is removed from this list, and i is decremented
								// so the element that shifts into slot i is not skipped. aUnit
								// stays in hand, so its sprite still moves to its final position
								// below.
								RemoveId(aUnit.UnitID);
								i--;
							}
						}
						else
						{
							Vector2 unitPos    = aUnit.DispPos + aUnit.Speed;
							aUnit.DispPos        = unitPos;
						}

						aUnit.SpriteValue.MoveSprite(aUnit.DispPos);
						numMoved++;
					}
				}
			}

			return (numMoved > 0);
		}


		/// <summary>
		/// Same frame step as PerformMoveUpdate, limited to units whose SubType is C_PLANE.
		/// </summary>
		public bool PerformAirMoveUpdate(GameTime gameTime, Player.SideColor aSide, NlogStringLog aLog)
		{
			int numMoved = 0;
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit   = mTheList[i];
				if (aUnit.Side == aSide && aUnit.SubType == Unit.SType.C_PLANE)
				{
					if (aUnit.IsMoving())
					{
						if (aUnit.UpdateSpeedAngle())
						{
							Boolean isDest;
							if (aUnit.MoveArrived(out isDest))
							{
								RemoveId(aUnit.UnitID);
								i--;
							}
						}
						else
						{
							Vector2 unitPos    = aUnit.DispPos + aUnit.Speed;
							aUnit.DispPos        = unitPos;
						}

						aUnit.SpriteValue.MoveSprite(aUnit.DispPos);
						numMoved++;
					}
				}
			}

			return (numMoved > 0);
		}


		public bool PerformAttackUpdate(GameTime gameTime, Player.SideColor aSide, NlogStringLog aLog, int aRound)
		{
			int         numAttack = 0;
			logger.Trace("PerformAttackUpdate:1: aRound="+aRound);

			// Rounds above 4 do no work and return false at once, which tells the caller no attack
			// took place.
			if (aRound > 4)
				return false;

			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit   = mTheList[i];
				if (aUnit.Side == aSide && aUnit.IsCombat())
				{
					// Each combat unit of aSide runs its attack for this round. The result is true
					// if at least one unit attacked.
					aUnit.AttackRound(aRound);
					numAttack++;
				}
			}

			return (numAttack > 0);
		}


		public bool PerformAirAttackUpdate(GameTime gameTime, Player.SideColor aSide, NlogStringLog aLog, int aRound)
		{
			int         numAttack = 0;
			logger.Trace("PerformAirAttackUpdate:1: aRound="+aRound);

			// Shares the round limit of PerformAttackUpdate but runs AirAttackRound for C_PLANE
			// units only.
			if (aRound > 4)
				return false;

			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit   = mTheList[i];
				if (aUnit.Side == aSide && aUnit.SubType == Unit.SType.C_PLANE)
				{
					aUnit.AirAttackRound(aRound);
					numAttack++;
				}
			}

			return (numAttack > 0);
		}


		public void ClearBattleMarkers(bool aRemoveAir)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				// The unit is read from the global list Utility.mMduList at position i.
				MainDisplayUnit mdu = Utility.mMduList.GetItem(i);

				// Plane targets survive unless aRemoveAir is set; every other unit visited gets
				// TargetID -1.
				if (aRemoveAir  || (mdu.SubType != Unit.SType.C_PLANE))
				{
					mdu.TargetID = -1;
				}
			}
		}

		// Units that are destroyed or routed are either reformed at reduced strength or removed from the game
		//  during this call.
		public void ResetRoutedDestroyedUnits()
		{
			// Builds a new list of surviving units and swaps it in at the end, so the foreach
			// never changes the list it walks. Routed and destroyed units leave this list either
			// way, and reformed ones come back only through the scheduled event.
			List<MainDisplayUnit> tempList = new List<MainDisplayUnit>();
			foreach (MainDisplayUnit mdu in mTheList)
			{
				if ((!mdu.IsRouted()) && (!mdu.IsDestroyed()))  // Preserve this unit
				{
					tempList.Add(mdu);
				}
				else		// Unit destroyed or routed, deal with it
				{
					// The scenario and its reform flags are read only for units that are leaving
					// the list.
					Scenario scenario = Utility.mScenarioList.GetCurScenario();

					Boolean pCommie   = scenario.Parameters.ReformDestComnitern;
					Boolean pWestern  = scenario.Parameters.ReformDestWestern;

					if (mdu.IsDestroyed())
					{
						// A destroyed unit returns at half strength only when its side's scenario
						// flag allows it: WHITE needs ReformDestWestern and BLUE needs
						// ReformDestComnitern. Other sides are never reformed once destroyed.
						if (((mdu.Side == Player.SideColor.WHITE) && (pWestern))
							||((mdu.Side == Player.SideColor.BLUE) && (pCommie)))
						{
							ReformUnit(scenario, mdu, 0.5);
							logger.Info("ResetRoutedUnits: ### Un #"+mdu.UnitID+" ("+mdu.Name+") destroyed, but reformed");
						}
						else
						{
							logger.Info("ResetRoutedUnits: ### Un #"+mdu.UnitID+" ("+mdu.Name+") destroyed");
						}
					}
					else if (mdu.IsRouted())
					{
						// Routed units are always reformed, at 0.8 strength.
						ReformUnit(scenario, mdu, 0.8);
						logger.Info("ResetRoutedUnits: ### Un #"+mdu.UnitID+" ("+mdu.Name+") routed, but reformed");
					}
					else
					{
						logger.Info("ResetRoutedUnits: ### Un #"+mdu.UnitID+" ("+mdu.Name+") routed");
					}
				}
			}

			mTheList = tempList;
		}


		/// <summary>
		/// Puts the unit on the path hex for the current round, resets its combat equipment by
		/// factor v, and schedules a NEW_UNITS event two rounds on that carries this same unit
		/// object.
		/// </summary>
		private void ReformUnit(Scenario sc, MainDisplayUnit mdu, double v)
		{
			// Determine the approx correct waypoint (marked as DEPOT or not), on the path for the unit
			if (mdu.DestPathValue.HexListValue.GetCount() <= Utility.mWorkingValues.CurrentRound)
			{
				// Clamps to the last hex when the path is shorter than the round number. With 5
				// hexes, round 7 gives index 4 and round 2 gives index 2.
				mdu.DestPathValue.HexListValue.CurIdx      = mdu.DestPathValue.HexListValue.GetCount()-1;
			}
			else
			{
				mdu.DestPathValue.HexListValue.CurIdx      = Utility.mWorkingValues.CurrentRound;
			}

			mdu.ResetCombatEquipment(v);

			mdu.CurrentRC      = new IntPoint(mdu.DestPathValue.HexListValue.GetItem(mdu.DestPathValue.HexListValue.CurIdx).C,
							mdu.DestPathValue.HexListValue.GetItem(mdu.DestPathValue.HexListValue.CurIdx).R);

			// Create a list of the new unit
			MainDisplayUnitList tempList  = new MainDisplayUnitList();
			// AddItem runs CheckValidity, so a unit that fails it makes the event carry an empty
			// list.
			tempList.AddItem(mdu);
			EventItem eItem      = new EventItem(EventItem.EVENTTYPE.NEW_UNITS, mdu.Side, Utility.mWorkingValues.CurrentRound+2,
								"", "", "", 0, tempList, mdu.Name+" reformed", false);
			// Scheduled to be implemented 2 turns later
			sc.EventListValue.AddItem(eItem);
		}


		/// <summary>
		/// Builds "x,y: " followed by the help strings of the first one or two units, joined by "
		/// --- ", for example "4,7: A --- B". An empty list gives "4,7: Nothing".
		/// </summary>
		internal string GetHelpLine(int aX, int aY)
		{
			string retStr = aX+","+aY+": ";
			string name1  = "";
			string name2  = "";

			if (GetCount() > 0)
			{
				MainDisplayUnit aUnit = mTheList[0];
				name1 = aUnit.HelpString();
				if (GetCount() > 1)
				{
					aUnit = mTheList[1];
					name2 = " --- " + aUnit.HelpString();
				}

				return retStr+name1+name2;
			}

			return retStr+"Nothing";
		}


		public void SetVisibility()
		{
			// Determine the human alliance
			Alliance hAlliance      = Utility.mAllList.GetHumanAlliance();

			for (int i=0; i<mTheList.Count; i++)
			{
				mTheList[i].SetVisibility(hAlliance);
			}
			return;
		}


		// Return an ID that is not currently contained in this list of Unit's,
		//  or -1 if none was found after 200 tries.
		public int GetNextUniqueID()
		{
			// Draws IDs from the shared generator and skips any already present here, so IDs used
			// by other lists can still be returned.
			for (int counter=0; counter<200; counter++)
			{
				int i = Utility.GetNextId();
				if (FindUnitID(i) == -1)
				{
					return i;
				}
			}

			return -1;
		}


		// Scan the list of Depot's and count the objectives assigned to the Human Alliance
		public void SetObjectiveCounts(WorkingValues aValues)
		{
			// Determine the human alliance
			Alliance hAlliance      = Utility.mAllList.GetHumanAlliance();

			// Zeroed first, so CurrentObj reads 0 when no human alliance exists. TotalObj is only
			// logged here, never changed.
			aValues.CurrentObj = 0;

			if (hAlliance           == null)
			{
				logger.Info("SetObjectiveCounts: Can't find human alliance!");
				return;
			}

			aValues.CurrentObj = GetObjectiveCountForAlliance(hAlliance);
			logger.Info("SetObjectiveCounts: Returning, currentObj="+aValues.CurrentObj+", totalObj="+aValues.TotalObj);
		}


		// Scan the list of Depot's and count the objectives assigned to the input alliance
		public int GetObjectiveCountForAlliance(Alliance aAlliance)
		{
			int    total = 0;

			// Count the objectives of depots of the input alliance
			for (int i=0; i<GetCount(); i++)
			{
				MainDisplayUnit pUnit = mTheList[i];
				// Only depots count. Each adds its Vp, and sides with no alliance are ignored.
				if (pUnit.Type == Unit.UType.DEPOT)
				{
					Alliance unitAll = Utility.mAllList.GetAllianceFromSide(pUnit.Side);
					if (unitAll      != null && unitAll.AllNum == aAlliance.AllNum)
					{
						total         += pUnit.Vp;
					}
				}
			}

			return total;
		}


		public MainDisplayUnit GetStrongestUnit(Player.SideColor aSide, bool aIsVisible)
		{
			// With power starting at 0 and a strict > test, units of zero or negative power are
			// never returned, ties keep the earlier unit, and null means no unit qualified.
			int unitPower           = 0;
			MainDisplayUnit retUnit = null;

			// Look for the strongest non-depot unit of the side that is near a WHITE unit and, if required, visible.
			for (int i=0; i<GetCount(); i++)
			{
				MainDisplayUnit pUnit  = mTheList[i];

				// The double negation rejects a unit only when it is invisible and aIsVisible asks
				// for visible units. When aIsVisible is false, visibility does not matter.
				if (pUnit.Side == aSide && pUnit.Type != Unit.UType.DEPOT
				    && Utility.GetRingList(pUnit.CurrentRC.X).GetClosestSideInRange(Player.SideColor.WHITE, pUnit.CurrentRC, Utility.mMduList,
										    Utility.mAllList, 99999, 3) != null
				                                            && (!(!pUnit.IsVisible && aIsVisible)))
				{
					int currentUnitPower      = pUnit.GetCombatPower();
					if (currentUnitPower      > unitPower)
					{
						unitPower             = currentUnitPower;
						retUnit               = pUnit;
					}
				}
			}

			return retUnit;
		}


		public void UpdateDestination(Hexbrd aHbrd)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				// Each unit gets this list so that it can see the other units when updating its
				// destination.
				mTheList[i].UpdateDestination(aHbrd, this);
			}
		}


		public void KnockOutGenerators(Player.SideColor aSide)
		{
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit aUnit = mTheList[i];
				// Every depot in the list with a complex or source subtype is turned into a plain
				// D_DEPOT, after which IsGenerator-based production and GetSupplySourceCount no
				// longer count it.
				if (aUnit.Type == Unit.UType.DEPOT)
				{
					if (aUnit.SubType == Unit.SType.D_COMPLEX || aUnit.SubType == Unit.SType.D_SOURCE)
					{
						aUnit.SubType = Unit.SType.D_DEPOT;
					}
				}

			}
		}


		public void RestoreMovement()
		{
			logger.Trace("RestoreMovement:1:");
			foreach (MainDisplayUnit anItem in mTheList)
			{
				// Movement is set back to the unit's full rate, and convoys rebuild their path to
				// their current destination on the global hex board.
				anItem.Movement = anItem.GetMovementRate();
				if (anItem.Type == Unit.UType.CONVOY)
				{
					WaypointItem wItem = anItem.GetCurrentDestination();
					anItem.CreatePathToDestination(Utility.mHBrd, this, wItem);
				}
			}
		}


		public void SetOverallStatus()
		{
			foreach (MainDisplayUnit anItem in mTheList)
			{
				anItem.SetOverallStatus(true);
			}
		}


		// Set the MDU 'ultimate' values of CanMove and CanAttack.
		public void DetermineSupplyMoveFight()
		{
			// First, determine some easy values for units not in supply
			Alliance hAlliance      = Utility.mAllList.GetHumanAlliance();
			if (hAlliance           == null)
			{
				logger.Error("DetermineSupplyMoveFight: Can't find human alliance!");
				return;
			}

			logger.Trace("DetermineSupplyMoveFight:1:");
			for (int i=0; i<GetCount(); i++)
			{
				MainDisplayUnit pUnit     = mTheList[i];

				Alliance unitAlliance = Utility.mAllList.GetAllianceFromSide(pUnit.Side);
				if (unitAlliance      != null && unitAlliance.AllNum == hAlliance.AllNum)
				{
					// Defending units are barred from both moving and attacking, and everyone else
					// starts with both allowed.
					if (pUnit.IsDefending)
					{
						pUnit.CanAttack = false;
						pUnit.CanMove   = false;
					}
					else
					{
						pUnit.CanAttack = true;
						pUnit.CanMove   = true;
					}
				}
			}

			// Second, determine if we can move by checking if any adjacent friendlies are moving
			for (int i=0; i<GetCount(); i++)
			{
				MainDisplayUnit pUnit     = mTheList[i];

				Alliance unitAlliance = Utility.mAllList.GetAllianceFromSide(pUnit.Side);
				if (unitAlliance      != null && unitAlliance.AllNum == hAlliance.AllNum && pUnit.IsCombat())
				{
					// SetCanMoveFlag can overwrite CanMove, while CanWeAttack can only clear
					// CanAttack, never set it back to true.
					pUnit.SetCanMoveFlag();

					// Now, we use Unit data to determine canAttack
					if (!pUnit.CanWeAttack())
					{
						pUnit.CanAttack = false;
					}

					logger.Debug("DetermineSupplyMoveFight:3: Name='"+pUnit.Name+", CanMove="+pUnit.CanMove+", CanAttack="+pUnit.CanAttack);
				}
			}

		}



		public int GetCount()
		{
			return mTheList.Count;
		}


		/// <summary>
		/// An index at or past the end gives null instead of an exception.
		/// </summary>
		public MainDisplayUnit GetItem(int idx)
		{
			if (idx >= mTheList.Count)
			{
				return null;
			}

			return mTheList[idx];
		}


		public void SetCanMoveFlag()
		{
			Boolean dummy;
			foreach (MainDisplayUnit anItem in mTheList)
			{
				Hex dummyHex;
				IntPoint dummyIP;
				Hex nextHex;
				IntPoint nextIP;

				// The current and next hexes from the unit are fed to its own SetCanMoveFlag. The
				// third result is discarded.
				anItem.GetCurrentNextHex(out dummyHex, out dummyIP, out nextHex, out nextIP);
				anItem.SetCanMoveFlag(dummyHex, nextHex, out dummy);
			}
		}


		internal void SetDepotSprites()
		{
			for (int counter=0; counter<GetCount(); counter++)
			{
				mTheList[counter].SetDepotSprite();
			}
		}

		// show how many source or complex sources there are in the list for the given side.
		public int GetSupplySourceCount(Player.SideColor aSide)
		{
			int retVal      = 0;

			foreach (MainDisplayUnit anItem in mTheList)
			{
				if (anItem.Side == aSide && anItem.Type == Unit.UType.DEPOT)
				{
					if (anItem.SubType == Unit.SType.D_SOURCE || anItem.SubType == Unit.SType.D_COMPLEX)
					{
						retVal += 1;
					}
				}
			}

			return retVal;
		}


		/// <summary>
		/// Starts from zeroed cargo and adds the cargo of every convoy whose current destination is
		/// aUnit and which arrives within one turn, so several convoys add together.
		/// </summary>
		public SquadronList SuppliesArrivingThisTurn(Unit aUnit)
		{
			SquadronList retList          = new SquadronList();

			string methodName = "SuppliesArrivingThisTurn: ";
			logger.Trace(methodName+"aUnit.Name="+aUnit.Name);
			retList.InitCargoToZero();

			// Scan the supply list to see if any are heading to this unit and arriving this round
			for (int i=0; i<mTheList.Count; i++)
			{
				MainDisplayUnit mdu   = mTheList[i];
				if (mdu.Type == Unit.UType.CONVOY)
				{
					WaypointItem    wi    = mdu.GetCurrentDestination();
					if (wi != null && wi.UnitId == aUnit.UnitID)
					{
						int            turns = mdu.TurnsToArrive();
						logger.Info(methodName+"Convoy '"+mdu.Name+" heading to us, arrival in "+turns+" turns");

						if (turns <= 1)
						{
							logger.Info("SuppliesArrivingThisTurn:3: Adding "+mdu.CargoList.GetTotalItemCount()+" cargo to our list");
							retList.AdjustListItems(mdu.CargoList);
						}
					}
				}
			}

			return retList;
		}


		// Set back to defaults
		public void Reset()
		{
			// Replaces the list rather than clearing it, so lists handed out earlier through
			// TheList keep their contents.
			mTheList = new List<MainDisplayUnit>();
			mCurIdx = -1;
		}

		// Copy values
		public void Set(MainDisplayUnitList from)
		{
			// Starts at -1 so the error log shows -1 when the failure happens before the copy
			// loop, for example when from is null.
			int i = -1;

			try
			{
				logger.Trace("Set(list):1:");
				// The selection index is copied as it stands, since the copied list keeps the same
				// order.
				mCurIdx                 = from.mCurIdx;
				mTheList                = new List<MainDisplayUnit>();

				// Clone the element list
				for (i=0; i<from.mTheList.Count; i++)
				{
					MainDisplayUnit mdu = from.mTheList[i];
					// Each element is rebuilt through the MainDisplayUnit copy constructor, so
					// this list does not hold from's unit objects.
					mTheList.Add(new MainDisplayUnit(mdu));
				}
			}

			catch (System.Exception ex)
			{
				// On failure, mCurIdx and a partly filled list may already be in place; callers
				// get a plain exception without the inner one.
				logger.Error("Set(list): got ex '"+ex+"' at idx "+i);
				throw new System.Exception("Set(list) failed");
			}

			return;
		}


		// Unit selection
		public void ClearUnitSelect()
		{
			mCurIdx = -1;
		}

		// Unit selection
		public void SetUnitSelect(int aUnitID)
		{
			int idx = FindUnitID(aUnitID);
			if (idx < 0)
			{
				mCurIdx = -1;
				return;
			}

			mCurIdx = idx;
		}

		// Unit selection
		public void ToggleFleetSelect(int aCurrentX, int aCurrentY, int aMaxDist)
		{
			// Picks the nearest unit within aMaxDist with Info-level logging. Picking the already
			// selected unit again clears the selection, and finding nothing also clears it.
			int idx  = FindNearestUnit(true, aCurrentX, aCurrentY, aMaxDist);
			if (idx < 0)
			{
				mCurIdx = -1;
				return;
			}

			if (idx == mCurIdx)                     // Toggle for the same selection
			{
				mCurIdx     = -1;
				return;
			}

			mCurIdx     = idx;
		}

		// Data compression
		// Set elements list to compressed
		public void Compress()
		{
			logger.Trace("Compress:1:");
			if (mTheList == null)
			{
				return;
			}

			// Each unit compresses itself; WriteFile does the same before serializing.
			for (int i=0; i<mTheList.Count; i++)
			{
				mTheList[i].Compress();
			}
		}


		// Data expansion
		// Set elements list to uncompressed
		public void Uncompress()
		{
			logger.Trace("Uncompress:1:");
			if (mTheList == null)
			{
				return;
			}

			// Undoes Compress on each unit; ReadFile calls it after loading.
			for (int i=0; i<mTheList.Count; i++)
			{
				mTheList[i].Uncompress();
			}
		}

		// XML support
		//   ToXML          - Serialize this list to string
		//   FromXML(xml)   - Deserialize xml string to a MainDisplayUnitList object
		//   WriteFile      - Write the object to a file (uses ToXML)
		//   ReadFile       - Read the object from a file (uses FromXML)

		public string ToXML()
		{
			try
			{
				logger.Trace("ToXML:1:");
				MemoryStream memoryStream = new MemoryStream();
				XmlSerializer xs = new XmlSerializer(typeof(MainDisplayUnitList));
				// UTF8Encoding(false) writes no byte-order mark, so decoding the bytes yields no
				// leading U+FEFF before the XML declaration. The output is indented two spaces per
				// level.
				XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));
				xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
				xmlTextWriter.Indentation = 2;
				xs.Serialize(xmlTextWriter,this);
				// The stream holds the whole document in memory, and its bytes are turned back
				// into a string.
				return UTF8ByteArrayToString(((MemoryStream)xmlTextWriter.BaseStream).ToArray());
			}
			catch(Exception ex)
			{
				logger.Error("ToXML: Exception '"+ex+"'");
				throw new System.Exception("ToXML", ex);
			}
		}

		static private string UTF8ByteArrayToString(byte[] characters)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString(characters);
			return (constructedString);
		}

		/// <summary>
		/// Returns a new object and leaves this one untouched; ReadFile copies the result in with
		/// Set. A null or empty string gives null, and parse errors are logged and rethrown
		/// wrapped.
		/// </summary>
		public MainDisplayUnitList FromXML(string xml)
		{
			MainDisplayUnitList mup = null;
			if (xml != null && xml.Length > 0)
			{
				logger.Info("FromXML:1:");
				try
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(MainDisplayUnitList));
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTDs are rejected and no resolver is set, so the reader fetches no external
					// entities while parsing.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
					{
						mup = (MainDisplayUnitList)xmlSerializer.Deserialize(reader);
					}
				}
				catch(Exception ex)
				{
					logger.Error("FromXML: Got exception '"+ex+"'");
					throw new System.Exception("FromXML", ex);
				}
			}
			return mup;
		}

		public bool WriteFile(string fileName)
		{
			try
			{
				// The file is opened before any unit is compressed, so a bad path fails without
				// changing the units.
				StreamWriter sw = new StreamWriter(fileName);
				for (int counter = 0; counter < mTheList.Count; counter++)
				{
					// Units stay compressed after the call; ReadFile reverses this with Uncompress
					// when loading.
					mTheList[counter].Compress();
				}

				string xml = ToXML();
				sw.Write(xml);
				sw.Close();
			}
			catch(Exception ex)
			{
				logger.Error("WriteFile: Got exception '"+ex+"'");
				// Any failure, whether in opening, serializing or writing, is logged and reported
				// as false instead of thrown.
				return false;
			}
			return true;
		}

		public bool ReadFile(string fileName)
		{
			try
			{
				StreamReader sr = new StreamReader(fileName);
				string xml = sr.ReadToEnd();
				sr.Close();

				// An empty file makes FromXML return null, Set then throws, and the catch turns
				// that into false.
				Set(FromXML(xml));
				Uncompress();
			}
			catch(Exception ex)
			{
				logger.Error("ReadFile: Got exception '"+ex+"'");
				return false;
			}
			return true;
		}
	}
}
