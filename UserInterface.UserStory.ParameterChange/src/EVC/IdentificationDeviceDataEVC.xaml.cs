/*
 * Code-behind for the EVC identification device data view: loads its markup, then passes its
 * ViewModel to the ChildViewBase ViewModel property.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    /// <summary>
    ///     Interaction logic for IdentificationDeviceDataEVC.xaml
    /// </summary>
    public partial class IdentificationDeviceDataEVC : ChildViewBase
    {
        #region ctor
        public IdentificationDeviceDataEVC()
        {
            InitializeComponent();
            base.ViewModel = this.ViewModel;
        }
        #endregion
    }
}
