/*
 * Loads six flow alarm and limit parameters from the meter into ValueInfo properties for editing,
 * and writes changed ones back. The constructor builds a DataProvider from the read-once key list,
 * takes the meter from it and fills the properties. Four of the six values also go into
 * writeValues, which drives change tracking, the writable check and CommitChanges.
 * StartDataBinding starts the base class and the provider for a user story. In the designer none
 * of this runs, so the properties stay null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class AlarmSettingsViewModel : ViewModelContainerBase
    {
        #region Constructors

        public AlarmSettingsViewModel()
        {
            // The provider, meter and values are only created outside the designer; in design mode
            // dataProvider and meter remain null.
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
                meter = dataProvider.GetMeter();
                FillDataObjects();
            }
        }

        #endregion

        #region Public methods

        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // Only the four values in writeValues are checked, so the two flow rate limits
                // never count as unwritten changes.
                return writeValues.Any(x => x.HasChanged());
            }
        }

        public override bool ContainsWritableValues
        {
            get
            {
                return writeValues.Any(x => x.IsWritable);
            }
        }

        #endregion

        #region Properties

        public ValueInfo FlowRateAlarmHigh
        {
            get
            {
                return flowRateAlarmHigh;
            }

            set
            {
                flowRateAlarmHigh = value;
                OnPropertyChanged("FlowRateAlarmHigh");
            }
        }

        public ValueInfo FlowRateAlarmLow
        {
            get
            {
                return flowRateAlarmLow;
            }

            set
            {
                flowRateAlarmLow = value;
                OnPropertyChanged("FlowRateAlarmLow");
            }
        }

        /// <summary>
        /// Read in FillDataObjects but never added to writeValues, so these two limits are shown
        /// but not saved or written by CommitChanges; their setters also raise no change
        /// notification.
        /// </summary>
        public ValueInfo FlowRateLimitHigh { get; set; }

        public ValueInfo FlowRateLimitLow { get; set; }

        public ValueInfo VReverseMax
        {
            get
            {
                return vReverseMax;
            }

            set
            {
                vReverseMax = value;
                OnPropertyChanged("VReverseMax");
            }
        }

        public ValueInfo LowFlowCutoff
        {
            get
            {
                return lowFlowCutoff;
            }

            set
            {
                lowFlowCutoff = value;
                OnPropertyChanged("LowFlowCutoff");
            }
        }
             
        #endregion

        #region Public methods

        public override void CommitChanges()
        {
            // The keys are gathered before any Save call, so HasChanged is checked on the pre-save
            // state. For example, if only LowFlowCutoff is available and changed, keys holds just
            // its Key, while Save still runs on all four tracked items.
            var keys = writeValues.Where(x => x.IsValueInfoAvailable && x.HasChanged()).Select(x => x.Key).ToList();
            foreach (var item in writeValues)
            {
                item.Save();
            }

            // Only the collected keys are sent to the meter; when nothing changed, the list passed
            // is empty.
            meter.WriteValues(keys);
        }

        public override void StartDataBinding(string userStoryName)
        {
            // The base class is started before the provider, both with the same user story name.
            base.StartDataBinding(userStoryName);
            dataProvider.StartDataBinding(userStoryName);
        }

        #endregion

        #region Private members and methods

        private void FillDataObjects()
        {
            // The four notifying setters raise PropertyChanged here; the two limit properties are
            // plain auto-properties and raise nothing.
            FlowRateAlarmHigh = dataProvider.GetMeterValue(RegKey.REG_FLOW_WRN_LIMIT_HI);
            FlowRateAlarmLow = dataProvider.GetMeterValue(RegKey.REG_FLOW_WRN_LIMIT_LO);
            FlowRateLimitHigh = dataProvider.GetMeterValue(RegKey.REG_LIMIT_FLOW_HI);
            FlowRateLimitLow = dataProvider.GetMeterValue(RegKey.REG_LIMIT_FLOW_LO);
            VReverseMax = dataProvider.GetMeterValue(RegKey.REG_COUNTER_VREVERSE_MAX);
            LowFlowCutoff = dataProvider.GetMeterValue(RegKey.REG_ZEROFLOW_CUTOFF);
            writeValues.Add(FlowRateAlarmHigh);
            writeValues.Add(FlowRateAlarmLow);
            writeValues.Add(VReverseMax);
            writeValues.Add(LowFlowCutoff);
        }

        #endregion

        #region Fields

        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string> { };
        /// <summary>
        /// All six keys shown by this view are read once; readContinuousKeys is empty, so none are
        /// listed for continuous reading.
        /// </summary>
        private readonly IList<string> readOnceKeys = new List<string> { RegKey.REG_FLOW_WRN_LIMIT_LO, RegKey.REG_FLOW_WRN_LIMIT_HI, RegKey.REG_LIMIT_FLOW_LO, RegKey.REG_LIMIT_FLOW_HI, RegKey.REG_COUNTER_VREVERSE_MAX, RegKey.REG_ZEROFLOW_CUTOFF };
        private IList<ValueInfo> writeValues = new List<ValueInfo>();
        private ValueInfo flowRateAlarmHigh;
        private ValueInfo flowRateAlarmLow;
        private ValueInfo vReverseMax;
        private IMeter meter;
        private ValueInfo lowFlowCutoff;

        #endregion
    }
}
