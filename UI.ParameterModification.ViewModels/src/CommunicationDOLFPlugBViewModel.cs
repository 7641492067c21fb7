/*
 * Edits two digital I/O parameters, the meter factor and status configuration 1, through ValueInfo
 * objects. The constructor builds a DataProvider from the read-once keys, fills both properties
 * and adds them to writeValues. StartDataBinding starts the provider for a user story and reads
 * the values again. CommitChanges saves every tracked item and writes the keys of the changed,
 * available ones to the meter obtained from the provider.
 */
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class CommunicationDOLFPlugBViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// There is no design-mode check here, so the provider is created and values are read even
        /// in the designer.
        /// </summary>
        public CommunicationDOLFPlugBViewModel()
        {
            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
            FillDataObjects();
        }

        #endregion

        #region Public members

        public override bool ContainsUnwrittenChanges
        {
            get
            {
                return writeValues.Any(valueInfo => valueInfo.HasChanged());
            }
        }

        public override bool ContainsWritableValues
        {
            get
            {
                return writeValues.Any(valueInfo => valueInfo.IsWritable);
            }
        }

        public ValueInfo DigitalIO1Status { get; set; }

        public ValueInfo MeterFactor { get; set; }

        public string UserStoryName { get; set; }

        #endregion public members

        #region Public methods

        public override void CommitChanges()
        {
            // Keys are collected before the Save loop so HasChanged sees the unsaved state; with
            // only MeterFactor changed and available, keys holds just its Key.
            var keys = writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();
            foreach (var item in writeValues)
            {
                item.Save();
            }

            dataProvider.GetMeter().WriteValues(keys);
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
            // After the provider is started, both properties are reassigned from GetMeterValue; as
            // auto-properties they raise no change notification.
            FillDataObjects();
        }

        #endregion

        #region Private Members

        private void FillDataObjects()
        {
            MeterFactor = dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_METER_FACTOR);
            DigitalIO1Status = dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_STATUS_CONFIG_1);
            writeValues.Add(MeterFactor);
            writeValues.Add(DigitalIO1Status);
        }

        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string> {  };
        private readonly IList<string> readOnceKeys = new List<string> { RegKey.REG_DIGITALIO_METER_FACTOR, RegKey.REG_DIGITALIO_STATUS_CONFIG_1 };
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        #endregion
    }
}
