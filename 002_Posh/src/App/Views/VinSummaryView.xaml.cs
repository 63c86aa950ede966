using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The option codes of the VINs the VIN list shows (VinSummaryViewModel).
/// </summary>
public partial class VinSummaryView : RadPane
{
    public VinSummaryView()
    {
        InitializeComponent();
    }
}
