using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for SystemSettingsPreview.xaml
    /// </summary>
    public partial class SystemSettingsPreview : ChildViewBase
    {
        public SystemSettingsPreview()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }
    }
}
