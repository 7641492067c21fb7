/*
 * Reads and writes objects as XML with XmlSerializer and keeps one ApplicationSettings instance
 * loaded from ApplicationSettings.xml in the same folder as the other settings files. Init loads
 * the file if present, StoreApplicationSettings writes the current instance back, and both
 * serializer helpers trace failures with number 1 instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Norvatec.FlowGate500.Infrastructure.Trace;

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    public static class ApplicationSettingsService
    {
        #region Public & Internal Methods

        public static T Deserialize<T>(string filePath) where T : class
        {
            T applicationSettings = default(T);

            try
            {
                using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer xsApplicationSettings = new XmlSerializer(typeof(T));
                    // With no resolver the reader does not fetch external DTDs or entities
                    // referenced by the file.
                    XmlTextReader reader = new XmlTextReader(stream) { XmlResolver = null };
                    applicationSettings = xsApplicationSettings.Deserialize(reader) as T;
                    reader.Close();
                    return applicationSettings;
                }
            }
            catch (Exception ex)
            {
                const int TRACE_NUMBER = 1;
                string classType = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name;
                string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                string message = ex.ToString();

                Tracer.Trace(TRACE_NUMBER, classType, methodName, message);
            }

            // Reached only after an exception, so callers get default(T), which is null for the
            // class types allowed here.
            return applicationSettings;
        }

        public static void Init()
        {
            if (File.Exists(SettingsFile))
            {
                // A file that fails to deserialize yields null here, but the
                // CurrentApplicationSettings getter then replaces it with an empty instance, so
                // callers never see null.
                CurrentApplicationSettings = Deserialize<ApplicationSettings>(SettingsFile);
            }
            else
            {
                CurrentApplicationSettings = new ApplicationSettings();
            }
        }

        public static void Serialize<T>(T data, string filePath) where T : class
        {
            try
            {
                // FileMode.Create truncates an existing file before the new XML is written.
                using (Stream stream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    XmlSerializer xsApplicationSettings = new XmlSerializer(typeof(T));

                    XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8)
                    {
                        Formatting = Formatting.Indented
                    };

                    xsApplicationSettings.Serialize(writer, data);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are traced and swallowed, so StoreApplicationSettings gives its caller no
                // sign that the write failed.
                const int TRACE_NUMBER = 1;
                string classType = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name;
                string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                string message = ex.ToString();

                Tracer.Trace(TRACE_NUMBER, classType, methodName, message);
            }
        }

        public static void StoreApplicationSettings()
        {
            Serialize(CurrentApplicationSettings, SettingsFile);
        }

        #endregion Public & Internal Methods

        private static ApplicationSettings currentApplicationSettings;

        /// <summary>
        /// Created on first access if Init was never called or left null; changes made to that
        /// instance are replaced when Init later assigns the loaded one.
        /// </summary>
        public static ApplicationSettings CurrentApplicationSettings
        {
            get
            {
                if (currentApplicationSettings == null)
                {
                    currentApplicationSettings = new ApplicationSettings();
                }

                return currentApplicationSettings;
            }
            private set { currentApplicationSettings = value; }
        }

        #region private Properies

        private static string SettingsFile
        {
            get { return AppSettingsService.UserAppDataPath + "ApplicationSettings.xml"; }
        }
    }

    #endregion private Properies
}
