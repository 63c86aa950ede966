using System.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// Renames and deletes the saved layouts (ManageLayoutsDialogViewModel).
/// </summary>
public partial class ManageLayoutsDialog : UserControl
{
    public ManageLayoutsDialog()
    {
        InitializeComponent();
    }
}
