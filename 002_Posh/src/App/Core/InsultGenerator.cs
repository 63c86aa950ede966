using Prism.Services.Dialogs;

namespace Posh.App.Core;

/// <summary>
/// The view models' way to the dialogs: the dialog service (set at start-up by LoadIDialogService)
/// and the notification dialog for a message or a failure.
/// </summary>
public static class InsultGenerator
{
    private static readonly ILogger log = Logging.ForContext(nameof(InsultGenerator));

    public static IDialogService DialogService { get; set; }

    public static void ShowDialog(string message, string title, string icon) =>
        Notification.Show(title: title, message: message, icon: icon);

    /// <summary>
    /// Logs the failure and shows it; with a header the message is added under it, else the message
    /// is the header.
    /// </summary>
    public static void ShowErrorDialog(this Exception ex, string message, string header = null)
    {
        log.Error(ex, "{Header} {Message}", header, message);
        var notification = new ExceptionNotification(ex, header ?? message);
        if (header != null)
            notification.AddContent(message);
        notification.ShowNotificationDialog();
    }
}
