/*
 * Request message a receiver answers asynchronously with one bool reply.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Posh.App.Core;

public class CheckForUpdates : AsyncRequestMessage<bool>
{
    public CheckForUpdates() { }
}
