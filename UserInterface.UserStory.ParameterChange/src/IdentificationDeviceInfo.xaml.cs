/*
 * A device information page built like IdentificationDeviceData. Each state query is true if the
 * page's own part or its EVC view says so. Committing and starting data binding run on the page
 * and then on the EVC view.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for IdentificationDeviceInfo.xaml; the EVC part of the page answers for itself.
    /// </summary>
    public partial class IdentificationDeviceInfo : ChildViewBase
    {
        public IdentificationDeviceInfo()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }

        public override bool ContainsUnwrittenChanges
        {
            get { return base.ContainsUnwrittenChanges || this.IdentificationDeviceInfoEVCView.ContainsUnwrittenChanges; }
        }

        public override bool ContainsWritableValues
        {
            get { return base.ContainsWritableValues || this.IdentificationDeviceInfoEVCView.ContainsWritableValues; }
        }

        public override bool HasValidationErrors
        {
            get { return base.HasValidationErrors || this.IdentificationDeviceInfoEVCView.HasValidationErrors; }
        }

        public override void CommitChanges()
        {
            base.CommitChanges();
            // Runs after the page's own commit, so if that commit throws, the EVC view's changes
            // stay uncommitted.
            this.IdentificationDeviceInfoEVCView.CommitChanges();
        }

        public override void StartDataBinding(string userStoryName)
        {
            // Both calls get the same name. The page's own binding starts before the EVC view's.
            base.StartDataBinding(userStoryName);
            this.IdentificationDeviceInfoEVCView.StartDataBinding(userStoryName);
        }
    }
}
