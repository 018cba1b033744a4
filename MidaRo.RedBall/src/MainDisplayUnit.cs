#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NLog;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using System.IO;
using MidaRo.QuadaTor;
#endregion

namespace MidaRo.RedBall
{
	public class MainDisplayUnit : Unit
	{
		public MainDisplayUnit()
		{
			logger.Trace("MainDisplayUnit(deft):1:");
			Reset();
		}

		public MainDisplayUnit(UType aUType, SType aSubType, SType aMaxSubType, IntPoint aCurrentRC, DestPath aDestPath,
			int aUnitID, Player.SideColor aSide, string aName, string aShortName, SquadronList aCargoList, SquadronList aEquipmentList,
			bool aInScannerRange, bool aConstructing, int aPushFlags, int aFortLevel,
			int aMovement, Vector2 aDispPos, Vector2 aDestDispPos, int aFillBar, bool aIsDefending)
		{
			logger.Trace("MainDisplayUnit(args):1:");
			Set(aUType, aSubType, aMaxSubType, aCurrentRC, aDestPath, aUnitID, aSide, aName, aShortName,
				aCargoList, aEquipmentList,
				aInScannerRange, aConstructing, aPushFlags, aFortLevel, aMovement, aDispPos, aDestDispPos, aFillBar, aIsDefending);
		}

		public MainDisplayUnit(MainDisplayUnit aItem)
		{
			logger.Trace("MainDisplayUnit(item):1:");
			Set(aItem);
		}

		#region Properties
		public const int SHIP_SPEED = 1;
		[XmlIgnore]
		public Vector2 DispPos
		{
			get { return mDispPos; }
			set { mDispPos = value; }
		}

		[XmlIgnore]
		public Vector2 DestDispPos
		{
			get { return mDestDispPos; }
			set { mDestDispPos = value; }
		}

		[XmlIgnore]
		public GmMultiSprite SpriteValue
		{
			get { return mSprite; }
			set { mSprite = value; }
		}

		[XmlIgnore]
		public Vector2 Speed
		{
			get { return mSpeed; }
			set { mSpeed = value; }
		}

		[XmlIgnore]
		public float Angle
		{
			get { return mAngle; }
			set { mAngle = value; }
		}

		#endregion

		public override string ToString()
		{
			string spriteName = "null";
			if (mSprite != null)
			{
				spriteName = mSprite.ShortString();
			}
			return base.ToString() +
				"\r\nDisp=" + mDispPos + ", Sprite=" + spriteName + ", Speed=" + mSpeed + ", Angle=" + mAngle;
		}

		public void Logit(LogLevel aLevel, string aIndent, string aHeader)
		{
			string retString = LogitToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, retString);
		}

		public string LogitToString(LogLevel aLevel, string aIndent, string aHeader)
		{
			// Returning early skips building the string when the level is not logged.
			if (!Utility.WithinLoggerLevel(logger, aLevel))
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			string spriteName = "null";
			if (mSprite != null)
			{
				spriteName = mSprite.ShortString();
			}
			sb.AppendLine(base.LogitToString(aLevel, aIndent, aHeader));
			sb.Append(aIndent + "  Disp=" + mDispPos + ", DestDisp=" + mDestDispPos + ", Sprite=" + spriteName +
				"    Speed=" + mSpeed + ", Angle=" + mAngle + ", FillBar=" + mFillBar + "\r\n");
			return sb.ToString();
		}

		public void LogitL(LogLevel aLevel, string aIndent, string aHeader)
		{
			string retString = LogitLToString(aLevel, aIndent, aHeader);
			logger.Log(aLevel, retString);
		}

		public string LogitLToString(LogLevel aLevel, string aIndent, string aHeader)
		{
			if (!Utility.WithinLoggerLevel(logger, aLevel))
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			string spriteName = "null";
			if (mSprite != null)
			{
				spriteName = mSprite.ShortString();
			}
			sb.AppendLine(base.LogitToString(aLevel, aIndent, aHeader));
			sb.Append(aIndent + "    Disp=" + mDispPos + ", Sprite=" + spriteName +
				"    Speed=" + mSpeed + ", Angle=" + mAngle + "\r\n");
			return sb.ToString();
		}

		public bool CanDeliverTo()
		{
			// Depot-type units and ground combat units can receive deliveries. Only depot types
			// can issue convoys.
			if (mSubType == Unit.SType.D_DEPOT || mSubType == Unit.SType.D_SOURCE || 
				mSubType == Unit.SType.D_COMPLEX)
			{
				return true;
			}
			if (mSubType == Unit.SType.C_ARMOR || mSubType == Unit.SType.C_INFANTRY ||
				mSubType == Unit.SType.C_MOT_INF)
			{
				return true;
			}
			return false;
		}

		public bool CanIssueConvoy()
		{
			if (mSubType == Unit.SType.D_DEPOT || mSubType == Unit.SType.D_SOURCE || 
				mSubType == Unit.SType.D_COMPLEX)
			{
				return true;
			}
			return false;
		}

		public void SetCanMoveFlag()
		{
			bool temp;
			SetCanMoveFlag(out temp);
		}

		public void SetCanMoveFlag(out bool aCausesAccident)
		{
			Hex fromHex;
			IntPoint fromRC;
			Hex toHex;
			IntPoint toRC;
			GetCurrentNextHex(out fromHex, out fromRC, out toHex, out toRC);
			SetCanMoveFlag(fromHex, toHex, out aCausesAccident);
		}

		/// <summary>
		/// When aToHex is added, then the Unit's overall outlook must change to reflect it's ability to move.
		/// </summary>
		/// <param name="aFromHex"></param>
		/// <param name="aToHex"></param>
		/// <param name="aCausesAccident">Whether or not the move we're checking is going to cause an accident</param>
		public void SetCanMoveFlag(Hex aFromHex, Hex aToHex, out bool aCausesAccident)
		{
			aCausesAccident = false;

			// A defending unit never moves. No enemy or supply checks are made for it.
			if (mIsDefending)
			{
				mCanMove = false;
				return;
			}

			// The enemy search covers 2 hexes. With an enemy that close, a non-convoy or a convoy
			// at the end of its path gets -1 and cannot move.
			MainDisplayUnit enemyUnit = MainScreen.GetClosestEnemyInRange(this, 99999, 2, true);
			if (enemyUnit != null)
			{   //An enemy unit is within 2 hex
				int howFar = ConvoyEnteringUnit();
				// Entering an empty hex is still allowed, but it is flagged as an accident.
				// Entering a hex that holds an allied combat unit (0) moves normally.
				if (howFar == 1)
				{	//Next hex holds no other units
					aCausesAccident = true;
				}
				if (howFar < 0)
				{
					mCanMove = false;
					return;
				}
			}
			if (!CanWeMoveSupply(aFromHex, aToHex))
			{  //Not enough fuel
				mCanMove = false;		
				return;
			}
			// The movement point cost is checked after fuel, so a unit short of both is blocked by
			// the fuel check.
			if (mMovement < GetMovementPointCost(aFromHex, aToHex))
			{   //Not enough movement
				mCanMove = false;
				return;
			}
			mCanMove = true;
		}

		/// <summary>
		/// Find what the next hex the mDestPath is moving into is holding
		/// </summary>
		/// <returns>1 if mDestPath is moving into a hex with no other units. 0 if mDestPath is 
		/// moving into a hex with an allied combat unit. -1 otherwise, at the end of the destpath
		/// or if it's not a convoy.</returns>
		private int ConvoyEnteringUnit()
		{
			if (mType != UType.CONVOY)
			{	//Only convoys
				return -1;
			}

			Hex tempFromHex;
			Hex tempToHex;
			IntPoint tempFromRC;
			IntPoint tempToRC;
			GetCurrentNextHex(out tempFromHex, out tempFromRC, out tempToHex, out tempToRC);
			// A null next hex means the path has no further step.
			if (tempToHex == null || tempToRC == null)
			{   //This is the end of the destpath
				return -1;
			}

			MainDisplayUnitList aMduList = Utility.mMduList.GetUnitsAt(tempToRC.X, tempToRC.Y);
			if (aMduList == null)
			{
				return 1; //This means no other units in enterring hex.
			}
			bool aFoundAlly = false;  //if the next hex has another convoy in it, don't auto end the move
			for (int cItemCount = 0; cItemCount < aMduList.GetCount(); ++cItemCount)
			{
				MainDisplayUnit cItem = aMduList.GetItem(cItemCount);
				// Only allied combat units count. A hex with only convoys or enemies still returns
				// -1 and blocks the move.
				if (cItem.IsCombat() && Utility.IsUnitAllied(cItem))
				{ //Convoy enterring hex already has other allied combat unit.
					aFoundAlly = true;
				}
			}
			if (aFoundAlly)
			{
				return 0;  //Convoy entering hex with allied combat unit.
			}
			return -1; //Convoy entering hex with friendly convoy or other units
		}

