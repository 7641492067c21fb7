using System.ComponentModel;
using System.Windows.Controls;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase.Annotations;

namespace Norvatec.FlowGate500.UserInterface.ViewModelBase
{
    /// <summary>
    /// View model of a user story that holds its parts. Views create it in XAML, as their data
    /// context or around their content. Between StartDataBinding and FinalizeDataBinding the
    /// parts register their continuous reads under the user story's name, and the meter takes
    /// them up together when the binding is finalized; ClearDataBinding ends these reads.
    /// </summary>
    public class ViewModelContainerBase : ContentControl, IViewModel, IViewModelContainer
    {
        private string userStoryName;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual bool ContainsUnwrittenChanges
        {
            get { return false; }
        }

        public virtual bool ContainsWritableValues
        {
            get { return false; }
        }

        public virtual bool RequiresRestart
        {
            get { return false; }
        }

        public virtual void CommitChanges()
        {
        }

        public virtual void StartDataBinding(string userStoryName)
        {
            this.userStoryName = userStoryName;

            if (UserSession.ConnectedMeter != null)
            {
                UserSession.ConnectedMeter.StartInitReadTemporarilyValues(userStoryName);
            }
        }

        public void FinalizeDataBinding()
        {
            if (UserSession.ConnectedMeter != null)
            {
                UserSession.ConnectedMeter.EndInitReadTemporarilyValues(userStoryName);
            }
        }

        public void ClearDataBinding()
        {
            if (UserSession.ConnectedMeter != null)
            {
                UserSession.ConnectedMeter.ClearReadTemporarilyValues(userStoryName);
            }
        }

        public virtual void Dispose()
        {
        }

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
