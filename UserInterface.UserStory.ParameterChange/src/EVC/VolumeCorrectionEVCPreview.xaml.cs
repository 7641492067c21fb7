/*
 * Code-behind for the EVC volume correction preview: loads its markup, then hands its ViewModel to
 * ChildViewBase.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    /// <summary>
    ///     Interaction logic for VolumeCorrectionEVCPreview.xaml
    /// </summary>
    public partial class VolumeCorrectionEVCPreview : ChildViewBase
    {
        public VolumeCorrectionEVCPreview()
        {
            InitializeComponent();
            base.ViewModel = this.ViewModel;
        }
    }
}
