/*
 * Shows the low and high flow limits of the meter as read-only values. The constructor builds a
 * DataProvider that reads the two limit keys once and nothing continuously, then fetches a
 * ValueInfo for each. No value is collected for writing: both flags return false and CommitChanges
 * does nothing, so edits are never sent to the meter through this view model.
 */
using System.Collections.Generic;
using System.Linq;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class IdentificationDeviceDataViewModel : ViewModelBase
    {
        #region Fields

        private readonly DataProvider dataProvider;
        private readonly IList<string> readContinuousKeys = new List<string>();
        private readonly IList<string> readOnceKeys = new List<string>
        {
            RegKey.REG_LIMIT_FLOW_LO,
            RegKey.REG_LIMIT_FLOW_HI
        };
        #endregion


        #region Constructor

        /// <summary>
        /// Default ctor refreshing meter data
        /// </summary>
        public IdentificationDeviceDataViewModel()
        {
            dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
             FillDataObjects();

        }

        #endregion

        #region Interface

        /// <summary>
        /// Fixed false, regardless of the ValueInfo objects, since neither limit is collected for
        /// writing.
        /// </summary>
        public override bool ContainsWritableValues
        {
            get { return false; }
        }

        public override bool ContainsUnwrittenChanges
        {
            get { return false; }
        }

        #region Properties

        /// <summary>
        /// Not assigned anywhere here; StartDataBinding passes its name to the provider without
        /// storing it in this property.
        /// </summary>
        public string UserStoryName { get; set; }

        public ValueInfo LimitFlowHigh { get; set; }

        public ValueInfo LimitFlowLow { get; set; }
        #endregion

        /// <summary>
        /// Does nothing, as there are no values to save or write.
        /// </summary>
        public override void CommitChanges()
        {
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

            LimitFlowLow = dataProvider.GetMeterValue(RegKey.REG_LIMIT_FLOW_LO);

            LimitFlowHigh = dataProvider.GetMeterValue(RegKey.REG_LIMIT_FLOW_HI);

        }

        #endregion
    }
}
