using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.Overview.Resources;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Overview
{
    /// <summary>
    /// Interaction logic for Overview.xaml
    /// </summary>
    public sealed partial class Overview : ViewBase, IView
    {
        private string userStoryName;
        
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Overview"/> class.
        /// </summary>
        public Overview()
        {
            // Passed unchanged to the container and both child views in StartDataBinding, so all
            // parts bind under one user story name.
            userStoryName = "Overview";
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

            // Register keys for the volume counters, actual flow rate and gas velocity. This
            // screen marks them for continuous reading.
            ContinuousReadKeys = new List<string>
                                     {
                                         RegKey.REG_COUNTER_VM, 
                                         RegKey.REG_FLOWRATE_ACTUAL, 
                                         RegKey.REG_COUNTER_VMS,
                                         RegKey.REG_GASVELOCITY
                                     };
        }

        #endregion

        #region Implementation of IView

        /// <summary>
        /// Events that is fired when the user story and all logical childs are loaded.
        /// </summary>
        /// <param name="sender">The sender of the message.</param>
        /// <param name="e">The Argument.</param>
        public void UserStoryLoaded(object sender, RoutedEventArgs e)
        {
            StartDataBinding();
            // The container and both child views must have started binding before
            // FinalizeDataBinding is called.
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

        #region Override of BaseView

        /// <summary>
        /// Returns a value indicating whether the view contains written change.
        /// </summary>
        /// <value><c>true</c> if the view contains written changes; otherwise, <c>false</c>
        /// </value>
        public override bool ContainsUnwrittenChanges
        {
            get
            {
                // The overview only displays values, so it never reports pending edits.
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
            get
            {
                // No value on this screen can be written by the user.
                return false;
            }
        }

        /// <summary>
        /// Prepares the change data binding for change over.
        /// </summary>
        public override void CommitChanges() { ViewModel.CommitChanges(); }

        #endregion

        #region Implementation
        
        /// <summary>
        /// Starts the object binding.
        /// </summary>
        private void StartDataBinding()
        {
            // The container starts first, then the counter and measurement panels, all under the
            // same user story name.
            ViewModel.StartDataBinding(userStoryName);
            CounterReadersView.StartDataBinding(userStoryName);   
            MeasurementReadingsView.StartDataBinding(userStoryName);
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
