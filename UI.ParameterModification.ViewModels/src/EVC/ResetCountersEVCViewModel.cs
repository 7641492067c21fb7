namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// ViewModel for the ResetCounteres-View from EVC.
    /// </summary>
    public class ResetCountersEVCViewModel : ViewModelBase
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
        private readonly IList<string> readContinuousKeys = new List<string>
                                                                {
                                                                 RegKey.REG_COUNTER_VB
                                                                };

        /// <summary>
        /// All keys to be read once.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>();

        /// <summary>
        /// Store all value infos for writing back to unit.
        /// </summary>
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        /// <summary>
        /// Initializes a new instance of the ResetCountersEVCViewModel class.
        /// </summary>
        public ResetCountersEVCViewModel()
        {
            // In the designer no provider or meter is created, so CommitChanges and
            // StartDataBinding would fail there on null fields.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The counter key is read continuously so the displayed volume stays current while
                // the view is open.
                this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);

                // CommitChanges writes through this cached meter rather than asking the provider
                // again.
                this.meter = this.dataProvider.GetMeter();
                // Filled once in the constructor only; StartDataBinding does not refill, so
                // writeValues keeps a single entry.
                this.FillDataObjects();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel contains unwritten changes.
        /// </summary>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // Holds the single counter entry, so this reflects whether the counter was edited.
                return this.writeValues.Any(x => x.HasChanged());
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel contains read-write values at all or only readonly data.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get
            {
                return this.writeValues.Any(x => x.IsWritable);
            }
        }

        /// <summary>
        /// Gets or sets a RegisterAndValuesInfo for the value for CounterVb
        /// </summary>
        public ValueInfo CounterVb { get; set; }

        /// <summary>
        /// this method must be called by the view when its decided to save the changed value(s) to device.
        /// </summary>
        public override void CommitChanges()
        {
            // Changed keys are collected before Save clears their changed state; reversing these
            // steps would write nothing.
            var valuesToCommit = (from x in this.writeValues where (x.IsValueInfoAvailable) && (x.HasChanged()) select x.Key).ToList();

            // update values in model
            foreach (var valueInfo in this.writeValues)
            {
                // All entries are saved so the model matches the value sent to the device.
                valueInfo.Save();
            }

            // update device
            this.meter.WriteValues(valuesToCommit);
        }

        /// <summary>
        /// Starts the dataprovider for the user story.
        /// Start the data binding for all read only values.
        /// </summary>
        /// <param name="userStoryName">
        /// Name of the user story.
        /// </param>
        public override void StartDataBinding(string userStoryName)
        {
            this.dataProvider.StartDataBinding(userStoryName);
        }

        /// <summary>
        /// Fills the data objects.
        /// </summary>
        private void FillDataObjects()
        {
            this.CounterVb = this.dataProvider.GetMeterValue(RegKey.REG_COUNTER_VB, false, false);
            this.writeValues.Add(this.CounterVb);
        }
    }
}
