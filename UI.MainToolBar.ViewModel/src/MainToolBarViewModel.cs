using System.ComponentModel;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UI.ParameterModification.ViewModels;
using Norvatec.FlowGate500.UserInterface.Session;

namespace Norvatec.FlowGate500.UI.MainToolBar.ViewModel
{
    /// <summary>
    /// The main toolbar of the session's meter: its mode and the command that switches between
    /// operation and configuration mode, its lock, logbook and power states, serial number and
    /// metrology CRC.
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
                    if (e.PropertyName == "Mode" || e.PropertyName == "IsLocked" || e.PropertyName == "IsRecordLogFilled")
                        OnPropertyChanged(e.PropertyName);
                };

                // The power states are read and worked out as the power management screen does;
                // its mode and status registers stay read for the toolbar.
                PowerManagement = new SystemSettingsPowerManagementViewModel();
                PowerManagement.StartDataBinding("MainToolBar");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MeterMode Mode
        {
            get { return meter != null ? meter.Mode : MeterMode.Normal; }
        }

        public bool IsLocked
        {
            get { return meter != null && meter.Status.IsLocked; }
        }

        public bool IsRecordLogFilled
        {
            get { return meter != null && meter.Status.IsRecordLogFilled; }
        }

        /// <summary>
        /// Mains or battery supply and the states of both batteries; null without a meter.
        /// </summary>
        public SystemSettingsPowerManagementViewModel PowerManagement { get; private set; }

        public IValueInfoSet SerialNumber
        {
            get { return meter != null ? meter.GetDeviceSerial() : null; }
        }

        public IValueInfoSet MetrologyCrc
        {
            get { return meter != null ? meter.Values[RegKey.REG_MEROLOGY_CRC] : null; }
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
