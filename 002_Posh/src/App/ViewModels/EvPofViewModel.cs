/*
 * Loads the active dealer vehicle's EV orders through OrderService into this view model's own
 * rows, in the scope chosen by the class or a subclass. A load runs on navigation and on every
 * LoadDataMessage. A vehicle change only clears the rows, which stay empty until the next load.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Messages;
using Posh.Orders;
using Posh.Shared;
using Prism.Navigation;
using Prism.Regions;

namespace Posh.App.ViewModels;

/// <summary>
/// The active vehicle's EV orders from the order API (OrderSources.Ev): the unscheduled ones, the
/// EV order form.
/// </summary>
public partial class EvPofViewModel : ObservableObject, INavigationAware, IDestructible,
    IRecipient<LoadDataMessage>, IRecipient<DealerVehicleChangedMessage>
{
    private readonly OrderService orderService;
    private TaskNotifier requestTask;

    public EvPofViewModel(OrderService orderService)
    {
        this.orderService = orderService;
        // RegisterAll subscribes to both message types this class receives; Destroy undoes it.
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public BulkObservableCollection<PofOrderRow> Orders { get; } = new();

    public Task RequestTask
    {
        get => requestTask;
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }

    /// <summary>
    /// Which of the vehicle's EV orders are shown.
    /// </summary>
    protected virtual OrderScopes Scope => OrderScopes.Unscheduled;

    [RelayCommand]
    public void LoadOrders()
    {
        // With no vehicle chosen, nothing is requested, and the rows and RequestTask stay as they
        // were.
        if (AppSettings.State.ActiveDealerVehicle.IsDefault)
        {
            return;
        }

        RequestTask = LoadOrdersAsync(AppSettings.State.ActiveDealerVehicle);
    }

    private async Task LoadOrdersAsync(Data.IDealerVehicle vehicle)
    {
        try
        {
            // Scope is read through the virtual property, so EvStockViewModel asks for scheduled
            // and locked orders instead.
            var orders = await orderService.LoadOrders(new RequestHttpOrdersMessage { Vehicle = vehicle, Source = OrderSources.Ev, Scope = Scope });
            Orders.Clear();
            Orders.AddRange(orders.Select(x => new PofOrderRow(x)));
        }
        catch (Exception e)
        {
            InsultGenerator.ShowErrorDialog(e, "WOPS! I Failed To Get Your EV Orders");
        }
    }

    public void Receive(LoadDataMessage message) => LoadOrders();

    /// <summary>
    /// Clearing here drops the old vehicle's rows without loading the new vehicle's.
    /// </summary>
    public void Receive(DealerVehicleChangedMessage message) => Orders.Clear();

    public void OnNavigatedTo(NavigationContext navigationContext) => LoadOrders();

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void Destroy()
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
