/*
 * Holds the process-wide settings collection and fills it in three layers: built-in factory
 * defaults, values from a /CONNECT command-line argument, then values saved in an XML file under
 * the user's application-data folder. Init runs these loads in that order, so each later layer
 * overwrites what an earlier one set. SaveCurrentUserSettings, also reached through Dispose,
 * writes every setting back through AppSettingsDataTable by way of a temporary file. The serial
 * Modbus values are read and written by position in one fixed order of ten names.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using Norvatec.FlowGate500.Infrastructure.Trace;

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    public static class AppSettingsService
    {
        #region private Fields
        /// <summary>
        /// Environment.Version is the version of the running common language runtime, not of this
        /// program's own assembly.
        /// </summary>
        static readonly string AppVersion = Environment.Version.ToString();
        /// <summary>
        /// Static field initializers run in textual order, so AppVersion is already set when the
        /// factory list is built here, once per process, which also fixes the random UserName
        /// default.
        /// </summary>
        static readonly AppSettings FactoryAppSettings
            = EmbeddedFactoryAppSettings;
        /// <summary>
        /// Computed once during type initialization from the command line and the application-data
        /// folder.
        /// </summary>
        static readonly string FileName = UserAppsFileName;
        #endregion
        public static event EventHandler FactorySettingsLoaded;

        #region public Events

        /// <summary>
        /// Raised only when a non-empty settings file was read without error; a missing file or a
        /// file with no rows raises nothing.
        /// </summary>
        public static event EventHandler UserSettingsLoaded;

        public static event EventHandler UserSettingsSaved;

        public static AppSettings AppSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// Read only inside LoadFactorySettings, so it must be set before Init to attach the change
        /// handlers.
        /// </summary>
        public static bool AutoSave
        {
            get;
            set;
        }

        public static bool SettingsLoaded
        {
            get;
            private set;
        }

        #endregion Public Events
        #region private Properties
        /// <summary>
        /// Builds a new collection on every get; each entry gives a name, a declared type and a
        /// default, and Version and UnitSystem also set Value explicitly.
        /// </summary>
        static AppSettings EmbeddedFactoryAppSettings
        {
            get
            {
                AppSettings appSettings = new AppSettings
                {
                    new AppSettingsProperty
                    {
                        // This Default is the version that LoadUserSettings compares the saved
                        // file's Version value against.
                        Name = Names.Version,
                        Type = typeof(string),
                        Default = AppVersion,
                        Value = AppVersion
                    },
                    new AppSettingsProperty 
                    { 
                        Name = Names.Language, 
                        Type = typeof(string), 
                        Default = null
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.UserID,
                        Type = typeof(int),
                        Default = 0
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.UserName,
                        Type = typeof(string),
                        Default = Guid.NewGuid()
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.UserPassword,
                        Type = typeof(string),
                        Default = "0000"
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.UnitSystem,
                        Type = typeof(string),
                        Value = "METRIC",
                        Default = "METRIC"
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.ModbusType, 
                        Type = typeof(int), 
                        Default = 0
                    },
                    new AppSettingsProperty
                    { 
                        Name = Names.SlaveAddress, 
                        Type = typeof(int), 
                        Default = 1
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.PortName, 
                        Type = typeof(string), 
                        Default = string.Empty
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.BaudRate, 
                        Type = typeof(int), 
                        Default = 38400
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.DataBits, 
                        Type = typeof(int), 
                        Default = 8
                    },
                    new AppSettingsProperty 
                    {
                        Name = Names.Parity, 
                        Type = typeof(char), 
                        Default = 'n'
                    },
                    new AppSettingsProperty 
                    { 
                        Name = Names.StopBits, 
                        Type = typeof(int), 
                        Default = 1 
                    },
                    new AppSettingsProperty 
                    {
                        Name = Names.NormalTimeoutInMS, 
                        Type = typeof(int), 
                        Default = 2000
                    },
                    new AppSettingsProperty
                    {
                        Name = Names.ExtraTimeoutInMS, 
                        Type = typeof(int), 
                        Default = 0
                    },
                    new AppSettingsProperty 
                    {
                        Name = Names.SerialOverModem, 
                        Type = typeof(bool), 
                        Default = false
                    },
                    new AppSettingsProperty 
                    {
                        Name = Names.IsFullscreen, 
                        Type = typeof(bool), 
                        Default = false
                    },
                    new AppSettingsProperty 
                    {
                        Name = Names.WindowLeft, 
                        Type = typeof(double), 
                        Default = (double)0
                    },
                    new AppSettingsProperty 
                    {
                        Name = Names.WindowTop, 
                        Type = typeof(double), 
                        Default = (double)0
                    },
                    new AppSettingsProperty 
                    { 
                        Name = Names.WindowMinWidth, 
                        Type = typeof(double), 
                        Default = (double)1024
                    },
                    new AppSettingsProperty 
                    {
                        Name = Names.WindowMinHeight, 
                        Type = typeof(double), 
                        Default = (double)768
                    },
                    new AppSettingsProperty 
                    { 
                        Name = Names.WindowWidth, 
                        Type = typeof(double), 
                        Default = (double)1368
                    },
                    new AppSettingsProperty 
                    { 
                        Name = Names.WindowHeight, 
                        Type = typeof(double), 
                        Default = (double)768
                    },
                    new AppSettingsProperty 
                    {
                        Name = Names.MeterExportRootPath, 
                        Type = typeof(string), 
                        Default = "UNINITIALIZED_EXPORT_ROOT_PATH"
                    },
                    new AppSettingsProperty 
                    { 
                        Name = Names.LastDatabookCreation, 
                        Type = typeof(string), 
                        Default = DateTime.MinValue.ToString(CultureInfo.InvariantCulture)
                    }
                };

                return appSettings;
            }
        }
        
        /// <summary>
        /// Pfad für gemeinsame Einstellungen in "%AppData%"
        /// </summary>
        static string UserAppsFileName
        {
            get
            {
                string filename = UserAppDataPath + "AppProperties.xml";

                return filename;
            }
        }

        /// <summary>
        /// Gibt den Pfad zurück, in dem sich die AppDaten 
        /// für alle Advanced User befinden
        /// </summary>
        public static string UserAppDataPath
        {
            get
            {
                char separator = Path.DirectorySeparatorChar;
                string applicationPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // The first command-line element is the executable path; the text after its last
                // separator is taken as the program name.
                string[] parts = Environment.GetCommandLineArgs()[0].Split(separator);
                string appName = parts[parts.Length - 1];
                // Keeps only the text before the first dot, so "Tool.exe" gives "Tool" and
                // "My.Tool.exe" gives just "My".
                if (appName.Contains(".")) appName = appName.Split('.')[0];
                // The separator is placed twice, giving for example <ApplicationData>\Tool\ ; the
                // trailing separator lets callers append a bare file name.
                string path = string.Format("{0}{1}{2}{1}", applicationPath, separator, appName);

                return path;
            }
        }

        #endregion Private Properties
        #region Public & Internal Methods

        public static void Dispose()
        {
            // Disposing only writes the current settings to disk; save errors are traced and
            // rethrown to the caller.
            SaveCurrentUserSettings();
        }

        public static Object[] GetModbusEthernetSettings()
        {
            Object[] parameter = {};

            return parameter;
        }

        public static Object[] GetModbusModemSettings()
        {
            Object[] parameter = {};

            return parameter;
        }
        /// <summary> Gibt die Einstellungen der aktuell verwendeten Modbus-Verbindung als Parameter für den Konstruktur
        /// des ModbusMaster zurück
        /// </summary>
        public static Object[] GetModbusSerialSettings()
        {
            // The order matches the name list in LoadModbusSerialConnectionSettings, so a /CONNECT
            // argument and this array share one positional layout that callers must read by
            // position.
            Object[] parameters =
                {
                    AppSettings[Names.ModbusType].Value,
                    AppSettings[Names.SlaveAddress].Value,
                    AppSettings[Names.PortName].Value,
                    AppSettings[Names.BaudRate].Value,
                    AppSettings[Names.DataBits].Value,
                    AppSettings[Names.Parity].Value,
                    AppSettings[Names.StopBits].Value,
                    AppSettings[Names.NormalTimeoutInMS].Value,
                    AppSettings[Names.ExtraTimeoutInMS].Value,
                    AppSettings[Names.SerialOverModem].Value
                };

            return parameters;
        }

        public static void Init()
        {
            // Factory settings must come first because the two later steps only assign Value on
            // entries that already exist.
            LoadFactorySettings();
            LoadCommandLineSettings();
            // Runs last, so a value saved in the file replaces a command-line value of the same
            // name, unless the versions match and the saved value equals its saved default; if it
            // rethrows, SettingsLoaded stays false.
            LoadUserSettings();
            SettingsLoaded = true;
        }

        public static void LoadCommandLineSettings()
        {
            foreach (string argument in Environment.GetCommandLineArgs())
            {
                // Every argument containing the marker is applied in turn, so with two /CONNECT
                // arguments the later one's values win for each position it supplies.
                if (!string.Empty.Equals(argument) && argument.Contains("/CONNECT:"))
                {
                    // Removes the marker and splits on commas, e.g.
                    // "/CONNECT:0,1,COM3,38400,8,n,1,2000,0,false" gives ten strings matched in
                    // order to ModbusType through SerialOverModem.
                    LoadModbusSerialConnectionSettings(argument.Replace("/CONNECT:", string.Empty).Split(','));
                }
            }
        }

        public static void LoadFactorySettings()
        {
            // AppSettings now refers to the same collection object as FactoryAppSettings, so later
            // Value assignments are made on that single object.
            AppSettings = FactoryAppSettings;
            // Handlers are attached only when AutoSave is already true; both handlers throw, so
            // from then on any change they are notified of raises an exception.
            if (AutoSave)
            {
                AppSettings.ItemPropertyChanged += OnSettingsItemChanged;
                AppSettings.CollectionChanged += OnSettingsCollectionChanged;
            }
            
            RaiseEventFactorySettingsLoaded(EventArgs.Empty);
        }

        public static void LoadModbusSerialConnectionSettings(string[] values)
        {
            StringCollection parameterNames = new StringCollection
                {
                    "ModbusType",
                    "SlaveAddress",
                    "PortName",
                    "BaudRate",
                    "DataBits",
                    "Parity",
                    "StopBits",
                    "NormalTimeoutInMS",
                    "ExtraTimeoutInMS",
                    "SerialOverModem"
                };

            // IndexOf gives each name's position, so values[0] goes to ModbusType and values[9] to
            // SerialOverModem; values beyond the tenth are ignored.
            foreach (string parameterName in parameterNames)
            {
                try
                {
                    AppSettings[parameterName].Value = values[parameterNames.IndexOf(parameterName)];
                }
                catch
                {

                    // Any exception, such as a values array shorter than ten or a name missing
                    // from AppSettings, is traced with number 7700 and the loop goes on; with
                    // three values the first three names are set and the other seven are traced.
                    Tracer.Trace(7700, "AppSettingService", " LoadModbusSerialConnectionSettings", "Setting nicht gefunden:" + parameterName);
                }
                
            }
        }

        public static void LoadUserSettings()
        {
            // A missing file is not an error: the current values stay and no event is raised.
            if (File.Exists(FileName))
            {
                try
                {
                    using (AppSettingsDataTable table = new AppSettingsDataTable())
                    {
                        table.ReadXml(FileName);

                        // An empty file returns early, leaving the current values and raising no
                        // UserSettingsLoaded event.
                        if (table.Rows.Count == 0)
                            return;

                        // only load new default settings, if the versions are the same
                        string tableVersion
                            = table.Rows.Find("Version")["Value"].ToString();
                        // If the file has no Version row, the Find call above returns null and the
                        // indexer throws, so the load ends in the catch and is rethrown.
                        string factoryVersion
                            = FactoryAppSettings["Version"].Default.ToString();
                        // Compares the file's stored Version value with the runtime version from
                        // the factory list; the same runtime gives equal strings and true.
                        bool sameVersion
                            = factoryVersion.Equals(tableVersion);
                        
                        string  name;
                        object  value;
                        foreach (DataRow row in table.Rows)
                        {
                            name = (string)row["Name"];
                            // Rows whose names are not in the factory list are ignored, so such
                            // entries are not written back on the next save.
                            if (AppSettings.Contains(name))
                            {
                                object defaultValue = AppSettings[name].Default;
                                value = row["Value"];
                                // With matching versions a value is applied only when it differs
                                // from the Default stored beside it in the file, e.g. Default
                                // METRIC with Value IMPERIAL is applied but Value METRIC is
                                // skipped and the in-memory value stays; with different versions
                                // every known row's Value is applied.
                                if (sameVersion)
                                {
                                    object newDefaultValue = row["Default"];
                                    // Both cells come from columns of the default string type, so
                                    // the comparison is by text; two DBNull cells compare equal
                                    // and the row is skipped.
                                    if (!newDefaultValue.Equals(value))
                                        AppSettings[name].Value = value;
                                }
                                else
                                    AppSettings[name].Value = value;
                            }
                        }
                    }

                    RaiseEventUserSettingsLoaded(EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("LoadAppSettings" + ex);
                    // The settings are NOT retrieved from the config file.
                    throw;
                }
            }
        }

        public static void RaiseEventFactorySettingsLoaded(EventArgs e)
        {
            var factorySettingsLoaded = FactorySettingsLoaded;
            factorySettingsLoaded?.Invoke(null, e);
        }

        public static void RaiseEventUserSettingsLoaded(EventArgs e)
        {
            var userSettingsLoaded = UserSettingsLoaded;
            userSettingsLoaded?.Invoke(null, e);
        }

        public static void RaiseEventUserSettingsSaved(EventArgs e)
        {
            var userSettingsSaved = UserSettingsSaved;
            userSettingsSaved?.Invoke(null, e);
        }

        public static void SaveCurrentUserSettings()
        {
            try
            {
                using (AppSettingsDataTable table = new AppSettingsDataTable())
                {
                    // One row per setting; two settings with the same name would violate the Name
                    // primary key and the save would end in the catch below.
                    foreach (AppSettingsProperty item in AppSettings)
                    {
                        DataRow row = table.NewRow();
                        row["Name"] = item.Name;
                        row["Type"] = item.Type;
                        row["Value"] = item.Value;
                        row["Default"] = item.Default;
                        table.Rows.Add(row);
                    }

                    string dirname = Path.GetDirectoryName(FileName);
                    if (!Directory.Exists(dirname))
                    {
                        Directory.CreateDirectory(dirname);
                    }

                    // Writing to a temporary file first means an existing settings file is swapped
                    // out only after the whole table has been written.
                    string tempFileName = FileName + ".tmp";
                    table.WriteXml(tempFileName);
                    if (File.Exists(FileName))
                    {
                        // File.Replace needs the destination to exist and gets no backup path
                        // here, hence the File.Move branch for the first save.
                        File.Replace(tempFileName, FileName, null);
                    }
                    else
                    {
                        File.Move(tempFileName, FileName);
                    }
                }

                RaiseEventUserSettingsSaved(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Failures are traced with number 7701 and rethrown, so callers see the exception
                // and UserSettingsSaved is not raised.
                Tracer.Trace(7701, "AppSettingService", "  SaveCurrentUserSettings", "Setting wurden nicht geschrieben:" + ex.Message);
                throw;
            }
        }
        #endregion Public & Internal Methods
        #region Private Methods

        /// <summary>
        /// Yields each named Value lazily; the null check runs per name at enumeration time, so
        /// while AppSettings is null the sequence is empty.
        /// </summary>
        static IEnumerable<object> GetAppSettingsValues(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                if (AppSettings != null)
                {
                    yield return AppSettings[name].Value;
                }
            }
        }

        static void OnSettingsCollectionChanged(
            object sender, 
            NotifyCollectionChangedEventArgs e)
        {
            // Attached only by LoadFactorySettings with AutoSave true; any add or remove on the
            // collection then throws from inside the collection's change notification.
            throw new NotImplementedException(
                "AppSettings collection is not allowed to change " +
                "after initialization with factory settings");
        }

        /// <summary>
        /// Debug only method. Throws an exception, if any of
        /// the predefined AppSettings is changed. 
        /// </summary>
        static void OnSettingsItemChanged(
            object sender, 
            PropertyChangedEventArgs e)
        {
            // Also attached only under AutoSave; it throws for every item change it is notified
            // of.
            throw new NotImplementedException();
        }

        #endregion Private Methods
    }
}
