/*
 * Holds the application's settings keyed by each property's Name and relays their changes.
 * Inserting a property subscribes to its PropertyChanged, re-raises it through
 * ItemPropertyChanged, then reports the insert through CollectionChanged.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Norvatec.FlowGate500.Infrastructure.AppSettings
{
    /// <summary>
    /// The application's settings, keyed by name; an unknown name throws.
    /// </summary>
    public class AppSettings : KeyedCollection<string, AppSettingsProperty>, INotifyCollectionChanged
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// The key comes from Name at insert time, so adding a second property with the same Name
        /// makes KeyedCollection throw.
        /// </summary>
        protected override string GetKeyForItem(AppSettingsProperty item)
        {
            return item.Name;
        }

        protected override void InsertItem(int index, AppSettingsProperty item)
        {
            base.InsertItem(index, item);
            // Subscribes only after the base insert succeeds, so a rejected duplicate is never
            // hooked up. Sender stays the property, not the collection.
            item.PropertyChanged += (sender, e) => ItemPropertyChanged?.Invoke(sender, e);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }
    }
}
