/*
 * Edits one digital I/O parameter, status configuration 1, as a ValueInfo and writes it back to
 * the meter when changed. The constructor builds a DataProvider that reads that key once, keeps
 * the meter from it and fills DigitalIOStatus1, the only value each fill adds to writeValues.
 * StartDataBinding starts the provider for a user story and then fills again. CommitChanges saves
 * the tracked values and writes a key only if its value is available and changed.
 */
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class CommunicationDOPowerStatusViewModel : ViewModelBase
    {
        #region Constructors

        public CommunicationDOPowerStatusViewModel()
        {
            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
            meter = dataProvider.GetMeter();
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

        public ValueInfo DigitalIOStatus1 { get; set; }

        public string UserStoryName { get; set; }

        #endregion public members

        #region Public methods

        public override void CommitChanges()
        {
            // Keys are taken before Save runs, so HasChanged sees the unsaved state; an unchanged
            // or unavailable value adds no key, and an empty list is then written.
            var keys = writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();
            foreach (var item in writeValues)
            {
                item.Save();
            }

            // The meter is fetched from the provider at commit time rather than taken from the
            // meter field.
            dataProvider.GetMeter().WriteValues(keys);
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
            // The provider is started before the refill, so GetMeterValue is called on the started
            // provider.
            FillDataObjects();
        }

        #endregion

        #region Private Members

        private void FillDataObjects()
        {
            DigitalIOStatus1 = dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_STATUS_CONFIG_1);
            writeValues.Add(DigitalIOStatus1);
        }

        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string> { };
        private readonly IList<string> readOnceKeys = new List<string> { RegKey.REG_DIGITALIO_STATUS_CONFIG_1 };
        private IMeter meter;
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        #endregion
    }
}
