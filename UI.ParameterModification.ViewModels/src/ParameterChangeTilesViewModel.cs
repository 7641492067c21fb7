/*
 * Gives the parameter change tiles the meter type and the right to switch the device into
 * configuration mode, and triggers that switch. Outside the designer, it builds a DataProvider
 * with empty key lists to obtain the meter and copies IsEVC from it once. CanChangeToConfigMode
 * and ExecuteChangeConfigMode query the meter on every call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class ParameterChangeTilesViewModel : ViewModelContainerBase
    {
        #region Fields

        private readonly DataProvider dataProvider;
        private readonly IMeter meter;
        /// <summary>
        /// Both key lists stay empty; the provider serves here only to hand out the meter.
        /// </summary>
        private readonly IList<string> readContinuousKeys = new List<string>();
        private readonly IList<string> readOnceKeys = new List<string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Default ctor.
        /// </summary>
        public ParameterChangeTilesViewModel()
        {

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);

                meter = dataProvider.GetMeter();

                // Copied once at construction, so later changes of the meter's IsEVC are not
                // reflected; in design mode the property keeps its default false.
                IsEVC = meter.IsEVC;
            }
        }

        #endregion

        #region Interface

        public bool IsEVC { get; private set; }

        /// <summary>
        /// Has write access on device?
        /// </summary>
        /// <remarks>
        /// Since only command is using Write mechanisms this is the description attribute for authority.
        /// </remarks>
        public bool CanChangeToConfigMode
        {
            // Values is checked for null before the indexer is used; the authority is then read
            // from the CMD_SET_CONFIGMODE entry on every access.
            get { return meter.Values != null && meter.Values[RegKey.CMD_SET_CONFIGMODE].IsWriteAuthorized; }
            
        }

        public void ExecuteChangeConfigMode()
        {
            meter.ChangeConfigMode();
        }

        #endregion
    }
}
