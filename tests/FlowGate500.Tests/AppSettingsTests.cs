/*
 * These tests check the static AppSettingsService and DeviceInfoService against the files they
 * write under UserAppDataPath. The first test checks the factory defaults, saves a changed port
 * name and loads it back. The second parses a /CONNECT argument into the ten serial values. The
 * third stores a device password and reads it back. Each step reads the static state the step
 * before it left.
 */
using System.IO;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Xunit;

namespace FlowGate500.Tests
{
    /// <summary>
    /// Every class marked with the "AppSettings" collection shares one xUnit collection, so xUnit
    /// runs them one after another rather than in parallel while they change the same static
    /// settings.
    /// </summary>
    [Collection("AppSettings")]
    public class AppSettingsTests
    {
        [Fact]
        public void FactoryDefaults_SurviveSaveAndLoad_WithAChangedValue()
        {
            // Init has to run first: the asserts below check the factory values it sets up, such
            // as a baud rate of 38400 and ten Modbus serial values.
            AppSettingsService.Init();
            Assert.Equal(38400, AppSettingsService.AppSettings[Names.BaudRate].Value);
            Assert.Equal("METRIC", AppSettingsService.AppSettings[Names.UnitSystem].Value);
            Assert.Equal(10, AppSettingsService.GetModbusSerialSettings().Length);

            AppSettingsService.AppSettings[Names.PortName].Value = "/dev/ttyTEST";
            AppSettingsService.SaveCurrentUserSettings();
            // The file name is joined to UserAppDataPath by plain concatenation, so that path
            // carries its own trailing separator.
            Assert.True(File.Exists(AppSettingsService.UserAppDataPath + "AppProperties.xml"));

            // The value is overwritten before the load, so "/dev/ttyTEST" can only come back from
            // the saved file.
            AppSettingsService.AppSettings[Names.PortName].Value = "other";
            AppSettingsService.LoadUserSettings();
            Assert.Equal("/dev/ttyTEST", AppSettingsService.AppSettings[Names.PortName].Value);
            // The baud rate is compared as text, so the check holds whether the load returns it as
            // a number or as a string.
            Assert.Equal("38400", AppSettingsService.AppSettings[Names.BaudRate].Value.ToString());
        }

        [Fact]
        public void ConnectArgument_SetsAllTenSerialValues()
        {
            AppSettingsService.LoadFactorySettings();
            string argument = "/CONNECT:1,7,COM9,9600,7,e,2,1500,900,true";
            // Removing the prefix and splitting on commas gives ten strings, and they are stored
            // as given: "e" and "true" stay text.
            AppSettingsService.LoadModbusSerialConnectionSettings(argument.Replace("/CONNECT:", string.Empty).Split(','));

            Assert.Equal(new object[] { "1", "7", "COM9", "9600", "7", "e", "2", "1500", "900", "true" },
                AppSettingsService.GetModbusSerialSettings());
        }

        [Fact]
        public void DevicePassword_IsStoredEncryptedAndReadBack()
        {
            // The directory is created here because this test may run before any save has created
            // it.
            Directory.CreateDirectory(AppSettingsService.UserAppDataPath);
            DeviceInfoService.SetDeviceInfo(new DeviceInfo("4711") { Password = "secret-pw", UserID = 2 });
            DeviceInfoService.StoreDeviceSettings();

            string file = AppSettingsService.UserAppDataPath + "DeviceProperties.xml";
            // The password must not appear in plain text anywhere in the stored file.
            Assert.DoesNotContain("secret-pw", File.ReadAllText(file));

            Assert.True(DeviceInfoService.ReadDeviceSettings());
            DeviceInfo info = DeviceInfoService.GetDeviceInfo("4711");
            Assert.Equal("secret-pw", info.Password);
            Assert.Equal(2, info.UserID);
        }
    }
}
