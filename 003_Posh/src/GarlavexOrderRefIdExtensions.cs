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

    private static bool Same(string id, string other) => id is not null && id == other;
}
