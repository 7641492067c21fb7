/*
 * Holds the meter's value sets in insertion order so they can be looked up by register key, and
 * relays every item's property changes through the single ItemPropertyChanged event, so a listener
 * need not subscribe to each item.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Norvatec.FlowGate500.Domain.BusinessLogic.Meter.Contracts
{
    /// <summary>
    /// The meter's values keyed by register identifier; item changes are forwarded with the item
    /// as sender.
    /// </summary>
    public class ObservableKeyedValueCollection : KeyedCollection<string, IValueInfoSet>
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        protected override string GetKeyForItem(IValueInfoSet item)
        {
            return item.Key;
        }

        protected override void InsertItem(int index, IValueInfoSet item)
        {
            base.InsertItem(index, item);
            // Subscribing after the base insert means an item rejected for a duplicate key gets no
            // handler.
            item.PropertyChanged += OnItemPropertyChanged;
        }

        protected override void ClearItems()
        {
            // Handlers are detached before clearing, so cleared items no longer reach
            // ItemPropertyChanged.
            foreach (var item in this)
                item.PropertyChanged -= OnItemPropertyChanged;
            base.ClearItems();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
