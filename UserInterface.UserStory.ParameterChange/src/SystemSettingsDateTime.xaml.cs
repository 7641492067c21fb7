using System.Windows;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for SystemSettingsDateTime.xaml
    /// </summary>
    public partial class SystemSettingsDateTime : ChildViewBase
    {
        public SystemSettingsDateTime()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }

        private void SynchronizeWithPcClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.SynchronizeDateAndTimeWithPc();
        }

        private void SetTimezoneClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.SetDeviceTimezone();
        }
    }
}
