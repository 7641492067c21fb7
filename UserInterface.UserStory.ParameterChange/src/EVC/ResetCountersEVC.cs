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
    /// Interaction logic for ResetCountersEVC.xaml
    /// </summary>
    public partial class ResetCountersEVC : ChildViewBase, IView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResetCountersEVC"/> class.
        /// </summary>
        public ResetCountersEVC()
        {
            this.InitializeComponent();

            this.Title = ParameterChangeText.TileHeaderResetCounters;
            this.UserStoryName = "ResetCountersEVC";
            // The view model is set by InitializeComponent, so this assignment must follow it.
            base.ViewModel = this.ViewModel;
        }

        /// <summary>
        /// Commits the changes made in the user story to its service layer.
        /// </summary>
        public override void CommitChanges()
        {
            this.ViewModel.CommitChanges();
            // Updates were stopped when the field got focus; resuming them after writing shows
            // device values again.
            this.ViewModel.CounterVb.EnablePeriodUpdates();
        }

        /// <summary>
        ///  Start the data binding again that was stopped before when the user story was deactivated.
        /// </summary>
        /// <param name="userStoryName">The name of the starting user story.</param>
        public override void StartDataBinding(string userStoryName)
        {
            base.StartDataBinding(userStoryName);
            // Base binding starts first, then the view model's own.
            this.ViewModel.StartDataBinding(userStoryName);
        }

        /// <summary>
        /// Executes the ResetAllCounters command.
        /// </summary>
        /// <param name="sender">The object where the command handler is attached to.</param>
        /// <param name="e">The event data for the command.</param>
        public void ResetAllCountersExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Called by ResetCounters after its reset; this only resumes CounterVb updates and
            // resets nothing itself.
            this.ViewModel.CounterVb.EnablePeriodUpdates();
        }

        /// <summary>
        /// Determines whether this commands can be executed.
        /// </summary>
        /// <returns>
        /// True if method can be executed, otherwise false.
        /// </returns>
        public bool SetCountersCanExecute()
        {
            // Enabled only with unwritten edits and no validation errors; ResetCounters also calls
            // this for its own Set button.
            return this.ViewModel.ContainsUnwrittenChanges && !this.HasValidationErrors;
        }

        /// <summary>
        /// Executes the SetChanges command.
        /// </summary>
        /// <param name="sender">The object where the command handler is attached to.</param>
        /// <param name="e">The event data for the command.</param>
        public void SetCountersExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Writes first, then resumes updates, so the written value is what is read back.
            ViewModel.CommitChanges();
            ViewModel.CounterVb.EnablePeriodUpdates();
        }

        private void CounterVbOnGotFocus(object sender, RoutedEventArgs e)
        {
            // Stops periodic updates while the field is edited, so incoming values do not replace
            // typed input.
            this.ViewModel.CounterVb.DisablePeriodUpdates();
        }
    }
}
