using System.ComponentModel;
using System.Windows;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase.Annotations;

namespace Norvatec.FlowGate500.UserInterface.ViewModelBase
{
    /// <summary>
    /// Base of the view models that show and edit meter values. It is a DependencyObject so that
    /// a view model can ask DesignerProperties whether it runs in the designer.
    /// </summary>
    public abstract class ViewModelBase : DependencyObject, IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract bool ContainsUnwrittenChanges { get; }

        public abstract bool ContainsWritableValues { get; }

        public virtual bool RequiresRestart
        {
            get { return false; }
        }

        public abstract void CommitChanges();

        public abstract void StartDataBinding(string userStoryName);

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
