/*
 * Appends text to a log file under BasePath from one static class whose state (indent depth,
 * start-of-line flag, target file name, level, recycle day) is shared by every caller. The static
 * constructor takes path and level from Settings, or falls back to a logs folder with logging off
 * when Settings report an error, then rolls over any existing log file. Each Write checks the
 * level, prefixes a new line with a timestamp and tabs, rolls the file over when the day of month
 * changes, and appends; the file-name overloads redirect one write before the name reverts.
 * Failures go to the Windows event log.
 */
#region using
using System;
using System.Diagnostics;
using System.IO;

using MidaRo;

#endregion

namespace MidaRo.QuadaTor
{
	public static class Log
    {
        /// <summary>
        /// Order matters: a message is written when its level is at or below the current one. OFF
        /// as the current level is checked again inside Write, which drops everything.
        /// </summary>
        public enum DEBUG_LEVEL
        {
            TERSE,
            MODERATE,
            VERBOSE,
            OFF
        }

        private const string FILE_NAME = "log.txt";
        private const string XML_FILE_NAME = "debug.xml";
        public const string MS_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";

        private static int _indents;
        private static bool _isNewLine;
        /// <summary>
        /// Target of the current write; reset to FILE_NAME after each one, so a redirect lasts one
        /// call.
        /// </summary>
        private static string _fileName;       

        private static DEBUG_LEVEL _debugLevel;
        public static DEBUG_LEVEL DebugLevel
        {
            get
            {
                return _debugLevel;
            }
            set
            {
                _debugLevel = value;
            }
        }

        /*
         * Settable so it can be used before Settings are fully read.
         */
        private static String _basePath;
        /// <summary>
        /// Joined to file names by plain concatenation, so it needs its trailing separator, as the
        /// logs\ fallback has.
        /// </summary>
        public static String BasePath
        {
            get { return _basePath; }
            set { _basePath = value; }
        }

        /// <summary>
        /// True until the first write emits the start banner.
        /// </summary>
        private static bool _isNewExecution;

        /// <summary>
        /// 0 never matches DateTime.Day (1 to 31), so the first RecycleFile always renames an
        /// existing log file.
        /// </summary>
        private static int _recycleDay;

        static Log()
        {
            _indents = 0;
            _isNewLine = true;
            _fileName = FILE_NAME;
            _isNewExecution = true;
            _recycleDay = 0;

            // When Settings failed to load, logging stays off and the path is a fixed relative
            // folder.
            if (Settings.ErrorState != Settings.ERROR_STATE.NONE)
            {
                _basePath = @"logs\";
                _debugLevel = Log.DEBUG_LEVEL.OFF;
            }
            else
            {
                _basePath = Settings.Logging.Path;
                _debugLevel = ConvertLoggingLevelToEnum(Settings.Logging.Level);
            }
            // Rolls over the log left by a previous run before anything is written.
            RecycleFile();
        }

        private static void RecycleFile()
        {
            // Compares only the day of month, which changes at each midnight.
            if (_recycleDay != System.DateTime.Now.Day)
            {
                _recycleDay = System.DateTime.Now.Day;
                if (File.Exists(_basePath + FILE_NAME))
                {
                    // Renames to the GetDateTimeString stamp plus "_log.txt"; the next append then
                    // starts a fresh log.txt.
                    File.Move(_basePath + FILE_NAME, _basePath + GetDateTimeString(System.DateTime.Now) + "_log.txt");
                }
            }
        }

		/// <summary>
		/// Does nothing: File.AppendAllText opens and closes the file on each write, so there is no
		/// buffer to flush.
		/// </summary>
		public static void Flush()
		{
		}

		public static void Write(string debugText)
		{
			try
			{
				if (_debugLevel != DEBUG_LEVEL.OFF)
                {
					// The flag is cleared before WriteLine, which calls back into Write and would
					// otherwise write the banner again.
					if (_isNewExecution)
					{
                        // The nested write resets _fileName to the default, so the caller's target
                        // is saved and restored for the text below.
                        String lIsNameToUse = _fileName;
						_isNewExecution = false;
						WriteLine("BEGIN NEW BINARY EXECUTION");
                        _fileName = lIsNameToUse;
						// Everything after the banner is indented one tab deeper.
						_indents++;
					}
					string text = debugText;
					// Only the start of a line gets the timestamp and tabs: with one indent, "x"
					// becomes the timestamp, two tabs and "x".
					if(_isNewLine)
					{
						for(int i = 0; i < _indents; i++)
						{
							text = "\t" + text;
						}
						text = DateTime.Now.ToString(Log.MS_DATE_FORMAT) + "\t" + text;
					}

                    // Creates the folder on demand so a missing log directory does not fail the
                    // append.
                    if (!Directory.Exists(_basePath))
                    {
                        Directory.CreateDirectory(_basePath);
                    }

                    RecycleFile();   // Check for new date for logging
					if (_fileName != "")
						File.AppendAllText(_basePath + _fileName, text);
					// Further Write calls continue the same line until WriteLine sets the flag
					// again.
					_isNewLine = false;
					_fileName = FILE_NAME;
				}
			}
            catch (Exception ex)
			{
                // Any failure while logging is reported to the Application event log under the
                // source "MyLogs", created first if absent.
                EventLog objEventLog = new EventLog();
                string sSource = "MyLogs";
                if (!EventLog.SourceExists(sSource))
                    EventLog.CreateEventSource(sSource, "Application");
                objEventLog.Source = sSource;
                objEventLog.WriteEntry("Log.Write threw exception " + ex + ", debugText='" + debugText + "'", EventLogEntryType.Error);
            }

		}

