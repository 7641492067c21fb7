using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for IdentificationDeviceInfoPreview.xaml
    /// </summary>
    public partial class IdentificationDeviceInfoPreview : ChildViewBase
    {
        public IdentificationDeviceInfoPreview()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }
    }
}