		public bool IsDestroyed()
		{
			//This function is only looking at combat units and convoys.
			if (true != IsCombat()  && mType != UType.CONVOY)
			{
				return false;
			}
			// Only the four named troop classes count. A combat unit or convoy with none of them,
			// or with an empty equipment list, is reported destroyed.
			for (int cEquipCount = 0; cEquipCount < mEquipmentList.GetCount(); ++cEquipCount)
			{
				Squadron cEquip = mEquipmentList.GetItem(cEquipCount);
				if (cEquip.UnitClass == "Tank Platoon" || cEquip.UnitClass == "Infantry Squad" || cEquip.UnitClass == "Artillery Bty" || cEquip.UnitClass == "Empty Truck")
				{
					if (cEquip.CurAmt > 0)
					{  //Found a troop counter with remaining troops
						return false;
					}
				}
			}
			return true; //No troop counter found
		}

		public bool IsRouted()
		{
			//This function is only looking at combat units and convoys.
			if (true != IsCombat() && mType != UType.CONVOY || mSide != Player.SideColor.WHITE)
			{
				return false;
			}
			for (int cEquipCount = 0; cEquipCount < mEquipmentList.GetCount(); ++cEquipCount)
			{
				Squadron cEquip = mEquipmentList.GetItem(cEquipCount);
				if (cEquip.UnitClass == "Tank Platoon" || cEquip.UnitClass == "Infantry Squad" || cEquip.UnitClass == "Artillery Bty" || cEquip.UnitClass == "Empty Truck")
				{
					// A troop counter counts as holding only above 30% of its maximum. With MaxAmt
					// 10, a CurAmt of 3 is routed and 4 is not. An empty equipment list counts as
					// routed.
					if (cEquip.CurAmt > cEquip.MaxAmt * 0.30)
					{   //Found a troop counter with more than 30% of max troops
						return false;
					}
				}
			}
			return true; //No troop counter found
		}

		/// <summary>
		/// If the ScreenArea of the unit's sprite intersects the ViewArea of the screen then 
		/// the unit is in the view area
		/// </summary>
		/// <returns></returns>
		public bool IsInViewArea()
		{
			// This expects mSprite to be set.
			return Utility.mViewArea.Intersects(mSprite.ScreenArea);
		}

		public void SetDisplayPosition()
		{
			mDispPos = Utility.BoardToScreenPosCentered(mCurrentRC);
			GenerateSpriteForUnit();
		}

		public bool UpdateSpeedAngle()
		{
			mAngle = (float)Utility.Angle(mDispPos.X, mDispPos.Y, mDestDispPos.X, mDestDispPos.Y);
			double distance = Globals.Distance2D(mDispPos.X, mDispPos.Y, mDestDispPos.X, mDestDispPos.Y);
			Vector2 sol = mDestDispPos - mDispPos;
			sol.Normalize();
			// Pixel speed scales with zoom, and planes move three times as fast. For example, a
			// scale of 4 gives planes 12 pixels per step.
			int speed = (int)Utility.GetZoomScale(false);
			if (mSubType == Unit.SType.C_PLANE)
			{
				speed *= 3;
			}
			// A remaining distance shorter than one step is covered exactly, so the sprite does
			// not overshoot.
			if (distance < speed)
			{	//Probably never happen
				mSpeed = sol * (float)distance; //The distance to destination is less than a standard first speed jump
			}
			else
			{
				mSpeed = sol * speed;  //Go full speed in the direction of the hex center
			}
			//Determine if we have arrived at the destination.
			if (distance < 3)
			{	//Stop somewhere in the middle
				return true;
			}
			return false;
		}

		public void Draw(SpriteBatch aSpriteBatch, bool aIsSelected)
		{
			if (mSprite == null)
			{	//mSprite is null in test. don't draw then.
				return;
			}

			if (IsVisible || Utility.mDebugView)
			{
				switch (Utility.GetZoom())
				{
				case WorkingValues.ZoomLevel.Tactical:
					DrawTactical(aSpriteBatch);
					break;
				case WorkingValues.ZoomLevel.Operational:
					DrawOperational(aSpriteBatch);
					break;
				case WorkingValues.ZoomLevel.Strategic:
				default:
					DrawStrategic(aSpriteBatch);
					break;
				}
			}
		}

		/// <summary>
		/// Add a percentage of the max of the equipment specificied to the equipment counter
		/// amount. Equipment amounts will max themselves.
		/// </summary>
		/// <param name="aClass"></param>
		/// <param name="aIncr"></param>
		internal void RegenerateEquipmentClass(string aClass, double aIncr)
		{
			int fuelIdx = FindEquipmentClass(aClass);
			if (fuelIdx >= 0)
			{
				Squadron fuel = GetEquipmentItem(fuelIdx);
				// Regeneration always adds at least 1, even when the percentage truncates to 0,
				// and the total is capped at the maximum. For example, MaxAmt 40 with 0.01 adds 1.
				int regen = (int)(fuel.MaxAmt * aIncr);
				if (regen < 1)
				{
					regen = 1;
				}
				fuel.CurAmt += regen;
				if (fuel.CurAmt > fuel.MaxAmt)
				{
					fuel.CurAmt = fuel.MaxAmt;
				}
			}
		}

		public static SpriteSheetItem GetZoomSheet(SpriteSheetList aSsl)
		{
			int vpIdx;
			switch (Utility.GetZoom())
			{
				case WorkingValues.ZoomLevel.Tactical:
					vpIdx = aSsl.FindName("tac");
					break;
				case WorkingValues.ZoomLevel.Strategic:
					vpIdx = aSsl.FindName("strat");
					break;
				case WorkingValues.ZoomLevel.Operational:
				default:
					vpIdx = aSsl.FindName("oper");
					break;
			}
			// A missing zoom entry falls back to the first sheet item.
			if (vpIdx < 0)
			{
				vpIdx = 0;
			}
			return aSsl.GetItem(vpIdx);
		}

		public static SpriteSheetItem GetFillBarSheet(SpriteSheetList aSsl, char aLevel)
		{
			int fbIdx;
			switch (Utility.GetZoom())
			{
				case WorkingValues.ZoomLevel.Tactical:
					fbIdx = aSsl.FindName("tac" + aLevel); break;
				case WorkingValues.ZoomLevel.Strategic:
					fbIdx = aSsl.FindName("strat" + aLevel); break;
				case WorkingValues.ZoomLevel.Operational:
				default:
					fbIdx = aSsl.FindName("oper" + aLevel); break;
			}
			if (fbIdx < 0)
			{
				fbIdx = 0;
			}
			return aSsl.GetItem(fbIdx);
		}

		#region Private Draw Methods

		private void DrawStrategic(SpriteBatch aSpriteBatch)
		{
			if (!Utility.mViewArea.Intersects(mSprite.ScreenArea))
			{
				return;
			}
			Alliance alliHuman = Utility.mAllList.GetHumanAlliance();
			Alliance alliUnit = Utility.mAllList.GetAllianceFromSide(mSide);
			// At strategic zoom, a human-side unit not in full supply is shown as its supply box
			// instead of its sprite.
			if (Utility.mShowStrategicSupply && alliUnit.AllNum == alliHuman.AllNum && SupplyColorValue != SupplyColor.FULL)
			{
				DrawSupplyBox(aSpriteBatch, false);
			}
			else
			{
				if (mSubType == Unit.SType.C_PLANE)
				{
					mSprite.RotateStretchDraw(aSpriteBatch, (float)Utility.mAirplaneAngle, 1);

				}
				else
				{
					DrawVpUnderlay(aSpriteBatch);
					mSprite.Draw(aSpriteBatch);
				}
			}
			if (Type == Unit.UType.DEPOT)
			{
				DrawFillBar(aSpriteBatch);
				DrawMaxSign(aSpriteBatch);
			}
		}

		private void DrawVpUnderlay(SpriteBatch aSpriteBatch)
		{
			// A VP above 5 draws gold, 2 to 5 draws silver, and 1 or less draws no underlay.
			if (mVp > 5)
			{
				DrawClippedTexture(aSpriteBatch, "goldstrip", Utility.mGoldSheet);
			}
			else if (mVp > 1)
			{
				DrawClippedTexture(aSpriteBatch, "silverstrip", Utility.mSilverSheet);
			}
		}

