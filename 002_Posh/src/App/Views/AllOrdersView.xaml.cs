using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The user's recent orders over every dealer and vehicle, with their audit counts
/// (AllOrdersViewModel).
/// </summary>
public partial class AllOrdersView : RadPane
{
    public AllOrdersView()
    {
        InitializeComponent();
    }
}
