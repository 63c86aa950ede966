/*
 * Async request for rows of entry values for a vehicle, passing the ExcludeRetails flag to the
 * responder.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

using Posh.Core;
using Posh.Data;

namespace Posh.Messages;

public class VinRetailRequest : AsyncRequestMessage<EntryValue[][]>
{
    public IDealerVehicle Vehicle { get; init; }
    public bool ExcludeRetails { get; init; }

    public VinRetailRequest(IDealerVehicle vehicle, bool exclude)
    {
        Vehicle = vehicle;
        ExcludeRetails = exclude;
    }
}
