/*
 * Shows a fill-in form dialog through a view model and blocks the caller until a button is chosen.
 * ShowDialogFillIn copies its arguments into the view model, marks the result as -1, makes the
 * control visible and then pumps the dispatcher until the button index changes. The view model's
 * OnMessageScreenDialog event ends the wait: the handler hides the control, signals the wait
 * handle and forwards the event to this control's own subscribers. The view model is only created
 * in UserControlLoaded, so every member that reads ViewModel needs the control to have loaded
 * first. After the call returns, ClickedButtonIndex, MessageTag and GetInputStrings read the
 * results from that same view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Norvatec.FlowGate500.UserInterface.UserStory.Base.ViewModels;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// Interaction logic for DialogFormularUserCtrl.xaml
    /// </summary>
    public partial class DialogFormularUserCtrl : UserControl
    {
        /// <summary>
        /// Serves only as a 20 ms pause in the wait loop; Set from the view model event lets the
        /// current pause end early.
        /// </summary>
        WaitHandle _waitOnMessageBoxResult = new AutoResetEvent(false);

        public event EventHandler OnMessageScreenDialog;

        public DialogFormularUserCtrl()
        {
            InitializeComponent();
        }
        
        public int ClickedButtonIndex
        {
            get { return ViewModel.MessageResultButtonIndex; }
        }

        public string MessageTag
        {
            get { return ViewModel.MessageTag; }
        }

        internal DialogFomularUserCtrlViewModel ViewModel
        {
            get { return DataContext as DialogFomularUserCtrlViewModel; }
            set { DataContext = value; }
        }

        public System.Collections.Generic.List<String> GetInputStrings()
        {
            return ViewModel.GetInputStrings();
        }

        public int ShowDialogFillIn(
            string headText = "Head text.",
            string btnAContent = "OK",
            string btnBContent = "Cancel",
            string btnCContent = "",
            string messageTag = "",
            int dialogWidth = 500,
            int dialogHeight = 360,
            int textboxWidth = 180,
            int textboxHeight = 32,
            bool allTextLabelsHidden = false,
            bool allInputTextHidden = false,
            System.Collections.Generic.List<String> initTexts = null)
        {
            // A value of -1 means no button has been chosen yet, and the loop below keeps waiting
            // while it stays at -1.
            ViewModel.MessageResultButtonIndex = -1;
            ViewModel.HeadText = headText;
            ViewModel.ButtonAText = btnAContent;
            ViewModel.ButtonBText = btnBContent;
            ViewModel.ButtonCText = btnCContent;
            ViewModel.MessageTag = messageTag;
            ViewModel.DialogWidth = dialogWidth;
            ViewModel.DialogHeight = dialogHeight;
            ViewModel.TextBoxWidth = textboxWidth;
            ViewModel.TextInputHeight = textboxHeight;
            ViewModel.FormularScreenVisibility = Visibility.Visible;
            ViewModel.AllTextLabelsHidden = allTextLabelsHidden;
            ViewModel.AllInputTextHidden = allInputTextHidden;
            ViewModel.AllTexts = initTexts;
            // Removing the handler before adding it keeps a single subscription when the dialog is
            // shown several times on the same view model.
            ViewModel.OnMessageScreenDialog -=  ViewModelOnMessageScreenDialog;
            ViewModel.OnMessageScreenDialog +=  ViewModelOnMessageScreenDialog;
            this.Visibility = Visibility.Visible;
            do 
            {
                // Empty lambda needed as filler
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (ThreadStart)delegate() { });
                _waitOnMessageBoxResult.WaitOne(20);
            } while (ViewModel.MessageResultButtonIndex == -1);

            return ViewModel.MessageResultButtonIndex;
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            // Each run replaces the DataContext with a fresh view model, which drops any texts and
            // result held by the previous one.
            ViewModel = new DialogFomularUserCtrlViewModel();
        }

        void ViewModelOnMessageScreenDialog(object sender, EventArgs e)
        {
            // The order matters: the control is hidden and the wait loop is released before
            // outside subscribers hear of the result.
            this.Visibility = Visibility.Collapsed;
            ((AutoResetEvent)_waitOnMessageBoxResult).Set();
            if (OnMessageScreenDialog != null)
            {
                OnMessageScreenDialog(this, new EventArgs());
            }
        }
    }
}
