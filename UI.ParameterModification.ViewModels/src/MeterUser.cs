using System;
using System.ComponentModel;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;
using Norvatec.FlowGate500.UserInterface.ViewModelBase.Annotations;

namespace Norvatec.FlowGate500.UI.ParameterModification.ViewModels
{
    /// <summary>Represents a meter user.</summary>
    public class MeterUser : INotifyPropertyChanged
    {
        /// <summary>Gets the ID of the user.</summary>
        public int ID => (int)this.InternalType;

        /// <summary>Gets or sets the internal type of the user.</summary>
        public Users InternalType { get; set; }

        /// <summary>Indicates whether this user is active.</summary>
        private bool isActive;

        /// <summary>Gets or sets a value indicating whether this instance is active.</summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }

            set
            {
                // Setting the same value again raises no notification, so bindings are not
                // refreshed needlessly and two-way bindings cannot loop.
                if (value.Equals(this.isActive))
                {
                    return;
                }

                // The field is assigned before notifying so that handlers reading IsActive already
                // see the new value.
                this.isActive = value;
                // This literal must match the property name, or bound views will not update.
                this.OnPropertyChanged("IsActive");
            }
        }

        /// <summary>Gets or sets a value indicating whether this instance is deactivatable.</summary>
        public bool IsDeactivatable { get; set; }

        /// <summary>Gets or sets a value indicating whether this instance is password changeable.</summary>
        public bool IsPasswordChangeable { get; set; }

        /// <summary>Gets or sets the password.</summary>
        public ValueInfo Password { get; set; }

        /// <summary>Gets or sets the initial password value.</summary>
        public string InitialPasswordValue { get; set; }

        /// <summary>Occurs when the value of a property changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Notifies that a property has changed.</summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local means a handler unsubscribing between the null check
            // and the call cannot cause a null reference.
            PropertyChangedEventHandler evt = PropertyChanged;
            if (evt != null)
            {
                evt(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
