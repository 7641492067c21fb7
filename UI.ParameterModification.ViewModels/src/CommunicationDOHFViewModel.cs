namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel for the CommunicationDOHF-View
    /// </summary>
    public class CommunicationDOHFViewModel : ViewModelBase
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
                                                                  RegKey.REG_DIGITALIO_METER_FACTOR
                                                              };

        /// <summary>
        /// Store all value infos for writing back to unit.
        /// </summary>
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        /// <summary>
        /// Initializes a new instance of the CommunicationDOHFViewModel class.
        /// </summary>
        public CommunicationDOHFViewModel()
        {
            // The provider must exist before FillDataObjects, which reads the meter factor through
            // it.
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.FillDataObjects();
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel contains unwritten changes
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            // Any changed entry, including one kept from an earlier fill, counts as unwritten.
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
        /// Gets or sets a RegisterAndValuesInfo for the Value for MeterFactor
        /// </summary>
        public ValueInfo MeterFactor { get; set; }

        /// <summary>
        /// Gets or sets the Name of the currently exceuted userstory
        /// </summary>
        public string UserStoryName { get; set; }

        /// <summary>
        /// <para>
        /// this method must be called by the view when its decided to save the changed value(s) to device.
        /// </para>
        /// </summary>
        public override void CommitChanges()
        {
            // Changed keys are taken before Save, since saving resets HasChanged and the write
            // would otherwise send an empty list.
            var valuesToCommit = (from x in this.writeValues where (x.IsValueInfoAvailable) && (x.HasChanged()) select x.Key).ToList();

            // update values in model
            foreach (var valueInfo in this.writeValues)
            {
                // Saving every entry keeps the model in step with the values written next.
                valueInfo.Save();
            }

            // update device
            this.dataProvider.GetMeter().WriteValues(valuesToCommit);
        }

        /// <summary>
        /// <para>
        /// Starts the dataprovider for the user story.
        /// Start the data binding for all read only values.
        /// </para>
        /// </summary>
        /// <param name="userStoryName">
        /// <para>
        /// Name of the user story.
        /// </para>
        /// </param>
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
            // writeValues is never cleared, so each StartDataBinding adds a further entry beside
            // the one from the constructor.
            this.MeterFactor = this.dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_METER_FACTOR, false, false);
            this.writeValues.Add(this.MeterFactor);
        }
    }
}
