using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The vehicle's EV stock (EvStockViewModel), shown as the EV orders are.
/// </summary>
public partial class EvStockView : RadPane
{
    public EvStockView()
    {
        InitializeComponent();
    }
}
