using System.Collections.Generic;
using Norvatec.FlowGate500.Domain.Security;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Contracts
{
    /// <summary>
    /// A user story screen, or a part of one, as its host sees it: its title, who may open it, its
    /// unwritten changes and how it starts and stops.
    /// </summary>
    public interface IView
    {
        string Title { get; set; }

        string UserStoryName { get; set; }

        IEnumerable<UserRole> AccessGrantedForRoles { get; set; }

        bool IsAccessGranted { get; }

        bool ContainsUnwrittenChanges { get; }

        bool ContainsWritableValues { get; }

        bool HasValidationErrors { get; }

        bool RequiresRestart { get; }

        void CommitChanges();

        bool Start();

        bool Stop();

        void StartDataBinding(string userStoryName);
    }
}
