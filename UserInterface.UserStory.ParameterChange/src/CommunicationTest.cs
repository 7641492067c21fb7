/*
 * Lets the user switch a communication test mode on and off, and keeps the toggle button's caption
 * in step with the view model's IsTestModeEnabled flag. The command handler passes the toggle to
 * the view model and then relabels the button. If the view is stopped while test mode is on, an
 * overlay asks whether to deactivate it. A dialog result of 0 disables test mode, and Stop returns
 * true whatever the answer.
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

    /// <summary>
    /// Interaction logic for CommunicationTest.xaml
    /// </summary>
    public partial class CommunicationTest : ChildViewBase, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationTest"/> class.
        /// </summary>
        public CommunicationTest()
        {
            this.InitializeComponent();
            base.ViewModel = this.ViewModel;
        }

        private void ToogleTestModeExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.ViewModel.ToogleTestMode();
            // The flag is read after the toggle, so the caption offers the opposite action: when
            // test mode is enabled it shows the disable text, and when it is disabled it shows the
            // enable text.
            this.ToggleTestModeButton.Content = this.ViewModel.IsTestModeEnabled ? ParameterChangeText.ButtonDisableTestmode : ParameterChangeText.ButtonEnableTestmode;
        }

        private void ToogleTestModeCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ViewModel.CanExecuteToggleTestMode;
        }

        /// <summary>
        /// Determines whether this class has been deactivated.
        /// </summary>
        /// <returns>
        /// True if successful, otherwise false.
        /// </returns>
        public override bool Stop()
        {
            if (this.ViewModel.IsTestModeEnabled)
            {
                this.OverlayDialog.Visibility = Visibility.Visible;

                int result = this.OverlayDialog.ShowMessageScreen(
                    ParameterChangeText.DialogMessageDisableTestMode,
                    MessageType.Question,
                    ParameterChangeText.DialogButtonDeactivateTestMode,
                    ParameterChangeText.DialogButtonKeepTestModeActivated);

                // A result of 0 disables test mode. Any other result leaves it enabled, and the
                // view still stops.
                if (result == 0)
                {
                    this.ViewModel.DisableTestMode();
                }
            }

            // Refreshes the caption whether the dialog was skipped, changed the mode or kept it.
            this.ToggleTestModeButton.Content = this.ViewModel.IsTestModeEnabled ? ParameterChangeText.ButtonDisableTestmode : ParameterChangeText.ButtonEnableTestmode;
            return true;
        }
    }
}
