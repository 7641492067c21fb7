namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Linq;
    using Norvatec.FlowGate500.UserInterface.UserStory.Base;
    using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.Resources;
    using Norvatec.FlowGate500.UI.ParameterModification.ViewModels.EVC;
    using Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC;
    using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;

    /// <summary>
    /// Interaction logic for ResetCounters.xaml
    /// </summary>
    public partial class ResetCounters : ChildViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResetCounters"/> class.
        /// </summary>
        public ResetCounters()
        {
            this.InitializeComponent();

            this.Title = ParameterChangeText.TileHeaderResetCounters;
            this.UserStoryName = "ResetCounters";
            // The view model is set by InitializeComponent, so this assignment must follow it.
            base.ViewModel = this.ViewModel;
        }

        /// <summary>
        /// Commits the changes made in the user story to its service layer.
        /// </summary>
        public override void CommitChanges()
        {
            this.ViewModel.CommitChanges();
            // Local counters are written and their updates resumed before the nested EVC view
            // commits its own.
            this.ViewModel.CounterVm.EnablePeriodUpdates();
            this.ViewModel.CounterReverse.EnablePeriodUpdates();
            this.ResetCountersEVC.CommitChanges();
        }

        /// <summary>
        ///  Start the data binding again that was stopped before when the user story was deactivated.
        /// </summary>
        /// <param name="userStoryName">The name of the starting user story.</param>
        public override void StartDataBinding(string userStoryName)
        {
            base.StartDataBinding(userStoryName);
            this.ViewModel.StartDataBinding(userStoryName);
            // The nested EVC view is restarted too, otherwise its counter stays unbound.
            this.ResetCountersEVC.StartDataBinding(userStoryName);
        }

        private void CounterVm_OnGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            this.ViewModel.CounterVm.DisablePeriodUpdates();
        }

        /// <summary>
        /// Determines whether this commands can be executed.
        /// </summary>
        /// <param name="sender">The object where the command handler is attached to.</param>
        /// <param name="e">The event data for the command.</param>
        private void ResetAllCountersCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the view model allows a reset of all counters.
            e.CanExecute = this.ViewModel.CanExecuteResetAllCounters();
        }

        /// <summary>
        /// Executes the ResetAllCounters command.
        /// </summary>
        /// <param name="sender">The object where the command handler is attached to.</param>
        /// <param name="e">The event data for the command.</param>
        private void ResetAllCountersExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Resets this device's counters; the EVC child only resumes its own updates.
            this.ViewModel.ResetCounters();
            this.ViewModel.CounterVm.EnablePeriodUpdates();
            // ChildView may be null; then the EVC part is skipped.
            if (ResetCountersEVC.ChildView != null)
            {
                ((ResetCountersEVC)ResetCountersEVC.ChildView).ResetAllCountersExecuted(sender, e);
            }

            // Refresh the Connected Device Only //
            this.ViewModel.CounterVm.EnablePeriodUpdates();
            // Reverse counter updates are resumed as well, in case its field had focus.
            this.ViewModel.CounterReverse.EnablePeriodUpdates();
        }

        /// <summary>
        /// Determines whether this commands can be executed.
        /// </summary>
        /// <param name="sender">The object where the command handler is attached to.</param>
        /// <param name="e">The event data for the command.</param>
        private void SetCountersCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // No validation errors and unwritten changes here or in the EVC child; for example, a
            // clean view with an edited EVC counter still enables Set.
            e.CanExecute = !this.HasValidationErrors && (this.ViewModel.ContainsUnwrittenChanges || (this.ResetCountersEVC.ChildView != null && ((EVC.ResetCountersEVC)ResetCountersEVC.ChildView).SetCountersCanExecute()));
        }

        /// <summary>
        /// Executes the SetChanges command.
        /// </summary>
        /// <param name="sender">The object where the command handler is attached to.</param>
        /// <param name="e">The event data for the command.</param>
        private void SetCountersExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Writes first and then resumes updates on both counters, so they show the written
            // values.
            this.ViewModel.CommitChanges();
            this.ViewModel.CounterVm.EnablePeriodUpdates();
            this.ViewModel.CounterReverse.EnablePeriodUpdates();
            // The EVC child is written only when it exists.
            if (ResetCountersEVC.ChildView != null)
            {
                ((ResetCountersEVC)ResetCountersEVC.ChildView).SetCountersExecuted(sender, e);
            }
        }

        /// <summary>
        /// Stops periodic updates while the field is edited, so incoming values do not replace
        /// typed input.
        /// </summary>
        private void CounterVMOnGotFocus(object sender, RoutedEventArgs e)
        {
            this.ViewModel.CounterVm.DisablePeriodUpdates();
        }

        /// <summary>
        /// Same as above, for the reverse counter.
        /// </summary>
        private void CounterReverseOnGotFocus(object sender, RoutedEventArgs e)
        {
            this.ViewModel.CounterReverse.DisablePeriodUpdates();
        }
    }

    /// <summary>
    /// Combines several bound booleans into one; "OR" gives true if any is true, otherwise all must
    /// be true.
    /// </summary>
    public class MultiBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter, or any text other than "OR", means AND.
            if (parameter == null)
            {
                parameter = "AND";
            }
            switch (parameter.ToString())
            {
                case "OR":
                    // Empty values give false here; a non-bool value throws on the cast.
                    return values.Cast<bool>().Any(x => x);
                default:
                    // Empty values give true here; for example, true and false give false, while
                    // OR would give true.
                    return values.Cast<bool>().All(x => x);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; the combined value cannot be split back.
            throw new NotSupportedException();
        }
    }
}
