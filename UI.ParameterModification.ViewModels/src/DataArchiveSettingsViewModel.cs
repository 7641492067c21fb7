namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel of <see cref="DataArchiveSettingsView"/>
    /// </summary>
    public class DataArchiveSettingsViewModel : ViewModelContainerBase
    {
        #region Fields

        private readonly DataProvider dataProvider;

        /// <summary>
        /// The device.
        /// </summary>
        private IMeter meter;
        /// <summary>
        /// Defines the object that contains the keys of the values which should be read continuously.
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// Defines the object that contains the keys of the values which should be read just one time.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
                                                          {
                                                              RegKey.REG_LOG_GAS_HOUR, 
                                                              RegKey.REG_LOG_GAS_DAY, 
                                                              RegKey.REG_LOG_MEASURE_PERIOD 
                                                          };

        /// <summary>
        /// Defines the object that contains the values which should be written into the meter by next commit.
        /// </summary>
        private readonly IList<ValueInfo> writeValues = new List<ValueInfo>();

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataArchiveSettingsViewModel"/> class.
        /// </summary>
        public DataArchiveSettingsViewModel()
        {
            // if designer is not active, assign commands. else assign empty method
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // init the data provider
                dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
                // Skipped in design mode, so the designer never creates a provider or touches a
                // meter. Fields then stay null.
                this.FillDataObjects();
                this.meter = this.dataProvider.GetMeter();
            }
        }

        #endregion Constructors and Destructors

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether ViewModel contains uncommited changes.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // If something has changed return true.
                return this.writeValues.Any(valueInfo => valueInfo.HasChanged());
            }
        }

        /// <summary>
        /// Gets a value indicating whether ViewModel contains writeable values.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                // If anything writable was set, this screen can and should contain application bar buttons.
                return this.writeValues.Any(valueInfo => valueInfo.IsWritable);
            }
        }

        /// <summary>
        /// Gets or sets the ValueInfo that represents the GasDay of the device. 
        /// </summary>
        public ValueInfo GasDay { get; set; }

        /// <summary>
        /// Gets or sets the ValueInfo that represents the GasHour of the device.
        /// </summary>
        public ValueInfo GasHour { get; set; }

        /// <summary>
        /// Gets or sets the ValueInfo that represents the MeasurementPeriod of the device.
        /// </summary>
        public ValueInfo MeasurementPeriod { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// This method commites all unwritten values to the device.
        /// </summary>
        public override void CommitChanges()
        {
            // prepare a list of keys to write
            var keysToWrite =
                this.writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();

            // put all values into device 
            foreach (ValueInfo valueInfo in this.writeValues)
            {
                // Every value is saved, changed or not, but only the keys collected above are
                // written to the device.
                valueInfo.Save();
            }

            // write all changed keys at once into meter.
            this.meter.WriteValues(keysToWrite);
        }

        /// <summary>
        /// Starts data binding.
        /// </summary>
        /// <param name="userStoryName">
        /// The userStoryName.
        /// </param>
        public override void StartDataBinding(string userStoryName)
        {
            // The base call runs first, then the provider is bound. The view is told that binding
            // is finished only after both.
            base.StartDataBinding(userStoryName);

            // Init data provider with user story name. 
            this.dataProvider.StartDataBinding(userStoryName);

            // tell the view that the databinding finished.
            this.FinalizeDataBinding();
        }

        #endregion Public Methods

        #region Methods

        /// <summary>
        /// This method fills our ValueInfo objects with the meter data!.
        /// </summary>
        private void FillDataObjects()
        {
            // Each value is also added to writeValues, so it takes part in the change and commit
            // checks.
            this.GasHour = this.dataProvider.GetMeterValue(RegKey.REG_LOG_GAS_HOUR);
            this.GasDay = this.dataProvider.GetMeterValue(RegKey.REG_LOG_GAS_DAY);
            this.MeasurementPeriod = this.dataProvider.GetMeterValue(RegKey.REG_LOG_MEASURE_PERIOD);

            this.writeValues.Add(this.GasHour);
            this.writeValues.Add(this.GasDay);
            this.writeValues.Add(this.MeasurementPeriod);
        }

        #endregion Methods
    }
}
