namespace Posh.Orders;

/// <summary>
/// The order rows of the active dealer vehicle: those on the order form, those hidden from it, and
/// the analyst's orders. A row is on the form or hidden, not both.
/// </summary>
public class OrdersCollection
{
    public BulkObservableCollection<PofOrderRow> PofOrders { get; } = new();
    public BulkObservableCollection<PofOrderRow> OmittedOrders { get; } = new();
    public BulkObservableCollection<PofOrderRow> AllAnalystOrders { get; } = new();

    /// <summary>
    /// Puts the rows on the order form, taking them out of the hidden ones.
    /// </summary>
    public void AddOrdersToPof(IEnumerable<PofOrderRow> orders) => Move(orders.ToArray(), OmittedOrders, PofOrders);

    /// <summary>
    /// Hides the rows, taking them off the order form.
    /// </summary>
    public void AddOrdersToOmittted(IEnumerable<PofOrderRow> orders) => Move(orders.ToArray(), PofOrders, OmittedOrders);

    public IReadOnlyList<PofOrderRow> GetEveryOrder() => PofOrders.Concat(OmittedOrders).Concat(AllAnalystOrders).Distinct().ToArray();

    private static void Move(PofOrderRow[] orders, BulkObservableCollection<PofOrderRow> from, BulkObservableCollection<PofOrderRow> to)
    {
        from.RemoveRange(orders.Where(from.Contains));
        to.AddRange(orders.Where(x => !to.Contains(x)));
    }
}
