using System.Windows;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for SystemSettingsPowerManagement.xaml
    /// </summary>
    public partial class SystemSettingsPowerManagement : ChildViewBase
    {
        public SystemSettingsPowerManagement()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }

        private void ChangeBattery1Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ExecuteBattery1Change();
        }

        private void ChangeBattery2Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ExecuteBattery2Change();
        }
    }
}
