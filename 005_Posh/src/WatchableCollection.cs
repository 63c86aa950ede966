/*
 * Extends BulkObservableCollection so that ItemPropertyChanged relays PropertyChanged from items
 * held in the collection. Every insert, replace, remove and clear path subscribes or unsubscribes
 * before calling the base class. Because AddRange and RemoveRange go through InsertItem and
 * RemoveItem, subscriptions stay in step with the contents.
 */
using Precision.Common;
using System.ComponentModel;
using System.Linq;

namespace Posh
{
    public class WatchableCollection<T> : BulkObservableCollection<T> where T : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        protected override void InsertItem(int index, T item)
        {
            Subscribe(item);

            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read at this index before the base class removes it.
            Unsubscribe(Items[index]);

            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Handlers are detached here while Items still holds the items, because the base clear
            // empties the list.
            foreach (T item in Items) Unsubscribe(item);

            base.ClearItems();
        }

        protected override void SetItem(int index, T item)
        {
            // Moves the handler from the old item to the new one. Removing a handler that isn't
            // attached does nothing.
            Unsubscribe(Items[index]);
            Subscribe(item);

            base.SetItem(index, item);
        }

        /// <summary>
        /// Detaches the handler from every current item. ResumePropertyChangedNotifications
        /// attaches it again.
        /// </summary>
        public void SuspendPropertyChangedNotifications()
        {
            Items
                .Cast<INotifyPropertyChanged>()
                .ForEach(Unsubscribe)
                .Consume();
        }

        public void ResumePropertyChangedNotifications()
        {
            Items
                .Cast<INotifyPropertyChanged>()
                .ForEach(Subscribe)
                .Consume();
        }

        protected void Subscribe(INotifyPropertyChanged item) => item.PropertyChanged += OnItemPropertyChanged;
        protected void Unsubscribe(INotifyPropertyChanged item) => item.PropertyChanged -= OnItemPropertyChanged;

        /// <summary>
        /// Forwards the original sender, so handlers receive the item rather than the collection.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
