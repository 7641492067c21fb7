/*
 * Defines public static string fields whose values equal their own names, grouped as user, window,
 * language and unit, version and export path, and serial and Modbus link entries.
 */
namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    public class Names
    {
        /// <summary>
        /// The fields are static but neither readonly nor const, so any code can reassign one at
        /// run time, and every later reader then sees the new string.
        /// </summary>
        static public string UserID = "UserID";
        static public string UserName = "UserName";
        public static string UserPassword = "UserPassword";

        static public string IsFullscreen = "IsFullscreen";

        /// <summary>
        /// Minimum window size entries are separate from the current position and size entries that
        /// follow.
        /// </summary>
        static public string WindowMinHeight = "WindowMinHeight";
        static public string WindowMinWidth = "WindowMinWidth";

        static public string WindowLeft = "WindowLeft";
        static public string WindowTop = "WindowTop";
        static public string WindowHeight = "WindowHeight";
        static public string WindowWidth = "WindowWidth";

        static public string Language = "Language";
        static public string UnitSystem = "UnitSystem";

        static public string LastDatabookCreation = "LastDatabookCreation";
        static public string Version = "Version";


        static public string MeterExportRootPath = "MeterExportRootPath";

        static public string PortName = "PortName";
        static public string BaudRate = "BaudRate";
        static public string DataBits = "DataBits";
        static public string Parity = "Parity";
        static public string StopBits = "StopBits";
        static public string SlaveAddress = "SlaveAddress";
        static public string SerialOverModem = "SerialOverModem";
        /// <summary>
        /// The two timeout entries carry a milliseconds suffix in both the field name and its
        /// string value.
        /// </summary>
        static public string ExtraTimeoutInMS = "ExtraTimeoutInMS";
        static public string NormalTimeoutInMS = "NormalTimeoutInMS";
        static public string ModbusType = "ModbusType";
    }
}
