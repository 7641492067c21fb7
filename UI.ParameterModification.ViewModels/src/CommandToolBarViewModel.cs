/*
 * Exposes a command that switches the meter's configuration mode, enabled only when the
 * CMD_SET_CONFIGMODE value reports write authorization. The constructor creates a DataProvider
 * with empty read lists, takes the meter from it and reads that authorization once in
 * FillDataObjects, the only place it is set. Executing the command asks the meter to change mode
 * and then records whether it is now in configuration mode.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    public class CommandToolBarViewModel : ViewModelContainerBase
    {
        #region Constructors

        public CommandToolBarViewModel()
        {
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                dataProvider = new DataProvider(readOnceKeys, readContinuousKeys);
                meter = dataProvider.GetMeter();
                FillDataObjects();
            }
        }

        #endregion

        #region Properties

        public ICommand ChangeConfigModeCommand
        {
            get
            {
                // A new RelayCommand is built on every get; its enablement comes from
                // CanExecuteChangeConfigMode, which ignores its argument.
                return new RelayCommand(_ => ExecuteChangeConfigMode(), CanExecuteChangeConfigMode);
            }
        }

        protected bool IsConfigModeWriteAuthorized { get; set; }

        protected bool IsConfigModeActive { get; set; }

        #endregion

        #region Public methods

        public bool CanExecuteChangeConfigMode(object obj)
        {
            return IsConfigModeWriteAuthorized;
        }

        /// <summary>
        /// Empty, as this toolbar holds no edited values to write.
        /// </summary>
        public override void CommitChanges()
        {
        }

        public void ExecuteChangeConfigMode()
        {
            meter.ChangeConfigMode();
            // Mode is read after ChangeConfigMode returns, so IsConfigModeActive reflects the
            // meter's reported state after the call rather than assuming the mode flipped.
            IsConfigModeActive = meter.Mode == MeterMode.Configuration;
        }

        #endregion

        #region Private methods

        private void FillDataObjects()
        {
            IsConfigModeWriteAuthorized = dataProvider.GetMeterValue(RegKey.CMD_SET_CONFIGMODE).IsWriteAuthorized;
        }

        #endregion

        #region Fields

        private readonly DataProvider dataProvider;

        private readonly IMeter meter;

        private readonly IList<string> readContinuousKeys = new List<string> { };
        private readonly IList<string> readOnceKeys = new List<string> { };

        #endregion
    }
}
