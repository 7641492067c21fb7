/*
 * Code-behind for the general EVC volume correction view: loads its markup, then passes its
 * ViewModel to the ChildViewBase ViewModel property.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    /// <summary>
    ///     Interaction logic for VolumeCorrectionGeneralEVC.xaml
    /// </summary>
    public partial class VolumeCorrectionGeneralEVC : ChildViewBase
    {
        #region ctor
        public VolumeCorrectionGeneralEVC()
        {
            InitializeComponent();
            base.ViewModel = this.ViewModel;
        }
        #endregion
    }
}
