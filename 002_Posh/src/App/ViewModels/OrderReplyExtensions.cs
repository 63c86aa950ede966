using System.Collections.Generic;
using System.Linq;
using Posh.App.Core;
using Posh.Core;
using Posh.Orders;
using Posh.Shared;

namespace Posh.App.ViewModels;

internal static class OrderReplyExtensions
{
    /// <summary>
    /// The order API's orders (RequestHttpOrdersMessage) as their order rows' entries in the state.
    /// </summary>
    public static IReadOnlyList<EntryValueCollection> GetChanges(this IEnumerable<IEntityValues> orders, EntryState withState) =>
        orders.Select(x => new PofOrderRow((EntityValues)x)).GetChanges(withState);
}
