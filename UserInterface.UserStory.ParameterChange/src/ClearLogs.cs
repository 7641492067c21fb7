/*
 * Clears logs through routed-command handlers. The can-execute handler asks the view model whether
 * clearing is allowed, and the executed handler hands the clear to the view model. The constructor
 * sets the tile title and shares the view model with the base class.
 */
namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
    using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
    using Norvatec.FlowGate500.UserInterface.ViewModelBase;

    /// <summary>
    /// Interaction logic for ClearLogs.xaml
    /// </summary>
    public partial class ClearLogs : ChildViewBase, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearLogs"/> class.
        /// </summary>
        public ClearLogs()
        {
            this.InitializeComponent();

            this.Title = ParameterChangeText.TileHeaderClearLogs;
            // Hands this view's own view model to ChildViewBase, so the base class and this view
            // hold the same instance.
            base.ViewModel = this.ViewModel;
        }
        private void ClearLogsCommandCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ViewModel.CanExecuteClearLogs();
        }

        private void ClearLogsCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.ViewModel.ClearLogs();
        }
    }
}
