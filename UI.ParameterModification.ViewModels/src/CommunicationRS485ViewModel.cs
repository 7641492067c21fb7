/*
 * Shows the UART1 baud rate and slave protocol as editable ValueInfo objects and writes changed
 * ones back to the meter. The constructor creates a DataProvider over the two keys, keeps its
 * meter and fetches both values. StartDataBinding forwards the user story name and fetches them
 * again. CommitChanges saves every tracked value and writes the keys of those that were available
 * and changed.
 */
namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    public class CommunicationRS485ViewModel : ViewModelBase, IViewModel
    {
        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string>();
        private readonly IList<string> readOnceKeys = new List<string> { RegKey.REG_UART1_BAUDRATE, RegKey.REG_UART1_SLAVE_PROTOCOL };

        private IMeter meter;

        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        public CommunicationRS485ViewModel()
        {
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.meter = this.dataProvider.GetMeter();
            this.FillDataObjects();
        }

        public ValueInfo BaudRate { get; set; }

        public override bool ContainsUnwrittenChanges
        {
            get { return writeValues.Any(valueInfo => valueInfo.HasChanged()); }
        }

        public override bool ContainsWritableValues
        {
            get { return writeValues.Any(valueInfo => valueInfo.IsWritable); }
        }

        public ValueInfo Protocol { get; set; }

        public string UserStoryName { get; set; }

        public override void CommitChanges()
        {
            // Filtering happens before the Save loop, so the change state seen here is the one
            // from before saving.
            var keys = writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();
            foreach (var valueInfo in this.writeValues)
            {
                valueInfo.Save();
            }

            // Writing goes through the provider's meter; with no changed values the key list is
            // empty.
            this.dataProvider.GetMeter().WriteValues(keys);
        }

        public override void StartDataBinding(string userStoryName)
        {
            this.dataProvider.StartDataBinding(userStoryName);
            this.FillDataObjects();
        }

        private void FillDataObjects()
        {
            // BaudRate maps to the UART1 baud rate key and Protocol to the UART1 slave protocol
            // key.
            this.BaudRate = this.dataProvider.GetMeterValue(RegKey.REG_UART1_BAUDRATE);
            this.Protocol = this.dataProvider.GetMeterValue(RegKey.REG_UART1_SLAVE_PROTOCOL);

            this.writeValues.Add(this.BaudRate);
            this.writeValues.Add(this.Protocol);
        }
    }
}
