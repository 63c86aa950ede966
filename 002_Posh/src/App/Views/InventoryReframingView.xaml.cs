using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The vehicle's inventory reframing (InventoryReframingViewModel).
/// </summary>
public partial class InventoryReframingView : RadPane
{
    public InventoryReframingView()
    {
        InitializeComponent();
    }
}
