/*
 * Keeps an in-memory list of per-device records, loaded on first use from DeviceProperties.xml in
 * the user application-data folder and written back only by StoreDeviceSettings. Properties marked
 * with EncryptString hold plain text in memory: the list is decrypted right after reading and,
 * when storing, encrypted just for serialization and decrypted again afterwards. GetDeviceInfo and
 * SetDeviceInfo both trigger the first read while the list is still null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Norvatec.FlowGate500.Domain.Security;

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    public static class DeviceInfoService
    {
        #region Private Fields

        /// <summary>
        /// Null until a read succeeds or fails or SetDeviceInfo creates it; a missing file leaves
        /// it null, so the next access tries to read again.
        /// </summary>
        static List<DeviceInfo> deviceInfos;
        static XmlSerializer serializer =
            new XmlSerializer(typeof(List<DeviceInfo>));
            
        /// <summary>
        /// Set during type initialization from AppSettingsService.UserAppDataPath.
        /// </summary>
        static string settingsFile = GetSettingsFile();

        #endregion Private Fields

        #region Private Enums

        private enum EncryptionMode
        {
            Encrypt,
            Decrypt,
        }

        #endregion Private Enums

        #region Public Methods

        public static DeviceInfo GetDeviceInfo(string deviceSerial)
        {
            // see if we have already read the settings file -> read it first
            if (deviceInfos == null)
            {
                ReadDeviceSettings();
            }

            // read the device settings of the special serial
            if (deviceInfos != null)
            {
                // Matches serial numbers by exact string comparison and returns the first match,
                // or null when none matches.
                return deviceInfos.FirstOrDefault(
                    x => x.SerialNumber == deviceSerial);
            }

            return null;
        }

        public static bool ReadDeviceSettings()
        {
            if (File.Exists(settingsFile))
            {
                try
                {
                    TextReader reader = new StreamReader(settingsFile);
                    deviceInfos = (List<DeviceInfo>)serializer.Deserialize(reader);
                    reader.Close();
                    // Decryption is inside the try, so a failure here also discards the loaded
                    // records and leaves an empty list.
                    HandleEncryptedData(EncryptionMode.Decrypt);

                    return true;
                }
                catch
                {
                    // An empty list rather than null marks the file as already read, so later
                    // calls do not retry a file that failed.
                    deviceInfos = new List<DeviceInfo>();

                    return false;
                }
            }
            
            return false;
        }

        public static bool SetDeviceInfo(DeviceInfo deviceInfo)
        {
            // see if we have already read the settings file -> read it first
            if (deviceInfos == null)
            {
                ReadDeviceSettings();
            }
            
            if (deviceInfos == null)
            {
                // Reached only when no file exists; the list starts with this record.
                deviceInfos = new List<DeviceInfo> { deviceInfo }; 
            }
            else
            {
                // A record with the same serial number is replaced in place, otherwise the new one
                // is appended; nothing is written to disk here.
                var index = deviceInfos.FindIndex(
                    x => x.SerialNumber == deviceInfo.SerialNumber);

                if (index >= 0)
                {
                    deviceInfos[index] = deviceInfo;
                }
                else
                {
                    deviceInfos.Add(deviceInfo);
                }
            }
            
            return true;
        }

        public static bool StoreDeviceSettings()
        {
            // The folder is created even when there is nothing to store.
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            if (deviceInfos == null)
            {
                return false;
            }

            TextWriter writer = new StreamWriter(settingsFile);
            // Encrypts the cached records in place so the XML holds encrypted strings; the later
            // Decrypt call restores plain text in the list.
            HandleEncryptedData(EncryptionMode.Encrypt);
            serializer.Serialize(writer, deviceInfos);
            writer.Close();
            HandleEncryptedData(EncryptionMode.Decrypt);

            return true;
        }

        #endregion Public Methods

        #region Private Methods
        
        /// <summary>
        /// Pfad für gemeinsame Einstellungen in "%AppData%"
        /// </summary>
        static string GetSettingsFile()
        {
            string filename = 
                AppSettingsService.UserAppDataPath + 
                "DeviceProperties.xml";

            return filename;
        }

        /// <summary>
        /// Encrypts or decrypts all encrypted data in the deviceInfos list
        /// </summary>
        static void HandleEncryptedData(EncryptionMode mode)
        {
            PropertyInfo[] properties =
                typeof(DeviceInfo).GetProperties();
            
            foreach (DeviceInfo info in deviceInfos)
            {
                foreach (PropertyInfo property in properties)
                {
                    // Looked up per property with inherit false; of the DeviceInfo members shown,
                    // only Password carries the attribute.
                    DeviceInfo.EncryptStringAttribute[] attributes
                        = (DeviceInfo.EncryptStringAttribute[])property
                        .GetCustomAttributes(
                        typeof(DeviceInfo.EncryptStringAttribute), false);

                    if (attributes.Length > 0 && property.CanWrite
                        && property.PropertyType == typeof(string))
                    {
                        object value = property.GetValue(info, null);
                        // Null or empty values are left as they are, so an empty password stays
                        // empty in the file.
                        if (value != null && value.ToString() != string.Empty)
                        {
                            switch (mode)
                            {
                                case EncryptionMode.Decrypt:
                                    value = TripleDESEncryption.DecryptWithPredefinedKey(
                                        value.ToString());
                                    break;
                                case EncryptionMode.Encrypt:
                                    value = TripleDESEncryption.EncryptWithPreDefinedKey(
                                        value.ToString());
                                    break; 
                            }

                            property.SetValue(info, value, null);
                        }
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
