/*
 * Presents the pressure- and temperature-sensor serial numbers of an EVC meter as editable values
 * and writes edited ones back to the meter. The constructor builds a DataProvider from the two
 * read-once keys, with nothing read continuously. It takes the provider's meter and wraps each key
 * in a ValueInfo, which also goes into writeValues. The change and writability flags and
 * CommitChanges all work over writeValues, so a value takes part only if FillDataObjects adds it
 * there.
 */
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC
{
    public class IdentificationDeviceInfoEVCViewModel : ViewModelBase, IViewModelEVC
    {
        #region Fields

        private readonly DataProvider dataProvider;
        private readonly IMeter meter;
        private readonly IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// Read a single time; FillDataObjects fetches exactly these two keys from the provider.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string>
        {
            RegKey.REG_PRESSURE_SERIAL,
            RegKey.REG_TEMPERATURE_SERIAL
        };

        /// <summary>
        /// Holds the values that CommitChanges saves and the two flags inspect; it is filled once,
        /// in the constructor.
        /// </summary>
        private IList<ValueInfo> writeValues = new List<ValueInfo>();

        #endregion

        #region Constructor

        /// <summary>
        /// Default ctor refreshing meter data
        /// </summary>
        public IdentificationDeviceInfoEVCViewModel()
        {
            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);

            meter = dataProvider.GetMeter();

            FillDataObjects();
        }

        #endregion

        #region Interface

        public override bool ContainsUnwrittenChanges
        {
            // True as soon as either serial number reports a change; Any returns false on an empty
            // list.
            get { return writeValues.Any(x => x.HasChanged()); }
        }

        public override bool ContainsWritableValues
        {
            get { return writeValues.Any(x => x.IsWritable); }
        }

        #region Properties

        public ValueInfo SerialNumberPressureSensor { get; set; }

        public ValueInfo SerialNumberTemperatureSensor { get; set; }

        #endregion

        /// <summary>
        /// Changed keys are gathered before any Save call, so the selection reflects the edits as
        /// they stood before saving. Save then runs on every value, changed or not. WriteValues
        /// gets the gathered keys, which may be an empty list. Example: if only the temperature
        /// serial was edited, the list holds REG_TEMPERATURE_SERIAL alone.
        /// </summary>
        public override void CommitChanges()
        {
            //Filter to only written objects which have changed
            var writeValueIdentifiers = writeValues.Where(x => (x.IsValueInfoAvailable && x.HasChanged()))
                .Select(x => x.Key).ToList();

            //Update Value
            foreach (ValueInfo valueInfo in writeValues)
            {
                valueInfo.Save();
            }

            //Write .
            meter.WriteValues(writeValueIdentifiers);
        }

        public override void StartDataBinding(string userStoryName)
        {
            dataProvider.StartDataBinding(userStoryName);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Instantiates value wrappers from data provider.
        /// </summary>
        private void FillDataObjects()
        {
            SerialNumberPressureSensor = dataProvider.GetMeterValue(RegKey.REG_PRESSURE_SERIAL);

            SerialNumberTemperatureSensor = dataProvider.GetMeterValue(RegKey.REG_TEMPERATURE_SERIAL);

            //Fill values which can be written
            writeValues.Add(SerialNumberPressureSensor);
            writeValues.Add(SerialNumberTemperatureSensor);
        }
        #endregion
    }
}
