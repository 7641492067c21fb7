/*
 * Wraps a data provider it creates itself, exposing that provider's current meter and switching it
 * between configuration and normal mode, with each member fetching the meter again on every call.
 */
namespace Norvatec.FlowGate500.UI.Commissioning.ViewModel
{
    using System;
    using System.ComponentModel;

    using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;
    using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

    public class CommissioningViewModel : ViewModelContainerBase, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned once in the constructor and readonly, so the null checks on it below always
        /// pass; the meter itself is not cached.
        /// </summary>
        private readonly DataProvider dataProvider;

        public CommissioningViewModel() : base()
        {
            this.dataProvider = new DataProvider();
        }

        public bool IsEVC
        {
            get
            {
                // False when no data provider or no meter is available; otherwise the current
                // meter's own flag decides.
                return this.dataProvider != null && this.dataProvider.GetMeter() != null && this.dataProvider.GetMeter().IsEVC;
            }
        }

        /// <summary>
        /// Returns true even when no meter was available and nothing changed, so the result does
        /// not confirm the mode switch.
        /// </summary>
        public bool ChangeToConfigMode()
        {
            if( this.dataProvider != null && this.dataProvider.GetMeter() != null )
            {
                this.dataProvider.GetMeter().ChangeModeTo( MeterMode.Configuration );
            }

            return true;
        }

        public bool ChangeToNormalMode()
        {
            if( this.dataProvider != null && this.dataProvider.GetMeter() != null )
            {
                this.dataProvider.GetMeter().ChangeModeTo( MeterMode.Normal );
            }

            return true;
        }

        /// <summary>
        /// Passes GetMeter's result straight through, without the meter null check the other
        /// members apply.
        /// </summary>
        public IMeter Meter
        {
            get
            {
                return this.dataProvider.GetMeter();
            }
        }
    }
}
