using System.Collections.Generic;
using System.Linq;

using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    /// <summary>
    /// Uses the DataProvider to draw the data from the Meter via the Communication layer
    /// </summary>
    public class ResetCountersViewModel : UserInterface.ViewModelBase.ViewModelBase, IViewModel
    {
        /// <summary>
        /// Provider for meter data
        /// </summary>
        private readonly DataProvider dataProvider;

        /// <summary>
        /// Business object - meter
        /// </summary>
        private Domain.BusinessLogic.Meter.Contracts.IMeter meter;

        /// <summary>
        /// List of Strings for data access on meter
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>
                                                                {
                                                                    RegKey.REG_COUNTER_VM, 
                                                                    RegKey.REG_COUNTER_VREVERSE
                                                                };

        /// <summary>
        /// List of Strings for data access on meter
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>();

        /// <summary>
        /// List of ValueInfo-instances for write access
        /// </summary>
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ResetCountersViewModel"/> class.
        /// </summary>
        public ResetCountersViewModel()
        {
            // Outside the designer the meter is fetched and the counters are filled; in design
            // mode dataProvider and meter stay null, so any member that uses them would throw
            // there.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // The counter keys are passed as continuous keys, so the provider polls both
                // counters while the view is open; no keys are read just once.
                this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
                this.meter = this.dataProvider.GetMeter();
                this.FillDataObjects();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance contains unwritten changes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance contains unwritten changes; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // The two counters are the only values in writeValues, so this is true exactly
                // when one of them has been edited and not yet saved.
                return this.writeValues.Any(x => x.HasChanged());
            }
        }

        /// <summary>
        /// Gets the flag indicating whether this view has at least one writable value.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance contains writable values; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsWritableValues
        {
            get
            {
                return this.writeValues.Any(x => x.IsWritable);
            }
        }

        /// <summary>
        /// Gets or sets the reverse volume counter.
        /// </summary>
        public ValueInfo CounterReverse
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the volume counter at measurement conditions.
        /// </summary>
        public ValueInfo CounterVm
        {
            get;
            set;
        }

        /// <summary>
        /// Prüft, ob der Befehl ausführbar ist.
        /// </summary>
        public bool CanExecuteResetAllCounters()
        {
            // The meter does the reset through its all-counters command, so the command's
            // IsWritable flag decides this, not the counters' own flags. The indexer lookup throws
            // if Values lacks the key.
            return this.meter.Values != null
                   && this.meter.Values[RegKey.CMD_COUNTER_RESET_ALL].IsWritable;
        }

        /// <summary>
        /// Saves all values and writes the changed ones to the meter.
        /// </summary>
        public override void CommitChanges()
        {
            // The keys must be taken before Save runs; after Save, HasChanged no longer reports
            // the edits and the list would be empty. Values whose info is unavailable are left
            // out.
            var keysToBeWritten = (from x in this.writeValues where x.IsValueInfoAvailable && x.HasChanged() select x.Key).ToList();

            foreach (var item in this.writeValues)
            {
                item.Save();
            }

            this.meter.WriteValues(keysToBeWritten);
        }

        /// <summary>
        /// Resets all counters on the meter
        /// </summary>
        public void ResetCounters()
        {
            // This sends the reset command straight to the meter and goes around writeValues, so
            // unsaved counter edits stay pending afterwards.
            this.dataProvider.GetMeter().ExecuteMeterCommand(Driver.Contracts.DeviceCommand.CounterResetAll, null);
        }

        /// <summary>
        /// Starts the data binding.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
            this.dataProvider.StartDataBinding(userStoryName);
        }

        /// <summary>
        /// Fills the data objects.
        /// </summary>
        private void FillDataObjects()
        {
            this.CounterVm = this.dataProvider.GetMeterValue(RegKey.REG_COUNTER_VM);
            this.CounterReverse = this.dataProvider.GetMeterValue(RegKey.REG_COUNTER_VREVERSE);

            // Only the counters added here count for ContainsUnwrittenChanges,
            // ContainsWritableValues and CommitChanges.
            this.writeValues.Add(this.CounterVm);
            this.writeValues.Add(this.CounterReverse);
        }
    }
}
