/*
 * Code-behind for the EVC alarm settings view: loads its markup, then passes its ViewModel to the
 * ChildViewBase ViewModel property.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    /// <summary>
    ///     Interaction logic for AlarmSettingsEVC.xaml
    /// </summary>
    public partial class AlarmSettingsEVC : ChildViewBase
    {
        public AlarmSettingsEVC()
        {
            InitializeComponent();
            base.ViewModel = this.ViewModel;
        }
    }
}
