using System.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// Edits the settings (AppSettingsDialogViewModel); they are saved when it closes.
/// </summary>
public partial class AppSettingsDialog : UserControl
{
    public AppSettingsDialog()
    {
        InitializeComponent();
    }
}
