using System.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// Shows a notification; it can be sent to Slack with the end of the log (NotificationDialogViewModel).
/// </summary>
public partial class NotificationDialog : UserControl
{
    public NotificationDialog()
    {
        InitializeComponent();
    }
}
