using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.Overview.Resources;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Overview
{
    /// <summary>
    /// Interaction logic for OverviewEVC.xaml
    /// </summary>
    public sealed partial class OverviewEVC : ViewBase, IView
    {
        private string userStoryName;

        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OverviewEVC"/> class.
        /// </summary>
        public OverviewEVC()
        {
            // Passed unchanged to the container and every child view in StartDataBinding, so all
            // parts bind under one user story name.
            userStoryName = "OverviewEVC";
            // Creates the ViewModel container and the named child views from the XAML. They are
            // null before this call.
            InitializeComponent();

            Title = OverviewText.TitleOverview;

            // Only these roles are granted access to this screen.
            AccessGrantedForRoles = new List<UserRole>
                                        {
                                            UserRole.Service,
                                            UserRole.ProductionViewer,
                                            UserRole.ProductionUser,
                                            UserRole.MaintenanceViewer,
                                            UserRole.MaintenanceUser,
                                            UserRole.Owner
                                        };
        }

        #endregion

        #region Override of BaseView
        
        /// <summary>
        /// Returns a value indicating whether the view contains written change.
        /// </summary>
        /// <value><c>true</c> if the view contains written changes; otherwise, <c>false</c>
        /// </value>
        public override bool ContainsUnwrittenChanges
        {
            // The overview only displays values, so it never reports pending edits.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the view all user values are writable.
        /// </summary>
        /// <value><c>true</c> if the view all user values are writable; otherwise, <c>false</c>
        /// </value>
        public override bool ContainsWritableValues
        {
            // No value on this screen can be written by the user.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Prepares the change data binding for change over.
        /// </summary>
        public override void CommitChanges() { ViewModel.CommitChanges(); }

        #endregion

        #region Implementation of IView
        
        /// <summary>
        /// Events that is fired when the user story and all logical childs are loaded.
        /// </summary>
        /// <param name="sender">The sender of the message.</param>
        /// <param name="e">The Argument.</param>
        public void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            // The container and all three child views must have started binding before
            // FinalizeDataBinding is called.
            StartDataBinding();
            ViewModel.FinalizeDataBinding();
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the CounterReaders control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void CounterReadersPreviewMouseDown(
            object sender,
            MouseButtonEventArgs e)
        {
            // PreviewMouseDown tunnels, so the expander collapses before the clicked control
            // handles the press.
            MeasurementReadingsView.Expander.IsExpanded = false;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Starts the object binding.
        /// </summary>
        private void StartDataBinding()
        {
            ViewModel.StartDataBinding(userStoryName);
            CounterReadersEVCView.StartDataBinding(userStoryName);   
            MeasurementReadingsView.StartDataBinding(userStoryName);
            // The volume corrector panel exists only in this variant and binds after the other
            // panels, under the same name.
            VolumeCorrectorEVCView.StartDataBinding(userStoryName);
        }

        private void UserStoryUnloaded(object sender, RoutedEventArgs e)
        {
            // Only the container's binding is cleared here. WPF can raise Loaded again when the
            // view is reattached, which starts binding anew.
            ViewModel.ClearDataBinding();
        }

        #endregion
    }
}
