using System;

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    /// <summary>
    /// Represents information concerning a certain device.
    /// </summary>
    [Serializable]
    public class DeviceInfo
    {
        public DeviceInfo(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor.
        /// </summary>
        public DeviceInfo()
        {

        }

        #region Attributes

        /// <summary>
        /// Marks string properties that DeviceInfoService encrypts before writing the file and
        /// decrypts after reading it. Only writable string properties are affected.
        /// </summary>
        public class EncryptStringAttribute : Attribute
        {
            public EncryptStringAttribute() { }
        }
        #endregion Attributes

        /// <summary>
        /// Additional text information concerning the device.
        /// </summary>
        public string DeviceTag { get; set; }

        /// <summary>
        /// The date and Time of the last access.
        /// </summary>
        public DateTime? LastReport { get; set; }

        /// <summary>
        /// The access password concerning the actual device.
        /// </summary>
        [EncryptString]
        public string Password { get; set; }

        /// <summary>
        /// The serial number of the actual device.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The user number for the actual device.
        /// </summary>
        public int UserID { get; set; }
    }
}
