namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel for the ClearLogs-View
    /// </summary>
    public class ClearLogsViewModel : ViewModelBase
    {
        /// <summary>
        /// Value indicating whether to clear the metrology log.
        /// </summary>
        private bool clearMetrologyLog;

        /// <summary>
        /// DataProvider for all data of the view
        /// </summary>
        private readonly DataProvider dataProvider;

        /// <summary>
        /// The meter reference for some value access operations.
        /// </summary>
        private IMeter meter;

        /// <summary>
        /// All keys to be read continuously
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// All keys to be read once on device connection
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>();

        /// <summary>
        /// Value indicating whether to clear the event log.
        /// </summary>
        private bool clearEventsLog = true;

        /// <summary>
        /// Value indicating whether to clear the parameter log.
        /// </summary>
        private bool clearParameterLog = true;

        /// <summary>
        /// Value indicating whether to clear the daily archive.
        /// </summary>
        private bool clearDailyArchive = true;

        /// <summary>
        /// Value indicating whether to clear the measurement period archive.
        /// </summary>
        private bool clearMeasurmentPeriodArchive = true;

        /// <summary>
        /// Value indicating whether to clear the monthly archive.
        /// </summary>
        private bool clearMonthlyArchive = true;

        /// <summary>
        /// Store all value infos for writing back to unit.
        /// </summary>
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        /// <summary>
        /// Initializes a new instance of the ClearLogsViewModel class.
        /// </summary>
        public ClearLogsViewModel()
        {
            // The provider is created before the meter is taken from it; the empty key lists mean
            // this view polls no registers.
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);

            // The meter is cached once here, and CanClearLogs reads writability from this
            // reference.
            this.meter = this.dataProvider.GetMeter();

            // Observe CMD_LOG1_CLEAR value changes
            this.meter.Values[RegKey.CMD_LOG1_CLEAR].PropertyChanged += this.ClearLogsViewModel_PropertyChanged;
        }

        /// <summary>
        /// Gets a value indicating whether the device can schedule a clear log command.
        /// </summary>
        public bool CanClearLogs
        {
            get
            {
                // Each check guards the next: a null meter or value table yields false rather than
                // an exception.
                if (this.meter != null && this.meter.Values != null && this.meter.Values[RegKey.CMD_LOG1_CLEAR].IsWritable)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clear event log.
        /// </summary>
        public bool ClearEventsLog
        {
            get
            {
                return this.clearEventsLog;
            }

            set
            {
                this.clearEventsLog = value;
                this.OnPropertyChanged("ClearEventsLog");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clear metrology log.
        /// </summary>
        public bool ClearMetrologyLog
        {
            get
            {
                return this.clearMetrologyLog;
            }

            set
            {
                this.clearMetrologyLog = value;
                this.OnPropertyChanged("ClearMetrologyLog");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clear parameter log.
        /// </summary>
        public bool ClearParameterLog
        {
            get
            {
                return this.clearParameterLog;
            }

            set
            {
                this.clearParameterLog = value;
                this.OnPropertyChanged("ClearParameterLog");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clear daily archive.
        /// </summary>
        public bool ClearDailyArchive
        {
            get
            {
                return this.clearDailyArchive;
            }

            set
            {
                this.clearDailyArchive = value;
                this.OnPropertyChanged("ClearDailyArchive");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clear measurement period archive.
        /// </summary>
        public bool ClearMeasurmentPeriodArchive
        {
            get
            {
                return this.clearMeasurmentPeriodArchive;
            }

            set
            {
                this.clearMeasurmentPeriodArchive = value;
                this.OnPropertyChanged("ClearMeasurmentPeriodArchive");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clear monthly archive.
        /// </summary>
        public bool ClearMonthlyArchive
        {
            get
            {
                return this.clearMonthlyArchive;
            }

            set
            {
                this.clearMonthlyArchive = value;
                this.OnPropertyChanged("ClearMonthlyArchive");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel contains unwritten changes
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            // Clearing is issued as commands, not written values, so there is never anything
            // pending.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel contains read-write values at all or only readonly data
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                // not relevant
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the meter is an EVC extension.
        /// </summary>
        public bool IsEVC
        {
            get
            {
                // False when no provider exists; otherwise the meter decides.
                return this.dataProvider != null && this.dataProvider.GetMeter().IsEVC;
            }
        }

        /// <summary>
        /// Determines whether this instance can execute clear logs.
        /// </summary>
        /// <returns>
        /// True if user can clear log list, else false.
        /// </returns>
        public bool CanExecuteClearLogs()
        {
            // At least one clear option must be selected and the command register must be
            // writable; with nothing selected no command would be sent.
            if (this.ClearEventsLog || this.ClearMetrologyLog || this.ClearParameterLog || this.ClearDailyArchive || this.ClearMeasurmentPeriodArchive || this.ClearMonthlyArchive)
            {
                if (this.CanClearLogs)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears logs on device.
        /// </summary>
        public void ClearLogs()
        {
            // Each selected clear is sent as its own command and its flag reset, so a repeated
            // call does not resend it.
            if (this.ClearEventsLog)
            {
                this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.Log1Clear);
                this.ClearEventsLog = false;
            }

            if (this.ClearMetrologyLog)
            {
                this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.Log3Clear);
                this.ClearMetrologyLog = false;
            }

            if (this.ClearParameterLog)
            {
                this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.Log2Clear);
                this.ClearParameterLog = false;
            }

            if (this.ClearMeasurmentPeriodArchive)
            {
                this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.Log4Clear);
                this.ClearMeasurmentPeriodArchive = false;
            }

            if (this.ClearDailyArchive)
            {
                this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.Log5Clear);
                this.ClearDailyArchive = false;
            }

            // The field is read directly here, unlike the other flags, which use their properties.
            if (this.clearMonthlyArchive)
            {
                this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.Log6Clear);
                this.ClearMonthlyArchive = false;
            }
        }

        /// <summary>
        /// this method must be called by the view when its decided to save the changed value(s) to device.
        /// </summary>
        public override void CommitChanges()
        {
        }

        /// <summary>
        /// Starts the dataprovider for the user story.
        /// Start the data binding for all read only values.
        /// </summary>
        /// <param name="userStoryName">Name of the user story.</param>
        public override void StartDataBinding(string userStoryName)
        {
        }

        /// <summary>
        /// Handles a property changed event for cmd log1 clear value.
        /// </summary>
        /// <param name="sender">Object which provides event.</param>
        /// <param name="e">PropertyChanged event arguments.</param>
        private void ClearLogsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change on the clear-log register may alter its writability, so the binding for
            // CanClearLogs is refreshed.
            this.OnPropertyChanged("CanClearLogs");
        }
    }
}
