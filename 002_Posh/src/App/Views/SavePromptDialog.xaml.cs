using System.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// Asks whether the order form's changed orders are saved before it clears (SavePromptDialogViewModel).
/// </summary>
public partial class SavePromptDialog : UserControl
{
    public SavePromptDialog()
    {
        InitializeComponent();
    }
}
