using System.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The vehicle's wholesale (WholesaleViewModel): allocations against commitments, the controls,
/// the commitments to enter and audit, and the extra incoming orders with their option columns.
/// </summary>
public partial class WholesaleView : UserControl
{
    public WholesaleView()
    {
        InitializeComponent();
    }
}