		private void DrawTactical(SpriteBatch aSpriteBatch)
		{
			if (!Utility.mViewArea.Intersects(mSprite.ScreenArea))
			{
				return;
			}
			if (mSubType == Unit.SType.C_PLANE)
			{
				mSprite.RotateStretchDraw(aSpriteBatch, (float)Utility.mAirplaneAngle, 1);
			}
			else
			{
				DrawVpUnderlay(aSpriteBatch);
				mSprite.DrawClipped(aSpriteBatch, Utility.mViewArea, mSprite.CurIdx);
			}
			Alliance alliHuman = Utility.mAllList.GetHumanAlliance();
			Alliance alliUnit = Utility.mAllList.GetAllianceFromSide(mSide);
			if (alliUnit.AllNum == alliHuman.AllNum)
			{	//Draw our own supply box
				DrawSupplyBox(aSpriteBatch, true);
			}
			if (Type == Unit.UType.DEPOT)
			{
				DrawFillBar(aSpriteBatch);
				DrawMaxSign(aSpriteBatch);
			}
		}

		private void DrawOperational(SpriteBatch aSpriteBatch)
		{
			if (!Utility.mViewArea.Intersects(mSprite.ScreenArea))
			{
				return;
			}
			if (mSubType == Unit.SType.C_PLANE)
			{
				mSprite.RotateStretchDraw(aSpriteBatch, (float)Utility.mAirplaneAngle, 1);
			}
			else
			{
				DrawVpUnderlay(aSpriteBatch);
				mSprite.Draw(aSpriteBatch);
			}
			Alliance alliHuman = Utility.mAllList.GetHumanAlliance();
			Alliance alliUnit = Utility.mAllList.GetAllianceFromSide(mSide);
			if (alliUnit.AllNum == alliHuman.AllNum && SupplyColorValue != Unit.SupplyColor.FULL)
			{
				DrawSupplyBox(aSpriteBatch, false);
			}
			if (Type == Unit.UType.DEPOT)
			{
				DrawMaxSign(aSpriteBatch);
			}
			// At operational zoom the fill bar is drawn for every unit. The other zooms draw it
			// only for depots.
			DrawFillBar(aSpriteBatch);
		}


		/// <summary>
		/// Use strip images to draw supply box instead of loading and unloading each color box one at
		/// a time
		/// </summary>
		/// <param name="aSpriteBatch"></param>
		private void DrawSupplyBox(SpriteBatch aSpriteBatch, bool aOffsetLeft)
		{
			Rectangle boxSrc;
			Rectangle boxDest;
			if (aOffsetLeft)
			{
                if (SupplyColorValue == Unit.SupplyColor.FULL)
                {   //Simpler to cut this off here
                    return;
                }
                int size = 12;
				// This centers a 12-pixel box on the sprite. For example, a height of 40 gives an
				// offset of 20 - 6 = 14.
				int spanY = (mSprite.ScreenArea.Height / 2) - (size / 2);  //Center the icons vertically
				boxSrc = new Rectangle(mSprite.ScreenArea.X - size - 2, mSprite.ScreenArea.Y + spanY, size, size);
				boxDest = new Rectangle(mSprite.ScreenArea.X - size - 1, mSprite.ScreenArea.Y + spanY+1, size - 2, size - 2);
			}
			else
			{
				boxSrc = new Rectangle(mSprite.ScreenArea.X, mSprite.ScreenArea.Y, 12, 12);
				boxDest = new Rectangle(mSprite.ScreenArea.X + 1, mSprite.ScreenArea.Y + 1, 10, 10);
			}
			Texture2D boxTex = Utility.blackTx;
			Texture2D colTex = null; 
			switch (SupplyColorValue)
			{
				case Unit.SupplyColor.WHITE: colTex = Utility.whiteTx; break;
				case Unit.SupplyColor.YELLOW: colTex = Utility.yellowTx; break;
				case Unit.SupplyColor.LTYELLOW: colTex = Utility.ltyellowTx; break;
				case Unit.SupplyColor.PINK: colTex = Utility.pinkTx; break;
				case Unit.SupplyColor.RED: colTex = Utility.redTx; break;
				case Unit.SupplyColor.ORANGE: colTex = Utility.orangeTx; break;
				default: colTex = Utility.blackTx; break;
			}
			//Here, the crop values are not really used. so just use the icon area to be safe.
			Utility.DrawClipped(aSpriteBatch, boxTex, boxSrc, boxSrc, Utility.mViewArea, Color.White);
			Utility.DrawClipped(aSpriteBatch, colTex, boxDest, boxDest, Utility.mViewArea, Color.White);
		}

		private void DrawFillBar(SpriteBatch aSpriteBatch)
		{
			// A fill bar of 1 draws L, 2 draws M and 3 or more draws H. Zero or less draws
			// nothing.
			if (mFillBar < 1)
			{
				return;
			}
			char fillLetter = 'H';
			if (mFillBar == 1)
			{
				fillLetter = 'L';
			}
			else if (mFillBar == 2)
			{
				fillLetter = 'M';
			}

			Texture2D fillbars = Utility.mTextureList.GetTexture2D("fillbars");
			int tac = -4;
			if (Utility.mWorkingValues.Zoom == WorkingValues.ZoomLevel.Strategic)
			{
				tac = -3;
			}
			SpriteSheetItem fbsItem = GetFillBarSheet(Utility.mFillBarsSheet, fillLetter);
			int drawX = mSprite.ScreenArea.X + tac;
			int drawY = mSprite.ScreenArea.Y;
			int centY = (mSprite.ScreenArea.Height - fbsItem.Rect.Height) / 2;
			Rectangle boxDest = new Rectangle(drawX, drawY + centY, fbsItem.Rect.Width + 3, fbsItem.Rect.Height);
			Utility.DrawClipped(aSpriteBatch, fillbars, fbsItem.Rect, boxDest, Utility.mViewArea, Color.White);
		}

		/// <summary>
		/// Raise the current equipment to at least aPerc of the max amount. i.e. aPerc=0.95
		/// would set each equipment counter below 95% of its max amount to 95% of its max amount.
		/// 
		/// This is a utility for debugging or scenario building.
		/// </summary>
		/// <param name="aPerc"></param>
		public void ResetCombatEquipment(double aPerc)
		{
			for (int equipCount = 0; equipCount < EquipmentList.GetCount(); ++equipCount)
			{
				Squadron cEquip = EquipmentList.GetItem(equipCount);
				// The floor is truncated. For example, MaxAmt 10 with 0.95 raises any count below
				// 9 up to 9, and higher counts are left alone.
				int temp = (int)(cEquip.MaxAmt * aPerc);
				if (cEquip.CurAmt < temp)
				{
					cEquip.CurAmt = temp;
				}
			}
		}

		private void DrawMaxSign(SpriteBatch aSpriteBatch)
		{
			int curNum = GetSTypeNumber(mSubType);
			int maxNum = GetSTypeNumber(mMaxSubType);
			// The max sign appears only when the current subtype has reached the maximum one.
			if (curNum < maxNum)
			{   //Only draw maxed sign when maxed
				return;
			}
			if (mSubType == Unit.SType.D_LOC)
			{	//Locations never get a maxed sign
				return;
			}
			DrawClippedTexture(aSpriteBatch, "maxstrip", Utility.mMaxSheet);
		}

		public void DrawClippedTexture(SpriteBatch aSpriteBatch, string aStripName, SpriteSheetList aSsl)
		{
			Texture2D strip = Utility.mTextureList.GetTexture2D(aStripName);
			SpriteSheetItem vp = GetZoomSheet(aSsl);
			int stripX = (int)(mDispPos.X - vp.Rect.Width / 2);
			int stripY = (int)(mDispPos.Y - vp.Rect.Height / 2);
			Rectangle stripDest = new Rectangle(stripX, stripY, vp.Rect.Width, vp.Rect.Height);
			Utility.DrawClipped(aSpriteBatch, strip, vp.Rect, stripDest, Utility.mViewArea, Color.White);
		}

		#endregion

		#region Manipulators

		public void Compress()
		{
			logger.Trace("Compress:1:");
			//You cannot compress other compressed variables.
			mDestPath.Compress(); //Accurate
		}

		public void Uncompress()
		{
			try
			{
				logger.Trace("Uncompress:1: mName='" + mName + "'");
				//You cannot uncompress other uncompressed variables.
				mDestPath.Uncompress();
			}
			catch (System.Exception sex)
			{
				// A path that fails to uncompress resets the whole unit to defaults.
				logger.Error("Uncompress: got ex:" + sex + ", resetting");
				Reset();
			}
		}


