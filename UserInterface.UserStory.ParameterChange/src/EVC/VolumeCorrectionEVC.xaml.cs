/*
 * Puts three parameter parts of the volume corrector (general, compressibility and replacement) on
 * one page and answers for them as one. Unwritten changes, writable values and validation errors
 * are reported if any part has them, a restart is reported only if the general part needs one, and
 * committing commits all three. Loading starts the container's view model and then each part under
 * one fixed name before finalizing, and unloading clears the binding of that name.
 */
using System.Windows;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    /// <summary>
    /// Interaction logic for VolumeCorrectionEVC.xaml: base conditions, compressibility and
    /// replacement values on one page.
    /// </summary>
    public partial class VolumeCorrectionEVC : ChildViewBase
    {
        /// <summary>
        /// The fixed name under which the container and all three parts start their data binding,
        /// so that finalizing and clearing use the same name as the parts.
        /// </summary>
        private readonly string userStoryName = "VolumeCorrectionEVC";

        public VolumeCorrectionEVC()
        {
            InitializeComponent();
            base.ViewModel = this.ViewModel;
        }

        public override bool ContainsUnwrittenChanges
        {
            get
            {
                return VolumeCorrectionGeneralEVCView.ContainsUnwrittenChanges ||
                       VolumeCorrectionCompressibilityEVCView.ContainsUnwrittenChanges ||
                       VolumeCorrectionReplacementEVCView.ContainsUnwrittenChanges;
            }
        }

        public override bool ContainsWritableValues
        {
            get
            {
                return VolumeCorrectionGeneralEVCView.ContainsWritableValues ||
                       VolumeCorrectionCompressibilityEVCView.ContainsWritableValues ||
                       VolumeCorrectionReplacementEVCView.ContainsWritableValues;
            }
        }

        public override bool HasValidationErrors
        {
            get
            {
                return VolumeCorrectionGeneralEVCView.HasValidationErrors ||
                       VolumeCorrectionCompressibilityEVCView.HasValidationErrors ||
                       VolumeCorrectionReplacementEVCView.HasValidationErrors;
            }
        }

        public override bool RequiresRestart
        {
            // Only the general part is asked here. The compressibility and replacement parts never
            // make this property true.
            get { return VolumeCorrectionGeneralEVCView.RequiresRestart; }
        }

        public override void CommitChanges()
        {
            // Commits part by part in this order and does not check HasValidationErrors first. A
            // part that throws stops the parts after it from being committed.
            VolumeCorrectionGeneralEVCView.CommitChanges();
            VolumeCorrectionCompressibilityEVCView.CommitChanges();
            VolumeCorrectionReplacementEVCView.CommitChanges();
        }

        private void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            // The parts start under the container's name; finalizing takes them up together.
            ViewModel.StartDataBinding(userStoryName);
            VolumeCorrectionGeneralEVCView.StartDataBinding(userStoryName);
            VolumeCorrectionCompressibilityEVCView.StartDataBinding(userStoryName);
            VolumeCorrectionReplacementEVCView.StartDataBinding(userStoryName);
            ViewModel.FinalizeDataBinding();
        }

        private void UserStoryUnloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ClearDataBinding();
        }
    }
}
