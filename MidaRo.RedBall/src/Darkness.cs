/*
 * Tracks a darkness level that starts from a weather value and rises one step per elapsed interval
 * after a restart, clamped to fully dark. Restart must record a game time before CheckIncrement
 * can advance anything. GetPerc turns the current level into a factor for an alliance that shrinks
 * as darkness grows.
 */
using System;
using NLog;
using Microsoft.Xna.Framework;

namespace MidaRo.RedBall
{
    public class Darkness
    {
        public const int FULLY_DARK = 7;
        public const int INC_LEVEL = 1500;
        public TimeSpan? mTotalGameTime;
        public int mStartingDarknessLevel;
        public int mIncrement;

        public int DarknessLevel
        {
            get
            {
                // Starting level plus increments, clamped to 7; weather 3 gives 6, and any later
                // increment leaves it at 7.
                int c = mStartingDarknessLevel + mIncrement;
                if (c > FULLY_DARK)
                {
                    c = FULLY_DARK;
                }
                return c;
            }
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();

        public Darkness()
        {
            mTotalGameTime = null;
            mStartingDarknessLevel = 0;
            mIncrement = 0;
        }

        public void Restart(GameTime gameTime, int aWeather)
        {
            logger.Warn("Restart: start, aWeather=" + aWeather);
            if (gameTime != null)
            {
                mTotalGameTime = new TimeSpan(gameTime.TotalGameTime.Ticks);
            }
            else
            {
                mTotalGameTime = null;
            }

            mIncrement = 0;
            // Each weather step adds two levels, so weather 2 starts at level 4.
            mStartingDarknessLevel = aWeather * 2;
        }

        public bool GetPerc(int aOwnAllNum, out double perc)
        {
            Alliance fAlliance =
                Utility.mAllList.AllList.Find(x => x.AllNum == aOwnAllNum);

            if (aOwnAllNum == 2)
            {
                perc = 0.6;
            }
            else if (fAlliance.HumanMember == false)
            {
                perc = 0.75;
            }
            else
            {
                perc = 1.0;
                // Only human-member alliances report false, and only at level 0, with perc left at
                // 1.0.
                if (DarknessLevel < 1)
                {
                    return false;
                }
            }

            // Human alliance at level 4 gives 1.0 - 0.4 = 0.6.
            perc = perc - (DarknessLevel / 10.0);

            // Alliance 2 at level 7 would reach 0.6 - 0.7 = -0.1, so it is raised to 0.1.
            if (perc < 0.1)
            {
                perc = 0.1;
            }
                
            return true;
        }

        public bool CheckIncrement(GameTime gameTime)
        {
            if (mTotalGameTime == null)
            {
                return false;
            }

            TimeSpan c = gameTime.TotalGameTime - mTotalGameTime.Value;
            // Whole 1500 ms intervals since Restart; 4000 ms gives 2.
            int newLevel = (int)(c.TotalMilliseconds / INC_LEVEL);

            logger.Trace("CheckIncrement: at " + c.TotalMilliseconds + ", newLevel = " + newLevel 
                         + ", mIncrement=" + mIncrement);
            // Advances at most one step per call even if several intervals passed, and the
            // increment stops at 6.
            if (newLevel > mIncrement && mIncrement < 6)
            {
                ++mIncrement;
                logger.Warn("CheckIncrement: at " + c.TotalMilliseconds + "ms, mIncrement now " + mIncrement);
                return true;
            }

            return false;
        }
    }
}
