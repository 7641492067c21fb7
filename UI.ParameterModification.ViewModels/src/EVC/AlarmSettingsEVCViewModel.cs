namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC
{
    using System.Collections.Generic;
    using System.Linq;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel of <see cref="AlarmSettingsEVCView"/>
    /// </summary>
    public class AlarmSettingsEVCViewModel : ViewModelBase, IViewModelEVC
    {
        #region Fields

        /// <summary>
        /// The data provider used for data binding.
        /// </summary>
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
                                                                  RegKey.REG_PRESSURE_LIMIT_LO,
                                                                  RegKey.REG_PRESSURE_LIMIT_HI,
                                                                  RegKey.REG_TEMPERATURE_LIMIT_LO,
                                                                  RegKey.REG_TEMPERATURE_LIMIT_HI
                                                              };

        /// <summary>
        /// Defines the object that contains the values which should be written into the meter by the next commit.
        /// </summary>
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmSettingsEVCViewModel"/> class.
        /// </summary>
        public AlarmSettingsEVCViewModel()
        {
            // init the data provider
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);

            // get the device
            this.meter = this.dataProvider.GetMeter();

            // fill all neeeded objects
            this.FillDataObjects();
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
                return this.writeValues.Any(x => x.HasChanged());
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
                return this.writeValues.Any(x => x.IsWritable);
            }
        }

        /// <summary>
        /// Gets or sets PressureAlarmLimitHigh.
        /// </summary>
        public ValueInfo PressureAlarmHigh { get; set; }

        /// <summary>
        /// Gets or sets PressureAlarmLimitLow.
        /// </summary>
        public ValueInfo PressureAlarmLow { get; set; }

        /// <summary>
        /// Gets or sets TemperatureAlarmLimitHigh.
        /// </summary>
        public ValueInfo TemperatureAlarmHigh { get; set; }

        /// <summary>
        /// Gets or sets TemperatureAlarmLimitLow.
        /// </summary>
        public ValueInfo TemperatureAlarmLow { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Commits all unwritten changes into meter.
        /// </summary>
        public override void CommitChanges()
        {
            // Keys are taken before Save, from the current change state. Only available, changed
            // limits are sent to the meter.
            var keysToWrite = this.writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();
            foreach (ValueInfo valueInfo in this.writeValues)
            {
                // All four limits are saved, changed or not. The meter only receives the keys
                // collected above.
                valueInfo.Save();
            }

            this.meter.WriteValues(keysToWrite);
        }

        /// <summary>
        /// Forces the viewmodel to load all data from meter again.
        /// </summary>
        /// <param name="userStoryName">
        /// Username UserStory is started with.
        /// </param>
        public override void StartDataBinding(string userStoryName)
        {
            // Only rebinds the provider. The ValueInfo objects filled at construction are kept, so
            // writeValues is not duplicated.
            this.dataProvider.StartDataBinding(userStoryName);
        }

        #endregion Public Methods

        #region Methods

        /// <summary>
        /// Fills the dataobjects with meterobjects.
        /// </summary>
        private void FillDataObjects()
        {
            // Low and high limits for pressure and temperature are read separately. All four go
            // into writeValues for commit.
            this.PressureAlarmLow = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_LIMIT_LO);
            this.PressureAlarmHigh = this.dataProvider.GetMeterValue(RegKey.REG_PRESSURE_LIMIT_HI);
            this.TemperatureAlarmLow = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_LIMIT_LO);
            this.TemperatureAlarmHigh = this.dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_LIMIT_HI);

            this.writeValues.Add(this.PressureAlarmLow);
            this.writeValues.Add(this.PressureAlarmHigh);
            this.writeValues.Add(this.TemperatureAlarmLow);
            this.writeValues.Add(this.TemperatureAlarmHigh);
        }

        #endregion Methods
    }
}
