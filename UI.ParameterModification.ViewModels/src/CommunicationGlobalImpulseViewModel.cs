/*
 * Edits four impulse settings, ImpulseSource, ImpulseMaxFrequency, ImpulseMeterFactor and
 * ImpulseMinPulseWidth, each a ValueInfo read once through a DataProvider. The constructor creates
 * the provider and fills the four properties, adding each to writeValues, which backs the change
 * and writability checks and CommitChanges. StartDataBinding starts the provider for a user story
 * and refills the properties. Committing saves every tracked item and writes only the keys of
 * available, changed values to the meter taken from the provider.
 */
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class CommunicationGlobalImpulseViewModel : ViewModelBase
    {
        #region Constructors

        public CommunicationGlobalImpulseViewModel()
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
                // True as soon as any tracked impulse value reports a change.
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

        public ValueInfo ImpulseSource { get; set; }

        public ValueInfo ImpulseMaxFrequency { get; set; }

        public ValueInfo ImpulseMeterFactor { get; set; }

        public ValueInfo ImpulseMinPulseWidth { get; set; }

        #endregion public members

        #region Public methods

        public override void CommitChanges()
        {
            // If ImpulseMaxFrequency and ImpulseMinPulseWidth are changed and available, keys
            // holds those two Keys in writeValues order; collecting them before Save keeps
            // HasChanged reading the unsaved state.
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
            FillDataObjects();
        }

        #endregion

        #region Private Members

        private void FillDataObjects()
        {
            ImpulseSource = dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_VALUE_ID);
            ImpulseMaxFrequency = dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_MAX_FREQUENCY);
            // CommunicationDOLFPlugBViewModel reads this same meter factor key for its MeterFactor
            // property.
            ImpulseMeterFactor = dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_METER_FACTOR);
            ImpulseMinPulseWidth = dataProvider.GetMeterValue(RegKey.REG_DIGITALIO_MIN_PULSEWIDTH);
            writeValues.Add(ImpulseSource);
            writeValues.Add(ImpulseMaxFrequency);
            writeValues.Add(ImpulseMeterFactor);
            writeValues.Add(ImpulseMinPulseWidth);
        }

        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string> { };

        /// <summary>
        /// These four keys are the ones requested in FillDataObjects; readContinuousKeys stays
        /// empty, so nothing here is listed for continuous reading.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
        {
            RegKey.REG_DIGITALIO_VALUE_ID,
            RegKey.REG_DIGITALIO_MAX_FREQUENCY,
            RegKey.REG_DIGITALIO_METER_FACTOR,
            RegKey.REG_DIGITALIO_MIN_PULSEWIDTH
        };

        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        #endregion
    }
}
