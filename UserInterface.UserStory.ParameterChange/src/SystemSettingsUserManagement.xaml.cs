using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for SystemSettingsUserManagement.xaml
    /// </summary>
    public partial class SystemSettingsUserManagement : ChildViewBase
    {
        public SystemSettingsUserManagement()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }
    }
}
