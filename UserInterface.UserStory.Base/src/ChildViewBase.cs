/*
 * Base class for the parts of a user story screen, which hands the IView queries and actions on to
 * an optional view model. While ViewModel is null, the change-related properties answer false and
 * CommitChanges and StartDataBinding do nothing, so a part without a view model reports nothing to
 * write. Access is decided from the roles set on the part and the logged-in user. Start and Stop
 * accept by default unless a part overrides them.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    /// <summary>
    /// Base of the parts of a user story screen. Unless a part answers itself, its view model does:
    /// the part hands it over through ViewModel after InitializeComponent.
    /// </summary>
    public class ChildViewBase : UserControl, IView
    {
        public IEnumerable<UserRole> AccessGrantedForRoles { get; set; }

        public virtual bool ContainsUnwrittenChanges
        {
            get { return ViewModel != null && ViewModel.ContainsUnwrittenChanges; }
        }

        public virtual bool ContainsWritableValues
        {
            get { return ViewModel != null && ViewModel.ContainsWritableValues; }
        }

        public virtual bool HasValidationErrors
        {
            // Does not use the view model: Validator checks this control itself, so the answer
            // holds with or without ViewModel.
            get { return !Validator.IsValid(this); }
        }

        public bool IsAccessGranted
        {
            get
            {
                return UserRoles.IsAccessGranted(AccessGrantedForRoles, UserSession.LoggedInUser);
            }
        }

        public virtual bool RequiresRestart
        {
            get { return ViewModel != null && ViewModel.RequiresRestart; }
        }

        public string Title { get; set; }

        public string UserStoryName { get; set; }

        public IViewModel ViewModel { get; set; }

        public virtual void CommitChanges()
        {
            if (ViewModel != null)
            {
                ViewModel.CommitChanges();
            }
        }

        public virtual bool Start()
        {
            return true;
        }

        public virtual void StartDataBinding(string userStoryName)
        {
            if (ViewModel != null)
            {
                ViewModel.StartDataBinding(userStoryName);
            }
        }

        public virtual bool Stop()
        {
            return true;
        }
    }
}
