/*
 * Buffers messages and their NLog levels in two parallel lists so they can be sent to the class
 * logger later in one pass.
 */
using System;
using System.Collections.Generic;

namespace MidaRo.RedBall
{
    public class NlogStringLog
    {
        public const string MS_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";
        public const string MINUTE_FORMAT = "mm:ss.fff";

        private List<string> mTheList;
        private List<NLog.LogLevel> mLevelList;

        static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public NlogStringLog()
        { Reset(); }
        public void Reset()
        {
        mTheList = new List<string>();
        mLevelList = new List<NLog.LogLevel>();
        }

        /// <summary>
        /// The text gets the prefix " - ", the current time in MINUTE_FORMAT, then "] ", and the
        /// level is stored at the same index in the level list.
        /// </summary>
        public void Record(string aMessage, NLog.LogLevel aLvl)
        {
        mTheList.Add(" - " 
            + System.DateTime.Now.ToString(NlogStringLog.MINUTE_FORMAT) 
            + "] " + aMessage);
        mLevelList.Add(aLvl);
        }//Record>
        /// <summary>
        /// Replays entries in recording order and skips levels that IdLibrary.WithinLoggerLevel
        /// rejects; the lists are not cleared, so a second call logs everything again.
        /// </summary>
        public void Write()
        {
        int i = Math.Min(mTheList.Count, mLevelList.Count); // should be the same
        for (int n = 0; n < i; n++)
            {
            if (IdLibrary.WithinLoggerLevel(mLevelList[n]))
                {
                logger.Log(mLevelList[n],
                    mTheList[n]);
                }//if this levels loggable>
            }//for each string>
        }//Write>
    }//NlogStringLog>
}
