namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel for the ClearLogs-View from EVC.
    /// </summary>
    public class ClearLogsViewModelEVC : ViewModelBase
    {
        /// <summary>
        /// DataProvider for all data of the view.
        /// </summary>
        private readonly DataProvider dataProvider;

        /// <summary>
        /// The meter reference for some value access operations.
        /// </summary>
        private IMeter meter;

        /// <summary>
        /// All keys to be read continuously.
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// All keys to be read once on device connection.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>();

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
        /// Initializes a new instance of the ClearLogsViewModelEVC class.
        /// </summary>
        public ClearLogsViewModelEVC()
        {
            // The provider comes first because the meter is obtained from it; no registers are
            // polled for this view.
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);

            // Cached so CanClearLogs and the event subscription use the same meter instance.
            this.meter = this.dataProvider.GetMeter();

            // Observe CMD_LOG1_CLEAR value changes
            this.meter.Values[RegKey.CMD_LOG1_CLEAR].PropertyChanged += this.ClearLogsViewModelEVC_PropertyChanged;
        }

        /// <summary>
        /// Gets a value indicating whether the device can schedule a clear log command.
        /// </summary>
        public bool CanClearLogs
        {
            get
            {
                // Any missing link makes the command unavailable instead of throwing.
                if (this.meter != null && this.meter.Values != null && this.meter.Values[RegKey.CMD_LOG1_CLEAR].IsWritable)
                {
                    return true;
                }

                return false;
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
            // Commands are sent directly, so no written value is ever pending.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel contains read-write values at all or only readonly data.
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
                // False without a provider; otherwise taken from the meter.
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
            // Only the three archive options apply here; at least one must be selected and the
            // clear register writable.
            if (this.ClearDailyArchive || this.ClearMeasurmentPeriodArchive || this.ClearMonthlyArchive)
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
            if (this.ClearMeasurmentPeriodArchive)
            {
                this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.Log4Clear);
                this.ClearMeasurmentPeriodArchive = false;
            }

            // Each flag is reset after its command so a second call sends only new selections.
            if (this.ClearDailyArchive)
            {
                this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.Log5Clear);
                this.ClearDailyArchive = false;
            }

            // Read through the field rather than the property; the property setter below still
            // raises the change notice.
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
        private void ClearLogsViewModelEVC_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes on the clear-log register can change its writability, so CanClearLogs is
            // re-announced to the view.
            this.OnPropertyChanged("CanClearLogs");
        }
    }
}