		public String ToXML()
		{
			try
			{
				MemoryStream ms = new MemoryStream();
				XmlSerializer xs = new XmlSerializer(typeof(MainDisplayUnit));
				XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, new UTF8Encoding(false));
				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.Indentation = 2;
				xs.Serialize(xmlTextWriter, this);
				return UTF8ByteArrayToString(ms.ToArray());
			}
			catch (Exception ex)
			{
				logger.Info("ToXML: Exception '" + ex + "'");
				throw new Exception("ToXML", ex);
			}
		}

		static String UTF8ByteArrayToString(Byte[] characters)
		{

			UTF8Encoding encoding = new UTF8Encoding();
			String constructedString = encoding.GetString(characters);
			return (constructedString);
		}

		public MainDisplayUnit FromXML(String xml)
		{
			MainDisplayUnit mdu = null;
			// Null or empty input returns null without throwing.
			if (xml != null && xml.Length > 0)
			{
				try
				{
					logger.Info("FromXML:1:");
					XmlSerializer xs = new XmlSerializer(typeof(MainDisplayUnit));
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTDs are refused and no resolver is set, so the XML cannot pull in external
					// entities.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
					{
						mdu = (MainDisplayUnit)xs.Deserialize(reader);
					}
					mdu.Logit(LogLevel.Trace, "  ", "FromXML: after Deserialize");
				}
				catch (Exception ex)
				{
					logger.Error("FromXML: Got exception '" + ex + "'");
					throw new Exception("FromXML", ex);
				}
			}
			return mdu;
		}

		public bool WriteFile(String fileName)
		{
			try
			{
				StreamWriter sw = new StreamWriter(fileName);
				// Compression changes this unit's own path, and it stays compressed after the
				// write.
				Compress();
				sw.Write(ToXML());
				sw.Close();
			}
			catch (Exception ex)
			{
				logger.Info(CLASS_NAME + ".WriteFile: Got exception '" + ex + "'");
				return false;
			}
			return true;
		}

		public bool ReadFile(String fileName)
		{
			try
			{
				StreamReader sr = new StreamReader(fileName);
				String xml = sr.ReadToEnd();
				sr.Close();
				MainDisplayUnit readback = FromXML(xml);
				((Unit)readback).Uncompress();
				readback.Logit(LogLevel.Info, "", "Readfile: After FromXML return:");
				Set(readback);
				Logit(LogLevel.Info, "", "After Set:");
				Logit(LogLevel.Info, "", "Readfile: After Uncompress:");
				logger.Info("ReadFile: Returning");
			}
			catch (Exception ex)
			{
				logger.Info("ReadFile: Got exception '" + ex.Message + "'");
				return false;
			}
			return true;
		}

		/// <summary>
		/// This serializes a list of stuff to a file, and reads it back into
		/// memory.
		/// </summary>
		public static void Tester()
		{
			logger.Info("Tester:1: starting test");
			WorkingValues wv = new WorkingValues(
				1, 2, WorkingValues.TurnPhase.START, 2, WorkingValues.ZoomLevel.Strategic,
				new Vector2(1, 10), 50, 50, 25, 25, 100, 101, WorkingValues.Weather.CLEAR,
				new SquadronList(), Player.SideColor.WHITE, WorkingValues.AirSuperiority.STRONG, false,
				2, Unit.FillBarType.NONE
				);
			MainDisplayUnit mdu;
			DestPath destPath;

			try
			{
				logger.Info("Tester:2: starting first try section");
				Utility.mWorkingValues = wv;
				//Set up test data
				HexList hexes1 = new HexList();
				hexes1.AddItem(new HexItem(1, 1));
				hexes1.AddItem(new HexItem(2, 2, Hex.PathColor.GREEN));
				hexes1.AddItem(new HexItem(3, 3, Hex.PathColor.RED));

				WaypointList wayList = new WaypointList();
				wayList.AddItem(new WaypointItem(1, 1));
				wayList.AddItem(new WaypointItem(3, 3));
				destPath = new DestPath(wayList, hexes1);

				SquadronList sl = new SquadronList();
				sl.AddItem(new Squadron(1, 10, "class1", Player.SideColor.WHITE, 10));
				sl.AddItem(new Squadron(2, 10, "class2", Player.SideColor.WHITE, 11));

				SquadronList eqList = new SquadronList();
				eqList.AddItem(new Squadron(4, 10, "class2", Player.SideColor.WHITE, 20));
				eqList.AddItem(new Squadron(5, 10, "class1", Player.SideColor.WHITE, 21));

				mdu = new MainDisplayUnit(UType.COMBAT, SType.C_ARMOR, SType.C_ARMOR, new IntPoint(2, 3), destPath,
					1, Player.SideColor.WHITE, "Armor 1", "Arm1", eqList, sl,
					true, false, 0, 0, 30, new Vector2(10, 10),
					new Vector2(20, 20), 0, false);
			}
			catch (System.Exception sex)
			{
				logger.Error("Tester: Create Mdu got ex: " + sex);
				return;
			}

			try
			{
				logger.Info("Tester:3: starting write test");
				mdu.Logit(LogLevel.Info, "", "Before write:");
				if (mdu.WriteFile("mduTest.xml"))
				{
					MainDisplayUnit readMdu = new MainDisplayUnit();
					if (readMdu.ReadFile("mduTest.xml"))
					{
						readMdu.Logit(LogLevel.Info, "", "After read back in:");
						logger.Info("Tester: returning success");
						return;
					}
					else
					{
						logger.Error("Tester: Read mduTest.xml failed");
					}
				}
				else
				{
					logger.Error("Tester: Write mduTest.xml failed");
				}
			}
			catch (System.Exception sex)
			{
				logger.Error("Tester: Mdu read/write got ex: " + sex);
			}
		}

		public bool MoveArrived(out bool causesAccident)
		{
			// Any arrival clears fortification, so the fort level must be rebuilt after every
			// move.
			mFortLevel = 0;  //Fort level lasts until the unit moves
			causesAccident = false;
			HexItem tempHex;
			Hex destHex;
			Hex fromHex;
			IntPoint destRC;
			IntPoint fromRC;
			DestPath destPath = mDestPath;
			tempHex = destPath.GetNextHex();
			GetCurrentNextHex(out fromHex, out fromRC, out destHex, out destRC);
			//Unit has arrived at next hex, update the map info
			//Note: MVP image changes are not the resp of the destpath.
			if (IsCombat() && mSide == Player.SideColor.WHITE && mSubType != Unit.SType.C_PLANE)
			{   //Subtract from supply for the white side
				//Get the cost of entering the hex (item to remove)
				SquadronList itemsToRemove = GetSupplyMoveCost(fromHex, destHex);
				SquadronList itemsToSub = itemsToRemove.CreateNegativeList();
				mEquipmentList.AdjustListItems(itemsToSub);
				Squadron fuelEq = mEquipmentList.GetUnitClass("Fuel");
				int newAmt = -1;
				if (fuelEq != null)
				{ newAmt = fuelEq.CurAmt; }
				logger.Debug("MoveArrived: Fuel cost " + itemsToRemove.GetTotalItemCount() + " for '" + mName + "' to enter (" + tempHex.ToString() + "), " + newAmt + " left");
			}
			// Movement points are charged for the hex just entered, before the path's current hex
			// is advanced.
			mMovement -= GetMovementPointCost(fromHex, destHex);
			// The current hex must be set before GetCurrentNextHex is called again, otherwise the
			// following hex would be the one just entered.
			destPath.SetCurrentHex(tempHex);
			HexItem hex = tempHex;
			mCurrentRC = hex.ToIntPoint();
			mDispPos = Utility.BoardToScreenPosCentered(hex.ToIntPoint());
			// Planes never trigger depot ownership changes.
			if (mSubType != SType.C_PLANE)
			{
				CheckOwnershipChange(Utility.mMduList);
			}
			GetCurrentNextHex(out fromHex, out fromRC, out destHex, out destRC);
			// The can-move flag is recomputed for the following step from the new position, and it
			// may flag an accident.
			SetCanMoveFlag(fromHex, destHex, out causesAccident);
			// Only a convoy at the end of its path returns true, after handing over its cargo.
			// Other units stop here and return false.
			if (destHex == null)
			{   //destHex will be null if we are at the end of the hexlist
				mDestDispPos = mDispPos;
				if (mType == UType.CONVOY)
				{
					ConvoyTransfer();
					return true;
				}
			}
			else
			{
				tempHex = destPath.GetNextHex();
				if (mCanMove == true && mIsDefending == false)
				{   //Will be set true from the Screen timer
					mDestDispPos = Utility.BoardToScreenPosCentered(tempHex.ToIntPoint());
				}
				else
				{   //Don't go on if we can't move or if we want to stop on this hex.
					mDestDispPos = mDispPos;
					// Zeroing movement ends this unit's moves for the turn when it is blocked or
					// chooses to stop.
					mMovement = 0;
				}
			}
			return false;
		}

		/// <summary>
		/// If this unit moves into an enemy hex, what is the chance of an accident occuring?
		/// NOTE: Should not incorporate attack modifiers, because if it did, this would
		/// be a retreat check, not an accident check.
		/// </summary>
		/// <returns></returns>
		public int GetAccidentChance()
		{
			int terrainMod = 50;
			// The board is indexed row first, so Y is passed before X. An unknown hex falls back
			// to a terrain modifier of 50.
			Hex destHex = Utility.mHBrd.GetHex(mCurrentRC.Y, mCurrentRC.X);
			if (destHex != null)
			{
				terrainMod = destHex.terrain / 2;
			}

			// Chance = 1 + terrain/2 + darkness, then cloud multiplies by 1.2 (truncated) and
			// storm doubles it. For example, terrain 20 and darkness 3 give 14, which becomes 16
			// in cloud and 28 in storm.
			int chance = 1 + terrainMod;
			chance += Utility.mDarkness.DarknessLevel;

			switch (Utility.mWorkingValues.WeatherValue)
			{
				case WorkingValues.Weather.CLOUD:
					chance = (int)(chance * 1.2);
					break;
				case WorkingValues.Weather.STORM:
					chance *= 2;
					break;
				case WorkingValues.Weather.CLEAR:
				default:
					break;
			}

			logger.Trace("GetAccidentChance: Unit='" + mName + "', TerrMod=" + terrainMod +
				", PushFlags=" + mPushFlags + ", Weather=" +
				Utility.mWorkingValues.WeatherValue.ToString() + ", chance=" + chance);

			return chance;

		}

		/// <summary>
		/// We will get the Unit to start at aHex
		/// </summary>
		/// <param name="aHex"></param>
		public void SetUnitPosition(HexItem aHex)
		{
			mDestPath.SetCurrentHex(aHex);
			mCurrentRC = aHex.ToIntPoint();
			mDispPos = Utility.BoardToScreenPosCentered(aHex.ToIntPoint());
		}

		private void CheckOwnershipChange(MainDisplayUnitList aMduList)
		{
			RingList aRingList = Utility.GetRingList(mCurrentRC.X);
			int checkRingCount;
			int checkRingItemCount;
			int aItemCount;
			Ring cRing;
			int modX = -1;
			int modY = -1;
			logger.Debug("CheckOwnershipChange:1: RC=" + mCurrentRC + " (" + mName + ") searching");
			// The first three rings around the moved unit are searched, and every depot found
			// there re-evaluates its owner.
			for (checkRingCount = 0; checkRingCount < 3; ++checkRingCount)
			{
				cRing = aRingList.GetItem(checkRingCount);
				for (checkRingItemCount = 0; checkRingItemCount < cRing.size(); ++checkRingItemCount)
				{
					aRingList.getBoardXY(mCurrentRC, cRing.get(checkRingItemCount), ref modX, ref modY);
					MainDisplayUnitList aMduList2 = aMduList.GetUnitsAt(modX, modY);
					if (aMduList2 != null)
					{
						for (aItemCount = 0; aItemCount < aMduList2.GetCount(); ++aItemCount)
						{
							MainDisplayUnit cItem = aMduList2.GetItem(aItemCount);
							if (cItem.mType == Unit.UType.DEPOT)
							{
								cItem.UpdateDepotOwner(aMduList);
							}
						}
					}
				}
			}
		}

		private void UpdateDepotOwner(MainDisplayUnitList aMduList)
		{
			//Here's how this works: basically, if we're within 2 hexes of a combat unit, then our ownership
			//could change. If there is only one unit nearby, that unit takes owner ship. If there are several
			//nearby units, they way you figure out ownership is a total force calculation. You count up the
			//number of nearby units of each side. Then whoever wins is the owner, and it's just a change
			//if the owner isn't equal to the current owner.
			RingList aRingList = Utility.GetRingList(mCurrentRC.X);
			int checkRingCount;
			int checkRingItemCount;
			int aItemCount;
			Ring cRing;
			int modX = -1;
			int modY = -1;
			MainDisplayUnitList aMduList2;
			int WesternNearby = 0;
			int ComniterNearby = 0;
			int AxisNearby = 0;
			logger.Debug("UpdateDepotOwner:1: Checking depot '" + mName + "'");
			// The depot counts combat units of each side in its first three rings. Non-combat
			// units have no say in ownership.
			for (checkRingCount = 0; checkRingCount < 3; ++checkRingCount)
			{
				cRing = aRingList.GetItem(checkRingCount);
				for (checkRingItemCount = 0; checkRingItemCount < cRing.size(); ++checkRingItemCount)
				{
					aRingList.getBoardXY(mCurrentRC, cRing.get(checkRingItemCount), ref modX, ref modY);
					aMduList2 = aMduList.GetUnitsAt(modX, modY);
					if (aMduList2 != null)
					{
						for (aItemCount = 0; aItemCount < aMduList2.GetCount(); ++aItemCount)
						{
							MainDisplayUnit cItem = aMduList2.GetItem(aItemCount);
							if (cItem.IsCombat())
							{
								UpdateNearbyCount(cItem, ref WesternNearby, ref ComniterNearby, ref AxisNearby);
							}
						}
					}
				}
			}
			// Now that we have searched hexes, decide now whether we should change owners or not.
			DetermineOwnershipChange(WesternNearby, ComniterNearby, AxisNearby);
		}


		private void DetermineOwnershipChange(int westernNearby, int comniternNearby, int axisNearby)
		{
			logger.Debug("DetermineOwnershipChange: mCurrentRC=" + mCurrentRC + ", westernNearby=" + westernNearby +
					", comniternNearby=" + comniternNearby + ", axisNearby=" + axisNearby);
			// Axis units take the depot only when no Western or Comnitern unit is near. If any
			// other side is also near, Axis presence blocks every change.
			if (axisNearby > 0 && westernNearby < 1 && comniternNearby < 1)
			{	//Axis take unoccupied depot
				if (mSide != Player.SideColor.RED)
				{	//Not already Axis
					logger.Info("DetermineOwnershipChange: mCurrentRC=" + mCurrentRC + "(" + mName + ") changing color to RED");
					mCargoList.SetColor(Player.SideColor.RED);
					mSide = Player.SideColor.RED;
					GenerateSpriteForUnit();
				}
				return;
			}
			if (westernNearby > 0 && axisNearby < 1 && comniternNearby < 1)
			{   //Only western, no one else
				SetWesternOwner();
				return;
			}
			if (comniternNearby > 0 && axisNearby < 1 && westernNearby < 1)
			{   //Only comnitern, no one else
				SetComniternOwner();
				return;
			}
			if (comniternNearby > 0 && westernNearby > 0 && axisNearby < 1)
			{   //Contested
				// Comnitern must strictly outnumber Western units. A tie goes to the Western side.
				if (comniternNearby > westernNearby)
				{
					SetComniternOwner();
				}
				else
				{
					SetWesternOwner();
				}
				return;
			}
		}

		private void SetComniternOwner()
		{
			Player.SideColor aNewCol = Player.SideColor.ITALIANS;  //Most common
			// When the human plays alliance 3, Comnitern captures are shown in RED. Otherwise they
			// become ITALIANS.
			if (Utility.mAllList.GetHumanAlliance().AllNum == 3)
			{
				aNewCol = Player.SideColor.RED;
			}
			if (mSide != aNewCol)
			{
				logger.Info("DetermineOwnershipChange: mCurrentRC=" + mCurrentRC + "(" + mName + ") changing color to Comnitern " + aNewCol);
				// The cargo is recolored and the side set before the sprite is rebuilt, because
				// sprite colors are taken from mSide.
				mCargoList.SetColor(aNewCol);
				mSide = aNewCol;
				GenerateSpriteForUnit();
			}
		}


		private void SetWesternOwner()
		{
			Player.SideColor aNewCol = Player.SideColor.SERBIANS;  //Most common
			// When the human plays alliance 1, Western captures are shown in RED. Otherwise they
			// become SERBIANS.
			if (Utility.mAllList.GetHumanAlliance().AllNum == 1)
			{
				aNewCol = Player.SideColor.RED;
			}
			if (mSide != aNewCol)
			{
				logger.Info("DetermineOwnershipChange: mCurrentRC=" + mCurrentRC + "(" + mName + ") changing color to West " + aNewCol);
				mCargoList.SetColor(aNewCol);
				mSide = aNewCol;
				GenerateSpriteForUnit();
			}
		}

		private void UpdateNearbyCount(MainDisplayUnit item, ref int westernNearby,
			ref int comniternNearby, ref int axisNearby)
		{
			if (Utility.IsUnitWestern(item))
			{
				westernNearby++;
			}
			else if (Utility.IsUnitComnitern(item))
			{
				comniternNearby++;
			}
			else
			{
				// Any combat unit that is neither Western nor Comnitern is counted as Axis.
				axisNearby++;
			}
		}

		public static BattleSummaryItem CreateBasicRecord(MainDisplayUnit aAtk, MainDisplayUnit aDef)
		{
			Alliance ga1 = Utility.mAllList.GetAllianceFromSide(aAtk.mSide);
			// This is shown when the attacker's side has no alliance.
			string n1 = "Unknown";  //This should never happen
			if (ga1 != null)
			{
				n1 = ga1.Name;
			}
			Alliance ga2 = Utility.mAllList.GetAllianceFromSide(aDef.mSide);
			string n2 = "Unknown";  //This should never happen
			if (ga2 != null)
			{
				n2 = ga2.Name;
			}
			BattleSummaryItem bsi = new BattleSummaryItem(n1 + " " + aAtk.mName, n2 + " " + aDef.mName,
				0, 0, 0, false, false, 0, 0, false, false, false);
			return bsi;
		}

		public void AttackRound(int aRound)
		{
			try
			{
				// A destroyed or routed unit does not attack this round.
				if (IsDestroyed() || IsRouted())
				{
					return;  //can't attack if dead. 
				}
				MainDisplayUnit aTargetMdu;
				int highestPracticalOpponent = GetHighestPracticalOpponent(aRound);
				aTargetMdu = MainScreen.GetClosestEnemyInRange(this, highestPracticalOpponent, 2, false);
				if (aTargetMdu == null)
				{
					// Clearing the target deselects it once nothing is in range, and no attack
					// supplies are spent.
					mTargetID = -1; //reset target so that when we're out of range, target is unselected.
					logger.Debug("AttackRound: Round " + aRound + ". Unit #" + mUnitID + " has no targets in range, returning");
					return;  //if there's nothing to attack, save the attack supplies
				}
				logger.Info(">>>>>>>>>>>>>>>>>>>>>>");
				BattleSummaryItem bsi = CreateBasicRecord(this, aTargetMdu);
				bsi.RoundsValue = 1;
				logger.Info("AttackRound: Round " + aRound + ". Atk Un #" + mUnitID + "(" + mName + "), Def Un #" + aTargetMdu.mUnitID + "(" + aTargetMdu.mName + ")");
				if (Utility.IsUnitAllied(this))
				{
					// Only allied units pay supplies to attack. Other sides attack for free.
					if (false == CanWeAttack())
					{
						mTargetID = -1;
						logger.Info("AttackRound: Unit #" + mUnitID + " doesn't have enough supplies to attack, returning");
						return;
					}
					SquadronList atkCargLoss = GetAttackCost(true, true);
					bsi.AtkCargoLossValue = atkCargLoss.GetTotalItemCount();
					SquadronList subList = atkCargLoss.CreateNegativeList();
					logger.Info("AttackRound: Attacker will expend " + atkCargLoss.GetTotalItemCount() + " supplies to attack");
					mEquipmentList.AdjustListItems(subList);
				}
				// Only an allied defender pays supplies to defend.
				if (Utility.IsUnitAllied(aTargetMdu))
				{
					//If the unit is a. Out of ammo, then can't defend, and therefore should not reduce supplies
					// If the unit is b. In fortification, then can defend
					SquadronList defCargLoss = aTargetMdu.GetAttackCost(false, true);
					bsi.DefCargoLossValue = defCargLoss.GetTotalItemCount();
					logger.Info("AttackRound: Defender will expend " + defCargLoss.GetTotalItemCount() + " supplies to defend");
					SquadronList subList = defCargLoss.CreateNegativeList();
					aTargetMdu.mEquipmentList.AdjustListItems(subList);
				}

				SquadronList atkEqLoss;
				SquadronList defEqLoss;
				CalculateDamage(aTargetMdu, out atkEqLoss, out defEqLoss);

				bsi.AtkEqLossValue = atkEqLoss.GetTotalItemCount();
				bsi.DefEqLossValue = defEqLoss.GetTotalItemCount();
				SquadronList neg = atkEqLoss.CreateNegativeList();
				// Both loss lists are computed before either is applied, so applying the
				// attacker's losses first changes only the order of the messages.
				mEquipmentList.AdjustListItems(neg);
				if (IsDestroyed())
				{
					if (mSide == Player.SideColor.RED)
					{
						Utility.HumanPlayerMessage("i:" + bsi.AtkNameValue + " destroyed.", true);
					}
					else
					{
						Utility.HumanPlayerMessage("I:" + bsi.AtkNameValue + " destroyed.", true);
					}
					bsi.AtkDestValue = true;
				}
				else if (IsRouted())
				{
					if (mSide == Player.SideColor.RED)
					{
						Utility.HumanPlayerMessage("i:" + bsi.AtkNameValue + " routed.", true);
					}
					else
					{
						Utility.HumanPlayerMessage("I:" + bsi.AtkNameValue + " routed.", true);
					}
					bsi.AtkRoutsValue = true;
				}
				neg = defEqLoss.CreateNegativeList();
				aTargetMdu.mEquipmentList.AdjustListItems(neg);
				if (aTargetMdu.IsDestroyed())
				{
					if (aTargetMdu.mSide == Player.SideColor.RED)
					{
						Utility.HumanPlayerMessage("i:" + bsi.DefNameValue + " destroyed.", true);
					}
					else
					{
						Utility.HumanPlayerMessage("I:" + bsi.DefNameValue + " destroyed.", true);
					}
					bsi.DefDestValue = true;
				}
				else if (aTargetMdu.IsRouted())
				{
					if (aTargetMdu.mSide == Player.SideColor.RED)
					{
						Utility.HumanPlayerMessage("i:" + bsi.DefNameValue + " routed.", true);
					}
					else
					{
						Utility.HumanPlayerMessage("I:" + bsi.DefNameValue + " routed.", true);
					}
					bsi.DefRoutsValue = true;
				}
				// After 3 rounds, if the defending target is still alive, check to see if it retreats.
				if (aRound == 3 && !bsi.DefDestValue)
				{
					logger.Info("AttackRound: Round " + aRound + ", doing retreat check on '" + aTargetMdu.Name +
						", atkLoss=" + bsi.AtkEqLossValue + ", defLoss=" + bsi.DefEqLossValue);
					// Scenarios whose title starts with "Caren" lower the ratio to 1.0 when the
					// defender is allied, so an allied defender there retreats on an even
					// exchange.
					double almostDouble = 1.7;
					if (Utility.mScenarioList.GetCurScenario().Parameters.Title.StartsWith("Caren")
						&& Utility.IsUnitAllied(aTargetMdu))
					{
						almostDouble = 1.0;
					}
					// The defender only tries to retreat when its loss is at least 1.7 times the
					// attacker's loss in this round. For example, an attacker loss of 10 needs a
					// defender loss of 17 or more.
					if (bsi.AtkEqLossValue * almostDouble <= bsi.DefEqLossValue)
					{
						bsi.DefRetValue = aTargetMdu.TryToRetreat();
					}
					// A successful retreat moves the unit off its hex, so its fortification does
					// not go with it.
					if (bsi.DefRetValue)
					{   //clear fort status if retreat happens
						aTargetMdu.mFortLevel = 0;
					}
				}
				Utility.mBattleSummaryList.AddUpdate(bsi);
			}
			catch (System.Exception sex)
			{
				logger.Error("AttackRound: Got ex: " + sex);
			}
		}

		private bool TryToRetreat()
		{
			HexItem curHex = mDestPath.GetCurrentHex();
			HexItem prevHex = mDestPath.GetPreviousHex();
			// A unit needs both a current hex and a previous hex on its path to retreat.
			if (curHex == null || prevHex == null)
			{
				logger.Info("TryToRetreat: Name='" + mName + "' cur or prevHex is null");
				return false;
			}
			logger.Trace("TryToRetreat: Name='" + mName + "' Previous hex is " + prevHex.C + "," + prevHex.R);
			//Is the previous hex a valid move?
			if (prevHex.R < 0)
			{
				logger.Info("TryToRetreat: Name='" + mName + "', no prev hex to retreat to");
				return false;
			}

            MainDisplayUnitList prevHexUnits = Utility.mMduList.GetUnitsAt(prevHex.C, prevHex.R);
			if (prevHexUnits != null)
            {
				Alliance destAll = Utility.mAllList.GetAllianceFromSide(mSide);
				for (int itemCount = 0; itemCount < prevHexUnits.GetCount(); ++itemCount)
				{
					MainDisplayUnit curUnit = prevHexUnits.GetItem(itemCount);
                    Alliance curAll = Utility.mAllList.GetAllianceFromSide(curUnit.mSide);
					// Any unit of a different alliance in the previous hex blocks the retreat.
					// Units whose alliance cannot be resolved do not block.
					if (destAll != null && curAll != null && destAll.AllNum != curAll.AllNum)
					{
						logger.Info("TryToRetreat: Name='" + mName + "', enemy unit blocking retreat");
						return false;
					}
				}
			}
			logger.Info("TryToRetreat: Name='" + mName + "' retreats to " + prevHex.ToString());
			// A retreat only repositions the unit. Movement points and supply are not charged.
			SetUnitPosition(prevHex);
			return true;
		}

		public void AirAttackRound(int aRound)
		{
			try
			{
				// Air units check only destruction, not rout, before attacking. The target comes
				// from mTargetID rather than from a range search.
				if (IsDestroyed())
				{
					//Airplanes don't rout.
					return;  //can't attack if dead. 
				}
				MainDisplayUnit aTargetMdu = Utility.mMduList.GetUnitID(mTargetID);
				if (aTargetMdu == null)
				{
					mTargetID = -1; //reset target so that when we're out of range, target is unselected.
					logger.Debug("AirAttackRound: Round " + aRound + ". Unit #" + mUnitID + " has no targets in range, returning");
					return;  //if there's nothing to attack, save the attack supplies
				}
				logger.Info(">>>>>>>>>>>>>>>>>>>>>>");
				BattleSummaryItem bsi = CreateBasicRecord(this, aTargetMdu);
				bsi.RoundsValue = 1;
				logger.Info("AirAttackRound: Round " + aRound + ". Atk Un #" + mUnitID + "(" + mName + "), Def Un #" + aTargetMdu.mUnitID + "(" + aTargetMdu.mName + ")");
				if (Utility.IsUnitAllied(this))
				{
					if (false == CanWeAttack())
					{
						mTargetID = -1;
						logger.Info("AirAttackRound: Unit #" + mUnitID + " doesn't have enough supplies to attack, returning");
						return;
					}
					SquadronList atkCargLoss = GetAttackCost(true, true);
					bsi.AtkCargoLossValue = atkCargLoss.GetTotalItemCount();
					SquadronList subList = atkCargLoss.CreateNegativeList();
					logger.Info("AirAttackRound: Attacker will expend " + atkCargLoss.GetTotalItemCount() + " supplies to attack");
					mEquipmentList.AdjustListItems(subList);
				}
				//Airplanes don't defend, so don't subtract defending supplies here
				int airAttackHits = (int)(aTargetMdu.GetCombatPower() * 0.1);
				if (aTargetMdu.mFortLevel > 1)
				{
					airAttackHits = (int)(airAttackHits * 0.75);
				}
				SquadronList targetLoss;
				aTargetMdu.DistributeProportionalDamage(airAttackHits, out targetLoss);
				int origTroopCount = targetLoss.GetTotalTroopCount();
				aTargetMdu.AdjustDamageForMedicine(ref targetLoss);
				bsi.DefEqLossValue = targetLoss.GetTotalTroopCount();
				logger.Info("AirAttackRound: Defender loss " + origTroopCount + " troops before med, " + 
					bsi.DefEqLossValue + " after med");
				SquadronList neg = targetLoss.CreateNegativeList();
				aTargetMdu.mEquipmentList.AdjustListItems(neg);
				if (aTargetMdu.IsDestroyed())
				{
					if (aTargetMdu.mSide == Player.SideColor.RED)
					{
						Utility.HumanPlayerMessage("i:" + bsi.DefNameValue + " destroyed.", true);
					}
					else
					{
						Utility.HumanPlayerMessage("I:" + bsi.DefNameValue + " destroyed.", true);
					}
					bsi.DefDestValue = true;
				}
				else if (aTargetMdu.IsRouted())
				{
					if (aTargetMdu.mSide == Player.SideColor.RED)
					{
						Utility.HumanPlayerMessage("i:" + bsi.DefNameValue + " routed.", true);
					}
					else
					{
						Utility.HumanPlayerMessage("I:" + bsi.DefNameValue + " routed.", true);
					}
				}
				Utility.mBattleSummaryList.AddUpdate(bsi);
			}
			catch (System.Exception sex)
			{
				logger.Error("AirAttackRound: Got ex: " + sex);
			}
		}

		/// <summary>
		/// Calculate how much damage we lose and what the other guy loses. Lower combat power units
		/// inflict less damage and absorb less damage.
		/// 
		/// We'll calculate damage at the general level:
		/// a. Everyone gets one "hit point" for every 8 combat power. (CP / 8)
		/// b. The attacker loses HPs based on defenders HP.
		/// c. The defender loses HPs based on attacker HP.
		/// </summary>
		/// <param name="aAtkLoss"></param>
		/// <param name="aDefLoss"></param>
		private void CalculateDamage(MainDisplayUnit aTargetMdu, out SquadronList aAtkLoss, out SquadronList aDefLoss)
		{
			int attackerHits = 0;
			int defenderHits = 0;
			// Hit points are combat power divided by 8 with integer truncation. The defender's
			// return fire then gets a 10% bonus. For example, an attacker CP of 80 gives 10 hits,
			// and a defender CP of 80 gives 10 * 1.1 = 11 hits.
			int attPower = GetCombatPower() / 8;
			int defPower = aTargetMdu.GetCombatPower() / 8;
			attackerHits = attPower;
			defenderHits = (int)(defPower * 1.1);
			int oldAttackerHits = attackerHits;
			// Any fort level halves the attacker's hits, rounding down, and uses up one level per
			// round. For example, fort level 2 and 11 hits gives 5 hits and leaves fort level 1.
			if (aTargetMdu.mFortLevel > 0)
			{   //Reduce total hits by 50% (round down) and use up one fort level
				--aTargetMdu.mFortLevel;
				attackerHits = (int)(attackerHits * 0.5);
			}
			logger.Info("CalculateDamage: attackerHits=" + attackerHits + " (Prev=" + oldAttackerHits + "), Fort=" + aTargetMdu.mFortLevel + ", defenderHits=" + defenderHits);
			//Calculate loss totals for atk and def.
			bool moreToAdjust = DistributeProportionalDamage(defenderHits, out aAtkLoss);
			int troopCount = aAtkLoss.GetTotalTroopCount();
			if (false == moreToAdjust)
			{   //Only adjust loss if there is nothing more to adjust
				AdjustDamageForMedicine(ref aAtkLoss);
			}
			moreToAdjust = aTargetMdu.DistributeProportionalDamage(attackerHits, out aDefLoss);
			int troopCount2 = aDefLoss.GetTotalTroopCount();
			if (false == moreToAdjust)
			{
				aTargetMdu.AdjustDamageForMedicine(ref aDefLoss);
			}
			logger.Info("CalculateDamage: atk loss " + troopCount + " troops (" + aAtkLoss.GetTotalTroopCount() + 
				" after med), def loss " + troopCount2 + " troops (" + aDefLoss.GetTotalTroopCount() + " after med)");
		}

		public bool CheckValidity()
		{
			if (mSprite == null)
			{
				return false;
			}
			return true;
		}

		public void Reset()
		{
			base.Reset();
			// The value -1,-1 marks a position that has not been placed yet.
			mDispPos = new Vector2(-1, -1);
			mDestDispPos = new Vector2(-1, -1);
			mSprite = null;
			mAngle = 0;
			mSpeed = Vector2.Zero;
		}

		public void Set(UType aType, SType aSubType, SType aMaxSubType, IntPoint aCurrentRC, DestPath aDestPath,
			int aUnitID, Player.SideColor aSide, string aName, string aShortName, SquadronList aCargoList, SquadronList aEquipmentList,
			bool aInScannerRange, bool aConstructing, int aPushFlags, int aFortLevel,
			int aMovement, Vector2 aDispPos, Vector2 aDestDispPos, int aFillBar, bool aIsDefending)
		{
			Set(aType, aSubType, aMaxSubType, aCurrentRC, aDestPath, aUnitID, aSide, aName, aShortName,
				aCargoList, aEquipmentList,
				aInScannerRange, aConstructing, aPushFlags, aFortLevel, aMovement, aFillBar, aIsDefending);
			mDispPos = aDispPos;
			mDestDispPos = aDestDispPos;
			GenerateSpriteForUnit();
		}

		public void Set(MainDisplayUnit from)
		{
			base.Set(from);
			mDispPos = from.mDispPos;
			mDestDispPos = from.mDestDispPos;
			// A source without a sprite gets a fresh one built from the copied state.
			if (from.mSprite == null)
			{
				GenerateSpriteForUnit();
				return;
			}
			// The sprite is copied, not shared, so changing one unit's sprite does not change the
			// source unit.
			mSprite = new GmMultiSprite(from.mSprite);
		}

		internal void SetDepotSprite()
		{
			if (mType != UType.DEPOT || mSubType != SType.D_DEPOT)
			{
				return;
			}
			// An empty depot is drawn as a site. The file name check stops the sprite from being
			// rebuilt on every call.
			if (mCargoList.GetTotalItemCount() < 1)
			{	//Empty depot is shown as a site
				if (mSprite.Sheet.FileName != "sitestrip.png")
				{
					GenerateSpriteForUnit("sitestrip");
				}
			}
			else if (mSprite.Sheet.FileName != "depotstrip.png")
			{
				GenerateSpriteForUnit("depotstrip");
			}
		}

		public void GenerateSpriteForUnit(string aBaseName = null)
		{
			string baseName = "error";
			if (aBaseName != null)
			{
				baseName = aBaseName;
			}
			else
			{
				baseName = GetStripName();
			}
			logger.Debug("GenerateSpriteForUnit: T=" + mType + ", S=" + mSubType + ", basename=" + baseName + ", Name='" + mName + "'");
			float spriteX = mDispPos.X;
			// At operational zoom the sprite is moved up and left by one pixel.
			if (Utility.mWorkingValues.Zoom == WorkingValues.ZoomLevel.Operational)
			{
				spriteX--;
			}
			float spriteY = mDispPos.Y;
			if (Utility.mWorkingValues.Zoom == WorkingValues.ZoomLevel.Operational)
			{
				spriteY--;
			}
			mSprite = new GmMultiSprite(new Vector2(spriteX, spriteY), true, Utility.mTextureList.GetTexture2D(baseName),
				baseName + ".png", "XML/" + baseName + ".xml");
			List<Color> fromColors;
			List<Color> toColors;
			// Colors are remapped by side and assault status, so the sprite must be regenerated
			// whenever mSide changes.
			UnitClassItem.BuildColorAdjustmentList(out fromColors, out toColors, mSide, IsAssault());
			mSprite.ChangeColors(fromColors, toColors);
			int threshold = Utility.GetSmallThreshold();
			SetCurrentSpriteIndex(threshold);
		}

		public string GetStripName()
		{
			UType curType = mType;
			SType curSubType = mSubType;
			string stripName = "error";
			switch (curType)
			{
				case UType.COMBAT:
				case UType.ASLT_COMBAT:
					switch (curSubType)
					{
						case SType.C_INFANTRY:
						case SType.C_MOT_INF:
							stripName = "infantrystrip";
							break;
						case SType.C_REAR:
							stripName = "rearstrip";
							break;
						case SType.C_FORT:
							stripName = "fortstrip";
							break;
						case SType.C_ARMOR:
							stripName = "armorstrip";
							break;
						case SType.C_PLANE:
							stripName = "p47strip";
							break;
						default:
							logger.Error("GenerateSpriteForUnit: Unknown utype=" + curType + ", subtype=" + curSubType + ", mName='" + mName + "'");
							break;
					}
					break;
				case UType.CONVOY:
					if (curSubType == SType.V_TRUCK)
					{
						stripName = "convoystrip";
					}
					else
					{
						logger.Error("GenerateSpriteForUnit: Unknown utype=" + curType + ", subtype=" + curSubType + ", mName='" + mName + "'");
					}
					break;
				case UType.ENGINEER:
					stripName = "engineerstrip";
					break;
				case UType.DEPOT:
					// The RED side's depots show their maximum subtype rather than the current
					// one.
					if (mSide == Player.SideColor.RED)
					{	//Red side sees the max depot type
						curSubType = mMaxSubType;
					}
					switch (curSubType)
					{
						case SType.D_LOC:
							stripName = "locationstrip";
							break;
						case SType.D_DEPOT:
							if (mCargoList.GetTotalItemCount() < 1)
							{
								stripName = "sitestrip";
							}
							else
							{
								stripName = "depotstrip";
							}
							break;
						case SType.D_SOURCE:
							stripName = "sourcestrip";
							break;
						case SType.D_COMPLEX:
							stripName = "complexstrip";
							break;
						default:
							logger.Error("GenerateSpriteForUnit: Unknown utype=" + curType + ", subtype=" + curSubType + ", mName='" + mName + "'");
							break;
					}
					// A depot under construction always uses the construction strip, whatever its
					// subtype.
					if (Constructing)
					{
						stripName = "constructstrip";
					}
					break;
				default:
					logger.Error("GenerateSpriteForUnit: Type " + curType + " unknown, mName='" + mName + "'");
					break;
			}
			return stripName;
		}

		private void SetCurrentSpriteIndex(int aThreshold)
		{
			SpriteSheetList unitSheet = mSprite.Sheet;
			string sheetDesc = "(null)";
			if (unitSheet != null)
			{
				sheetDesc = "( " + unitSheet.GetCount() + " items)";
			}
			logger.Debug("SetCurrentSpriteIndex:1: SideColor=" + mSide + ", IsMoving=" + IsMoving().ToString() + ", DisplayUnitSheet=" + sheetDesc);
			bool makeSmaller = CheckDisplaySmaller(aThreshold);
			int iconIdx = FindUnitIcon(unitSheet, makeSmaller);
			// Without a matching icon, CurIdx is set to -1 instead of keeping an old index.
			if (iconIdx == -1)
			{
				logger.Error("SetCurrentSprite: FindUnitIcon returned null. returning");
				if (mSprite != null)
				{
					mSprite.CurIdx = -1;
				}
				return;
			}
			if (mSprite != null)
			{
				mSprite.ChangeSheetIdx(iconIdx);
			}
		}

		public bool CheckDisplaySmaller(int aThreshold)
		{
			bool makeSmaller = false;
			// Only combat units below the threshold are drawn at the smaller size.
			if (IsCombat() && GetCombatPower() < aThreshold)
			{
				makeSmaller = true;
			}
			return makeSmaller;
		}

		public static int FindUnitIcon(SpriteSheetList aUnitSheet, bool aMakeSmaller)
		{
			return FindUnitIcon(aUnitSheet, Utility.GetZoom(), aMakeSmaller);
		}

		public static int FindUnitIcon(SpriteSheetList aUnitSheet, WorkingValues.ZoomLevel aZoom, bool aMakeSmaller)
		{
			if (aUnitSheet == null || aUnitSheet.GetCount() < 1)
			{
				logger.Error("FindUnitIcon: Null/Empty unit sheet. returning -1");
				return -1;
			}
			string zoomName = "strat";
			if (aZoom == WorkingValues.ZoomLevel.Tactical)
			{
				// "Smaller" picks the next zoom's icon down. Strategic has no smaller icon and
				// stays "strat".
				zoomName = "tac";
				if (aMakeSmaller)
				{
					zoomName = "oper";
				}
			}
			else if (aZoom == WorkingValues.ZoomLevel.Operational)
			{
				zoomName = "oper";
				if (aMakeSmaller)
				{
					zoomName = "strat";
				}
			}
			int iconIdx = aUnitSheet.FindName(zoomName);
			if (iconIdx < 0)
			{
				logger.Error("FindUnitIcon: Can't find '" + zoomName + "' in unit sheet. returning -1");
				return -1;
			}
			return iconIdx;
		}

		#endregion

		#region Attributes
		public static string CLASS_NAME = typeof(MainDisplayUnit).ToString();
		private static Logger logger = LogManager.GetCurrentClassLogger();
		#endregion
		#region Members

		/// <summary>
		/// Position of the sprite image on the display
		/// </summary>
		Vector2 mDispPos;
		/// <summary>
		/// But I want to take a reasonable path to get there, in display terms.
		/// </summary>
		Vector2 mDestDispPos;
		/// <summary>
		/// This is kind of the main sprite for the unit
		/// </summary>
		GmMultiSprite mSprite;
		/// <summary>
		/// Make it a vector so we don't walk all over thinking about direction and
		/// components of trajectory and such.
		/// </summary>
		Vector2 mSpeed;
        /// <summary>
        /// How to orient the unit
        /// </summary>
        float mAngle;
        #endregion
    }
}
