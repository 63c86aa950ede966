/*
 * Loads and edits wholesale data for the active dealer vehicle. One HTTP call fills the summary,
 * controls and commitments child view models, a second call adds extra incoming orders as rows,
 * and fast-turn data then sets demand scores on the commitments. Long operations are stored in
 * RequestTask, and BusyMessage changes between steps. Commitments can be saved and audited against
 * refreshed results, optionally after being pushed through WbdoLauncherService first. Other
 * components request the current commitments and order rows through RequestWholesaleMessage, and
 * that reply waits for any running task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.App.Services;
using Posh.Core;
using Posh.Core.Entities;
using Posh.Data;
using Posh.FastTurns;
using Posh.Messages;
using Posh.Orders;
using Posh.Shared;
using Prism.Navigation;
using Prism.Regions;
using Serilog;

namespace Posh.App.ViewModels;

internal partial class WholesaleViewModel : ObservableObject, IDestructible, INavigationAware, IRecipient<LoadDataMessage>, IRecipient<DealerVehicleChangedMessage> {
    private readonly ILogger log = Logging.ForContext("WholesaleViewModel");

    // Commitments
    public WholesaleSummaryViewModel SummaryViewModel { get; } = new();

    public WholesaleControlsViewModel ControlsViewModel { get; init; }

    /// <summary>
    /// Holds only the unscheduled allocation orders added by LoadUnscheduledAllocation; the
    /// constructor builds POFColumns over this same collection.
    /// </summary>
    public BulkObservableCollection<PofOrderRow> OrdersCollection { get; } = new();
    public WholesaleCommitmentsViewModel CommitmentsViewModel { get; init; }

    public POFColumnCollection POFColumns { get; init; }

    /// <summary>
    /// Set from the incoming order count on each load, including zero.
    /// </summary>
    [ObservableProperty]
    private int unscheduledAllocationCount;

    [ObservableProperty]
    private string busyMessage;

    /// <summary>
    /// Starts from app settings; changing it writes back to settings and recomputes target mixes.
    /// </summary>
    [ObservableProperty]
    public string targetMixFastTurnPeriod = AppSettings.Default.FastTurnOptions.OTDTargetMixPeriod;

    public IDealerVehicle ActiveVehicle => AppSettings.State.ActiveDealerVehicle;

    private readonly PrecisionHttpClient httpClient;
    private readonly FastTurnLoaderService fastTurnService;

    private TaskNotifier requestTask;

    public Task RequestTask {
        get => requestTask;
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }

    public WholesaleViewModel(PrecisionHttpClient httpClient, OrdersDataCache cache, FastTurnLoaderService svc) {
        log.Information("View created");

        CommitmentsViewModel   = new WholesaleCommitmentsViewModel(cache);
        ControlsViewModel      = new WholesaleControlsViewModel();

        // Messages
        WeakReferenceMessenger.Default.RegisterAll(this);

        this.httpClient = httpClient;

        POFColumns = OrdersColumnCollectionFactory.CreateColumnCollection(OrdersCollection);

        fastTurnService = svc;

        // The reply is the RespondAsync task itself, so the requester awaits the data instead of
        // receiving it at once.
        WeakReferenceMessenger.Default.Register<WholesaleViewModel, RequestWholesaleMessage>(this, (r, m) => m.Reply(r.RespondAsync()));
    }

    private async Task<WholesaleMessageResponse> RespondAsync() {
        // Waiting for the operation in flight keeps the reply from reading views that are half
        // cleared or still loading.
        if (RequestTask is not null) {
            await RequestTask;
        }
        // Each order row is wrapped with EntryState.NoState, the same form sent in
        // LoadUnscheduledAllocation.
        return new(CommitmentsViewModel.Commitments.Convert(), OrdersCollection.Select(x => new EntryValueCollection(x, EntryState.NoState)).ToArray());
    }

    public void Receive(LoadDataMessage message) {
        // Ignored while no dealer vehicle is active; OnNavigatedTo makes the same check.
        if (AppSettings.State.ActiveDealerVehicle.IsDefault) {
            return;
        }

        LoadData();
    }

    public void Receive(DealerVehicleChangedMessage message) {
        ClearViews();
    }

    /// <summary>
    /// Called on a vehicle change and at the start of every load, so rows and commitments from one
    /// load never mix with another's.
    /// </summary>
    public void ClearViews() {
        ControlsViewModel.Clear();
        SummaryViewModel.Clear();
        CommitmentsViewModel.Clear();
        OrdersCollection.Clear();
    }

    public void LoadData() {
        RequestTask = LoadDataAsync();
    }

    public async Task LoadDataAsync() {
        try {
            // Clearing first means a failed load leaves the views empty instead of showing earlier
            // data.
            ClearViews();

            BusyMessage = "Loading Wholesale from orders.example";
            var results = await httpClient.LoadWholesaleDetailsAsync(ActiveVehicle);

            // One response feeds all three views; controls and commitments get their own parts of
            // it.
            SummaryViewModel.LoadData(results);
            ControlsViewModel.LoadData(results.Controls);
            CommitmentsViewModel.LoadData(results.Commitments);

            BusyMessage = "Loading Unscheduled Allocation";
            await LoadUnscheduledAllocation();

            // Must follow CommitmentsViewModel.LoadData, because demand scores are written onto
            // the commitments just loaded.
            await PopulateTargetMixes();
        }
        catch (Exception e) {
            log.Verbose(e, " WholesaleViewModel.LoadData failed.");
            e.ShowErrorDialog("WOPS! Wholesale Failed To Load!");
        }
    }

    public async Task LoadUnscheduledAllocation() {
        var incomingOrders = await httpClient.LoadOtdExtraIncomingOrders(ActiveVehicle);
        UnscheduledAllocationCount = incomingOrders.Length;
        // Appends rows; the collection was emptied by ClearViews earlier in LoadDataAsync.
        OrdersCollection.AddRange(incomingOrders.Select(x => new PofOrderRow(x)));

        // Without rows no adjustment message is sent.
        if (OrdersCollection.Any()) {
            // We need to apply the same Dealer Inventory Logic to these that we apply to POF and OUC
            NotifyFastTurnOrdersChangedMessage.Send(OrdersCollection.Select(x => new EntryValueCollection(x, EntryState.NoState)).ToArray(), "DealerInventoryAdjustment");
        }
    }

    [RelayCommand]
    public void SaveAndAuditCommitments() {
        RequestTask = SaveAndAuditCommitmentsAsync();
    }

    // Controls
    [RelayCommand]
    public void UpdateWbdoAndAudit() {
        RequestTask = UpdateWebdoAsync();
    }

    /// <summary>
    /// Saves, pushes the commitments through the launcher, then refreshes and audits. If a step
    /// throws, the later steps in the try are skipped and a dialog is shown.
    /// </summary>
    private async Task UpdateWebdoAsync() {
        try {
            var commitments = CommitmentsViewModel.Commitments.ToArray();
            BusyMessage = "Saving Commitments To orders.example";

            await httpClient.SaveWholesaleCommitments(commitments, ActiveVehicle);


            BusyMessage = "Controlling Wbdo";
            // Takes a new snapshot of the commitments instead of reusing the array saved above.
            await WbdoLauncherService.CommitWholesale(ActiveVehicle, CommitmentsViewModel.Commitments.ToArray());



            BusyMessage = "Refreshing Wbdo Commitments";
            var refreshedCommitments = await httpClient.RefreshWholesaleCommitmentsFromWbdo(ActiveVehicle);
            CommitmentsViewModel.AuditResults(refreshedCommitments);
        }
        catch (ApplicationException ae) { // Save / Retrieve Orders errors
            ae.ShowNotificationDialog("Failed to submit commitments in wbdo");
        }
        catch (Exception e) { // Wbdo Launcher Service errors
            e.ShowNotificationDialog("Failed to submit commitments in wbdo");
        }

        // Runs whether the steps above succeeded or not, so commitments are saved and audited
        // again after the launcher run.
        await SaveAndAuditCommitmentsAsync();

    }

    /// <summary>
    /// A save failure skips the refresh and audit; either failure shows one notification.
    /// </summary>
    private async Task SaveAndAuditCommitmentsAsync() {
        try {
            BusyMessage = "Saving Commitments To orders.example";
            await httpClient.SaveWholesaleCommitments(CommitmentsViewModel.Commitments.ToArray(), ActiveVehicle);

            BusyMessage = "Refreshing Wbdo Commitments";
            var refreshedCommitments = await httpClient.RefreshWholesaleCommitmentsFromWbdo(ActiveVehicle);
            CommitmentsViewModel.AuditResults(refreshedCommitments);
        }
        catch (Exception e) {
            e.ShowNotificationDialog("Failed to audit commitments");
        }
    }

    //when fasturn or davg tab changed, re-populate target mixes
    partial void OnTargetMixFastTurnPeriodChanged(string value) {
        // Persists the period so later loads and new instances start with it.
        AppSettings.Default.FastTurnOptions.OTDTargetMixPeriod = value;
        RequestTask = PopulateTargetMixes();
    }

    private async Task PopulateTargetMixes() {
        var lineItems = (await fastTurnService.LoadFastTurnData(TargetMixFastTurnPeriod)).AllFastTurns.ToArray();

        // Demand scores are computed from the fast-turn line items for the chosen period and
        // applied to the loaded commitments.
        WholesaleDemandCalculator.CalculateDemandScore(CommitmentsViewModel.Commitments, lineItems);
    }

    #region INavigationAware, IDestructible

    public void OnNavigatedTo(NavigationContext navigationContext) {
        if (AppSettings.State.ActiveDealerVehicle.IsDefault) {
            return;
        }

        LoadData();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext) {
    }

    public void Destroy() {
        log.Information("ViewModel Destroyed");
        WeakReferenceMessenger.Default.UnregisterAll(this);
        // CommitmentsViewModel was created in the constructor and is destroyed with this instance.
        CommitmentsViewModel.Destroy();
    }

    #endregion
}
