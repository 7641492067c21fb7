namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel for the CommunicationDOEncoder-View
    /// </summary>
    public class CommunicationDOEncoderViewModel : ViewModelBase
    {
        /// <summary>
        /// DataProvider for all data of the view
        /// </summary>
        private readonly DataProvider dataProvider;

        /// <summary>
        /// store all continuous keys which value must be read continuously
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// store all keys which value must only be read once
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
                                                              {
                                                                  RegKey.REG_DIGITALIO_STATUS_CONFIG_0
                                                              };

        /// <summary>
        /// Store all value infos for writing back to unit.
        /// </summary>
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        /// <summary>
        /// Initializes a new instance of the CommunicationDOEncoderViewModel class.
        /// </summary>
        public CommunicationDOEncoderViewModel()
        {
            // The provider is built before FillDataObjects runs, since filling reads values
            // through it; both key lists are field initializers and are already populated here.
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.FillDataObjects();
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel contains unwritten changes
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            // True as soon as any one tracked value differs from its saved state.
            get { return this.writeValues.Any(valueInfo => valueInfo.HasChanged()); }
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel contains read-write values at all or only readonly data
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                return this.writeValues.Any(valueInfo => valueInfo.IsWritable);
            }
        }

        /// <summary>
        /// Gets or sets a RegisterAndValuesInfo for the Value for ElsterCompatibility
        /// </summary>
        public ValueInfo ElsterCompatibility { get; set; }

        /// <summary>
        /// Gets or sets the Name of the currently exceuted userstory
        /// </summary>
        public string UserStoryName { get; set; }

        /// <summary>
        /// this method must be called by the view when its decided to save the changed value(s) to device.
        /// </summary>
        public override void CommitChanges()
        {
            // Keys are collected before Save runs, because after saving HasChanged no longer
            // reports the edited values and nothing would be written to the device.
            var valuesToCommit = (from x in this.writeValues where (x.IsValueInfoAvailable) && (x.HasChanged()) select x.Key).ToList();

            // update values in model
            foreach (var valueInfo in this.writeValues)
            {
                // Every value is saved, changed or not, so the model agrees with what is about to
                // be sent.
                valueInfo.Save();
            }

            // update device
            this.dataProvider.GetMeter().WriteValues(valuesToCommit);
        }

        /// <summary>
        /// Starts the dataprovider for the user story.
        /// Start the data binding for all read only values.
        /// </summary>
        /// <param name="userStoryName">Name of the user story.</param>
        public override void StartDataBinding(string userStoryName)
        {
            // delegate calls
            this.dataProvider.StartDataBinding(userStoryName);

            // cache all value objects
            this.FillDataObjects();
        }

        /// <summary>
        /// Fills the data objects.
        /// </summary>
        private void FillDataObjects()
        {
            // Each call appends to writeValues without clearing it, so after StartDataBinding the
            // list holds the constructor's entry and the new one; the change and writable checks
            // look at both.
            this.ElsterCompatibility = this.dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_STATUS_CONFIG_0, false, false);
            this.writeValues.Add(this.ElsterCompatibility);
        }
    }
}
