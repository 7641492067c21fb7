/*
 * Shows three digital-I/O registers as editable ValueInfo objects and writes the changed ones back
 * to the meter: the meter factor and status configurations 2 and 3. The constructor builds a
 * DataProvider over those keys and fetches the values. StartDataBinding passes the user story name
 * to the provider and fetches the values again. All three values are kept in writeValues, which
 * feeds both change flags and CommitChanges.
 */
namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    public class CommunicationDOLFViewModel : ViewModelBase, IViewModel
    {
        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string>();
        /// <summary>
        /// Passed to DataProvider as its first list, and FillDataObjects reads exactly these three
        /// keys; the continuous list stays empty.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string> { RegKey.REG_DIGITALIO_METER_FACTOR, RegKey.REG_DIGITALIO_STATUS_CONFIG_2, RegKey.REG_DIGITALIO_STATUS_CONFIG_3 };

        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        public CommunicationDOLFViewModel()
        {
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.FillDataObjects();
        }

        public override bool ContainsUnwrittenChanges
        {
            // Any over writeValues, so an empty list reports no unwritten changes.
            get { return writeValues.Any(valueInfo => valueInfo.HasChanged()); }
        }

        public override bool ContainsWritableValues
        {
            get { return writeValues.Any(valueInfo => valueInfo.IsWritable); }
        }

        public ValueInfo DigitalIO2Status { get; set; }

        public ValueInfo DigitalIO3Status { get; set; }

        public ValueInfo MeterFactor { get; set; }

        public string UserStoryName { get; set; }

        public override void CommitChanges()
        {
            // The key list is built before the Save loop, so it reflects change state from before
            // saving. Only available, changed entries are written: if just MeterFactor was edited,
            // one key reaches WriteValues.
            var keys = writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();
            foreach (var valueInfo in this.writeValues)
            {
                valueInfo.Save();
            }

            this.dataProvider.GetMeter().WriteValues(keys);
        }

        public override void StartDataBinding(string userStoryName)
        {
            this.dataProvider.StartDataBinding(userStoryName);
            this.FillDataObjects();
        }

        private void FillDataObjects()
        {
            this.MeterFactor = this.dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_METER_FACTOR);
            this.DigitalIO2Status = this.dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_STATUS_CONFIG_2);
            this.DigitalIO3Status = this.dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_STATUS_CONFIG_3);

            this.writeValues.Add(this.MeterFactor);
            this.writeValues.Add(this.DigitalIO2Status);
            this.writeValues.Add(this.DigitalIO3Status);
        }
    }
}
