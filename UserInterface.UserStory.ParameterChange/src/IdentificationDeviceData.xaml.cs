/*
 * A device data page with an EVC part. Every state query combines the page's own answer from
 * ChildViewBase with the EVC view's answer. Committing and starting data binding run on the page
 * first and then on the EVC view, under the same user story name.
 */
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    /// <summary>
    /// Interaction logic for IdentificationDeviceData.xaml; the EVC part of the page answers for itself.
    /// </summary>
    public partial class IdentificationDeviceData : ChildViewBase
    {
        public IdentificationDeviceData()
        {
            InitializeComponent();
            // The view model named in the XAML exists only after InitializeComponent.
            base.ViewModel = this.ViewModel;
        }

        public override bool ContainsUnwrittenChanges
        {
            // The || stops at the first true answer, so the EVC view is asked only when the page's
            // own part reports false. The same holds for the two properties below.
            get { return base.ContainsUnwrittenChanges || this.IdentificationDeviceDataEVCView.ContainsUnwrittenChanges; }
        }

        public override bool ContainsWritableValues
        {
            get { return base.ContainsWritableValues || this.IdentificationDeviceDataEVCView.ContainsWritableValues; }
        }

        public override bool HasValidationErrors
        {
            get { return base.HasValidationErrors || this.IdentificationDeviceDataEVCView.HasValidationErrors; }
        }

        public override void CommitChanges()
        {
            base.CommitChanges();
            this.IdentificationDeviceDataEVCView.CommitChanges();
        }

        public override void StartDataBinding(string userStoryName)
        {
            base.StartDataBinding(userStoryName);
            this.IdentificationDeviceDataEVCView.StartDataBinding(userStoryName);
        }
    }
}
