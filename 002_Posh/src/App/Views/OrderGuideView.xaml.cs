using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The vehicle's order guide: the WERS codes it translates (OrderGuideViewModel).
/// </summary>
public partial class OrderGuideView : RadPane
{
    public OrderGuideView()
    {
        InitializeComponent();
    }
}
