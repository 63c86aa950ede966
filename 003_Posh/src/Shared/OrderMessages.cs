using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;

using Posh.App.Core;
using Posh.Core;
using Posh.Data;

namespace Posh.Shared;

/// <summary>
/// Orders of a dealer vehicle from the order API; OrderService answers it on the strong messenger.
/// </summary>
public class RequestHttpOrdersMessage : AsyncRequestMessage<IEntityValues[]>
{
    public IDealerVehicle Vehicle { get; set; }
    public OrderScopes Scope { get; set; }
    public OrderSources Source { get; set; }

    /// <summary>-1 sets no limit.</summary>
    public int DaysBack { get; set; } = -1;

    public static Task<IEntityValues[]> SendAsync(IDealerVehicle vehicle, OrderSources source, OrderScopes scope)
        => StrongReferenceMessenger.Default
            .Send(new RequestHttpOrdersMessage { Vehicle = vehicle, Source = source, Scope = scope })
            .ResponseOr([]);
}

/// <summary>
/// The rows of the open proposed order form; empty when no order form answers.
/// </summary>
public class RequestPofOrdersMessage : AsyncRequestMessage<IEntity[]>
{
    public static Task<IEntity[]> SendAsync()
        => WeakReferenceMessenger.Default.Send(new RequestPofOrdersMessage()).ResponseOr([]);
}

/// <summary>
/// The vehicle's extra incoming (OTD) orders; null when no order form answers.
/// </summary>
public class RequestExtraIncomingMessage : AsyncRequestMessage<EntryValueCollection[]>
{
    public IDealerVehicle Vehicle { get; init; }

    public static Task<EntryValueCollection[]> SendAsync(IDealerVehicle vehicle)
        => WeakReferenceMessenger.Default.Send(new RequestExtraIncomingMessage { Vehicle = vehicle }).ResponseOr(null);
}

public record WholesaleMessageResponse(EntryValueCollection[] ProposedAdjustments, EntryValueCollection[] DealerInventoryAdjustments);

/// <summary>
/// The wholesale screen's commitments and orders; null when the screen is not open.
/// </summary>
public class RequestWholesaleMessage : AsyncRequestMessage<WholesaleMessageResponse>
{
    public static Task<WholesaleMessageResponse> SendAsync()
        => WeakReferenceMessenger.Default.Send(new RequestWholesaleMessage()).ResponseOr(null);
}

/// <summary>
/// Values to set on the selected orders (e.g. an order template).
/// </summary>
public class UpdateOrderMessage : ValueChangedMessage<EntryValue[]>
{
    public UpdateOrderMessage(EntryValue[] value) : base(value) { }

    public static void Send(EntryValue[] values) => WeakReferenceMessenger.Default.Send(new UpdateOrderMessage(values));
}

public static class RequestMessageExtensions
{
    /// <summary>
    /// Awaiting a request nobody answered throws, so the unanswered one gives the fallback.
    /// </summary>
    public static async Task<T> ResponseOr<T>(this AsyncRequestMessage<T> message, T fallback)
        => message.HasReceivedResponse ? await message.Response : fallback;

    /// <summary>
    /// Each entity's entries in the given state, one collection an entity.
    /// </summary>
    public static IReadOnlyList<EntryValueCollection> GetChanges(this IEnumerable<IEntity> entities, EntryState withState)
        => entities.Select(x => new EntryValueCollection(x, withState)).ToArray();
}
