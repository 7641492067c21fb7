using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Device.G4;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.StorageService;
using Norvatec.FlowGate500.UI.FieldVerification.ViewModel;
using Norvatec.FlowGate500.UserInterface.Session;
using Xunit;

namespace FlowGate500.Tests
{
    /// <summary>
    /// Rules of the cartridge exchange, logbook and field verification stories that run without WPF.
    /// </summary>
    [Collection("AppSettings")]
    public class StoryRulesTests
    {
        /// <summary>
        /// The cartridge exchange keeps the old cartridge's registers in a file of the layout its
        /// download writes (identifier, value, unit, CLR type name) and rebuilds each value from the
        /// stored type on upload; every register type of the map comes back as the same value.
        /// </summary>
        [Fact]
        public void CartridgeRegisterFile_IsWrittenAndReadBack_WithTheSameTypedValues()
        {
            var registers = new Dictionary<string, object>
            {
                { RegKey.REG_DEVICE_SERIAL, 21340017U },
                { RegKey.REG_LOG_GAS_HOUR, (ushort)6 },
                { RegKey.REG_RTC_TIMEZONE, (short)-5 },
                { RegKey.REG_PRESSURE_OFFSET, 0.0125F },
                { RegKey.REG_DEVICE_TAG, "Station 7" }
            };
            CultureInfo culture = CultureInfo.CurrentCulture;
            string file = Path.Combine(Path.GetTempPath(), "fg500-cartridge-" + Guid.NewGuid().ToString("N") + ".dat");
            try
            {
                // A German machine: a decimal comma in the file and when it is read.
                CultureInfo.CurrentCulture = CultureInfo.CreateSpecificCulture("de-DE");
                AppSettingsService.LoadFactorySettings();
                FileStorageService.FileNameDialog = (folder, proposal, extensions) => file;
                var dataSet = new DataSet { Locale = CultureInfo.CreateSpecificCulture("DE-de") };
                DataTable table = dataSet.Tables.Add();
                table.Locale = dataSet.Locale;
                table.Columns.Add("RegisterIdent");
                table.Columns.Add("RegisterValue");
                table.Columns.Add("RegisterUnit");
                table.Columns.Add("RegisterType");
                foreach (KeyValuePair<string, object> register in registers)
                {
                    DataRow row = table.NewRow();
                    row["RegisterIdent"] = register.Key;
                    row["RegisterValue"] = register.Value;
                    row["RegisterType"] = register.Value.GetType();
                    table.Rows.Add(row);
                }

                Assert.True(FileStorageService.Store(21340017, "MeterExchange", "dat", dataSet));
                DataSet loaded = FileStorageService.Load(-1, new[] { "dat" });

                var readBack = loaded.Tables[0].Rows.Cast<DataRow>().ToDictionary(
                    row => (string)row["RegisterIdent"],
                    row => TypeConversion.ConvertStringToObject(Type.GetType((string)row["RegisterType"]), (string)row["RegisterValue"]));
                Assert.Equal(registers, readBack);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                FileStorageService.FileNameDialog = null;
                File.Delete(file);
            }
        }

        /// <summary>
        /// The logbooks (the roles 026 LogbookOverview grants) are open to every user group but
        /// the display-only one, the maker's maintenance and the calibration group included.
        /// </summary>
        [Fact]
        public void Logbooks_AreGrantedToEveryGroupButDisplay()
        {
            var logbookRoles = new[] { UserRole.Administrator, UserRole.Manufacturer, UserRole.MeterTechnician, UserRole.Meterpersonal, UserRole.OperatorComAccess };

            var granted = Enum.GetValues(typeof(Users)).Cast<Users>().Distinct().Where(user => UserRoles.IsAccessGranted(logbookRoles, user));

            Assert.Equal(new[] { Users.Operator, Users.Maintenance, Users.ServiceTechnician, Users.AnyOwner, Users.NORVATECMaintenance, Users.Calibration, Users.NXT_TMS, Users.SERVICE }, granted);
        }

        /// <summary>
        /// Field verification on the meter stand-in: only the chosen quantities are recorded, a
        /// single reading has no duration, a continuous one has, the rows are numbered in order,
        /// and the choice is kept for the next field verification.
        /// </summary>
        [Fact]
        public void FieldVerification_RecordsTheChosenQuantities_OnceAndContinuously()
        {
            using var standIn = new MeterStandIn();
            IMeter meter = standIn.ConnectMeter(Users.Operator, "1111");
            try
            {
                UserSession.ConnectedMeter = meter;

                var viewModel = new FieldVerificationViewModel();
                viewModel.StoreRecordValuesCheckedStatus(viewModel.RecordValues[RegKey.REG_GASVELOCITY], false);
                viewModel.StartDataBinding("StoryRulesTests");
                for (int i = 0; i < 100 && viewModel.RecordValues.Any(x => x.ValueInfoData.Value == null); i++)
                {
                    Thread.Sleep(100);
                }

                viewModel.RecordSingleValue();
                viewModel.RecordStart();
                for (int i = 0; i < 100 && !(viewModel.CurrentMeasurement.Duration >= TimeSpan.FromSeconds(1)); i++)
                {
                    Thread.Sleep(100);
                }

                viewModel.RecordStop();
                viewModel.ClearDataBinding();

                var chosen = viewModel.RecordValues.Where(x => x.IsChecked).Select(x => x.RegKey).ToList();
                Assert.DoesNotContain(RegKey.REG_GASVELOCITY, chosen);
                Assert.Equal(new[] { 1, 2 }, viewModel.Measurements.Select(x => x.ID));
                Assert.All(viewModel.Measurements, row => Assert.Equal(chosen.OrderBy(x => x), row.Measurements.Keys.OrderBy(x => x)));
                Assert.Null(viewModel.Measurements[0].Duration);
                Assert.True(viewModel.Measurements[1].Duration >= TimeSpan.FromSeconds(1));
                Assert.Equal(125.4F, viewModel.Measurements[0].Measurements[RegKey.REG_FLOWRATE_ACTUAL].Result);
                Assert.Equal(125.4F, viewModel.Measurements[1].Measurements[RegKey.REG_FLOWRATE_ACTUAL].Result);
                Assert.False(new FieldVerificationViewModel().RecordValues[RegKey.REG_GASVELOCITY].IsChecked);
            }
            finally
            {
                ApplicationSettingsService.CurrentApplicationSettings.Settings.Remove(ApplicationSettings.Section.FieldVerification);
                UserSession.ConnectedMeter = null;
                meter.Dispose();
            }
        }
    }
}
