using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The orders pane (PofShellViewModel): shows the order screen it was opened with in its region.
/// </summary>
public partial class OrdersView : RadPane
{
    public OrdersView()
    {
        InitializeComponent();
    }
}
