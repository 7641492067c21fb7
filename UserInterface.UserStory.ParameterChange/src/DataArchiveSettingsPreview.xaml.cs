using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for DataArchiveSettingsPreview.xaml
    /// </summary>
    public partial class DataArchiveSettingsPreview : ChildViewBase
    {
        public DataArchiveSettingsPreview()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }
    }
}
