/*
 * Code-behind for a calibration readings child view. The constructor hides the pressure and
 * temperature info controls and flattens one grid row when the session meter is not an EVC meter.
 * The reset-coefficients command handlers route to the FlowCalibrationViewModel in DataContext.
 * CanExecute asks the view model whether a reset is allowed. Executed first asks the user to
 * confirm, using the message screen of the enclosing FlowCalibration view.
 */
using System.Windows;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using System.Windows.Input;
using System.Windows.Controls;
using Norvatec.FlowGate500.UI.CalibrationEVC.ViewModels;
using Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources;
// the view models' assembly has a CalibrationText of its own
using CalibrationText = Norvatec.FlowGate500.UserInterface.UserStory.Calibration.Resources.CalibrationText;
using Norvatec.FlowGate500.UserInterface.Session;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Calibration
{
    public partial class FlowCalibrationReadings : ChildViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlowCalibrationReadings"/> class.
        /// </summary>
        public FlowCalibrationReadings()
        {
            this.InitializeComponent();

            // remove verification settings if no corrector is selected
            if (UserSession.IsEvcMeter == false)
            {
                this.ValueInfoPressure.Visibility = Visibility.Collapsed;
                this.ValueInfoTemperature.Visibility = Visibility.Collapsed;
                // Row index 2 is also given zero height, so the grid reserves no space for it.
                this.LayoutGrid.RowDefinitions[2].Height = new GridLength(0);
            }
        }
        private void ResetCoefficientsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The confirmation dialog belongs to the enclosing FlowCalibration, found by walking
            // up the visual tree, so this view must sit inside one.
            FlowCalibration flowCalibration = UIHelper.FindVisualParent<FlowCalibration>(this);
            object resourceFind = flowCalibration.FindName("MessageScreen");
            if (resourceFind != null)
            {
                (resourceFind as MessageUserCtrl).Visibility = Visibility.Visible;
                MessageUserCtrl msgControl = resourceFind as MessageUserCtrl;
                int val = msgControl.ShowMessageScreen(CalibrationText.MsgBoxResetCoefficientsOnCalMode, MessageType.YesNo, CalibrationText.MsgBoxButtonOK, CalibrationText.MsgBoxButtonCancel, string.Empty, string.Empty, null);
                // A result of 0 is treated as confirmation and 1 as cancel; any other value does
                // nothing.
                switch (val)
                {
                    case 0:
                        FlowCalibrationViewModel userContent = this.DataContext as FlowCalibrationViewModel;
                        if (userContent != null)
                        {
                            // The reset runs only when DataContext is a FlowCalibrationViewModel,
                            // and null is passed as the command parameter.
                            userContent.ResetCoefficientsExecuted(null);
                        }
                        break;
                    case 1:
                        //cancel
                        break;
                }
                // The event is marked handled only when the message screen was found; otherwise
                // the command keeps routing.
                e.Handled = true;
            }
        }

        private void ResetCoefficientsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.DataContext is FlowCalibrationViewModel)
            {
                e.CanExecute = ((FlowCalibrationViewModel)this.DataContext).CanResetCoefficients(sender);
            }
            else
            {
                // Without a FlowCalibrationViewModel the command stays disabled.
                e.CanExecute = false;
            }
        }
    }
}
