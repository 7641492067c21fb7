using System.Collections.Generic;
using System.ComponentModel;

using Norvatec.FlowGate500.UserInterface.ViewModelBase;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    /// <summary>
    /// ViewModel for the enabling and disabling the configuration mode
    /// </summary>
    public class ParameterChangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Mirrors whether the meter is in configuration mode; the setter raises change
        /// notification only when the value actually changes.
        /// </summary>
        bool configModeEnabled;

        /// <summary>
        /// Business object - meter
        /// </summary>
        private Domain.BusinessLogic.Meter.Contracts.IMeter meter;

        /// <summary>
        /// List of Strings for data access on meter
        /// </summary>
        private IList<string> readContinuousKeys = new List<string>();

        /// <summary>
        /// List of Strings for data access on meter
        /// </summary>
        private IList<string> readOnceKeys = new List<string>();


        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterChangeViewModel"/> class.
        /// </summary>
        public ParameterChangeViewModel()
        {
            var dataProvider = new DataProvider(this.readOnceKeys, this.readContinuousKeys);

            this.meter = dataProvider.GetMeter();

            // The starting value is set before the handler is attached, so the view is right even
            // if the status never changes.
            this.ConfigModeEnabled = this.meter.Status.Mode == Domain.BusinessLogic.Meter.Contracts.MeterMode.Configuration;

            // add eventhandler for binding
            this.meter.Status.PropertyChanged += new PropertyChangedEventHandler(this.Status_PropertyChanged); 
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Status control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Status_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any status property change leads to a fresh check of the mode; the setter drops
            // notifications when the result is unchanged.
            this.ConfigModeEnabled = this.meter.Status.Mode == Domain.BusinessLogic.Meter.Contracts.MeterMode.Configuration;
        }


        /// <summary>
        /// ViewMode for EnableConfigButton.IsEnabled binding
        /// </summary>
        public bool ConfigModeEnabled
        {
            get
            {
                return this.configModeEnabled;
            }

            set
            {
                // Without this guard, every status change would raise a notification even when the
                // mode stayed the same.
                if (value.Equals(this.configModeEnabled))
                {
                    return;
                }

                this.configModeEnabled = value;

                this.OnPropertyChanged("ConfigModeEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance contains unwritten changes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance contains unwritten changes; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the flag indicating whether this view has at least one writable value.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance contains writable values; otherwise, <c>false</c>.
        /// </value>
        public override bool ContainsWritableValues
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing, this view has no values to write.
        /// </summary>
        public override void CommitChanges()
        {
        }

        /// <summary>
        /// Deactivate config mode
        /// </summary>
        public void DeactivateConfigMode()
        {
            // Only the request to switch to measurement mode goes out here; ConfigModeEnabled is
            // updated later through the status PropertyChanged handler.
            this.meter.ChangeModeTo(Domain.BusinessLogic.Meter.Contracts.MeterMode.Normal);
        }

        /// <summary>
        /// Does nothing, this view has no data to bind.
        /// </summary>
        public override void StartDataBinding(string userStoryName)
        {
        }
    }
}
