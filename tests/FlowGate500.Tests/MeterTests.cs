using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.MeterAccess;
using Norvatec.FlowGate500.Domain.MeterAccess.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Xunit;

namespace FlowGate500.Tests
{
    /// <summary>
    /// The meter as the program builds it (MeterFactory), on a virtual cable to the meter stand-in.
    /// </summary>
    [Collection("AppSettings")]
    public class MeterTests
    {
        [Fact]
        public void Connect_LogsInWithTheRightPassword_AndRefusesAWrongOne()
        {
            using var standIn = new MeterStandIn();
            using (IMeter refused = standIn.CreateMeter(Users.Maintenance, "1234"))
            {
                // Connect returns a flag set, so the test asks only for the password flag and lets
                // other flags come with it.
                Assert.True(refused.Connect().HasFlag(MeterConnectionResult.ChangePasswordError));
                Assert.False(refused.IsConnected);
            }

            using IMeter meter = standIn.CreateMeter(Users.Maintenance, "2222");
            Assert.Equal(MeterConnectionResult.None, meter.Connect());
            Assert.True(meter.IsConnected);
            Assert.Equal(MeterMode.Normal, meter.Mode);
        }

        [Fact]
        public void ConnectedMeter_ReadsContinuously_WritesValues_ExecutesCommands_AndReadsArchives()
        {
            using var standIn = new MeterStandIn();
            using IMeter meter = standIn.ConnectMeter(Users.AnyOwner, "4444");

            // Continuous reading delivers the flow rate into the values.
            var delivered = new ManualResetEventSlim();
            // The event is raised for any property of any value, so the handler filters on key and
            // property name. The reset event carries the signal to the waiting test thread.
            meter.Values.ItemPropertyChanged += (sender, e) =>
            {
                if (((IValueInfoSet)sender).Key == RegKey.REG_FLOWRATE_ACTUAL && e.PropertyName == "Value")
                    delivered.Set();
            };
            // The handler is attached before continuous reading starts, so the first delivery
            // cannot be missed.
            meter.SetupReadAlwaysValues(new List<string> { RegKey.REG_FLOWRATE_ACTUAL });
            Assert.True(delivered.Wait(TimeSpan.FromSeconds(10)));
            Assert.NotNull(meter.Values[RegKey.REG_FLOWRATE_ACTUAL].Value);

            // A parameter written through the meter reads back changed and is logged.
            Assert.True(meter.WriteValues(new List<object[]> { new object[] { RegKey.REG_DEVICE_TAG, "Station 7" } }));
            Assert.Equal("Station 7", meter.GetActualValueFromDevice(RegKey.REG_DEVICE_TAG));
            ArchiveInfo info = meter.GetMeterArchiveInfo(ArchiveType.ParameterLogbook);
            Assert.True(info.EntryCount >= 1);
            Archive archive = meter.GetMeterTranslatedArchive(ArchiveType.ParameterLogbook);
            // The translated archive must hold one row for each entry that the archive info
            // counts.
            Assert.Equal(info.EntryCount, archive.EntriesTable.Rows.Count);

            // Mode change to configuration and back.
            meter.ChangeModeTo(MeterMode.Configuration);
            Assert.Equal(MeterMode.Configuration, meter.Mode);
            // SetConfigMode(false) is the way back to normal mode and reports success as true.
            Assert.True(meter.SetConfigMode(false));
            Assert.Equal(MeterMode.Normal, meter.Mode);

            // A device command takes effect: the counter reset zeroes the counters.
            Assert.NotEqual(0.0, Convert.ToDouble(meter.GetActualValueFromDevice(RegKey.REG_COUNTER_VM)));
            // A ReturnedError of 0 is the command's success.
            Assert.Equal(0, meter.ExecuteMeterCommand(DeviceCommand.CounterResetAll).ReturnedError);
            Assert.Equal(0.0, Convert.ToDouble(meter.GetActualValueFromDevice(RegKey.REG_COUNTER_VM)));
        }

        /// <summary>
        /// The flow calibration writes its coefficients in configuration mode (what it requests) or
        /// in calibration mode, and the calibration group may write them; in normal mode not.
        /// </summary>
        [Fact]
        public void CalibrationGroup_WritesTheCoefficients_InConfigurationAndCalibrationModeOnly()
        {
            using var standIn = new MeterStandIn();
            using IMeter meter = standIn.ConnectMeter(Users.Calibration, "6666");
            // The one value object is kept across the mode changes, so IsWritable is seen to
            // follow the mode without the values being created again.
            IValueInfoSet coefficient = meter.Values[RegKey.REG_CC_USER_0];
            Assert.False(coefficient.IsWritable);

            foreach (MeterMode mode in new[] { MeterMode.Configuration, MeterMode.Calibration })
            {
                meter.ChangeModeTo(mode);
                Assert.Equal(mode, meter.Mode);
                Assert.True(coefficient.IsWritable);
                // Each mode writes a different number, so the second read-back cannot pass on the
                // first write.
                float value = mode == MeterMode.Configuration ? 0.5F : 0.25F;
                Assert.True(meter.WriteValues(new List<object[]> { new object[] { RegKey.REG_CC_USER_0, value } }));
                Assert.Equal(value, meter.GetActualValueFromDevice(RegKey.REG_CC_USER_0));
            }

            meter.ChangeModeTo(MeterMode.Normal);
            Assert.False(coefficient.IsWritable);
        }

