/*
 * Presents one screen made of two child views, a device info view and a device limits view, and
 * makes them act as a single view. Each state query is true when either child reports it, and
 * committing writes the info view first, then the limits view. When the screen loads, the view
 * model starts binding under the same name, then each child does, and only then is the view
 * model's binding finalized. Unloading clears only the view model's binding.
 */
using System.Windows;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    public partial class Identification : ChildViewBase, IView
    {
        #region Fields

        /// <summary>
        /// Passed unchanged to every StartDataBinding call, so the view model and both children
        /// bind under one name.
        /// </summary>
        private string userStoryName = "Identification";

        #endregion

        #region Constructors

        public Identification()
        {
            InitializeComponent();
            // Hands this view's ViewModel to the base class after the XAML components exist.
            base.ViewModel = this.ViewModel;
        }

        #endregion

        #region Properties

        public override bool ContainsWritableValues
        {
            get
            {
                return (IdentificationDeviceInfoView.ContainsWritableValues ||
                        IdentificationDeviceLimitsView.ContainsWritableValues);
            }
        }

        public override bool ContainsUnwrittenChanges
        {
            get
            {
                return (IdentificationDeviceInfoView.ContainsUnwrittenChanges ||
                        IdentificationDeviceLimitsView.ContainsUnwrittenChanges);
            }
        }

        public override bool HasValidationErrors
        {
            get
            {
                return (IdentificationDeviceInfoView.HasValidationErrors ||
                        IdentificationDeviceLimitsView.HasValidationErrors);
            }
        }

        #endregion

        #region Methods

        public override void CommitChanges()
        {
            IdentificationDeviceInfoView.CommitChanges();
            IdentificationDeviceLimitsView.CommitChanges();
        }

        public void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            StartDataBinding();
            // Runs only after StartDataBinding has set up the view model and both children.
            ViewModel.FinalizeDataBinding();
        }

        #endregion

        #region Helper methods

        private void StartDataBinding()
        {
            ViewModel.StartDataBinding(userStoryName);
            IdentificationDeviceInfoView.StartDataBinding(userStoryName);
            IdentificationDeviceLimitsView.StartDataBinding(userStoryName);
        }

        private void UserStoryUnloaded(object sender, RoutedEventArgs e)
        {
            // The children's bindings are not cleared here.
            ViewModel.ClearDataBinding();
        }
        #endregion
    }
}
