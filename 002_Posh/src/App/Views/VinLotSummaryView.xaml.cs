using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The dealer's units per group (VinLotSummaryViewModel).
/// </summary>
public partial class VinLotSummaryView : RadPane
{
    public VinLotSummaryView()
    {
        InitializeComponent();
    }
}
