/*
 * Carries one order number, which stays settable after construction.
 */
using CommunityToolkit.Mvvm.Messaging;

using Posh.App.Core;

namespace Posh.Messages;

public class NextOrderNumberMessage
{
    public string OrderNumber { get; set; }
    public NextOrderNumberMessage(string orderNumber)
    {
        OrderNumber = orderNumber;
    }
}