        /// <summary>
        /// Every meter shares the driver the repository holds: a stale meter's dispose (the login
        /// dialog drops an abandoned connect attempt) leaves the newer one reading and notifying;
        /// when that meter's link is lost, its status turns to not connected.
        /// </summary>
        [Fact]
        public void DisposingOneMeter_LeavesAnotherWorking_UntilItsLinkIsLost()
        {
            using var first = new MeterStandIn();
            using var second = new MeterStandIn();
            // This meter is connected and then left unused, like an abandoned connect attempt.
            IMeter stale = first.CreateMeter(Users.AnyOwner, "4444");
            Assert.Equal(MeterConnectionResult.None, stale.Connect());
            using IMeter meter = second.CreateMeter(Users.AnyOwner, "4444");
            // A short timeout makes the lost link reach the error limit soon; the settings
            // collection outlives the test, so the timeout is set back.
            AppSettingsService.AppSettings[Names.NormalTimeoutInMS].Value = 500;
            // The finally block sets the timeout back even when Connect fails, so later tests see
            // 2000 ms.
            try
            {
                Assert.Equal(MeterConnectionResult.None, meter.Connect());
            }
            finally
            {
                AppSettingsService.AppSettings[Names.NormalTimeoutInMS].Value = 2000;
            }

            meter.CreateAllValues(true);
            meter.SetupReadAlwaysValues(new List<string> { RegKey.REG_FLOWRATE_ACTUAL });

            // The stale meter is disposed only after the newer one is reading, which is the case
            // under test.
            stale.Dispose();

            var delivered = new ManualResetEventSlim();
            meter.Values.ItemPropertyChanged += (sender, e) =>
            {
                if (((IValueInfoSet)sender).Key == RegKey.REG_FLOWRATE_ACTUAL && Equals(((IValueInfoSet)sender).Value, 99.5F))
                    delivered.Set();
            };
            second.Input("REG_FLOWRATE_ACTUAL 99.5");
            Assert.True(delivered.Wait(TimeSpan.FromSeconds(10)));

            var lost = new ManualResetEventSlim();
            var changed = new List<string>();
            meter.ConnectionError += (sender, e) => lost.Set();
            meter.Status.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            second.StopMeter();
            // The link has to fail repeatedly, at 500 ms each, before the error limit is reached;
            // 30 seconds leaves room for that.
            Assert.True(lost.Wait(TimeSpan.FromSeconds(30)));
            Assert.False(meter.IsConnected);
            // The status must have announced IsConnected, not merely hold false.
            Assert.Contains("IsConnected", changed);
        }
        /// <summary>
        /// A close asked for while the worker is still connecting (the login dialog cancelled) is
        /// carried out once the connect step returns; the step's own next action does not replace
        /// it.
        /// </summary>
        [Fact]
        public async Task CloseAskedForWhileConnecting_IsCarriedOut()
        {
            // The worker takes the user language from the settings, as at the program's start.
            AppSettingsService.Init();
            // The gated adapter holds the worker inside its connect step until the test releases
            // it.
            var adapter = new GatedAdapter();
            var processor = new RevolvingActionProcessor(adapter);
            // Both Action settings run on pool tasks and are awaited with a timeout, so a setter
            // that never returns fails the test instead of hanging it.
            var connecting = Task.Run(() => processor.Action = MeterAction.Connect);
            // The close request must arrive while ConnectAction is blocked.
            Assert.True(adapter.Connecting.Wait(TimeSpan.FromSeconds(5)));
            var closing = Task.Run(() => processor.Action = MeterAction.CloseConnection);
            // The test goes on only once the processor shows the close as its action, so the
            // request is recorded before the connect step returns.
            Assert.True(SpinWait.SpinUntil(() => processor.Action == MeterAction.CloseConnection, 5000));
            // Releasing the step makes ConnectAction return SynchronizeRegisters, which must not
            // replace the pending close.
            adapter.ConnectDone.Set();
            await Task.WhenAll(connecting, closing).WaitAsync(TimeSpan.FromSeconds(5));
            // Exactly one close and no synchronization show that the close won over the step's own
            // next action.
            Assert.Equal(1, adapter.Closes);
            Assert.Equal(0, adapter.Synchronizations);
            processor.Dispose();
        }

