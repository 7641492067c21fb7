using System.Collections.ObjectModel;
using System.ComponentModel;
using Norvatec.FlowGate500.UserInterface.ViewModel.Contracts;

namespace Norvatec.FlowGate500.UI.FieldVerification.ViewModel
{
    /// <summary>
    /// A quantity that can be recorded: its register and the meter value read for it. Only checked
    /// quantities are recorded and shown.
    /// </summary>
    public class RecordValue : INotifyPropertyChanged
    {
        private bool isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public string RegKey { get; set; }

        public ValueInfo ValueInfoData { get; set; }

        public string Caption { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                var handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }
    }

    /// <summary>
    /// The quantities that can be recorded, looked up by register key.
    /// </summary>
    public class RecordValueCollection : KeyedCollection<string, RecordValue>
    {
        protected override string GetKeyForItem(RecordValue item)
        {
            return item.RegKey;
        }
    }
}
