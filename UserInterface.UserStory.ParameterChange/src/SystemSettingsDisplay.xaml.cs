using System.Windows;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for SystemSettingsDisplay.xaml
    /// </summary>
    public partial class SystemSettingsDisplay : ChildViewBase
    {
        public SystemSettingsDisplay()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }

        private void LcdTestClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.StartLcdTest();
        }
    }
}
