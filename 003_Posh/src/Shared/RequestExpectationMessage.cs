/*
 * Asks, over the default weak-reference messenger, whichever recipient answers for the current
 * expectations.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;

using System;

namespace Posh.Shared
{
    public class RequestExpectationMessage : RequestMessage<Expectation[]>
    {
        public static Expectation[] Send()
        {
            var requestMessage = WeakReferenceMessenger.Default.Send<RequestExpectationMessage>(new());
            // Reading Response with no reply would throw, so an empty array is returned when no
            // recipient answered.
            if(requestMessage.HasReceivedResponse)
            {
                return requestMessage.Response;
            }

            return Array.Empty<Expectation>();
        }
    }
}
