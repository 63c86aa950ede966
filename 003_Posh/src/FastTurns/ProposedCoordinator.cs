using FastTurns.Shared;
using Posh.Core;
using Posh.Data;
using Posh.Shared;

namespace Posh.FastTurns.Utilities;

/// <summary>
/// Proposes units of a fast-turn row on the selected orders of the order form.
/// </summary>
public static class ProposedCoordinator
{
    /// <summary>
    /// Sends the row's code (a detail row's sub category code) to the selected orders: added, on
    /// orders of the row's category code for a detail row; or, to take a unit back, removed from
    /// the orders that hold it.
    /// </summary>
    public static void SendProposedAdjustmentMessage(IFastTurn fastTurn, bool decrement, IEntryKeyFinder keyFinder)
    {
        var isDetail = fastTurn.DataFormatLevel != FastTurnFormats.Summary && fastTurn.SubCategoryCode is not null;
        var code = isDetail
            ? Entry(keyFinder, fastTurn.SubCategory, fastTurn.SubCategoryCode, EntryState.Added)
            : Entry(keyFinder, fastTurn.Category, fastTurn.CategoryCode, EntryState.Added);

        // The order form changes only the orders that hold the read-only value.
        var required = decrement ? code with { ChangeState = EntryState.ReadOnly }
            : isDetail ? Entry(keyFinder, fastTurn.Category, fastTurn.CategoryCode, EntryState.ReadOnly)
            : (EntryValue?)null;
        var change = decrement ? code with { ChangeState = EntryState.Removed } : code;

        UpdateOrderMessage.Send(required is null ? new[] { change } : new[] { required.Value, change });
    }

    private static EntryValue Entry(IEntryKeyFinder keyFinder, string propertyName, string value, EntryState state)
    {
        var key = keyFinder.GetEntryKey(propertyName, value);
        return new EntryValue(key.PropertyName, key.UniqueId, value, state);
    }
}
