using System.Windows;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for DataArchiveSettings.xaml
    /// </summary>
    public partial class DataArchiveSettings : ChildViewBase
    {
        public DataArchiveSettings()
        {
            InitializeComponent();
            this.Title = ParameterChangeText.TileHeaderDataArchiveSettings;
            this.UserStoryName = "DataArchiveSettings";
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }

        private void DataArchiveSettings_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The view model finalizes its binding itself.
            this.StartDataBinding(this.UserStoryName);
        }

        private void DataArchiveSettings_OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.ViewModel.ClearDataBinding();
        }
    }
}
