using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// Interaction logic for MessageUserCtrl.xaml: a message over the view with up to four buttons.
    /// </summary>
    public partial class MessageUserCtrl : UserControl
    {
        private int clickedButtonIndex;
        private DispatcherFrame waitForButton;

        public MessageUserCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the message and blocks until a button is pressed; returns that button's index
        /// (A = 0, B = 1, C = 2, D = 3). A button without a caption is not shown. Called from another
        /// thread, the call runs on the control's thread and the caller waits for it.
        /// </summary>
        public int ShowMessageScreen(string message, MessageType type, string buttonA, string buttonB = "", string buttonC = "",
                                     string buttonD = "", object parameter = null)
        {
            if (!CheckAccess())
            {
                return Dispatcher.Invoke(new Func<int>(() => ShowMessageScreen(message, type, buttonA, buttonB, buttonC, buttonD, parameter)));
            }

            MessageText.Text = message;
            MessageBorder.BorderBrush = type == MessageType.Error ? Brushes.Red
                                        : type == MessageType.Warning ? Brushes.Orange
                                        : type == MessageType.Successful ? Brushes.Green
                                        : Brushes.Gray;
            SetButton(ButtonA, buttonA);
            SetButton(ButtonB, buttonB);
            SetButton(ButtonC, buttonC);
            SetButton(ButtonD, buttonD);

            clickedButtonIndex = -1;
            Visibility = Visibility.Visible;
            waitForButton = new DispatcherFrame();
            Dispatcher.PushFrame(waitForButton);
            Visibility = Visibility.Collapsed;

            return clickedButtonIndex;
        }

        private static void SetButton(Button button, string caption)
        {
            button.Content = caption;
            button.Visibility = string.IsNullOrEmpty(caption) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            clickedButtonIndex = Array.IndexOf(new[] { ButtonA, ButtonB, ButtonC, ButtonD }, sender);
            waitForButton.Continue = false;
        }
    }
}
