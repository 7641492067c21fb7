using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.UserStory.Base;
using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;

namespace Norvatec.FlowGate500.UserInterface.ViewModel
{
    /// <summary>
    /// The main window: after the login it takes the session's meter, offers the user stories and
    /// passes on the meter's connection errors; disconnecting releases the meter and asks for a
    /// new login.
    /// </summary>
    public class MainFrameViewModel : INotifyPropertyChanged, IDisposable
    {
        private ViewBase selectedView;
        private MeterViewModel meterViewModel;

        public event EventHandler LaunchLogin;

        public event EventHandler Authenticated;

        public event EventHandler Disconnected;

        public event EventHandler MeterConnectionError;

#pragma warning disable 67
        /// <summary>
        /// Not raised by the view model itself; the main window listens to it.
        /// </summary>
        public event EventHandler DisconnectRequest;

        public event EventHandler Closed;
#pragma warning restore 67

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The user story views of the session; each view grants access to the roles it names.
        /// </summary>
        public ObservableCollection<ViewBase> UserStories { get; } = new ObservableCollection<ViewBase>();

        public ViewBase SelectedView
        {
            get { return selectedView; }
            set
            {
                selectedView = value;
                OnPropertyChanged("SelectedView");
            }
        }

        public MeterViewModel MeterViewModel
        {
            get { return meterViewModel; }
            private set
            {
                meterViewModel = value;
                OnPropertyChanged("MeterViewModel");
            }
        }

        /// <summary>
        /// The titles of the breadcrumb trail, the shown user story first.
        /// </summary>
        public ObservableCollection<string> NavigationStack { get; } = new ObservableCollection<string>();

        /// <summary>
        /// The login dialog closes once the session has its meter and user.
        /// </summary>
        public void LoginDialogViewModelOnLoginDialogClosed(object sender, EventArgs e)
        {
            MeterViewModel = new MeterViewModel(UserSession.ConnectedMeter);
            MeterViewModel.MeterConnectionError += (s, args) => Raise(MeterConnectionError);
            CreateUserStories();
            Raise(Authenticated);
        }

        public void DisconnectAndLoginAgain()
        {
            ReleaseMeter();
            Raise(Disconnected);
            Raise(LaunchLogin);
        }

        public void Dispose()
        {
            ReleaseMeter();
        }

        /// <summary>
        /// One line per user story view the program offers.
        /// </summary>
        private void CreateUserStories()
        {
            UserStories.Clear();
            UserStories.Add(UserSession.IsEvcMeter ? (ViewBase)new UserStory.Overview.OverviewEVC() : new UserStory.Overview.Overview());
            UserStories.Add(new UserStory.ParameterChange.ParameterChange(MeterViewModel));
            UserStories.Add(new UserStory.Calibration.CalibrationOverviewTiles());
            UserStories.Add(new UserStory.CarExchange.CartridgeExchange(MeterViewModel));
            UserStories.Add(new Commissioning.Commissioning());
            UserStories.Add(new UserStory.Diagnosis.Diagnosis());
            UserStories.Add(new UserStory.Archive.ArchiveOverview(MeterViewModel));
            UserStories.Add(new UserStory.Archive.LogbookOverview(MeterViewModel));
            UserStories.Add(new UI.UserStory.FieldVerification.FieldVerificationOverview());
        }

        private void ReleaseMeter()
        {
            SelectedView = null;
            UserStories.Clear();
            NavigationStack.Clear();
            if (MeterViewModel != null)
            {
                MeterViewModel.Dispose();
                MeterViewModel = null;
            }

            UserSession.ConnectedMeter = null;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
