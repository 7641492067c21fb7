/*
 * Contract for view models that bind to meter values, report pending, writable and restart state,
 * and commit their changes.
 */
#region Using Directives

using System;
using System.ComponentModel;

#endregion

namespace Norvatec.FlowGate500.UserInterface.ViewModel.Contracts
{
    public interface IViewModel : IDisposable, INotifyPropertyChanged
    {
        bool ContainsUnwrittenChanges { get; }
        bool ContainsWritableValues { get; }

        bool RequiresRestart { get; }

        void CommitChanges();

        void StartDataBinding(string userStoryName);
    }
}
