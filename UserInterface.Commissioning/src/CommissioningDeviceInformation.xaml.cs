/*
 * Code-behind for the commissioning device information view: it loads its markup, then hands its
 * own view model to the ChildViewBase base class.
 */
namespace Norvatec.FlowGate500.UserInterface.Commissioning
{
    using UserInterface.UserStory.Base;

    /// <summary>
    /// Interaction logic for CommissioningDeviceInformation.xaml
    /// </summary>
    public partial class CommissioningDeviceInformation : ChildViewBase
    {
        public CommissioningDeviceInformation()
        {
            this.InitializeComponent();
            base.ViewModel = this.ViewModel;
        }

    }
}
