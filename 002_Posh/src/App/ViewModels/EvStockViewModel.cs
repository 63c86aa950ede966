using Posh.Orders;

namespace Posh.App.ViewModels;

/// <summary>
/// The active vehicle's EV stock: its scheduled and locked EV orders from the order API.
/// </summary>
public class EvStockViewModel : EvPofViewModel
{
    public EvStockViewModel(OrderService orderService) : base(orderService)
    {
    }

    protected override OrderScopes Scope => OrderScopes.Scheduled | OrderScopes.Locked;
}
