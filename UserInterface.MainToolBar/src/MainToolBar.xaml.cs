/*
 * WPF toolbar control whose code-behind forwards a change-mode command's routed CanExecute and
 * Executed events, unchanged, to ViewModel.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Norvatec.FlowGate500.UserInterface.MainToolBar
{
    /// <summary>
    /// MainToolBar
    /// </summary>
    public partial class MainToolBar : UserControl
    {
        public MainToolBar()
        {
            // Loads the control's XAML markup.
            InitializeComponent();
        }

        /// <summary>
        /// Passes sender and arguments through untouched, leaving the enable decision to ViewModel.
        /// </summary>
        private void ChangeModeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ViewModel.ChangeModeCanExecute(sender, e);
        }

        private void ChangeModeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.ChangeModeExecuted(sender, e);
        }
    }
}
