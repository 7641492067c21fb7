using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Xunit;

namespace FlowGate500.Tests
{
    /// <summary>
    /// What the archive, logbook and diagnosis stories rely on, through the meter on the stand-in.
    /// Their view models are WPF controls (ViewModelContainerBase), so they cannot run here.
    /// </summary>
    [Collection("AppSettings")]
    public class ArchiveDiagnosisTests
    {
        /// <summary>
        /// The views clear log n with LognClear and show it as the ArchiveType of number n
        /// (1 event, 2 parameter logbook, ...).
        /// </summary>
        [Fact]
        public void LogClear_EmptiesOnlyTheArchiveOfItsNumber()
        {
            using var standIn = new MeterStandIn();
            using IMeter meter = standIn.ConnectMeter(Users.AnyOwner, "4444");
            meter.ChangeModeTo(MeterMode.Configuration);
            Assert.True(meter.WriteValues(new List<object[]> { new object[] { RegKey.REG_DEVICE_TAG, "Station 9" } }));
            Assert.True(meter.GetMeterArchiveInfo(ArchiveType.EventLogbook).EntryCount > 0);

            Assert.Equal(0, meter.ExecuteMeterCommand(DeviceCommand.Log1Clear).ReturnedError);

            Assert.Equal(0, meter.GetMeterArchiveInfo(ArchiveType.EventLogbook).EntryCount);
            Assert.Empty(meter.GetMeterTranslatedArchive(ArchiveType.EventLogbook).EntriesTable.Rows);
            Assert.True(meter.GetMeterArchiveInfo(ArchiveType.ParameterLogbook).EntryCount > 0);
        }

        /// <summary>
        /// The diagnosis reads the reset time back after resetting the summary status and adds the
        /// time zone to it as a date.
        /// </summary>
        [Fact]
        public void SummaryStatusReset_ReadsItsTimeBackAsADate()
        {
            using var standIn = new MeterStandIn();
            using IMeter meter = standIn.ConnectMeter(Users.AnyOwner, "4444");

            meter.ResetSummaryStatus();

            DateTime reset = Assert.IsType<DateTime>(meter.GetActualValueFromDevice(RegKey.REG_SYS_STATUS_DETAIL_RESET));
            Assert.InRange(reset, DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow.AddMinutes(2));
        }

        /// <summary>
        /// The meter's clock set (as the system settings do) a few seconds before the end of a
        /// measurement period: the period's archive entry is there, stamped with its end, and holds
        /// Vm as the meter shows it, at the counter's resolution.
        /// </summary>
        [Fact]
        public void ClockPastAPeriodEnd_WritesAMeasurementPeriodEntry()
        {
            using var standIn = new MeterStandIn();
            using IMeter meter = standIn.ConnectMeter(Users.AnyOwner, "4444");
            var end = new DateTime(2026, 3, 10, 10, 0, 0);

            meter.Values[RegKey.REG_RTC_TIMESTAMP].Value = (uint)(end.AddSeconds(-2) - DateTime.UnixEpoch).TotalSeconds;
            Assert.True(meter.WriteValues(new List<string> { RegKey.REG_RTC_TIMESTAMP }));
            Thread.Sleep(3000);

            Archive archive = meter.GetMeterTranslatedArchive(ArchiveType.MeasurementPeriodArchive);
            DataRow entry = Assert.Single(archive.EntriesTable.Rows.Cast<DataRow>(), row => end.Equals(row[ArchiveColumnKeys.DateTime]));
            Assert.Equal(Convert.ToDouble(meter.GetActualValueFromDevice(RegKey.REG_COUNTER_VM)), Convert.ToDouble(entry[ArchiveColumnKeys.Vm]));
        }
    }
}
