using System.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The vehicle's EV orders (EvPofViewModel, or EvStockViewModel inside EvStockView).
/// </summary>
public partial class EvPofView : UserControl
{
    public EvPofView()
    {
        InitializeComponent();
    }
}
