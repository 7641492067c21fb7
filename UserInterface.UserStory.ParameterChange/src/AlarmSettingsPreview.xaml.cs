using ViewModel = Norvatec.FlowGate500.UI.ParameterModification.ViewModels.AlarmSettingsViewModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
	/// <summary>
    /// Interaction logic for AlarmSettingsPreview.xaml
    /// </summary>
    public partial class AlarmSettingsPreview 
    {
		/// <summary>
		/// Initializes a new instance of the AlarmSettingsPreview class.
		/// </summary>
        public AlarmSettingsPreview()
        {
            this.InitializeComponent();
			// The preview shares the AlarmSettingsViewModel type with the edit screen. It passes
			// its own XAML-created instance to the base class after InitializeComponent.
			base.ViewModel = this.ViewModel;
        }
    }
}
