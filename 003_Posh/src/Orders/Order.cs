namespace Posh.Orders;

public static class Order
{
    /// <summary>
    /// An order left at the default priority: none was given (the same for both kinds of store).
    /// </summary>
    public static bool IsDefault(string priority, bool isCanadaStore) => priority.IsNullOrEmpty();
}