		public static void Write(string debugText, DEBUG_LEVEL debugLevel)
		{
			// Example: with the current level MODERATE, a TERSE message (0 <= 1) is written and a
			// VERBOSE one (2 > 1) is dropped.
			if(debugLevel <= _debugLevel)
			{
				Write(debugText);
			}
		}

        public static void Write(string debugText, DEBUG_LEVEL debugLevel, String fileName)
        {
            // A null name keeps the current target; afterwards the default is restored.
            if (fileName != null) _fileName = fileName;
            Write(debugText, debugLevel);
            _fileName = FILE_NAME;
        }

        public static void Write(string debugText, String fileName)
        {
            if (fileName != null) _fileName = fileName;
            Write(debugText);
            _fileName = FILE_NAME;
        }

		public static void WriteLine(string debugText)
		{
			// The line break is appended first, and only then is the next write marked as a new
			// line, so this line's own prefix is decided by the previous state.
			Write(debugText + "\r\n");
			_isNewLine = true;
		}

		public static void WriteLine(string debugText, DEBUG_LEVEL debugLevel)
		{
			if(debugLevel <= _debugLevel)
			{
				WriteLine(debugText);
			}
		}
        public static void WriteLine(string debugText, DEBUG_LEVEL debugLevel, String fileName)
        {
            if (fileName != null) _fileName = fileName;
            WriteLine(debugText, debugLevel);
            _fileName = FILE_NAME;
        }
        public static void WriteLine(string debugText, String fileName)
        {
            if (fileName != null) _fileName = fileName;
            WriteLine(debugText);
            _fileName = FILE_NAME;
        }

		public static void Indent()
		{
			_indents++;
		}

		public static void Unindent()
		{
			// Indent depth never goes below zero, so extra Unindent calls are harmless.
			if(_indents > 0)
			{
				_indents--;
			}
		}

        private static DEBUG_LEVEL ConvertLoggingLevelToEnum(string settingValue)
        {
            DEBUG_LEVEL debugLevel = DEBUG_LEVEL.OFF;
            // Matching ignores case; any other value turns logging off.
            switch (settingValue.ToUpper())
            {
                case "VERBOSE":
                    debugLevel = DEBUG_LEVEL.VERBOSE;
                    break;
                case "MODERATE":
                    debugLevel = DEBUG_LEVEL.MODERATE;
                    break;
                case "TERSE":
                    debugLevel = DEBUG_LEVEL.TERSE;
                    break;
            }
            return debugLevel;
        }

        private static string GetDateTimeString(DateTime dtDateTime)
        {
            // Builds yyyyMMdd_HHmmss_fff with zero padding, so millisecond 7 becomes _007 and 45
            // becomes _045.
            string dateTime = dtDateTime.Year.ToString();
            dateTime += dtDateTime.Month < 10 ? "0" + dtDateTime.Month.ToString() : dtDateTime.Month.ToString();
            dateTime += dtDateTime.Day < 10 ? "0" + dtDateTime.Day.ToString() : dtDateTime.Day.ToString();
            dateTime += '_';
            dateTime += dtDateTime.Hour < 10 ? "0" + dtDateTime.Hour.ToString() : dtDateTime.Hour.ToString();
            dateTime += dtDateTime.Minute < 10 ? "0" + dtDateTime.Minute.ToString() : dtDateTime.Minute.ToString();
            dateTime += dtDateTime.Second < 10 ? "0" + dtDateTime.Second.ToString() : dtDateTime.Second.ToString();
            if (dtDateTime.Millisecond < 10)
            {
                dateTime += "_00" + dtDateTime.Millisecond.ToString();
            }
            else if (dtDateTime.Millisecond < 100)
            {
                dateTime += "_0" + dtDateTime.Millisecond.ToString();
            }
            else
            {
                dateTime += '_' + dtDateTime.Millisecond.ToString();
            }
            return dateTime;
        }
    }
}
