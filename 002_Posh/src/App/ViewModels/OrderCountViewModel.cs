using CommunityToolkit.Mvvm.ComponentModel;
using Posh.Orders;

namespace Posh.App.ViewModels;

/// <summary>
/// The order form's footer: how many of the loaded orders are retail orders and how many stock.
/// </summary>
public partial class OrderCountViewModel : ObservableObject
{
    [ObservableProperty]
    private int retailCount;

    [ObservableProperty]
    private int stockCount;

    public void SetCounts(IEnumerable<PofOrderRow> orders)
    {
        var rows = orders.ToArray();
        RetailCount = rows.Count(x => x.IsARetail);
        StockCount = rows.Length - RetailCount;
    }
}
