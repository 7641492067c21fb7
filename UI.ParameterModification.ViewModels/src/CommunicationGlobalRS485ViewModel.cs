/*
 * Shows the UART1 settings as editable ValueInfo objects and writes changed ones back to the
 * meter: protocol, baud rate, slave protocol and slave address. The constructor creates a
 * DataProvider over these four read-once keys and fetches the values. StartDataBinding hands the
 * user story name to the provider before fetching again. writeValues collects the four values and
 * is what the change flags and CommitChanges inspect.
 */
namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using Norvatec.FlowGate500.Infrastructure.GlobalNames;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    public class CommunicationGlobalRS485ViewModel : ViewModelBase
    {
        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string>();
        /// <summary>
        /// Handed to DataProvider as its first list; each key here is read into one property by
        /// FillDataObjects.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
        {
            RegKey.REG_UART1_PROTOCOL,
            RegKey.REG_UART1_BAUDRATE,
            RegKey.REG_UART1_SLAVE_PROTOCOL,
            RegKey.REG_UART1_SLAVE_ADDRESS
        };

        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        public CommunicationGlobalRS485ViewModel()
        {
            this.dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);
            this.FillDataObjects();
        }

        public override bool ContainsUnwrittenChanges
        {
            // True as soon as any of the tracked values reports a change; false for an empty list.
            get { return writeValues.Any(valueInfo => valueInfo.HasChanged()); }
        }

        public override bool ContainsWritableValues
        {
            get { return writeValues.Any(valueInfo => valueInfo.IsWritable); }
        }

        public ValueInfo UART1Baudrate { get; set; }

        public ValueInfo UART1Protocol { get; set; }

        public ValueInfo UART1SlaveAddress { get; set; }

        public ValueInfo UART1SlaveProtocol { get; set; }

        public override void CommitChanges()
        {
            // Keys are taken before saving, so they reflect which values differed before Save ran;
            // unavailable entries are skipped even when marked changed.
            var keys = writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();
            foreach (var valueInfo in this.writeValues)
            {
                valueInfo.Save();
            }

            // Save runs on every entry, but only the filtered keys are sent to the meter.
            this.dataProvider.GetMeter().WriteValues(keys);
        }

        public override void StartDataBinding(string userStoryName)
        {
            this.dataProvider.StartDataBinding(userStoryName);
            this.FillDataObjects();
        }

        /// <summary>
        /// Replaces the four properties with values fetched from the provider and adds them to
        /// writeValues.
        /// </summary>
        private void FillDataObjects()
        {
            this.UART1Protocol = this.dataProvider.GetMeterValue(RegKey.REG_UART1_PROTOCOL);
            this.UART1Baudrate = this.dataProvider.GetMeterValue(RegKey.REG_UART1_BAUDRATE);
            this.UART1SlaveProtocol = this.dataProvider.GetMeterValue(RegKey.REG_UART1_SLAVE_PROTOCOL);
            this.UART1SlaveAddress = this.dataProvider.GetMeterValue(RegKey.REG_UART1_SLAVE_ADDRESS);

            this.writeValues.Add(this.UART1Protocol);
            this.writeValues.Add(this.UART1Baudrate);
            this.writeValues.Add(this.UART1SlaveProtocol);
            this.writeValues.Add(this.UART1SlaveAddress);
        }
    }
}
