using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using Posh.Messages;
using Posh.Vin;
using Prism.Navigation;

namespace Posh.App.ViewModels;

/// <summary>
/// The VIN summary: the units, days on lot and mixes of each option code of the rows the VIN list
/// shows, following the list as it is loaded, filtered and changed by orders.
/// </summary>
public partial class VinSummaryViewModel : ObservableObject, IRecipient<RefreshVinSummary>, IRecipient<UpdateVinSummary>, IDestructible
{
    private readonly ILogger log = Logging.ForContext(nameof(VinSummaryViewModel));
    private readonly VinLoaderService _vinLoader;
    private readonly VinSummaryService _summary = new();
    private Task _orderGuidesLoad;
    private TaskNotifier requestTask;

    public VinSummaryViewModel(VinLoaderService vinLoader)
    {
        _vinLoader = vinLoader;
        _orderGuidesLoad = LoadOrderGuidesAsync();
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public FastTurnDataProvider DataProvider => _summary.DataProvider;

    public Task RequestTask
    {
        get => requestTask;
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }

    /// <summary>
    /// A new data set starts the summary afresh with the vehicle's custom order guides, which the
    /// rows need before they are summed.
    /// </summary>
    public void Receive(RefreshVinSummary message)
    {
        if (message.IsDataSetNew)
        {
            _summary.Clear();
            _orderGuidesLoad = LoadOrderGuidesAsync();
        }
        RequestTask = ShowRowsAsync(message.Value);
    }

    public void Receive(UpdateVinSummary message)
    {
        _summary.UpdateFastTurns(message.Value);
    }

    private async Task LoadOrderGuidesAsync()
    {
        _summary.OrderGuides = await _vinLoader.LoadVinCustomOrderGuides(AppSettings.State.ActiveDealerVehicle);
    }

    private async Task ShowRowsAsync(VINDetail[] rows)
    {
        try
        {
            await _orderGuidesLoad;
            _summary.VisibleVinRowsChanged(rows);
        }
        catch (Exception e)
        {
            log.Error(e, "Failed to sum up the VINs");
            e.ShowNotificationDialog(GenericMessage.Create("sum up your VINs"));
        }
    }

    public void Destroy()
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
        DataProvider.Dispose();
    }
}
