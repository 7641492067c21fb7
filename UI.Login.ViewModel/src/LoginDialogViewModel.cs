using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter;
using Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts;
using Norvatec.FlowGate500.Domain.MeterAccess;
using Norvatec.FlowGate500.Domain.MeterAccess.Contracts;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.AppSettings;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.UserInterface.Session;

namespace Norvatec.FlowGate500.UI.Login.ViewModel
{
    /// <summary>
    /// The login dialog: connects to the meter on the chosen serial port (as the display user),
    /// offers the user groups the meter enables and logs in as the chosen one. The connect runs on
    /// a worker; its answer comes back on the caller's synchronization context (the UI thread),
    /// or on the worker when there is none.
    /// </summary>
    public class LoginDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Baud rate used instead of the configured one while Alt is held on connect.
        /// </summary>
        private const int FallbackBaudRate = 9600;

        private IList<string> portNames = new List<string>();
        private string selectedPortName;
        private IList<Users> userGroups = new List<Users>();
        private Users? selectedUserGroup;
        private bool rememberPassword;

        /// <summary>
        /// The meter connected by the dialog and not yet handed to the session.
        /// </summary>
        private IMeter meter;

        private string deviceSerial;

        /// <summary>
        /// The running connect; a connect that is no longer this one was cancelled.
        /// </summary>
        private object connectAttempt;

        public event EventHandler<ConnectResponseArgs> ConnectResponse;

        public event EventHandler<LoginResponseArgs> LoginResponse;

        /// <summary>
        /// The dialog closes on a granted LoginResponse; the view listens here as well.
        /// </summary>
#pragma warning disable 67
        public event EventHandler LoginDialogClosed;
#pragma warning restore 67

        public event PropertyChangedEventHandler PropertyChanged;

        public IList<string> PortNames
        {
            get { return portNames; }
            private set
            {
                portNames = value;
                OnPropertyChanged("PortNames");
            }
        }

        public string SelectedPortName
        {
            get { return selectedPortName; }
            set
            {
                selectedPortName = value;
                OnPropertyChanged("SelectedPortName");
            }
        }

        public IList<Users> UserGroups
        {
            get { return userGroups; }
            private set
            {
                userGroups = value;
                OnPropertyChanged("UserGroups");
            }
        }

        public Users? SelectedUserGroup
        {
            get { return selectedUserGroup; }
            set
            {
                selectedUserGroup = value;
                OnPropertyChanged("SelectedUserGroup");
            }
        }

        public string Password { get; set; }

        /// <summary>
        /// Whether the password is stored for the connected device (per serial number).
        /// </summary>
        public bool RememberPassword
        {
            get { return rememberPassword; }
            set
            {
                rememberPassword = value;
                OnPropertyChanged("RememberPassword");
            }
        }

        /// <summary>
        /// Lists the serial ports, plus the configured one (settings or /CONNECT:) if the system
        /// does not list it. The dialog calls this whenever it goes back to the port selection, so
        /// a meter connected but not logged in is released here.
        /// </summary>
        public void RefreshPortNames()
        {
            if (meter != null)
            {
                meter.Dispose();
                meter = null;
            }

            var names = SerialPort.GetPortNames().ToList();
            var configured = Convert.ToString(AppSettingsService.AppSettings[Names.PortName].Value);
            if (!string.IsNullOrEmpty(configured) && !names.Contains(configured))
            {
                names.Add(configured);
            }

            PortNames = names;
            if (!names.Contains(SelectedPortName))
            {
                SelectedPortName = names.Contains(configured) ? configured : names.FirstOrDefault();
            }
        }

        /// <summary>
        /// Connects to the meter on the selected port as the display user; answers with
        /// ConnectResponse.
        /// </summary>
        public void ConnectToMeter(bool useFallbackBaudRate)
        {
            var context = SynchronizationContext.Current;
            var attempt = new object();
            connectAttempt = attempt;
            MeterManager.SetSerialPort(SelectedPortName);

            // The meter takes the settings when it connects; the configured rate is restored then.
            var baudRate = AppSettingsService.AppSettings[Names.BaudRate].Value;
            if (useFallbackBaudRate)
            {
                AppSettingsService.AppSettings[Names.BaudRate].Value = FallbackBaudRate;
            }

            Task.Run(() =>
            {
                var connectingMeter = MeterFactory.CreateFlowsic500ModbusMeter(new User { ID = (int)Users.Display }, string.Empty);
                var result = connectingMeter.Connect();
                SendOrPostCallback done = state =>
                {
                    AppSettingsService.AppSettings[Names.BaudRate].Value = baudRate;
                    OnConnected(attempt, connectingMeter, result);
                };
                if (context != null)
                {
                    context.Post(done, null);
                }
                else
                {
                    done(null);
                }
            });
        }

