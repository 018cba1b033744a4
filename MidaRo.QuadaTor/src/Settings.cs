/*
 * Process-wide settings singleton read from settings.xml. The private constructor records two
 * candidate folders, the executable's folder and then the current directory, and takes the first
 * that holds settings.xml as the root path; if neither does, it sets FILE_NOT_FOUND. The static
 * constructor then tries to replace that instance with one deserialized from the root path plus
 * settings.xml, and any failure keeps the constructed instance. Callers read values through the
 * nested static classes Logging, Paths and General, which all read the same instance.
 */
namespace MidaRo.QuadaTor
{
    using NLog;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;

    public sealed class Settings
    {
        private string _instanceRootPath;
        private ERROR_STATE _instanceErrorState;
        /// <summary>
        /// This field initializer runs before the static constructor's body, so the folder search
        /// is finished when deserialization starts.
        /// </summary>
        private static readonly Settings _instance = new Settings();
        private string _instanceLogPath;
        private string _instanceLoggingLevel;
        /// <summary>
        /// Index 0 holds the executable's folder and index 1 the current directory, each ending in
        /// a backslash.
        /// </summary>
        private string[] _instanceAvailableRootPaths = new string[2];
        private GeneralStructure _instanceGeneral;

        private Settings()
        {
            // The folder is the assembly location cut at its last backslash, e.g. C:\Games\app.exe
            // gives C:\Games\.
            this._instanceAvailableRootPaths[0] = Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf('\\')) + @"\";
            this._instanceAvailableRootPaths[1] = Path.GetFullPath(".") + @"\";
            // The executable's folder wins when both folders contain settings.xml.
            if (File.Exists(Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf('\\')) + @"\settings.xml"))
            {
                this._instanceRootPath = Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf('\\')) + @"\";
            }
            else if (File.Exists(Path.GetFullPath(".") + @"\settings.xml"))
            {
                this._instanceRootPath = Path.GetFullPath(".") + @"\";
            }
            else
            {
                // The root path stays null here; when a file is found, the error state keeps its
                // default of 0, NONE.
                this._instanceErrorState = ERROR_STATE.FILE_NOT_FOUND;
            }
        }
        /// <summary>
        /// Marked XmlIgnore, so this value is neither read from nor written to the XML.
        /// </summary>
        [XmlIgnore]
        public string InstanceRootPath
        {
            get
            {
                return this._instanceRootPath;
            }
            set
            {
                this._instanceRootPath = value;
            }
        }

        [XmlIgnore]
        public ERROR_STATE InstanceErrorState
        {
            get
            {
                return this._instanceErrorState;
            }
            set
            {
                this._instanceErrorState = value;
            }
        }

        [XmlIgnore]
        public string[] InstanceAvailableRootPaths
        {
            get
            {
                return this._instanceAvailableRootPaths;
            }
            set
            {
                this._instanceAvailableRootPaths = value;
            }
        }
        /// <summary>
        /// Maps the LogPath element; Logging.Path and Paths.LogPath append it to the root path.
        /// </summary>
        [XmlElement(ElementName="LogPath")]
        public string InstanceLogPath
        {
            get
            {
                return this._instanceLogPath;
            }
            set
            {
                this._instanceLogPath = value;
            }
        }
        [XmlElement(ElementName="LoggingLevel")]
        public string InstanceLoggingLevel
        {
            get
            {
                return this._instanceLoggingLevel;
            }
            set
            {
                this._instanceLoggingLevel = value;
            }
        }
        [XmlElement(ElementName="General")]
        public GeneralStructure InstanceGeneral
        {
            get
            {
                return this._instanceGeneral;
            }
            set
            {
                this._instanceGeneral = value;
            }
        }

        private static Settings Instance
        {
            get
            {
                return _instance;
            }
        }

        public static ERROR_STATE ErrorState
        {
            get
            {
                return _instance.InstanceErrorState;
            }
        }
         /// <summary>
         /// Opens the root path plus settings.xml; with a null root, the concatenation yields just
         /// "settings.xml", relative to the current directory. Any exception, including a missing
         /// file, is swallowed, which leaves the constructor-built instance and its error state in
         /// place.
         /// </summary>
         static Settings()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(_instance.GetType());
                using (TextReader reader = new StreamReader(_instance.InstanceRootPath + "settings.xml"))
                {
                    _instance = (Settings) serializer.Deserialize(reader);
                    reader.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Read-only views onto the singleton; Logging.Path and Paths.LogPath return the same
        /// value.
        /// </summary>
        public static class Logging
        {
            public static string Level
            {
                get
                {
                    return Settings._instance.InstanceLoggingLevel;
                }
            }

            public static string Path
            {
                get
                {
                    return (Settings._instance.InstanceRootPath + Settings._instance.InstanceLogPath);
                }
            }
        }

        public static class Paths
        {
            public static string[] AvailableSettingsPaths
            {
                get
                {
                    return Settings._instance.InstanceAvailableRootPaths;
                }
            }

            public static string LogPath
            {
                get
                {
                    return (Settings._instance.InstanceRootPath + Settings._instance.InstanceLogPath);
                }
            }

            public static string SettingsPath
            {
                get
                {
                    return Settings._instance.InstanceRootPath;
                }
            }
        }

        /// <summary>
        /// fps is read from the General element, so that element must have been loaded.
        /// </summary>
        public static class General
        {
            public static int fps
            {
                get
                {
                    return Settings._instance._instanceGeneral.fps;
                }
            }
        }

        /// <summary>
        /// NONE is 0, the value a field of this type starts with.
        /// </summary>
        public enum ERROR_STATE
        {
            FILE_NOT_FOUND = 1,
            NONE = 0,
            UNKOWN_ERROR = 2
        }
    }
}
