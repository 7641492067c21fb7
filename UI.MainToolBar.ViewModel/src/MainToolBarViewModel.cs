using System.ComponentModel;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.Session;

namespace Norvatec.FlowGate500.UI.MainToolBar.ViewModel
{
    /// <summary>
    /// The main toolbar of the session's meter: its mode and the command that switches between
    /// operation and configuration mode.
    /// </summary>
    public class MainToolBarViewModel : INotifyPropertyChanged
    {
        public static RoutedCommand ChangeModeCommand = new RoutedCommand();

        /// <summary>
        /// The connection button; the main window handles it (asks, then disconnects and logs in again).
        /// </summary>
        public static RoutedCommand DisconnectCommand = new RoutedCommand();

        /// <summary>
        /// The toolbar is created after the login, so the session's meter is the toolbar's.
        /// </summary>
        private readonly IMeter meter = UserSession.ConnectedMeter;

        public MainToolBarViewModel()
        {
            if (meter != null)
            {
                meter.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "Mode")
                        OnPropertyChanged("Mode");
                };
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MeterMode Mode
        {
            get { return meter != null ? meter.Mode : MeterMode.Normal; }
        }

        /// <summary>
        /// The mode can be changed by a user who may write the mode command register.
        /// </summary>
        public void ChangeModeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = meter != null && meter.IsConnected && meter.Values.Contains(RegKey.CMD_SET_CONFIGMODE)
                           && meter.Values[RegKey.CMD_SET_CONFIGMODE].IsWriteAuthorized;
        }

        public void ChangeModeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            meter.ChangeConfigMode();
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
