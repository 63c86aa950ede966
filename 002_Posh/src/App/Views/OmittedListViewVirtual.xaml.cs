using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The orders hidden from the order form (OmittedListViewModel); Restore puts the selected ones back.
/// </summary>
public partial class OmittedListViewVirtual : RadPane
{
    public OmittedListViewVirtual()
    {
        InitializeComponent();
    }
}
