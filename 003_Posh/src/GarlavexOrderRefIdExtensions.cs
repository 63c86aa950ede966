using Posh.Core;

namespace Posh;

public static class GarlavexOrderRefIdExtensions
{
    /// <summary>
    /// True when both carry the same id, or one's temporary id is the other's id (a saved order
    /// comes back with its new id and the temporary id it was sent with).
    /// </summary>
    public static bool Matches(this IGarlavexOrderRefId order, IGarlavexOrderRefId other)
        => other is not null
           && (Same(order.GarlavexOrderRefId, other.GarlavexOrderRefId)
               || Same(order.GarlavexOrderRefId, other.TmpGarlavexOrderRefId)
               || Same(order.TmpGarlavexOrderRefId, other.GarlavexOrderRefId));

    /// <summary>
    /// The first item that Matches the order.
    /// </summary>
    public static bool TryFindMatch<T>(this IEnumerable<T> items, IGarlavexOrderRefId order, out T match)
        where T : IGarlavexOrderRefId
    {
        foreach (var item in items)
        {
            if (item.Matches(order))
            {
                match = item;
                return true;
            }
        }

        match = default;
        return false;
    }

    private static bool Same(string id, string other) => id is not null && id == other;
}
