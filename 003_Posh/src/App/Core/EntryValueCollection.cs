using Posh.Core;
using Posh.Core.Entities;

namespace Posh.App.Core;

/// <summary>
/// Equality uses Matches against any IGarlavexOrderRefId, but the hash uses only
/// GarlavexOrderRefId. Anything that Matches on TmpGarlavexOrderRefId alone must still hash the
/// same, or lookups by hash will miss it.
/// </summary>
public readonly struct EntryValueCollection : IGarlavexOrderRefId, IEquatable<EntryValueCollection>
{
    public string GarlavexOrderRefId { get; init; }
    public string TmpGarlavexOrderRefId { get; init; }
    public IReadOnlyList<EntryValue> EntryValues { get; init; }

    /// <summary>
    /// Takes only the changes in withState, with All as the default. The values are copied into an
    /// array, so later entity edits do not show here.
    /// </summary>
    public EntryValueCollection(IEntity entity, EntryState withState = EntryState.All)
        : this(entity, entity.Entries.GetChanges(withState))
    { }

    public EntryValueCollection(IGarlavexOrderRefId entity, IEnumerable<EntryValue> values)
    {
        GarlavexOrderRefId = entity.GarlavexOrderRefId;
        TmpGarlavexOrderRefId = entity.TmpGarlavexOrderRefId;
        EntryValues = values.ToArray();
    }

    public override bool Equals(object? obj)
    {
        if (obj is null) { return false; }

        return obj is IGarlavexOrderRefId x && this.Matches(x);
    }

    public bool Equals(EntryValueCollection other) => this.Matches(other);

    /// <summary>
    /// Throws if GarlavexOrderRefId is null.
    /// </summary>
    public override int GetHashCode() => GarlavexOrderRefId.GetHashCode();
}
