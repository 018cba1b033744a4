/*
 * Loads rings of board offsets from a text file and searches outward through them from a start
 * point to find units. A Ring is a list of integer offsets, and a RingList holds Rings in file
 * order. ReadRingFile fills an even and an odd RingList from two consecutive STARTRINGL…ENDRINGL
 * blocks, each holding STARTRINGI…ENDRINGI ring blocks. The two search methods take rings 0 to
 * aRange in order, add each offset to the start point, skip positions with no board hex, and check
 * the units found there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NLog;


namespace MidaRo.RedBall
{
    public class Ring
    {
        /// <summary>
        /// Public because RingList.Logit reads its Count directly.
        /// </summary>
        public List<IntPoint> ptlist;

        static private Logger logger = LogManager.GetCurrentClassLogger();

        public Ring()
        {
            ptlist = new List<IntPoint>();
        }

        public	int	size()
        {
            return ptlist.Count();
        }

        public void add(IntPoint u)
        {
            ptlist.Add(u);
        }

        public IntPoint get (int idx)
        {
            return ptlist[idx];
        }

        /// <summary>
        /// Returns false instead of throwing when idx is outside the list, because the
        /// ArgumentOutOfRangeException from RemoveAt is caught.
        /// </summary>
        public	bool	remove(int idx)
        {
            try
            {
                ptlist.RemoveAt(idx);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void Logit(LogLevel aLvl)
        {
            logger.Log(aLvl, "Ring.Logit: Count=" + ptlist.Count);
            for (int i = 0; i < ptlist.Count(); i++)
            {
                IntPoint xp = ptlist[i];
                logger.Log(aLvl, "Ring.Logit:" +
                    String.Format("    [{0}]  x(row)= {1}  ,  y(col)= {2}", i, xp.X, xp.Y));
            }
        }// end Logit

        /// <summary>
        /// Appends one point per "a:b" line until ENDRINGI, then returns 0. Returns -2 for a line
        /// that does not split into exactly two fields, and -4 if the stream ends first. A
        /// non-numeric field makes Int32.Parse throw out of this method.
        /// </summary>
        public int Read(FileStream fs)
        {
            String dukey;
            while ((dukey = Utility.readRealLine(fs)) != null)
            {
                if (dukey.CompareTo("ENDRINGI") == 0)
                {
                    return 0;
                }
                String[] wpts = dukey.Split(':');
                if (wpts.Length != 2) { return -2; }
                // The first field becomes Y and the second X, so "3:-1" gives X=-1, Y=3.
                IntPoint ip = new IntPoint(Int32.Parse(wpts[1]), Int32.Parse(wpts[0])); // deliberately switched x/y in input file
                ptlist.Add(ip);
            }
            return -4;
        }// end Read
    }// end class Ring



    public class RingList
    {
        private const string RINGFILE = "ring";

        static private Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Index i is the i-th ring read from the file, and the searches index up to aRange, so at
        /// least aRange+1 rings must be loaded.
        /// </summary>
        private List<Ring> rilist;

        public RingList()
        {
            logger.Trace("RingList: constructor called ");
            rilist = new List<Ring>();
        }

        /// <summary>
        /// The search stops at the nearest ring that yields a result. A combat unit whose power is
        /// below aHighestPractical is returned first. Otherwise a convoy is returned only if no
        /// hostile combat unit was seen in that same ring. Returns null when curSide has no
        /// alliance or nothing qualifies. Example with aHighestPractical=10: a ring holding a
        /// convoy and a power-12 combat unit returns nothing, and the search moves outward.
        /// </summary>
        public MainDisplayUnit GetClosestEnemyInRange(Player.SideColor curSide, IntPoint startPoint,
            MainDisplayUnitList aMduList, AllianceList aAllList,
            int aHighestPractical, int aRange, bool aCompetitorCounts)
        {
            int x = -1;  int y = -1;
            Ring curR;
            MainDisplayUnitList mduList;
            Alliance curAll, checkAll;
            MainDisplayUnit myMDU;
            MainDisplayUnit firstConvoy = null;
            MainDisplayUnit firstCombat = null;
            MainDisplayUnit practicalCombat = null;
            bool alwaysShoot = false;

            curAll = aAllList.GetAllianceFromSide(curSide);
            if (curAll == null)
            {
                logger.Error("GetClosestEnemyInRange: Can't find alliance for " + curSide);
                return null;
            }

            for (int i = 0; i < aRange + 1; i++)
            {
                curR = rilist[i];
                // Reset per ring so a convoy or combat unit from an inner ring cannot decide the
                // result for an outer one.
                firstConvoy = null;
                firstCombat = null;
                for (int j = 0; j < curR.size(); j++)
                {
                    getBoardXY(startPoint, curR.get(j), ref x, ref y);
                    // GetHex takes (row y, column x), the reverse of GetUnitsAt below.
                    if (Utility.mHBrd.GetHex(y, x) != null)
                    {     // protect against hexes of the plate outside the board!
                        mduList = aMduList.GetUnitsAt(x, y);
                        if (mduList != null)
                        {
                            for (int k = 0; k < mduList.GetCount(); k++)
                            {
                                myMDU = mduList.GetItem(k);
                                checkAll = aAllList.GetAllianceFromSide(myMDU.Side);
                                if (!myMDU.IsDestroyed())
                                {
                                    bool shootOurSide;
                                    shootOurSide = Utility.mUsSovietWar;     // determine if our side as a whole can be shot
                                    shootOurSide |= aCompetitorCounts;       // or if this combat will seek as red competitor

                                    // shootOurSide lets the war check treat units of our own side
                                    // as targets.
                                    if (Alliance.IsAtWarWith(checkAll.AllNum, curAll.AllNum, shootOurSide))
                                    {
                                        // Only the first convoy in the ring is kept. A later
                                        // convoy falls to the else branch, where IsCombat decides
                                        // whether it counts.
                                        if (myMDU.Type == Unit.UType.CONVOY && firstConvoy == null)
                                        {
                                            firstConvoy = myMDU;
                                        }
                                        else if (myMDU.IsCombat())
                                        {
                                            // Overwritten by each combat unit met in the ring, so
                                            // it ends up holding the most recent one.
                                            firstCombat = myMDU;  // there may be a convoy and a combat here
                                            // Either break leaves only this hex's unit list, and
                                            // the ring scan goes on. A unit of power 7 against
                                            // aHighestPractical=10 becomes practicalCombat; one of
                                            // power 12 does not.
                                            if (myMDU.GetCombatPower() >= aHighestPractical)
                                            {
                                                break;
                                            }
                                            practicalCombat = myMDU;
                                            break;
                                        }
                                    }
                                    if (alwaysShoot && firstConvoy != null)
                                    {
                                        logger.Info("GetClosestEnemy: AlwaysShoot is on and we spotted a convoy");
                                        return firstConvoy;
                                    }
                                }  // end not destroyed
                            } // end for each item
                        }  // end if mduList non-null
                    } // end if (Utility.mHBrd.GetHex(y, x) != null)
                }  // end for each thing in this ring
                
                if (curSide == Player.SideColor.RED)
                { logger.Debug("GetClosestEnemy: ending of hexes in ring=" + i + ", practical=" + (practicalCombat==null ? "null" : practicalCombat.Name)+
                    ", convoy=" + (firstConvoy == null ? "null" : firstConvoy.Name) + ", combat=" + (firstCombat == null ? "null" : firstCombat.Name)); }
                // A practical combat target takes priority over a convoy found in the same ring.
                if (practicalCombat != null) { return practicalCombat; }
                
                if (firstConvoy != null && firstCombat == null)
                { return firstConvoy; }
            }  // end for ring in range +1
            return null;
        }

        /// <summary>
        /// Returns the first non-destroyed unit of aSide in ring order, nearest ring first and then
        /// offset order within the ring. Returns null if none lies within aRange rings.
        /// </summary>
        public MainDisplayUnit GetClosestSideInRange(Player.SideColor aSide, IntPoint startPoint,
            MainDisplayUnitList aMduList, AllianceList aAllList,
            int aHighestPractical, int aRange)
        {
            int x = -1; int y = -1;
            Ring curR;
            MainDisplayUnitList mduList;
            MainDisplayUnit myMDU;

            for (int i = 0; i < aRange + 1; i++)
            {
                curR = rilist[i];
                for (int j = 0; j < curR.size(); j++)
                {
                    getBoardXY(startPoint, curR.get(j), ref x, ref y);
                    if (Utility.mHBrd.GetHex(y, x) != null)
                    {     // protect against hexes of the plate outside the board!
                        mduList = aMduList.GetUnitsAt(x, y);
                        if (mduList != null)
                        {
                            for (int k = 0; k < mduList.GetCount(); k++)
                            {
                                myMDU = mduList.GetItem(k);
                                if (!myMDU.IsDestroyed() && myMDU.Side == aSide)
                                {
                                    return myMDU;
                                }
                             } // end for each item
                        }  // end if mduList non-null
                    } // end if (Utility.mHBrd.GetHex(y, x) != null)
                }  // end for each thing in this ring
            }  // end for ring in range +1
            return null;
        }


        /// <summary>
        /// Adds the offset to the start point component-wise: start (5,7) with offset (-1,2) gives
        /// x=4, y=9.
        /// </summary>
        public void getBoardXY(IntPoint startPoint, IntPoint offset,
                                       ref int x, ref int y)
        {
            x = startPoint.X + offset.X;
            y = startPoint.Y + offset.Y;
        }


        public	int	Count()
        {
            return rilist.Count();
        }

        public void Add(Ring u)
        {
            rilist.Add(u);
        }

        public Ring GetItem (int idx)
        {
            return rilist[idx];
        }

        /// <summary>
        /// Like Ring.remove, an out-of-range index yields false rather than an exception.
        /// </summary>
        public	bool	RemoveAt(int idx)
        {
            try
            {
                rilist.RemoveAt(idx);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void Logit(LogLevel aLvl)
        {
            logger.Log(aLvl, "RingList.Logit: Count=" + rilist.Count);
            for (int i = 0; i < rilist.Count(); i++)
            {
                Ring xp = rilist[i];
                logger.Log(aLvl, "Ring.Logit:" + String.Format("    [{0}]  ptlist.Count= {1}", i, xp.ptlist.Count));
                xp.Logit(aLvl);
            }
        }// end Logit

        /**
         * Read ring data from the ring file
         */
        public static int ReadRingFile(ref RingList even, ref RingList odd)
        {
            // Both lists are replaced before the file is opened, so on any failure the caller gets
            // new RingLists holding whatever was read before the error.
            even = new RingList();
            odd = new RingList();
            FileStream fs;
            try
            {
                // The relative name "ring" is resolved against the process's current directory.
                fs = File.OpenRead(RINGFILE);
            }
            catch (Exception x)
            {
                logger.Info("ReadRingfile: failed to open file ring");
                logger.Info("Exception is: " + x.ToString());
                // -1 means the file could not be opened.
                return -1;
            }

            // Errors from the even block are shifted by -10, so a bad point line (-2) is reported
            // as -12.
            int res = even.Read(fs);
            if (res != 0)
            {
                fs.Close();
                return res - 10;
            }
            // The odd block continues from where the even block stopped in the same stream. Its
            // errors are shifted by -20, so a truncated file (-4) gives -24.
            res = odd.Read(fs);
            if (res != 0)
            {
                fs.Close();
                return res - 20;
            }
            fs.Close();
            return 0;
        }

        /// <summary>
        /// The block must open with STARTRINGL; a missing or different first line returns -3. After
        /// that, only STARTRINGI lines are accepted until ENDRINGL. Any other line gives -10, and
        /// running out of lines gives -4.
        /// </summary>
        private	int	Read(FileStream	fs)
	    {
		    String dukey = Utility.readRealLine(fs);
		    if (dukey == null) { return -3; }

		    if (dukey.CompareTo("STARTRINGL") != 0) { return -3; }

        	while ((dukey = Utility.readRealLine(fs)) != null)
		    {
			    if (dukey.CompareTo("ENDRINGL") == 0)
			    {
				    return 0;
			    }
			    if (dukey.CompareTo("STARTRINGI") != 0)
			    {
				    return -10;
			    }
			    // Each ring block is parsed by Ring.Read, which consumes lines up to and including
			    // its ENDRINGI.
			    Ring  tmp = new Ring();
			    int res = tmp.Read(fs);
			    // A failed ring is not added, but rings read before it stay in rilist.
			    if (res < 0)
                { return res; }

			    rilist.Add(tmp);
		    }
		    return -4;
	    }
    }// end class RingList
}
