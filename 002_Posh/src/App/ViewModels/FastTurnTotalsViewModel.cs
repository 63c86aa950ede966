/*
 * Loads FastTurn data for one Period into a grid and keeps it in step with app messages and Prism
 * navigation. Navigating to the view, or receiving a LoadDataMessage, runs LoadFastTurnDataAsync.
 * That method clears the grid, asks the loader service for the period's cache, shows only the
 * Totals-level entries, builds custom total aggregators from the whole cache, then folds any
 * active proposed orders into the cache as adjustments. A dealer-vehicle change only clears the
 * grid. Destroy unregisters from both messengers and disposes the aggregators and the data
 * provider.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using FastTurns.Shared;
using Posh.App.Core;
using Posh.Core;
using Posh.Core.Entities;
using Posh.Data;
using Posh.FastTurns;
using Posh.Messages;
using Posh.Shared;
using Precision.Common;
using Prism.Common;
using Prism.Navigation;
using Prism.Regions;
using Serilog;

namespace Posh.App.ViewModels;

public partial class FastTurnTotalsViewModel : ObservableObject, INavigationAware, IDestructible,
    IRecipient<LoadDataMessage>, IRecipient<DealerVehicleChangedMessage>
{
    private readonly FastTurnLoaderService svc;
    private readonly ILogger log;
    private readonly FastTurnDataProvider dataProvider;
    /// <summary>
    /// Replaced on each load; ClearView disposes the current set before the next load assigns new
    /// ones.
    /// </summary>
    private FastTurnAggregator[] fastTurnAggregators = [];
    private FastTurnCache fastTurnCache = FastTurnCache.Noop;

    public FastTurnTotalsViewModel(FastTurnLoaderService svc, IRegionManager regionManager,
        FastTurnOptions fastTurnOptions)
    {
        log = Logging.ForContext("FastTurnViewModel");
        RegionManager = regionManager;
        this.svc = svc;
        dataProvider = FastTurnDataProviderFactory.CreateDataProvider();
        FastTurnOptions = fastTurnOptions;
        // RegisterAll subscribes this instance for both IRecipient message types; the weak
        // messenger does not keep it alive, and Destroy unregisters it explicitly.
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public FastTurnOptions FastTurnOptions { get; init; }
    private IDealerVehicle dealerVehicle => AppSettings.State.ActiveDealerVehicle;

    public IRegionManager RegionManager { get; init; }

    public FastTurnDataProvider DataProvider
    {
        get { return dataProvider; }
    }

    [ObservableProperty] private string period = "Current";

    private TaskNotifier requestTask;

    /// <summary>
    /// Setting a task raises change notification at once and again when the task completes, so
    /// bindings can follow a load in progress.
    /// </summary>
    public Task RequestTask
    {
        get { return requestTask; }
        set { SetPropertyAndNotifyOnCompletion(ref requestTask, value); }
    }


    public void Receive(LoadDataMessage message)
    {
        // Not awaited here; failures inside the load are caught and reported by
        // LoadFastTurnDataAsync itself.
        RequestTask = LoadFastTurnDataAsync();
    }

    public void Receive(DealerVehicleChangedMessage message)
    {
        ClearView();
    }

    public void ClearView()
    {
        fastTurnAggregators.ForEach(x => x.Dispose());
        DataProvider.Clear();
    }

    public async Task LoadFastTurnDataAsync()
    {
        ClearView();
        try
        {
            fastTurnCache = await svc.LoadFastTurnData(Period);
            // Only Totals-level entries are displayed, while the aggregators on the next step are
            // built from every cached entry.
            var fastTurns = fastTurnCache.AllFastTurns.Where(x => x.DataFormatLevel == "Totals").ToArray();

            fastTurnAggregators = await svc.GetFastTurnCustomTotals(fastTurnCache.AllFastTurns);

            dataProvider.DisplayFastTurnData(fastTurns);

            var activeProposals = await RequestPofOrdersMessage.SendAsync();
            if (activeProposals.Any())
            {
                // Proposed orders are applied after the grid is populated, as adjustments labelled
                // "Proposed".
                var change = activeProposals.GetChanges(EntryState.None);
                fastTurnCache.CreateAdjustmentsAndUpdateFastTurns(change, "Proposed");

            }
            dataProvider.ColumnCollection.ShowHideColumns(false, "CategoryCode", "SubCategoryCode", "SubCategory", "SubCategoryDescription");

        }
        catch (Exception e)
        {
            log.Error(e, $"failed to load your {Period} FastTurns");
            e.ShowNotificationDialog(GenericMessage.Create("create your FastTurn view"));
        }
    }

    public async Task OnNavigatedTo()
    {
        // With the default dealer vehicle active, columns are left as they are and nothing loads.
        if (dealerVehicle.IsDefault) return;

        dataProvider.ColumnCollection.ShowHideColumns(false, "CategoryCode", "SubCategoryCode", "SubCategory", "SubCategoryDescription");
        dataProvider.ColumnCollection.ShowHideScheduledColumn(FastTurnOptions.IncludeScheduledOrders);
        dataProvider.ColumnCollection.ShowHideAdjustmentColumns(FastTurnOptions.EditFastTurns);
        await LoadFastTurnDataAsync();
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        RequestTask = OnNavigatedTo();
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
            
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Prism reuses this view only when the requested Period equals this one's, so a different
        // period gets its own instance.
        return Period?.Equals(navigationContext.Parameters["Period"]) ?? false;
    }

    public void Destroy()
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
        StrongReferenceMessenger.Default.UnregisterAll(this);
        fastTurnAggregators.ForEach(x => x.Dispose());
        dataProvider.Dispose();
    }
}
