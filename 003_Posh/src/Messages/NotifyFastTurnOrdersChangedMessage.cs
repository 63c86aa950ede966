/*
 * Tells recipients on the weak-reference messenger that fast-turn orders changed. A clear message
 * sets ClearAll and leaves Entries and FastTurnProperty unset. Otherwise the message carries the
 * entry collections and a property name that defaults to "Proposed".
 */
using CommunityToolkit.Mvvm.Messaging;

using Posh.App.Core;

namespace Posh.Messages;
public class NotifyFastTurnOrdersChangedMessage
{
    public static void SendMessageToClear()
    {
        WeakReferenceMessenger.Default.Send(new NotifyFastTurnOrdersChangedMessage
        {
            ClearAll = true
        });
    }

    public static void Send(IReadOnlyList<EntryValueCollection> entries, string updateFastTurnProperty = "Proposed")
    {
        var m = new NotifyFastTurnOrdersChangedMessage
        {
            Entries = entries,
            FastTurnProperty = updateFastTurnProperty
        };
        WeakReferenceMessenger.Default.Send(m);
    }

    public IReadOnlyList<EntryValueCollection> Entries { get; set; }
    public bool ClearAll { get; init; }
    public string FastTurnProperty { get; set; }
}
