/*
 * Messages built on CommunityToolkit's ValueChangedMessage, where Value holds the payload given to
 * the constructor. One carries VIN details with two flags, and the other carries a read-only list
 * of entry value collections.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

using Posh.App.Core;
using Posh.Data;

namespace Posh.Messages;

public class RefreshVinSummary : ValueChangedMessage<VINDetail[]> {
    public RefreshVinSummary(VINDetail[] value) : base(value) {
    }

    /// <summary>
    /// The flags are not set by the constructor, so they stay false unless the sender sets them.
    /// </summary>
    public bool IsDataSetNew { get; set; }
    public bool EntriesChanged { get; set; }
}

public class UpdateVinSummary : ValueChangedMessage<IReadOnlyList<EntryValueCollection>> {
    public UpdateVinSummary(IReadOnlyList<EntryValueCollection> value) : base(value) {
    }
}
