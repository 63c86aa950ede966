/*
 * Turns wholesale commitments into change entries, where each unit of difference between an old
 * and a new analyst count becomes one entry collection marked Added or Removed. Convert treats
 * every commitment as going from zero to its current count, so only commitments with a positive
 * count produce entries.
 */
using Posh.App.Core;
using Posh.Core;
using Posh.Orders;

namespace Posh.App.ViewModels;

public static class WholesaleCommitmentExtensions
{
    public static EntryValueCollection[] Convert(this IReadOnlyList<WholesaleOtdCommitment> commitments)
    {
        return commitments
            .Where(x => x.AnalystCommitmentCount > 0)
            .SelectMany(x => x.CreateValueCollection(0, x.AnalystCommitmentCount))
            .ToArray();
    }

    public static EntryValueCollection[] CreateValueCollection(this WholesaleOtdCommitment commitment, int oldValue, int newValue)
    {
        EntryState state = newValue > oldValue ? EntryState.Added : EntryState.Removed;
        // Example: going from 3 to 1 gives Removed with 2 changes, while equal values give 0 and
        // an empty array.
        int changes = Math.Abs(newValue - oldValue);
        // Enumerable.Repeat puts the same collection instance in every slot.
        return Enumerable.Repeat(CreateEntryValueCollection(commitment, state), changes).ToArray();
    }

    internal static EntryValueCollection CreateEntryValueCollection(WholesaleOtdCommitment c, EntryState state)
    {
        // The property names come from nameof, so readers match them against these exact names.
        EntryValue[] values =
        [
            new EntryValue(nameof(WholesaleOtdCommitment.Entity), c.Entity, state),
            new EntryValue(nameof(WholesaleOtdCommitment.Body), c.Body, state),
            new EntryValue(nameof(WholesaleOtdCommitment.Powertrain), c.Powertrain, state),
        ];
        return new EntryValueCollection { EntryValues = values };
    }
}
