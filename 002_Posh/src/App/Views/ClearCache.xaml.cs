using System.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// Picks the local tables to clear (ClearCacheViewModel).
/// </summary>
public partial class ClearCache : UserControl
{
    public ClearCache()
    {
        InitializeComponent();
    }
}
