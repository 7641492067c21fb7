/*
 * Shows a meter's current and summary status registers as status values and lists of triggered
 * events, and lets the user reset the summary status. The constructor takes the meter from a data
 * provider fed with the continuous key list, subscribes to changes of both status registers, and
 * builds the first snapshot from the cached values. After that, each change of either register's
 * Value rebuilds that register's status and event list. The remaining public methods pass register
 * reads, cache lookups and archive or signal queries straight through to the meter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.Frontend.UserGuidance;
using Norvatec.FlowGate500.Domain.Math;
using Norvatec.FlowGate500.Driver.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.Diagnosis.ViewModels
{
    /// <summary>
    /// A read-only view model: it exposes no writable values and has nothing to commit, so its
    /// contributions to the container's change tracking are fixed answers.
    /// </summary>
    public class DiagnosisViewModel : ViewModelContainerBase
    {
        private readonly DataProvider dataProvider;

        private CurrentStatusContract currentStatus;

        private ObservableCollection<StatusEvent> currentStatusEvents;

        private ValueInfo lastEventSummaryReset;

        private SummaryStatusContract summaryStatus;

        private ObservableCollection<StatusEvent> summaryStatusEvents;

        public DiagnosisViewModel()
        {
            // The static key lists are initialized before this constructor runs. The read-once
            // list is empty, so every register the provider handles comes from the continuous
            // list.
            dataProvider = new DataProvider(ReadOnceKeys, ReadContinuousKeys);

            Meter = dataProvider.GetMeter();
            // Handlers are attached before FillDataObjects. This way a change that arrives after
            // the snapshot is still caught.
            Meter.Values[RegKey.REG_SYS_STATUS_DETAIL].PropertyChanged += OnCurrentStatusChanged;
            Meter.Values[RegKey.REG_SYS_STATUS_DETAIL_SUM].PropertyChanged += OnSummaryStatusChanged;
            // Meter-level driver events are re-raised to this view model's own subscribers through
            // MeterChanged.
            Meter.OnChanged += OnMeterChanged;

            // Builds the initial state from whatever the meter already holds, before any change
            // event has fired.
            FillDataObjects();

            // The command is created after the summary status has been filled, which its
            // can-execute check reads.
            ResetSummaryStatusCommand = new RelayCommand(ExecuteResetSummaryStatus, CanResetSummaryStatus);
        }

        public event EventHandler<OnDriverEventArgs> MeterChanged;

        public override bool ContainsUnwrittenChanges
        {
            get { return false; }
        }

        public override bool ContainsWritableValues
        {
            get { return false; }
        }

        public CurrentStatusContract CurrentStatus
        {
            get
            {
                return currentStatus;
            }

            set
            {
                // Equals on these contract values skips redundant change notifications. The event
                // collections, in contrast, are replaced by new instances on every refresh, so
                // their setters always notify.
                if (Equals(value, currentStatus))
                {
                    return;
                }

                currentStatus = value;
                OnPropertyChanged("CurrentStatus");
            }
        }

        public ObservableCollection<StatusEvent> CurrentStatusEvents
        {
            get
            {
                return currentStatusEvents;
            }

            set
            {
                if (Equals(value, currentStatusEvents))
                {
                    return;
                }

                currentStatusEvents = value;
                OnPropertyChanged("CurrentStatusEvents");
            }
        }

        public ICommand GenerateDiagnosticSession { get; set; }

        public ValueInfo LastEventSummaryReset
        {
            get
            {
                return lastEventSummaryReset;
            }

            set
            {
                if (value.Equals(lastEventSummaryReset))
                {
                    return;
                }

                lastEventSummaryReset = value;
                OnPropertyChanged("LastEventSummaryReset");
            }
        }

        /// <summary>
        /// Exposes the meter's keyed values directly, so bindings can reach any register without a
        /// dedicated property.
        /// </summary>
        public ObservableKeyedValueCollection MeterValues
        {
            get { return Meter.Values; }
        }

        public ICommand ResetSummaryStatusCommand { get; set; }

        public SummaryStatusContract SummaryStatus
        {
            get
            {
                return summaryStatus;
            }

            set
            {
                if (Equals(value, summaryStatus))
                {
                    return;
                }

                summaryStatus = value;
                OnPropertyChanged("SummaryStatus");
            }
        }

        public ObservableCollection<StatusEvent> SummaryStatusEvents
        {
            get
            {
                return summaryStatusEvents;
            }

            set
            {
                if (Equals(value, summaryStatusEvents))
                {
                    return;
                }

                summaryStatusEvents = value;
                OnPropertyChanged("SummaryStatusEvents");
            }
        }

        protected IMeter Meter { get; set; }

        public void ClearReadTemporarilyValues(string userStory)
        {
            Meter.ClearReadTemporarilyValues(userStory);
        }

        public override void CommitChanges()
        {
        }

        public override void StartDataBinding(string userStoryName)
        {
            // The base binding starts first, then the provider begins polling for the same user
            // story.
            base.StartDataBinding(userStoryName);
            dataProvider.StartDataBinding(userStoryName);
        }

        public ExecutionStatus DownloadRegisters(IList <string> registerInfoSetSelection)
        {
            // Fills the meter's cache from the device. The Get* methods below read that cache
            // rather than the device.
            return Meter.ReadRegistersFromDeviceToCache(registerInfoSetSelection);
        }

        public ExecutionStatus DownloadRegisters(RegisterGroup registerGroup)
        {
            return Meter.ReadRegistersFromDeviceToCache(registerGroup);
        }

        public void EndInitReadTemporarilyValues(string userStory)
        {
            Meter.EndInitReadTemporarilyValues(userStory);
        }

        public DateTime GetCacheMeterDateTime()
        {
            return Meter.GetCacheMeterDateTime();
        }

        public RegisterInfoSet GetCacheValue(string regIdent)
        {
            return Meter.GetCacheValue(regIdent);
        }

        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(RegisterGroup registerGroup)
        {
            return Meter.GetCachedRegisterInfoSetCollection(registerGroup);
        }

        public IList<RegisterInfoSet> GetCachedRegisterInfoSetCollection(
            IList<string> regInfoSetCollection)
        {
            return Meter.GetCachedRegisterInfoSetCollection(regInfoSetCollection);
        }

        public ActionStatus GetMeterActionStatus()
        {
            return Meter.GetMeterActionStatus();
        }

        public Archive GetMeterTranslatedArchive(ArchiveType archiveType)
        {
            return Meter.GetMeterTranslatedArchive(archiveType);
        }

        public PathSignal GetSignalData(int pathNumber, bool baDirection)
        {
            return Meter.GetSignalData(pathNumber, baDirection);
        }

        [Obsolete("SetupReadTemporarilyValues is deprecated. Use DataProvider instead")]
        public void SetupReadTemporarilyValues(string userStory, IList<string> registerIdCollection)
        {
            // Setup is bracketed between the meter's start and end of initialization for the same
            // user story.
            Meter.StartInitReadTemporarilyValues(userStory);
            Meter.SetupReadTemporarilyValues(userStory, registerIdCollection);
            Meter.EndInitReadTemporarilyValues(userStory);
        }

        protected virtual void InvokeMeterChanged(OnDriverEventArgs e)
        {
            // Copying the delegate to a local guards against a subscriber detaching between the
            // null check and the call.
            EventHandler<OnDriverEventArgs> handler = MeterChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private bool CanResetSummaryStatus(object obj)
        {
            // Enabled only once a summary status exists, the meter and its values are present, and
            // the device reports the reset command register as writable. The && chain stops at the
            // first failing condition.
            return summaryStatus.IsFilled() && Meter != null && Meter.Values != null
                   && Meter.Values[RegKey.CMD_RESET_SUMMARY_STATUS].IsWritable;
        }

        private void ExecuteResetSummaryStatus(object obj)
        {
            // After the reset, both the reset timestamp and the timezone are read fresh from the
            // device rather than from the cache, so the time shown is the one the reset just
            // produced.
            Meter.ResetSummaryStatus();
            object timestamp = Meter.GetActualValueFromDevice(RegKey.REG_SYS_STATUS_DETAIL_RESET);
            int timezoneHourOffset = Convert.ToInt16(Meter.GetActualValueFromDevice(RegKey.REG_RTC_TIMEZONE));
            // The meter hands the reset register over as the DateTime of its Unix seconds; the
            // timezone offset in whole hours is added. For example, a timestamp of 86400 and an
            // offset of 2 give 1970-01-02 02:00. The DateTime has unspecified kind, so it is the
            // meter's local wall time and is not converted again.
            DateTime resetDate = Convert.ToDateTime(timestamp).AddHours(timezoneHourOffset);
            // This assigns into the existing ValueInfo instead of going through the property
            // setter, so the explicit notification on the next line is what makes bindings
            // refresh.
            LastEventSummaryReset.Value = resetDate;
            OnPropertyChanged("LastEventSummaryReset");
        }

        private void FillDataObjects()
        {
            var currentStatusValue = Meter.Values[RegKey.REG_SYS_STATUS_DETAIL].Value;
            // The raw register value feeds both the status contract and the event list, so the two
            // always describe the same reading.
            CurrentStatus = StatusBitRegisterHelper.GetCurrentStatus(currentStatusValue);
            this.CurrentStatusEvents =
               new ObservableCollection<StatusEvent>(GetStatusEvents(currentStatusValue));

            var summaryStatusValue = Meter.Values[RegKey.REG_SYS_STATUS_DETAIL_SUM].Value;
            this.SummaryStatus = StatusBitRegisterHelper.GetSummaryStatus(summaryStatusValue);
            this.SummaryStatusEvents =
                new ObservableCollection<StatusEvent>(GetStatusEvents(summaryStatusValue));

            // The reset time comes through the data provider as a ValueInfo object, not as a plain
            // value.
            LastEventSummaryReset = dataProvider.GetMeterValue(
                RegKey.REG_SYS_STATUS_DETAIL_RESET,
                false,
                false,
                default(TimeSpan));
        }

        private List<StatusEvent> GetStatusEvents(object statusRegisterValue)
        {
            // Keeps the recommendations whose bit is set in the register value, ordered by event
            // type. For example, a value with bits 0 and 3 set selects the entries with
            // BitPosition 0 and 3. The same recommendation list is used for both the current and
            // the summary register.
            IList<StatusEvent> triggeredEvents = RecommendationsService.CurrentStatusRecommendations
               .Where(recommendation => statusRegisterValue.IsBitSet(recommendation.BitPosition))
               .OrderBy(recommendation => recommendation.EventType)
               .ToList();

            var resultStatusEvents = new List<StatusEvent>();
            foreach (var triggeredEvent in triggeredEvents)
            {
                // An event with details is expanded. It is replaced by the details whose bits are
                // set in a second register, and the event itself is not listed. An event with no
                // details, or whose first detail is null, is added as is.
                if (triggeredEvent.Details != null && triggeredEvent.Details.Count > 0 && triggeredEvent.Details[0] != null)
                {
                    // The key of the first detail alone decides which register every detail is
                    // tested against.
                    var level2Register = Meter.Values[triggeredEvent.Details[0].RegKey];
                    // For example, if that register holds 4 (binary 100), only the detail with
                    // BitPosition 2 is kept. If no detail bit is set, the event contributes
                    // nothing. Each expansion is sorted on its own, so the full list is ordered by
                    // top-level event first and is not globally sorted by type.
                    IList<StatusEvent> triggeredLevel2Events = triggeredEvent.Details.Where(recommendation => level2Register.Value.IsBitSet(recommendation.BitPosition))
                   .OrderBy(recommendation => recommendation.EventType)
                   .ToList();

                    resultStatusEvents.AddRange(triggeredLevel2Events);
                }
                else
                {
                    resultStatusEvents.Add(triggeredEvent);
                }
            }
            return resultStatusEvents;
        }

        private void OnCurrentStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            var valueInfoSet = sender as IValueInfoSet;
            // Only changes to the register's Value matter here. Notifications for its other
            // properties are ignored.
            if (e.PropertyName != "Value")
            {
                return;
            }

            if (valueInfoSet == null)
            {
                return;
            }

            object statusValue = valueInfoSet.Value;

            // The status and the whole event collection are rebuilt from the new value rather than
            // patched.
            CurrentStatus = StatusBitRegisterHelper.GetCurrentStatus(statusValue);
            this.CurrentStatusEvents =
               new ObservableCollection<StatusEvent>(GetStatusEvents(statusValue));
        }

        private void OnMeterChanged(object sender, OnDriverEventArgs e)
        {
            InvokeMeterChanged(e);
        }

        private void OnSummaryStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            var valueInfoSet = sender as IValueInfoSet;
            if (e.PropertyName != "Value")
            {
                return;
            }

            if (valueInfoSet == null)
            {
                return;
            }

            object statusValue = valueInfoSet.Value;

            // The same rebuild as for the current status, applied to the summary register.
            SummaryStatus = StatusBitRegisterHelper.GetSummaryStatus(statusValue);
            this.SummaryStatusEvents =
                new ObservableCollection<StatusEvent>(GetStatusEvents(statusValue));
        }
        /// <summary>
        /// These registers are polled continuously through the data provider. The current and
        /// summary status registers are among them, so the two tables follow the device, and so is
        /// the reset timestamp, so the displayed reset time can follow it too.
        /// </summary>
        private static readonly IEnumerable<string> ReadContinuousKeys = new List<string>
        {
            RegKey.REG_SYS_STATUS_DETAIL,
            RegKey.REG_SYS_STATUS_DETAIL_SUM,
            RegKey.REG_SYS_STATUS_FLOW,
            RegKey.REG_SYS_STATUS_CHECKSUM,
            RegKey.REG_PRESSURE_STATUS,
            RegKey.REG_TEMPERATURE_STATUS,
            RegKey.REG_EVC_STATUS,
            RegKey.REG_SYS_STATUS_DETAIL_RESET
        };

        /// <summary>
        /// This list is empty, so the provider reads no register just once for this view.
        /// </summary>
        private static readonly IEnumerable<string> ReadOnceKeys = new List<string>();
    }
}
