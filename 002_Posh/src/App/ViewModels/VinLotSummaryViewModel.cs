/*
 * Loads the active dealer's lot summaries into LotSummaries. It loads once at construction when a
 * dealer vehicle is active, and again on each LoadDataMessage received through the default
 * weak-reference messenger. Each load is stored in RequestTask so the view can follow its
 * progress. A failed load is logged and shown as a notification dialog instead of being thrown.
 * Destroy unregisters from the messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Data;
using Posh.Messages;
using Posh.Vin;
using Prism.Navigation;

namespace Posh.App.ViewModels;

/// <summary>
/// The dealer's lot summary: units in stock, scheduled and in transit, and their mixes, per group.
/// </summary>
public partial class VinLotSummaryViewModel : ObservableObject, IRecipient<LoadDataMessage>, IDestructible
{
    private readonly ILogger log = Logging.ForContext(nameof(VinLotSummaryViewModel));
    private readonly VinLoaderService _vinLoader;
    private TaskNotifier requestTask;

    [ObservableProperty] private VinLotSummary[] lotSummaries = [];

    public VinLotSummaryViewModel(VinLoaderService vinLoader)
    {
        _vinLoader = vinLoader;
        WeakReferenceMessenger.Default.RegisterAll(this);
        // A default vehicle means none is chosen yet, so nothing loads until a LoadDataMessage
        // arrives.
        if (!AppSettings.State.ActiveDealerVehicle.IsDefault)
            RequestTask = LoadDataAsync(AppSettings.State.ActiveDealerVehicle);
    }

    public Task RequestTask
    {
        get => requestTask;
        // SetPropertyAndNotifyOnCompletion raises a change notification when the task is set and
        // again when it completes.
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }

    public void Receive(LoadDataMessage message)
    {
        RequestTask = LoadDataAsync(message.Value);
    }

    public async Task LoadDataAsync(IDealerVehicle v)
    {
        try
        {
            LotSummaries = await _vinLoader.LoadVinLotSummary(v.DealerID);
        }
        catch (Exception e)
        {
            log.Error(e, "Failed to load the lot summary of dealer {DealerID}", v.DealerID);
            e.ShowNotificationDialog(GenericMessage.Create("load your lot summary"));
        }
    }

    public void Destroy()
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
