/*
 * Collects option features from order rows and, once changes have been quiet for 10 ms, reports
 * the unique ids of those that hold a value or a validation state. Rows added to the orders
 * collection and option changes inside a row feed AddValues. AddValues buffers the features and
 * restarts a DispatcherTimer. When the timer ticks, InvokeOnCompletion filters the buffer and
 * passes the ids to the callback. Clear and Dispose detach the handlers and drop anything still
 * buffered without reporting it.
 */
using Posh.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;

namespace Posh.Orders
{
    internal class NewColumnsWatcher : INewColumnsWatcher, IDisposable
    {
 


        readonly DispatcherTimer updateCountTimer;
        readonly Action<HashSet<string>> onCompleted;
        readonly BulkObservableCollection<PofOrderRow> ordersCollection;
        List<Feature> values = new List<Feature>();

        #region Public constructors

        public NewColumnsWatcher(BulkObservableCollection<PofOrderRow> ordersCollection, Action<HashSet<string>> onCompleted)
        {
            this.onCompleted = onCompleted;
            updateCountTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(10)
            };
            // DispatcherTimer raises Tick on the dispatcher of the thread that created it, so the
            // callback runs there.
            updateCountTimer.Tick += (s, e) => { InvokeOnCompletion(); };
            this.ordersCollection = ordersCollection;
            this.ordersCollection.CollectionChanging += PofOrders_CollectionChanging;
            
        }



        #endregion Public constructors

        #region Private methods

        private void PofOrders_CollectionChanging(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On a reset all row handlers are detached and the buffer is discarded; nothing is
            // reported for the reset itself.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Clear();
                return;
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems.OfType<PofOrderRow>())
                {
                    // Detaching before attaching keeps a row that is added again from getting its
                    // handlers twice.
                    item.Features.Options.CollectionChanged -= Options_CollectionChanged;
                    item.Features.PropertyChanged -= Features_PropertyChanged;
                    item.Features.Options.CollectionChanged += Options_CollectionChanged;
                    item.Features.PropertyChanged += Features_PropertyChanged;
                    var feature = item.Features.Options.Cast<Feature>().ToArray();
                    AddValues(feature);
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems.OfType<PofOrderRow>())
                {
                    item.Features.Options.CollectionChanged -= Options_CollectionChanged;
                    item.Features.PropertyChanged -= Features_PropertyChanged;
                }
            }




        }

        private void Features_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Feature sender whose PropertyName is "Options" is buffered; any other
            // property change is ignored.
            if(sender is Feature feature && feature.PropertyName == nameof(FeaturesCollection.Options))
            {
                AddValues(new[] { feature});
            }
        }




        #endregion Private methods
        #region Public methods

        public void Options_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes with no new items, such as removals, are ignored, and removed features stay
            // in the buffer.
            if (e.NewItems == null)
                return;
            AddValues(e.NewItems.OfType<Feature>());

        }

        public void InvokeOnCompletion()
        {
            updateCountTimer.Stop();
            // A feature counts when it has a current value or a rule state other than None.
            // ToHashSet merges duplicates, so a feature buffered twice is reported once.
            var result = values.Where(x => x.CurrentValue != null || x.ValidationInfo.RuleState != Posh.ValidationStates.None).Select(x => x.UniqueId).ToHashSet();
            values.Clear();
            onCompleted.Invoke(result);
        }

        private void AddValues(IEnumerable<Feature> values)
        {
            // Stopping and then starting restarts the 10 ms interval, so a burst of additions
            // gives a single completion after the last one.
            updateCountTimer.Stop();
            this.values.AddRange(values);
            updateCountTimer.Start();

        }


        public void Clear()
        {
            updateCountTimer.Stop();
            foreach (var poforderRow in ordersCollection)
            {
                poforderRow.Features.Options.CollectionChanged -= Options_CollectionChanged;
                poforderRow.Features.PropertyChanged -= Features_PropertyChanged;
            }
            values.Clear();
        }

        public void Dispose()
        {
            Clear();
            ordersCollection.CollectionChanging -= PofOrders_CollectionChanging;
        }
        #endregion Public methods
    }
}
