/*
 * Shared helpers in one serializable class: a StringWriter that reports UTF-8, a three-way lookup
 * result with a test for anything but success, a log-depth enum, and a check of whether an NLog
 * level should be written on a given logger. It also holds default database connection constants.
 * No state is kept apart from the class logger.
 */
#region using

using System;
using System.Text;
using System.Drawing;   // For PointF

#endregion

//========================================================================
// IdLibrary.cs
// Date: Aug 20, 2018
// Date: Jan 22, 2016
//       Nov 20, 2015
// Date: Jan 20, 2012
//========================================================================

namespace MidaRo.QuadaTor
{
    //------------------------------------------------------------------------

    [Serializable]
    public class IdLibrary
    {
        #region attributes

        public static String CLASS_NAME = typeof(IdLibrary).ToString();
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public const string DEFT_DBNAME = "OfficeDemo";
        public const string DEFT_USERID = "OfficeDemoUser";
        public const string DEFT_USERPASSWORD = "<password>";

        //-----------------------------------------------------------------------------
        public class Utf8StringWriter : System.IO.StringWriter
        {
            // Use UTF8 encoding
            public override Encoding Encoding
            {
                // StringWriter reports UTF-16 by default and XmlSerializer writes the writer's
                // Encoding into the XML declaration, so this makes it say utf-8.
                get { return Encoding.UTF8; }
            }
        }

        //-----------------------------------------------------------------------------

        public enum TriResult
        {
            SUCCESS,
            NOTFOUND,
            FAIL
        };
        public enum LogDocDepth
        {
            MAX,
            FULL,       // Everthing sent
            MODERATE,   // Parm1-5, no LOV lists
            MINIMUM,    // Parm1-5
            UNKNOWN,
            L1,
            L2,
            L3,
            DROP_MENU_BAR
        }

        #endregion attributes

        #region functions

        /// <summary>
        /// NOTFOUND counts as an error here just as FAIL does.
        /// </summary>
        public static bool AnyIdError(TriResult aResult)
        {
            if (aResult != TriResult.SUCCESS)
                return true;
            return false;
        }

        /// <summary>
        /// Error always passes, and Fatal when the logger has it enabled; any other level returns
        /// false whatever the logger settings are.
        /// </summary>
        public static bool WithinLoggerLevel(NLog.Logger aLogger, NLog.LogLevel aLevel)
        {
            // Trace, Debug, Info and Warn each pass only when the logger has that level enabled;
            // Error returns true without consulting the logger.
            if (aLevel == NLog.LogLevel.Trace)
            {
                if (aLogger.IsTraceEnabled)
                    return true;
            }
            else if (aLevel == NLog.LogLevel.Debug)
            {
                if (aLogger.IsDebugEnabled)
                    return true;
            }
            else if (aLevel == NLog.LogLevel.Info)
            {
                if (aLogger.IsInfoEnabled)
                    return true;
            }
            else if (aLevel == NLog.LogLevel.Warn)
            {
                if (aLogger.IsWarnEnabled)
                    return true;
            }
            else if (aLevel == NLog.LogLevel.Error)
            {
                return true;
            }
            else if (aLevel == NLog.LogLevel.Fatal)
            {
                if (aLogger.IsFatalEnabled)
                    return true;
            }
 	        // Disabled levels and any level not matched above, such as Off, end here.
 	        return false;
        }

        #endregion functions

    } // IdLibrary

    //------------------------------------------------------------------------
}

//========================================================================
// End of file
//========================================================================
