/*
 * Sends notifications on the default StrongReferenceMessenger, whose recipients display them. The
 * Exception overload passes API problem and Posh exceptions on as notifications themselves and
 * wraps any other exception in an ExceptionNotification that carries the header.
 */
using CommunityToolkit.Mvvm.Messaging;
using Posh.Data;

namespace Posh;

public static class NotificationExtensions {
  public static void ShowNotificationDialog(this INotification notification) {
    // The message type is inferred as INotification, so recipients registered for INotification
    // receive it.
    StrongReferenceMessenger.Default.Send(notification);
  }

  public static void ShowNotificationDialog(this APIProblemException ex, string? header = null) {
    ShowNotificationDialog((INotification)ex);
  }

  public static void ShowNotificationDialog(this Exception e, string? header = null) {
    if (e is APIProblemException ex) {
      ShowNotificationDialog(ex, header);
      return;
    }

    if (e is PoshException pe) {
      ShowNotificationDialog((INotification)pe);
      return;
    }

    ShowNotificationDialog(new ExceptionNotification(e, header));
  }
}
