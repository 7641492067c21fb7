/*
 * Code-behind for the EVC volume correction replacement view: loads its markup, then passes its
 * ViewModel to the ChildViewBase ViewModel property.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    /// <summary>
    ///     Interaction logic for VolumeCorrectionReplacementEVC.xaml
    /// </summary>
    public partial class VolumeCorrectionReplacementEVC : ChildViewBase
    {
        #region ctor
        public VolumeCorrectionReplacementEVC()
        {
            InitializeComponent();
            base.ViewModel = this.ViewModel;
        }
        #endregion
    }
}
