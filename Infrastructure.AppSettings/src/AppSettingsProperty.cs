/*
 * Holds one named, typed setting whose Value falls back to Default until set, and raises
 * PropertyChanged only when the stored value changes.
 */
using System;
using System.ComponentModel;

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    /// <summary>
    /// One setting; while no value is set, Value reads as Default.
    /// </summary>
    public class AppSettingsProperty : INotifyPropertyChanged
    {
        private object value;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public Type Type { get; set; }

        public object Default { get; set; }

        public object Value
        {
            get { return value ?? Default; }
            set
            {
                // Compares the stored field, not the defaulted getter, so assigning a value equal
                // to Default still stores it and notifies. Assigning null makes reads return
                // Default again.
                if (Equals(this.value, value))
                    return;
                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }
}
