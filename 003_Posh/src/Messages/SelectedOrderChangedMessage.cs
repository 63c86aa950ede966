/*
 * Wraps a FeaturesCollection in a value-changed message and sends it on the weak-reference
 * messenger. The row overload sends that row's Features.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;

using Posh.Orders;

namespace Posh.Messages;

public class SelectedOrderChangedMessage : ValueChangedMessage<FeaturesCollection>
{
	public static void Send(PofOrderRow value)
	{

		WeakReferenceMessenger.Default.Send(new SelectedOrderChangedMessage(value.Features));
	}

	public static void Send(FeaturesCollection value)
	{
		WeakReferenceMessenger.Default.Send(new SelectedOrderChangedMessage(value));
	}

	public SelectedOrderChangedMessage(FeaturesCollection value) : base(value) { }
}
