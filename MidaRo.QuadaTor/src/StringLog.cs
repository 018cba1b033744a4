/*
 * Buffers log messages in memory with their levels and replays them later to a chosen NLog logger.
 * Two parallel lists share an index: Record appends a time-stamped message and its level at the
 * same position, and Reset clears both. Write walks the lists in recording order and passes on
 * only the entries whose level the target logger accepts.
 */
using System.Linq;
using System.Collections.Generic;

namespace MidaRo.QuadaTor
{
    public class StringLog
    {
        public const string MS_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";
        public const string MINUTE_FORMAT = "mm:ss.fff";

        static private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private List<string> mTheList;
        private List<NLog.LogLevel> mLevelList;

        public StringLog()
        {
            Reset();
        }

        public void Reset()
        {
            mTheList = new List<string>();
            mLevelList = new List<NLog.LogLevel>();
        }

        /// <summary>
        /// Add an item
        /// </summary>
        public void Record(string aMessage, NLog.LogLevel aLvl)
        {
            // The stamp holds only minutes, seconds and milliseconds, e.g. ' - 07:03.250] text',
            // so entries an hour apart can carry the same stamp.
            mTheList.Add(" - " + System.DateTime.Now.ToString(MINUTE_FORMAT) + "] " + aMessage);
            mLevelList.Add(aLvl);
        }

        public void Write(NLog.Logger aLogger)
        {
            int cnt1 = mTheList.Count;
            int cnt2 = mLevelList.Count;
            int i;
            // Bounding the loop by the shorter list keeps the parallel indexes in step even if the
            // two counts differ.
            int cnt = System.Math.Min(cnt1, cnt2);
            for (i = 0; i < cnt; i++)
            {
                if (WithinLoggerLevel(aLogger, mLevelList[i]))
                {
                    aLogger.Log(mLevelList[i], mTheList[i]);
                }
            }
        }

        /// <summary>
        /// Error is always accepted whatever the logger's settings. Fatal is accepted when enabled.
        /// Off and any other level return false.
        /// </summary>
        public static bool WithinLoggerLevel(NLog.Logger aLogger, NLog.LogLevel aLevel)
        {
            if (aLevel == NLog.LogLevel.Trace && aLogger.IsTraceEnabled) { return true; }
            if (aLevel == NLog.LogLevel.Debug && aLogger.IsDebugEnabled) { return true; }
            if (aLevel == NLog.LogLevel.Info && aLogger.IsInfoEnabled) { return true; }
            if (aLevel == NLog.LogLevel.Warn && aLogger.IsWarnEnabled) { return true; }
            if (aLevel == NLog.LogLevel.Fatal && aLogger.IsFatalEnabled) { return true; }
            if (aLevel == NLog.LogLevel.Error)
            {
                return true;
            }
            return false;
        }
    }
}
