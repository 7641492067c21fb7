/*
 * Clears logs for the EVC variant. Its can-execute check and its clear action are public methods
 * with no arguments instead of routed-command handlers, so other code can call them directly. Both
 * forward to the view model.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
    using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;

    /// <summary>
    /// Interaction logic for ClearLogsEVC.xaml
    /// </summary>
    public partial class ClearLogsEVC : ChildViewBase, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearLogsEVC"/> class.
        /// </summary>
        public ClearLogsEVC()
        {
            this.InitializeComponent();

            this.Title = ParameterChangeText.TileHeaderClearLogs;
            base.ViewModel = this.ViewModel;
        }

        /// <summary>
        /// Returns the view model's answer unchanged; nothing here checks the state of the view.
        /// </summary>
        public bool ClearLogsCommandCanExecute()
        {
            return this.ViewModel.CanExecuteClearLogs();
        }
        public void ClearLogsCommandExecuted()
        {
            this.ViewModel.ClearLogs();
        }
    }
}
