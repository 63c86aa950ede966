using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The vehicle's rules (RulesListViewModel), each switched on or off, grouped and coloured by their
/// outcome on the selected order.
/// </summary>
public partial class RulesListView : RadPane
{
    public RulesListView()
    {
        InitializeComponent();
    }
}