        /// <summary>
        /// Gives up a running connect: the dialog is answered at once, the meter is dropped when
        /// its connect returns.
        /// </summary>
        public void CancelConnectToMeter()
        {
            if (connectAttempt == null)
            {
                return;
            }

            connectAttempt = null;
            OnConnectResponse(false, ConnectionResult.ConnectionClosed);
        }

        public bool CanExecuteLogin(object parameter)
        {
            return meter != null && SelectedUserGroup != null && !string.IsNullOrEmpty(Password);
        }

        /// <summary>
        /// Logs in to the connected meter as the selected user group; on success the meter and
        /// the user become the session's. Answers with LoginResponse.
        /// </summary>
        public void ExecutedLogin(object parameter)
        {
            if (!CanExecuteLogin(parameter))
            {
                return;
            }

            var user = SelectedUserGroup.Value;
            var result = meter.ReAuthenticate(new User { ID = (int)user }, Password);
            bool granted = result == MeterConnectionResult.None;
            if (granted)
            {
                DeviceInfoService.SetDeviceInfo(new DeviceInfo(deviceSerial)
                                                    {
                                                        UserID = (int)user,
                                                        Password = RememberPassword ? Password : null,
                                                        LastReport = DateTime.Now
                                                    });
                DeviceInfoService.StoreDeviceSettings();

                UserSession.ConnectedMeter = meter;
                UserSession.LoggedInUser = user;
                meter = null;
            }

            var handler = LoginResponse;
            if (handler != null)
                handler(this, new LoginResponseArgs { IsAccessGranted = granted, ConnectionResult = granted ? ConnectionResult.DeviceConnected : ToConnectionResult(result) });
        }

        private void OnConnected(object attempt, IMeter connectedMeter, MeterConnectionResult result)
        {
            if (attempt != connectAttempt)
            {
                connectedMeter.Dispose();
                return;
            }

            connectAttempt = null;
            if (result != MeterConnectionResult.None)
            {
                connectedMeter.Dispose();
                OnConnectResponse(false, ToConnectionResult(result));
                return;
            }

            meter = connectedMeter;
            UserGroups = meter.GetAvailableUsers(false);

            // The last user and, if remembered, the password of this device are offered again.
            deviceSerial = Convert.ToString(meter.GetCacheValue(RegKey.REG_DEVICE_SERIAL).ActualValue);
            var deviceInfo = DeviceInfoService.GetDeviceInfo(deviceSerial);
            RememberPassword = deviceInfo != null && !string.IsNullOrEmpty(deviceInfo.Password);
            Password = RememberPassword ? deviceInfo.Password : null;
            SelectedUserGroup = deviceInfo != null && UserGroups.Contains((Users)deviceInfo.UserID)
                                    ? (Users)deviceInfo.UserID
                                    : UserGroups.FirstOrDefault();

            OnConnectResponse(true, ConnectionResult.DeviceConnected);
        }

        private void OnConnectResponse(bool successful, ConnectionResult connectionResult)
        {
            var handler = ConnectResponse;
            if (handler != null)
                handler(this, new ConnectResponseArgs { IsConnectSuccessful = successful, ConnectionResult = connectionResult });
        }

        /// <summary>
        /// The first failure the meter reports (failures come ORed with Idle).
        /// </summary>
        private static ConnectionResult ToConnectionResult(MeterConnectionResult result)
        {
            if (result.HasFlag(MeterConnectionResult.ConnectionFailed))
                return ConnectionResult.CantPortOpen;
            if (result.HasFlag(MeterConnectionResult.DeviceNotFound))
                return ConnectionResult.MeterNotFound;
            if (result.HasFlag(MeterConnectionResult.WrongDevice))
                return ConnectionResult.DeviceTypeNotSuported;
            if (result.HasFlag(MeterConnectionResult.InterfaceVersionError))
                return ConnectionResult.CantReadInterfaceVersion;
            if (result.HasFlag(MeterConnectionResult.SystemStatusError))
                return ConnectionResult.CantReadDeviceStatus;
            if (result.HasFlag(MeterConnectionResult.WrongUser))
                return ConnectionResult.CantSetUserId;
            if (result.HasFlag(MeterConnectionResult.ChangePasswordError))
                return ConnectionResult.IncorrectPassword;
            if (result.HasFlag(MeterConnectionResult.RegisterMapNotFound))
                return ConnectionResult.DriverNotFound;
            if (result.HasFlag(MeterConnectionResult.MissingSettings))
                return ConnectionResult.InvalidSettings;
            return ConnectionResult.ConnectionClosed;
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
