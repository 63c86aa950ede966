/*
 * Announces changed VIN orders on the weak-reference messenger. A clear has no flag of its own. It
 * is an empty Orders list with State Deleted, so receivers must recognise that pair. Send defaults
 * to Modified.
 */
using CommunityToolkit.Mvvm.Messaging;

using Posh.App.Core;

namespace Posh.Messages;

public class NotifyVinOrdersChangedMessage
{
    public static void SendMessageToClear()
    {
        var m = new NotifyVinOrdersChangedMessage
        {
            Orders = Array.Empty<EntryValueCollection>(),
            State = EntryState.Deleted
        };
        WeakReferenceMessenger.Default.Send(m);
    }

    public static void Send(IReadOnlyList<EntryValueCollection> orders, EntryState state = EntryState.Modified)
    {
        var m = new NotifyVinOrdersChangedMessage
        {
            Orders = orders,
            State = state
        };
        WeakReferenceMessenger.Default.Send(m);
    }

    public EntryState State { get; init; }
    public IReadOnlyList<EntryValueCollection> Orders { get; set; }
}