        /// <summary>
        /// Each step returns the action to run next. The counters are raised with Interlocked
        /// because the worker thread writes them while the test thread reads them.
        /// </summary>
        private class GatedAdapter : IActionProcessorAdapter
        {
            public readonly ManualResetEventSlim Connecting = new ManualResetEventSlim();
            public readonly ManualResetEventSlim ConnectDone = new ManualResetEventSlim();
            public int Closes;
            public int Synchronizations;

            public MeterAction ConnectAction()
            {
                Connecting.Set();
                ConnectDone.Wait();
                return MeterAction.SynchronizeRegisters;
            }

            public MeterAction SynchronizeRegisterAction()
            {
                Interlocked.Increment(ref Synchronizations);
                return MeterAction.PrepareContinuousRead;
            }

            public MeterAction CloseConnectionAction()
            {
                Interlocked.Increment(ref Closes);
                return MeterAction.Idle;
            }

            public MeterAction PrepareReadAction() => MeterAction.ContinuouslyRead;

            public MeterAction ContinuousReadAction()
            {
                // The short sleep stops the continuous reading loop from spinning a core until the
                // processor is disposed.
                Thread.Sleep(1);
                return MeterAction.ContinuouslyRead;
            }

            public MeterAction DownloadParametersAction() => MeterAction.PrepareContinuousRead;

            public MeterAction ExecuteAction() => MeterAction.ContinuouslyRead;
        }

        [Fact]
        public void ValueInfoSet_ValidatesRangeAndFormat()
        {
            // A ushort between 10 and 100; the "Value" indexer returns an error key, or null when
            // the text is valid.
            var value = new ValueInfoSet(new MeterStatus()) { Type = typeof(ushort), Min = 10, Max = 100 };
            value.Value = "101";
            Assert.Equal("VALIDATION_ERROR_VALUE_TOO_HIGH", value["Value"]);
            value.Value = "9";
            Assert.Equal("VALIDATION_ERROR_VALUE_TOO_SMALL", value["Value"]);
            // "-1" is reported as a format error, not as too small, because it does not parse as a
            // ushort at all.
            value.Value = "-1";
            Assert.Equal("VALIDATION_ERROR_INVALID_FORMAT", value["Value"]);
            value.Value = "50";
            Assert.Null(value["Value"]);
        }

        [Fact]
        public void ValueInfoSet_IsWritable_FollowsAuthorisationModeAndLock()
        {
            var status = new MeterStatus();
            // Writing needs all three at once: authorisation, configuration mode and an open lock.
            var value = new ValueInfoSet(status) { IsWriteAuthorized = true, IsWriteConfigModeRequired = true, IsWriteOpenLockRequired = true };
            var changed = new List<string>();
            value.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Trace: with no mode set the value is not writable; configuration mode makes it
            // writable; a lock takes that away until the lock requirement is dropped; dropping
            // authorisation takes it away again.
            Assert.False(value.IsWritable);
            status.Mode = MeterMode.Configuration;
            Assert.True(value.IsWritable);
            Assert.Contains("IsWritable", changed);
            Assert.Contains("IsReadOnly", changed);
            status.IsLocked = true;
            Assert.False(value.IsWritable);
            value.IsWriteOpenLockRequired = false;
            Assert.True(value.IsWritable);
            value.IsWriteAuthorized = false;
            Assert.False(value.IsWritable);

            // A disposed value no longer follows the meter status and lets go of its fifo data.
            value.FifoData = new Norvatec.FlowGate500.Infrastructure.GlobalTypes.FifoData(10);
            // After Dispose, a mode change must raise nothing, because the value no longer listens
            // to the status.
            value.Dispose();
            changed.Clear();
            status.Mode = MeterMode.Normal;
            Assert.Empty(changed);
            Assert.Null(value.FifoData);
        }

        [Fact]
        public void MeterStatus_NotifiesOnlyChanges_ExceptIsConnectedAndIsLocked()
        {
            var status = new MeterStatus();
            var changed = new List<string>();
            ((INotifyPropertyChanged)status).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            status.Mode = MeterMode.Normal;
            status.IsConnected = true;
            status.IsConnected = true;
            status.IsLocked = false;
            // IsConnected appears twice and IsLocked once even though those sets change nothing,
            // so these two are announced on every set; no "Mode" entry appears.
            Assert.Equal(new[] { "ConnectionState", "IsConnected", "IsConnected", "IsLocked" }, changed);
            Assert.Equal(MeterConnectionState.CONNECTED, status.ConnectionState);
        }
    }
}
