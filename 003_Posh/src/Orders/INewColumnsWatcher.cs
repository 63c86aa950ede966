/*
 * Declares a disposable watcher with a collection-change handler, a completion call and a clear.
 */
using System;
using System.Collections.Specialized;

namespace Posh.Orders
{
    public interface INewColumnsWatcher : IDisposable
    {
        void Options_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e);
        void InvokeOnCompletion();
        void Clear();
    }
}
