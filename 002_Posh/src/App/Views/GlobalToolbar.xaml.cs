using System.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// Buttons to the screens used most and to the settings dialog; it has no view model.
/// </summary>
public partial class GlobalToolbar : UserControl
{
    public GlobalToolbar()
    {
        InitializeComponent();
    }
}
