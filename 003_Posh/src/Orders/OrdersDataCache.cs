namespace Posh.Orders;

/// <summary>
/// The evaluator and processor that check and fill the orders of the active vehicle (OrderStore
/// gives them its expectations), and the key finder that maps option codes to columns.
/// </summary>
public class OrdersDataCache : IOrdersDataCache
{
    public OrdersDataCache(IEntryKeyFinder keyFinder)
    {
        KeyFinder = keyFinder;
    }

    public IEntryKeyFinder KeyFinder { get; }
    public EntityEvaluator EntityEvaluator { get; } = new();
    public EntityProcessor EntityProcessor { get; } = new();
}
