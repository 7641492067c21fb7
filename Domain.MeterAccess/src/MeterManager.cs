/*
 * Static helpers that fetch the stored settings array for a transport from AppSettingsService and
 * write the serial port name into the application settings.
 */
using Norvatec.FlowGate500.Infrastructure.AppSettings;

namespace Norvatec.FlowGate500.Domain.MeterAccess
{
    /// <summary>
    /// Provides static convenience routines for read/write settings.
    /// </summary>
    public static class MeterManager
    {

        public static object[] GetConnectionSettings(ConnectionType connectionType)
        {
            object[] settings = null;
            // An enum value outside the three cases falls through the switch and returns null, so
            // callers must handle null.
            switch (connectionType)
            {
                case ConnectionType.ModbusSerial:
                    settings = AppSettingsService.GetModbusSerialSettings();
                    break;
                case ConnectionType.ModbusSerialModem:
                    settings = AppSettingsService.GetModbusModemSettings();
                    break;
                case ConnectionType.ModbusEthernetTcp:
                    settings = AppSettingsService.GetModbusEthernetSettings();
                    break;
            }
            return settings;
        }

        public static void SetSerialPort(string sPort)
        {
            // Overwrites the stored PortName entry. The value is not checked against the available
            // ports.
            AppSettingsService.AppSettings[Names.PortName].Value = sPort;
        }
    }
}
