using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Data;
using Posh.Messages;
using Posh.Vin;
using Prism.Navigation;
using Prism.Regions;

namespace Posh.App.ViewModels;

/// <summary>
/// The VIN list: the vehicle's VINs and its incoming orders without a VIN, filtered by
/// availability, and with IncludeOrders the unscheduled orders of the proposed order form.
/// </summary>
public partial class VinListViewModel : ObservableObject, IRecipient<LoadDataMessage>, INavigationAware, IDestructible
{
    private readonly ILogger log = Logging.ForContext(nameof(VinListViewModel));
    private readonly VinLoaderService _vinLoader;
    private readonly VinUnscheduledOrderBroker _orderBroker;
    private TaskNotifier requestTask;

    public VinListViewModel(VinLoaderService vinLoader)
    {
        _vinLoader = vinLoader;
        _orderBroker = new VinUnscheduledOrderBroker(DataProvider);
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public VinDataProvider DataProvider { get; } = VinDataProvider.Create();

    public Task RequestTask
    {
        get => requestTask;
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }

    /// <summary>
    /// The report date of the VIN data and whether it is stale.
    /// </summary>
    [ObservableProperty] private ReportDetails reportInfo = new();

    [ObservableProperty] private CustomFilters customFilter;

    partial void OnCustomFilterChanged(CustomFilters value) => DataProvider.ToggleCustomFilter(value);

    public bool IncludeOrders
    {
        get => _orderBroker.IncludeOrders;
        set
        {
            _orderBroker.IncludeOrders = value;
            OnPropertyChanged();
            RequestTask = _orderBroker.ProcessUnscheduledOrders();
        }
    }

    public void Receive(LoadDataMessage message)
    {
        RequestTask = LoadDataAsync(message.Value);
    }

    public async Task LoadDataAsync(IDealerVehicle v)
    {
        try
        {
            ReportInfo = await _vinLoader.LoadVinStatus(v);
            var vins = await _vinLoader.LoadVinDetails(v);
            var vinless = await _vinLoader.LoadVinlessDetails(v, new VinConverter().WithColumnMaps(vins));
            // Cleared only once the rows are read, so loads that overlap do not add up.
            DataProvider.Clear();
            DataProvider.LoadData(vins.Concat(vinless).ToArray());
            // Clear dropped the grid's filters; the availability filter chosen stays in force.
            DataProvider.ToggleCustomFilter(CustomFilter);
            await _orderBroker.ProcessUnscheduledOrders();
        }
        catch (Exception e)
        {
            log.Error(e, "Failed to load the VINs of {Vehicle}", v.VehicleName);
            e.ShowNotificationDialog(GenericMessage.Create("load your VINs"));
        }
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (AppSettings.State.ActiveDealerVehicle.IsDefault)
            return;

        RequestTask = LoadDataAsync(AppSettings.State.ActiveDealerVehicle);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void Destroy()
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
