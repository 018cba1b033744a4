using System;
using NLog;
using System.IO;
using System.Text;

namespace MidaRo.RedBall {
	[System.Serializable]
	public class IdLibrary {
		/// <summary>
		/// Holds the full type name, namespace included.
		/// </summary>
		public static string CLASS_NAME = typeof (IdLibrary).ToString();
		public const string DEFT_DBNAME = "OfficeDemo";
		public const string DEFT_USERID = "OfficeDemoUser";
		public const string DEFT_USERPASSWORD = "<db-password>";
        // ------------------------------------------------------------
        private static Logger logger = LogManager.GetCurrentClassLogger ();
        // ------------------------------------------------------------
        public enum TriResult {
			SUCCESS, NOTFOUND, FAIL
		}
		/// <summary>
		/// NOTFOUND counts as an error just like FAIL; only SUCCESS passes.
		/// </summary>
		public static bool AnyIdError (TriResult aResult) {
			return aResult != TriResult.SUCCESS;
		}
		// ------------------------------------------------------------
		public class Utf8StringWriter : StringWriter {
			/// <summary>
			/// Reporting UTF8 makes serializers such as XmlWriter declare utf-8 in the XML header
			/// instead of the default utf-16.
			/// </summary>
			public override Encoding Encoding {
				get {
					return Encoding.UTF8;
				}
			}
		}
		// ------------------------------------------------------------
		// if logger level=[TRACE] then all loglevels are logged
		// otherwise only certain log-levels are logged.
		public static bool WithinLoggerLevel (LogLevel aLevel) {
			if (aLevel == LogLevel.Trace && logger.IsTraceEnabled) return true;
			if (aLevel == LogLevel.Debug && logger.IsDebugEnabled) return true;
			if (aLevel == LogLevel.Info && logger.IsInfoEnabled) return true;
			if (aLevel == LogLevel.Warn && logger.IsWarnEnabled) return true;
			if (aLevel == LogLevel.Fatal && logger.IsFatalEnabled) return true;
			// Error is reported as within level even when the logger has Error disabled, and Off
			// always gives false.
			if (aLevel == LogLevel.Error) return true;
			return false;
		}
	}
}
