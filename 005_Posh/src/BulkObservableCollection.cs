/*
 * Extends ObservableCollection with a CollectionChanging event, raised before items are inserted
 * or cleared, and with AddRange and RemoveRange for whole batches. The protected DisableEvents
 * flag is state shared by these methods. While it is true, OnCollectionChanged drops events, so
 * the per-item events of base.Add and base.Remove are muted and one batch event can be raised
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Posh
{
    public class BulkObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Only CollectionChanged checks this flag. CollectionChanging and the base class's Count
        /// and indexer PropertyChanged notifications still fire for each item.
        /// </summary>
        protected bool DisableEvents = false;

        public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanging;

        protected override void InsertItem(int index, T item)
        {
            OnCollectionChanging(NotifyCollectionChangedAction.Add, new List<T> { item });
            base.InsertItem(index, item);
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            // The input is copied once, so a lazy sequence is enumerated only one time and the
            // batch event holds a stable list. An empty input returns without raising anything.
            var list = items.ToList();

            if (list.Count == 0)
                return;

            OnCollectionChanging(NotifyCollectionChangedAction.Add, list);
            DisableEvents = true;
            foreach (var itemm in list) base.Add(itemm);

            DisableEvents = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, list));
        }

        protected override void ClearItems()
        {
            // The items are copied before clearing because the base clear raises a Reset event
            // that carries no items.
            OnCollectionChanging(NotifyCollectionChangedAction.Remove, Items.ToList());
            base.ClearItems();
        }

        public virtual void RemoveRange(IEnumerable<T> items, bool raiseEventOnce = false)
        {
            var list = items.ToList();
            if (list.Count == 0)
                return;
            // With raiseEventOnce false the flag stays off and each removal raises its own Remove
            // event. An item not present is skipped by base.Remove and raises no event.
            DisableEvents = raiseEventOnce;

            OnCollectionChanging(NotifyCollectionChangedAction.Remove, list);

            foreach (var itemm in list) base.Remove(itemm);

            if (raiseEventOnce)
            {
                DisableEvents = false;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, list));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!DisableEvents) base.OnCollectionChanged(e);

        }

        protected void OnCollectionChanging(NotifyCollectionChangedAction action, System.Collections.IList items)
        {
            CollectionChanging?.Invoke(this, new NotifyCollectionChangedEventArgs(action, items));
        }

    }
}
