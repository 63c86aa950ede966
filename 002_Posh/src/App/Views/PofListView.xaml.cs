using System.Windows.Controls;
using System.Windows.Data;
using Posh.App.ViewModels;
using Posh.Orders;

namespace Posh.App.Views;

/// <summary>
/// The proposed order form (POFListViewModel): its commands and load options above the orders
/// grid, whose option columns follow the loaded orders. The grid's own columns read and edit their
/// feature of the order as the option columns do theirs (ColumnDetail), so rules highlight them and
/// the keyboard (CustomKeyboardCommandProvider) edits the selected cells.
/// </summary>
public partial class PofListView : UserControl
{
    public PofListView(OrdersDataCache cache, IEntryKeyFinder keyFinder)
    {
        InitializeComponent();
        foreach (var column in OrdersGrid.Columns.Where(x => x.Tag is null))
        {
            column.Tag = new ColumnDetail(column.UniqueName, column.Header?.ToString(), column.UniqueName);
        }

        OrdersGrid.KeyboardCommandProvider = new CustomKeyboardCommandProvider(OrdersGrid, cache, keyFinder);
        if (DataContext is POFListViewModel viewModel)
        {
            viewModel.VisibleRows = CollectionViewSource.GetDefaultView(OrdersGrid.Items);
        }
    }
}
