/*
 * Fills the shared all-orders collection from the HTTP client and keeps three audit counts beside
 * it. A load runs on every navigation to the view: it replaces the rows, recounts them, and hands
 * only the rows still marked PEND to RefreshOrdersService. That service's Refreshing event then
 * triggers a recount of the same rows, until Destroy unhooks the handler.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Posh.App.Core;
using Posh.Core;
using Posh.Orders;
using Prism.Navigation;
using Prism.Regions;

namespace Posh.App.ViewModels;

/// <summary>
/// The user's orders of the last AllOrders_DaysBack days over every dealer and vehicle
/// (OrdersCollection.AllAnalystOrders), with how many passed, failed or wait for their audit; the
/// waiting ones are watched, and the counts follow each audited batch.
/// </summary>
public partial class AllOrdersViewModel : ObservableObject, INavigationAware, IDestructible
{
    private readonly PrecisionHttpClient httpClient;
    private readonly RefreshOrdersService refreshService;
    private readonly OrdersCollection ordersCollection;
    private TaskNotifier requestTask;

    public AllOrdersViewModel(PrecisionHttpClient httpClient, RefreshOrdersService refreshService, OrdersCollection ordersCollection)
    {
        this.httpClient = httpClient;
        this.refreshService = refreshService;
        this.ordersCollection = ordersCollection;
        if (refreshService is not null)
        {
            refreshService.Refreshing += OnRefreshing;
        }
    }

    /// <summary>
    /// This reads through to ordersCollection.AllAnalystOrders on every access, so Clear and
    /// AddRange act on whatever object that property returns, not on a copy kept here.
    /// </summary>
    public BulkObservableCollection<PofOrderRow> Orders => ordersCollection.AllAnalystOrders;

    public OrderTotals TotalsSync { get; } = new();

    public Task RequestTask
    {
        get => requestTask;
        // SetPropertyAndNotifyOnCompletion raises a change both when the task is set and again
        // when it finishes, so the view can show the load as busy.
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }

    [RelayCommand]
    public void LoadOrders()
    {
        RequestTask = LoadOrdersAsync();
    }

    private async Task LoadOrdersAsync()
    {
        try
        {
            var orders = await httpClient.LoadAllAnalystOrders(AppSettings.Default.UsersName, AppSettings.Default.AllOrders_DaysBack);
            // The rows are cleared only after the request succeeds; a failed load keeps the
            // previous rows and counts.
            Orders.Clear();
            Orders.AddRange(orders.Select(x => new PofOrderRow(x)));
            TotalsSync.SetCounts(Orders);
            refreshService.MonitorOrders(Orders.Where(x => x.Progress == "PEND").ToArray());
        }
        catch (Exception e)
        {
            InsultGenerator.ShowErrorDialog(e, "WOPS! I Failed To Get Your Orders");
        }
    }

    private void OnRefreshing(object sender, OrderServiceRefreshedEventArgs e) =>
        Application.Current.Dispatcher.Invoke(() => TotalsSync.SetCounts(Orders));

    /// <summary>
    /// Every navigation reloads, including a return to this same view.
    /// </summary>
    public void OnNavigatedTo(NavigationContext navigationContext) => LoadOrders();

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void Destroy()
    {
        refreshService.Refreshing -= OnRefreshing;
    }
}

/// <summary>
/// How many orders passed (PASS, *PASS*), failed (FAIL, ERR) or wait for their audit (PEND).
/// </summary>
public partial class OrderTotals : ObservableObject
{
    [ObservableProperty]
    private int totalSuccessCount;

    [ObservableProperty]
    private int totalFailedCount;

    [ObservableProperty]
    private int totalPendingCount;

    public void SetCounts(IEnumerable<PofOrderRow> orders)
    {
        // The progress values are read once into an array, so the three counts scan it instead of
        // enumerating the orders three times.
        var progress = orders.Select(x => x.Progress).ToArray();
        // For example, the progress values PASS, *PASS*, ERR, PEND and QUEUED give 2 passed, 1
        // failed and 1 pending; QUEUED falls in none of the counts.
        TotalSuccessCount = progress.Count(x => x is "PASS" or "*PASS*");
        TotalFailedCount = progress.Count(x => x is "FAIL" or "ERR");
        TotalPendingCount = progress.Count(x => x == "PEND");
    }
}
