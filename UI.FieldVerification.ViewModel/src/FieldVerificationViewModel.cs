/*
 * Builds the list of recordable meter quantities from the session's meter type and the stored
 * check marks, and turns readings of the checked ones into numbered rows in Measurements. A single
 * reading attaches one value per quantity and adds its row at once. A continuous recording
 * snapshots the checked quantities, attaches a first record immediately, then attaches one more
 * per second from a timer thread into CurrentMeasurement, and adds that row when stopped.
 * ClearDataBinding releases temporary reads under the name StartDataBinding stored, so
 * StartDataBinding must come first. Check marks are written back to the settings as they change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.FieldVerification.ViewModel
{
    /// <summary>
    /// Records the chosen quantities of the meter, one reading at a time or continuously (the mean
    /// over the recording time), as rows of the field verification. Which quantities are chosen is
    /// kept in the FieldVerification section of the application settings.
    /// </summary>
    public class FieldVerificationViewModel : IViewModel
    {
        /// <summary>
        /// Prefix of the per-quantity setting names; the constructor reads, and
        /// StoreRecordValuesCheckedStatus writes, the name formed by appending the register key.
        /// </summary>
        private const string RecordValueSetting = "RecordValue";

        /// <summary>
        /// Offered for every meter; this order is the order of RecordValues.
        /// </summary>
        private static readonly string[] Quantities =
        {
            RegKey.REG_FLOWRATE_ACTUAL,
            RegKey.REG_GASVELOCITY,
            RegKey.REG_SPEEDOFSOUND,
            RegKey.REG_PRESSURE_AKT,
            RegKey.REG_TEMPERATURE_AKT
        };

        /// <summary>
        /// Appended after the base quantities only for an EVC meter, giving eight in all.
        /// </summary>
        private static readonly string[] QuantitiesEVC =
        {
            RegKey.REG_EVC_FLOWRATE_BASE,
            RegKey.REG_EVC_CONVERSION_FACTOR,
            RegKey.REG_EVC_COMPRESSIBILITY
        };

        private readonly DataProvider dataProvider;
        /// <summary>
        /// Null after RecordStop clears it; always read through CurrentMeasurement, which recreates
        /// an empty one.
        /// </summary>
        private MeasurementCollection currentMeasurement;
        /// <summary>
        /// Snapshot taken in RecordStart, so every timer tick records the same quantities even if
        /// check marks change meanwhile.
        /// </summary>
        private IList<RecordValue> recordingValues;
        private Timer recordTimer;
        /// <summary>
        /// Kept from StartDataBinding for ClearDataBinding.
        /// </summary>
        private string userStoryName;

        public FieldVerificationViewModel()
        {
            // IsEVC is read once here, so the offered quantities stay fixed for this instance's
            // lifetime.
            IList<string> recordKeys = IsEVC ? Quantities.Concat(QuantitiesEVC).ToList() : Quantities.ToList();
            dataProvider = new DataProvider(new List<string> { RegKey.REG_PRESSURE_OFFSET, RegKey.REG_DEVICE_SERIAL }, recordKeys);

            PressureOffset = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_OFFSET);
            SerialNumber = dataProvider.GetMeterValue(RegKey.REG_DEVICE_SERIAL);

            // A quantity never chosen or unchosen before is recorded.
            RecordValues = new RecordValueCollection();
            foreach (string key in recordKeys)
            {
                SectionSetting setting = ApplicationSettingsService.CurrentApplicationSettings.GetSetting(ApplicationSettings.Section.FieldVerification, RecordValueSetting + key);
                // RecordValues is keyed by RegKey, so a key occurring twice in recordKeys would
                // make this Add throw.
                RecordValues.Add(new RecordValue
                                     {
                                         RegKey = key,
                                         ValueInfoData = dataProvider.GetMeterValue(key, true),
                                         IsChecked = setting == null || Convert.ToBoolean(setting.SettingsValue)
                                     });
            }

            Measurements = new ObservableCollection<MeasurementCollection>();
        }

        /// <summary>
        /// Raised after each timed record, on the timer's thread pool thread rather than the UI
        /// thread.
        /// </summary>
        public event EventHandler MeasurementUpdated;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ContainsUnwrittenChanges
        {
            // Always false: nothing here is edited for writing to the meter, which also leaves
            // CommitChanges empty.
            get { return false; }
        }

        public bool ContainsWritableValues
        {
            get { return false; }
        }

        /// <summary>
        /// The measurement of the running continuous recording; a new, empty one otherwise.
        /// </summary>
        public MeasurementCollection CurrentMeasurement
        {
            get
            {
                if (currentMeasurement == null)
                {
                    currentMeasurement = new MeasurementCollection();
                }

                return currentMeasurement;
            }
            // Raises both notifications because CurrentMeasurementLine wraps this value.
            private set
            {
                currentMeasurement = value;
                OnPropertyChanged("CurrentMeasurement");
                OnPropertyChanged("CurrentMeasurementLine");
            }
        }

        /// <summary>
        /// The current measurement as the one row of the current measurement line.
        /// </summary>
        public IEnumerable<MeasurementCollection> CurrentMeasurementLine
        {
            // A new one-element array on each read, so a view rebinding after the change event
            // sees the replaced measurement.
            get { return new[] { CurrentMeasurement }; }
        }

        public bool IsEVC
        {
            get { return UserSession.IsEvcMeter; }
        }

        public ObservableCollection<MeasurementCollection> Measurements { get; private set; }

        public ValueInfo PressureOffset { get; private set; }

        public RecordValueCollection RecordValues { get; private set; }

        public bool RequiresRestart
        {
            get { return false; }
        }

        public ValueInfo SerialNumber { get; private set; }

        public void ClearAllMeasurements()
        {
            Measurements.Clear();
        }

        public void ClearDataBinding()
        {
            // Does nothing if the provider has no meter; userStoryName is still null if
            // StartDataBinding never ran.
            if (dataProvider.GetMeter() != null)
            {
                dataProvider.GetMeter().ClearReadTemporarilyValues(userStoryName);
            }
        }

        public void CommitChanges()
        {
        }

        public void Dispose()
        {
            // Only a timer from an unstopped recording is left here; RecordStop nulls its own.
            if (recordTimer != null)
            {
                recordTimer.Dispose();
            }
        }

        public void RecordSingleValue()
        {
            var measurement = new MeasurementCollection();
            // Not continuous, so Duration stays null and each Measurement holds one record, making
            // its Result that reading.
            measurement.AttachRecords(RecordValues.Where(x => x.IsChecked), false);
            AddMeasurement(measurement);
        }

        /// <summary>
        /// Records the quantities chosen now, once a second, until RecordStop.
        /// </summary>
        public void RecordStart()
        {
            recordingValues = RecordValues.Where(x => x.IsChecked).ToList();
            CurrentMeasurement = new MeasurementCollection();
            // The first record is taken at once; ticks start after 1000 ms and repeat every 1000
            // ms, so after about three seconds each measurement holds four records.
            CurrentMeasurement.AttachRecords(recordingValues, true);
            recordTimer = new Timer(AttachNewRecordToCurrentMeasurement, null, 1000, 1000);
        }

        public void RecordStop()
        {
            // Waits for a record being attached, so the row is complete when it is added.
            using (var disposed = new ManualResetEvent(false))
            {
                recordTimer.Dispose(disposed);
                disposed.WaitOne();
            }

            recordTimer = null;
            // The row is added before the field is cleared; setting null also notifies the view,
            // whose next read of CurrentMeasurement gets a fresh empty one.
            AddMeasurement(CurrentMeasurement);
            CurrentMeasurement = null;
        }

        public void StartDataBinding(string userStoryName)
        {
            this.userStoryName = userStoryName;
            dataProvider.StartDataBinding(userStoryName);
        }

        public void StoreRecordValuesCheckedStatus(RecordValue recordValue, bool isChecked)
        {
            // Persisted under the same name the constructor reads, so the choice carries over to
            // the next instance.
            recordValue.IsChecked = isChecked;
            ApplicationSettingsService.CurrentApplicationSettings.SetSetting(ApplicationSettings.Section.FieldVerification,
                                                                             new SectionSetting(RecordValueSetting + recordValue.RegKey, isChecked));
        }

        private void AddMeasurement(MeasurementCollection measurement)
        {
            // IDs follow the current count: with two rows the next gets ID 3, and after
            // ClearAllMeasurements numbering starts at 1 again.
            measurement.ID = Measurements.Count + 1;
            Measurements.Add(measurement);
        }

        private void AttachNewRecordToCurrentMeasurement(object state)
        {
            // Runs on the timer thread; each Measurement locks its own sum and count, and the
            // collection's change notifications are raised on this thread too.
            CurrentMeasurement.AttachRecords(recordingValues, true);
            var handler = MeasurementUpdated;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so an unsubscribe between the test and the call cannot leave a
            // null delegate.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
