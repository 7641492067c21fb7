/*
 * These tests drive G4Driver directly over a ModbusDriver to a fresh MeterStandIn. xUnit builds a
 * new class instance for every test, so each test gets its own cable, simulated meter and open
 * link, with the register map's default values. Dispose closes the link before it ends the
 * processes. The class is not in the AppSettings collection and does not touch the static
 * settings, because the link is set up directly. Logins, parameter writes, commands and archive
 * downloads all go through the same driver and link.
 */
using System;
using System.IO;
using Norvatec.Floswic500.Driver.Comm.Modbus;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Driver.Device.G4;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Xunit;

namespace FlowGate500.Tests
{
    /// <summary>
    /// The G4Driver over the ModbusDriver on a virtual cable to the meter stand-in; a fresh
    /// stand-in (map defaults) for each test.
    /// </summary>
    public class MeterStandInTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in order, so the cable and the meter exist before the link opens
        /// AppPort in the constructor.
        /// </summary>
        private readonly MeterStandIn _standIn = new MeterStandIn();
        private readonly ModbusDriver _link = new ModbusDriver();
        private readonly G4Driver _driver = new G4Driver();

        public MeterStandInTests()
        {
            // These are the same ten serial values that GetModbusSerialSettings holds, with this
            // cable's AppPort as the port name.
            _link.Settings = new object[] { 0, 1, _standIn.AppPort, 38400, 8, 'n', 1, 2000, 0, false };
            Assert.True(_link.OpenConnection());
            // The register map is loaded from the test output folder and must be present there, or
            // LoadDrvFile returns false.
            Assert.True(_driver.LoadDrvFile(Path.Combine(AppContext.BaseDirectory, "RegisterMap_V10000.xml")));
        }

        public void Dispose()
        {
            _link.CloseConnection();
            _standIn.Dispose();
        }

        [Fact]
        public void LoginWithTheRightPassword_ThenDeviceIdAndStatusAreRead()
        {
            // The user ID is written before the password, and a TransitionError of 0 means each
            // write went through.
            Assert.Equal(0, _driver.SetDeviceValue(_link, RegKey.REG_SET_USER_ID, "2").TransitionError);
            Assert.Equal(0, _driver.SetDeviceValue(_link, RegKey.REG_SET_USER_PWD, "2222").TransitionError);

            // After the login, the device ID and the status register can be read, and the status
            // is 0 on a fresh meter.
            Assert.Equal((ushort)257, _driver.GetDeviceValue(_link, RegKey.REG_DEVICE_ID).ActualValue);
            RegisterInfoSet status = _driver.GetDeviceValue(_link, RegKey.REG_SYS_STATUS);
            Assert.Equal(0, status.TransitionError);
            Assert.Equal((ushort)0, status.ActualValue);
        }

        [Fact]
        public void WrongPassword_IsRefused()
        {
            Assert.Equal(0, _driver.SetDeviceValue(_link, RegKey.REG_SET_USER_ID, "3").TransitionError);
            // The same password under user 3 gets a TransitionError of 3 instead of 0.
            Assert.Equal(3, _driver.SetDeviceValue(_link, RegKey.REG_SET_USER_PWD, "2222").TransitionError);
        }

        [Fact]
        public void WrittenParameter_IsReadBack()
        {
            Assert.Equal(0, _driver.SetDeviceValue(_link, RegKey.REG_LCD_SWITCHOFF_TIME, "120").TransitionError);
            // The cache is reset so the next read goes to the meter instead of returning the value
            // the write left in the driver.
            _driver.ResetCache();
            Assert.Equal((ushort)120, _driver.GetDeviceValue(_link, RegKey.REG_LCD_SWITCHOFF_TIME).ActualValue);
        }

        [Fact]
        public void MaintenanceModeCommand_SetsTheStatusBit()
        {
            Assert.Equal(0, _driver.Execute(_link, DeviceCommand.ChangeToMaintenanceMode).ReturnedError);
            // REG_SYS_STATUS reads 1 after the command, compared with 0 on a fresh meter.
            Assert.Equal((ushort)1, _driver.GetDeviceValue(_link, RegKey.REG_SYS_STATUS).ActualValue);
        }

        [Fact]
        public void ParameterWrite_IsTheParameterLogbooksEntry()
        {
            _driver.SetDeviceValue(_link, RegKey.REG_LCD_SWITCHOFF_TIME, "120");

            // The fresh meter starts with an empty parameter logbook, so the one write above gives
            // exactly one entry. ReturnedData[0] holds the result of each command.
            var info = (ArchiveInfo)_driver.Execute(_link, DeviceCommand.AppGetArchivInfo, ArchiveType.ParameterLogbook).ReturnedData[0];
            Assert.Equal(1, info.EntryCount);
            var archive = (Archive)_driver.Execute(_link, DeviceCommand.AppDownloadArchiv, ArchiveType.ParameterLogbook).ReturnedData[0];
            Assert.Equal(1, archive.EntriesTable.Rows.Count);
            // The entry's address is the register number the driver has cached for the key, and
            // its new value is the written 120.
            Assert.Equal(_driver.GetCacheValue(RegKey.REG_LCD_SWITCHOFF_TIME).RegisterNumber, Convert.ToInt32(archive.EntriesTable.Rows[0][ArchiveColumnKeys.EntryAdress]));
            Assert.Equal(120, Convert.ToInt32(archive.EntriesTable.Rows[0][ArchiveColumnKeys.NewValue]));
        }
    }
}
