using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.UserStory.Base.Annotations;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.UserStory.ViewModel;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// Base of the user story screens the main frame shows: who may open the story, whether it is
    /// busy, and the navigation events the main frame follows (home, breadcrumb steps).
    /// </summary>
    public abstract class ViewBase : UserControl, IView, INavigatingView, INotifyPropertyChanged
    {
        private bool isBusy;

        protected ViewBase()
        {
        }

        protected ViewBase(MeterViewModel meterViewModel, string userStoryTitle)
        {
            MeterViewModel = meterViewModel;
            Title = userStoryTitle;
        }

        public event EventHandler Escape;

        public event EventHandler NavigateToHome;

        public event EventHandler<ViewNavigationEventArgs> NavigationStackAdd;

        public event EventHandler<ViewNavigationEventArgs> NavigationStackRemove;

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<UserRole> AccessGrantedForRoles { get; set; }

        public abstract bool ContainsUnwrittenChanges { get; }

        public abstract bool ContainsWritableValues { get; }

        public IList<string> ContinuousReadKeys { get; set; }

        public virtual bool HasValidationErrors
        {
            get { return !Validator.IsValid(this); }
        }

        /// <summary>
        /// True if the story grants access to everybody (no roles given) or to a role of the
        /// logged-in user.
        /// </summary>
        public bool IsAccessGranted
        {
            get
            {
                return UserRoles.IsAccessGranted(AccessGrantedForRoles, UserSession.LoggedInUser);
            }
        }

        /// <summary>
        /// Commands of the story are not offered while it is busy, so they are queried again when
        /// this changes.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
                // Set from worker threads too; the requery only works on the UI thread.
                Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
            }
        }

        public MeterViewModel MeterViewModel { get; set; }

        public virtual bool RequiresRestart
        {
            get { return false; }
        }

        public string Title { get; set; }

        public string UserStoryName { get; set; }

        public abstract void CommitChanges();

        public void InvokeEscape(object sender, EventArgs e)
        {
            var handler = Escape;
            if (handler != null) handler(this, e);
        }

        public void InvokeNavigateToHome(object sender, EventArgs e)
        {
            var handler = NavigateToHome;
            if (handler != null) handler(this, e);
        }

        public virtual bool Start()
        {
            return true;
        }

        public virtual void StartDataBinding(string userStoryName)
        {
        }

        /// <summary>
        /// False keeps the story on screen.
        /// </summary>
        public virtual bool Stop()
        {
            return true;
        }

        protected void OnNavigationStackAdd(ViewNavigationEventArgs e)
        {
            var handler = NavigationStackAdd;
            if (handler != null) handler(this, e);
        }

        protected void OnNavigationStackRemove(ViewNavigationEventArgs e)
        {
            var handler = NavigationStackRemove;
            if (handler != null) handler(this, e);
        }

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
