/*
 * Creates a column collection and connects a watcher on the orders to it, so each batch of
 * reported feature ids is appended to that same collection, which also holds the watcher.
 */
using Posh.Data;
using System.Windows;

namespace Posh.Orders
{
    internal static class OrdersColumnCollectionFactory
    {
     

        public static POFColumnCollection CreateColumnCollection(BulkObservableCollection<PofOrderRow> pofOrders)
        {
            var collection = new POFColumnCollection();
            var countWather = new NewColumnsWatcher(
                ordersCollection: pofOrders,
                (values) =>
                 {
                     collection.AppendCollection(values);
                 });
            collection.ColumnsWatcher = countWather;
            return collection;
        }


    }
}
