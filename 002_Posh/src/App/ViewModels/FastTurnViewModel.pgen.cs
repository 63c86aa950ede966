/*
 * Presents one period's fast-turn data in a grid and keeps it in step with options, workflow
 * filters and messages from other screens. Prism navigation supplies the Period, which starts
 * LoadFastTurnDataAsync: it fills the FastTurnCache, applies scheduled orders, VIN retails,
 * unsaved orders, wholesale and extra incoming adjustments, then builds the workflow collections
 * and shows them. Later messages and option changes update the shared cache or the workflow and
 * redisplay the current fast turns through the data provider. Destroy undoes the messenger
 * registrations and event subscriptions made in the constructor and in OnNavigatedTo.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging.Messages;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Core.Entities;
using Posh.Data;
using Posh.FastTurns.Services;
using Posh.FastTurns;
using Posh.Messages;
using Posh.Shared;
using Precision.Common;
using Prism.Navigation;
using Prism.Regions;
using System.ComponentModel;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using FastTurns.Shared;


#nullable enable

namespace Posh.App.ViewModels;

/// <summary>
/// ViewModel backing the FastTurnView xaml.
/// </summary>
public partial class FastTurnViewModel : ObservableObject,
    INavigationAware,
    IDestructible,
    IRecipient<WorkflowChangedMessage>,
    IRecipient<LoadDataMessage>,
    IRecipient<GlobalShortcutMessage>,
    IRecipient<NotifyFastTurnOrdersChangedMessage>,
    IRecipient<DealerVehicleChangedMessage>
{
    /// <summary>
    /// Supplies the FastTurnCache for a period in LoadFastTurnDataAsync.
    /// </summary>
    readonly FastTurnLoaderService svc; 
    readonly Serilog.ILogger log;
    /// <summary>
    /// Built by the factory in the constructor and disposed in Destroy; holds the grid rows and the
    /// column collection that option changes show or hide.
    /// </summary>
    readonly FastTurnDataProvider dataProvider;

    /// <summary>
    /// Set once, on the first navigation; the generated Period property also raises a change for
    /// SerializationTag, since the tag embeds the period.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SerializationTag))]
    string period;

    /// <summary>
    /// Yeah, this a hack but I needed the GetTag to distingish between different periods
    /// Prism 8 needs the name of the View not the Viewmodel.
    /// I don't want the View in the ViewModel folder, so I made a View that calls this one
    /// </summary>
    public string SerializationTag => $"FastTurnView?Period={Period}";

    /// <summary>
    /// Its PropertyChanged and FastTurnCalculationsChanged events drive reloads and recalculation
    /// until Destroy unhooks them.
    /// </summary>
    public FastTurnOptions FastTurnOptions { get; init; }

    public FastTurnDataProvider DataProvider => dataProvider;

    [ObservableProperty]
    string title;

    /// <summary>
    /// Replaced by an empty ReportDetails on every clear, so GetFastTurnModelYear sees HasData
    /// false until a load finishes.
    /// </summary>
    [ObservableProperty]
    ReportDetails reportInfo;

    /// <summary>
    /// Controls workflow stuff
    /// </summary>
    public WorkflowCollection Workflow { get; init; } = new();



    /// <summary>
    /// FastTurnCache to hold all for this period.
    /// </summary>
    FastTurnCache fastTurnCache = FastTurnCache.Noop;


    /// <summary>
    /// States a FastTurn can have
    /// Reactive to changes...
    /// </summary>
    public FastTurnOptions States { get; private set; }

    /// <summary>
    /// used to find a fasdt turn
    /// </summary>
    public IEntryKeyFinder KeyFinder { get; private set; }

    /// <summary>
    /// View needs to wait for data to be retreived
    /// </summary>
    public Task RequestTask
    {
        get => requestTask;
        // The toolkit raises PropertyChanged again when the assigned task completes, which lets
        // the view wait on the load.
        set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
    }
    TaskNotifier? requestTask;


    public IRegionManager? RegionManager { get; init; }

    /// <summary>
    /// Read from AppSettings on every access, so it always reflects the currently active dealer
    /// vehicle.
    /// </summary>
    IDealerVehicle dealerVehicle => AppSettings.State.ActiveDealerVehicle;



    public FastTurnViewModel(
        FastTurnLoaderService svc,
        IRegionManager? regionManager,
        IEntryKeyFinder keyFinder,
        FastTurnOptions fastTurnOptions)
    {
        log = Logging.ForContext("FastTurnViewModel");
        RegionManager = regionManager;
        this.svc = svc;
        this.KeyFinder = keyFinder;
        dataProvider = FastTurnDataProviderFactory.CreateDataProvider();

        FastTurnOptions = fastTurnOptions;
        FastTurnOptions.PropertyChanged += OnFastTurnOptionsChanged;
        FastTurnOptions.FastTurnCalculationsChanged += OnFastTurnCalculationsChanged;

        // The weak registration keeps LoadDataMessage and the strong one keeps
        // NotifyFastTurnOrdersChangedMessage; each other message type is handled through both
        // messengers.
        WeakReferenceMessenger.Default.RegisterAll(this);
        StrongReferenceMessenger.Default.RegisterAll(this);
        WeakReferenceMessenger.Default.Unregister<NotifyFastTurnOrdersChangedMessage>(this);
        StrongReferenceMessenger.Default.Unregister<LoadDataMessage>(this);

        ReportInfo = new ReportDetails();
    }

    /// <summary>
    /// Groups the cached fast turns by their calculator so each calculator recalculates once over
    /// all its items; five items sharing two calculators give two RecalculateUsing calls. Items
    /// without a calculator are skipped.
    /// </summary>
    void OnFastTurnCalculationsChanged(object? sender, EventArgs e) => fastTurnCache.AllFastTurns
        .Where(static x => x.Calculator is not null)
        .GroupBy(static x => x.Calculator!)
        .ForEach(static x => ((PoshFastTurnCalculator)x.Key).RecalculateUsing(x.ToArray()));

    void OnFastTurnOptionsChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FastTurnOptions.IncludeScheduledOrders))
        {
            DataProvider.ColumnCollection.ShowHideScheduledColumn(FastTurnOptions.IncludeScheduledOrders);
            // Turning scheduled orders on reloads them into DealerInventoryScheduled; turning them
            // off resets that value to 0 on every cached fast turn without a reload.
            if (FastTurnOptions.IncludeScheduledOrders)
            {
                RequestTask = LoadScheduledOrdersAsync();
            }
            else
            {
                fastTurnCache.AllFastTurns.ForEach(static x => x.DealerInventoryScheduled = 0);
            }
        }
        else if (e.PropertyName == nameof(FastTurnOptions.ExcludeVinRetails))
        {
            RequestTask = ToggleVinRetailsAsync();
        }
        else if (e.PropertyName == nameof(FastTurnOptions.NavigateToBodyPep))
        {
            Workflow.NavigateToBodyPep = FastTurnOptions.NavigateToBodyPep;
        }
        else if (e.PropertyName == nameof(FastTurnOptions.EditFastTurns))
        {
            DataProvider.ColumnCollection.ShowHideAdjustmentColumns(FastTurnOptions.EditFastTurns);
        }
        else if (e.PropertyName == nameof(FastTurnOptions.ShowExtraColumns))
        {
            // The choice is also saved to AppSettings state, besides toggling the grid columns.
            AppSettings.State.ShowExtraFastTurnColumns = FastTurnOptions.ShowExtraColumns;
            DataProvider.ColumnCollection.ShowHideExtraColumns(FastTurnOptions.ShowExtraColumns);
        }
    }

    public void Receive(NotifyFastTurnOrdersChangedMessage message)
    {
        // A message with null Entries clears the proposed adjustments only; otherwise the named
        // property's column is shown and the entries are applied as adjustments to it.
        if (message.Entries is null)
        {
            this.fastTurnCache.ClearProposed();
            return;
        }

        this.DataProvider.ColumnCollection.ShowHideColumns(true, message.FastTurnProperty);
        this.fastTurnCache.CreateAdjustmentsAndUpdateFastTurns(message.Entries, message.FastTurnProperty);
    }
    public void Receive(WorkflowChangedMessage message)
    {
        // Add pushes the step, Pop removes the current step, Remove drops steps through the given
        // one, and any other action drops steps up to but not including it; the grid is then
        // redrawn from the workflow's current fast turns.
        if (message.Action == WorkflowChangedAction.Add)
        {
            this.Workflow.AddStep(message.Step);
        }
        else if (message.Action == WorkflowChangedAction.Pop)
        {
            this.Workflow.PopStep(this.Workflow.CurrentStep);
        }
        else if (message.Action == WorkflowChangedAction.Remove)
        {
            this.Workflow.RemoveUntil(message.Step, inclusive: true);
        }
        else
        {
            this.Workflow.RemoveUntil(message.Step, inclusive: false);
        }

        this.dataProvider.DisplayFastTurnData(this.Workflow.CurrentFastTurns);
    }

    public void Receive(LoadDataMessage message)
    {
        RequestTask = LoadFastTurnDataAsync();
    }
    public void Receive(DealerVehicleChangedMessage message)
    {
        this.ClearView();
    }
    public void Receive(GlobalShortcutMessage message)
    {
        // P, T, O and E toggle the named filter step and Q toggles with null; R, S and any other
        // key return before the grid is redrawn.
        switch (message.Key)
        {
            case System.Windows.Input.Key.P:
                this.Workflow.ToggleFilterStep("Paint");
                break;
            case System.Windows.Input.Key.T:
                this.Workflow.ToggleFilterStep("Trim");
                break;
            case System.Windows.Input.Key.O:
                this.Workflow.ToggleFilterStep("Options");
                break;
            case System.Windows.Input.Key.E:
                this.Workflow.ToggleFilterStep("Powertrain");
                break;
            case System.Windows.Input.Key.Q:
                this.Workflow.ToggleFilterStep(null);
                break;
            case System.Windows.Input.Key.R:
            case System.Windows.Input.Key.S:
            default:
                return;
        }

        this.dataProvider.DisplayFastTurnData(this.Workflow.CurrentFastTurns);
    }


    /// <summary>
    /// clears all data
    /// </summary>
    public void ClearView()
    {
        // The cache is left as it is; only the displayed data, workflow and report details are
        // reset.
        this.DataProvider.Clear();
        this.Workflow.ClearData();
        ReportInfo = new ReportDetails();
    }

    public async Task LoadFastTurnDataAsync()
    {
        ClearView();
        // Stops handling NotifyFastTurnOrdersChangedMessage sent through the weak messenger while
        // the load runs; it is registered again at the end of the method, whether or not the load
        // failed.
        WeakReferenceMessenger.Default.Unregister<NotifyFastTurnOrdersChangedMessage>(this);
        // Every log entry written during this load carries the Period property until the method
        // returns.
        using var ctx = Serilog.Context.LogContext.PushProperty("Period", Period);
        try
        {
            fastTurnCache = await svc.LoadFastTurnData(Period);
            ReportInfo = fastTurnCache.ReportInfo;

            // Scheduled orders and VIN retails change the cache before the workflow collections
            // are built from it.
            if (FastTurnOptions.IncludeScheduledOrders)
            {
                await LoadScheduledOrdersAsync();
            }
            if (FastTurnOptions.ExcludeVinRetails)
            {
                await ToggleVinRetailsAsync();
            }

            await Task.Delay(10);
            this.Workflow.BuildFastTurnCollections(fastTurnCache.AllFastTurns);
            this.dataProvider.DisplayFastTurnData(this.Workflow.CurrentFastTurns);

            // wholesale cost + pof orders must also be loaded here
            // becasuse model needs to update
            var unsavedOrders = await RequestPofOrdersMessage.SendAsync();
            // Unsaved orders are applied as Proposed adjustments, using only entries in the InUse
            // state.
            if (unsavedOrders.Any())
            {
                var temp = unsavedOrders.GetChanges(EntryState.InUse);
                this.fastTurnCache.CreateAdjustmentsAndUpdateFastTurns(temp, "Proposed");
            }

            var wholesaleResponse = await RequestWholesaleMessage.SendAsync();
            if (wholesaleResponse is not null)
            {
                // The dealer inventory adjustment column is visible only when the wholesale
                // response carries at least one such adjustment.
                DataProvider.ColumnCollection
                    .ShowHideColumns(wholesaleResponse.DealerInventoryAdjustments.Any(), "DealerInventoryAdjustment");

                fastTurnCache
                    .CreateAdjustmentsAndUpdateFastTurns(wholesaleResponse.DealerInventoryAdjustments, "DealerInventoryAdjustment");

                fastTurnCache
                    .CreateAdjustmentsAndUpdateFastTurns(wholesaleResponse.ProposedAdjustments, "Proposed");
            }

            // Extra incoming orders show the scheduled column and add to it; without them the
            // column is hidden unless scheduled orders are included, because those also fill it.
            var incoming = await RequestExtraIncomingMessage.SendAsync(dealerVehicle);
            if (incoming is not null && incoming.Any())
            {
                DataProvider.ColumnCollection.ShowHideColumns(true, "DealerInventoryScheduled");
                fastTurnCache.CreateAdjustmentsAndUpdateFastTurns(incoming, "DealerInventoryScheduled");
            }
            else if (!FastTurnOptions.IncludeScheduledOrders)
            {
                DataProvider.ColumnCollection.ShowHideColumns(false, "DealerInventoryScheduled");
            }
        }
        catch (Exception ex)
        {
            // A failure is logged with the period and shown in a dialog instead of being rethrown,
            // so callers awaiting RequestTask do not see the exception.
            this.log.Error(ex, $"failed to load your {Period} FastTurns");
            ex.ShowNotificationDialog(GenericMessage.Create("create your FastTurn view"));
        }
        WeakReferenceMessenger.Default.Register<NotifyFastTurnOrdersChangedMessage>(this);
    }

    /// <summary>
    /// Send filter message and return true if sent by column index
    /// </summary>
    public bool SendIfAWorkflowStep(int columnIndex, int[] rowIndexs)
    {
        // An unknown column index returns false; row indexes whose item is null are dropped before
        // the workflow step is built.
        if (this.DataProvider.ColumnCollection.TryGetColumn(columnIndex, out var c))
        {
            var fts = rowIndexs.Select(x =>
            {
                return this.dataProvider.GetItemAt(x);
            }).Where(static x => x is not null).ToArray();

            var workflowStep = fts.CreateWorkflowStep(c);
            // Holding Ctrl sends the step's own filter action, and Shift with it turns that action
            // into Remove; both return true.
            if (workflowStep is not null && KeyboardModifiers.IsControlDown)
            {
                var action = workflowStep.Action;
                if (KeyboardModifiers.IsShiftDown) action = WorkflowChangedAction.Remove;
                FilterWorkflow.SendFilterMessage(workflowStep.Step, action);
                return true;
            }

            try { _ = this.dataProvider.GetItemAt(rowIndexs.FirstOrDefault()); }
            catch { }

            return workflowStep.Send();
        }

        return false;
    }

    /// <summary>
    /// Send filter message and return true if sent by column index
    /// </summary>
    public bool SendFilterIfOptions(int columnIndex, int[] rowIndexs)
    {
        // Only sub-category columns act, and the method returns false in every case, including
        // after it sends a filter.
        if (this.DataProvider.ColumnCollection.TryGetColumn(columnIndex, out var c) && c.IsSubCategoryColumn)
        {
            var fts = rowIndexs.Select(x => this.dataProvider.GetItemAt(x)).Where(static x => x is not null);
            var ft = fts.FirstOrDefault();
            if (ft is null)
            {
                return false;
            }

            // body style groups are in the current subcategory, so skip them
            if (!FastTurnCategories.MainCategories.Contains(ft.SubCategory))
            {
                FilterWorkflow.SendFilterMessage(new WorkflowStep(ft.SubCategory, ft.SubCategoryCode), WorkflowChangedAction.Add);
            }
        }
        return false;
    }

    /// <summary>
    /// Model year must match fasttturn model year to make adjustments
    /// </summary>
    public string? GetFastTurnModelYear()
    {
        // The Combined period and a report without data have no single model year, so null is
        // returned.
        if (Period == "Combined")
        {
            return null;
        }
        if (!this.ReportInfo.HasData)
        {
            return null;
        }

        // The first run of four digits in the report name wins; "Alpha 1234 Beta" gives "1234".
        // Only when none is found does the period decide: Previous gives one less than the dealer
        // vehicle's Year, Current gives that Year, and any other period gives null.
        var match = Regex.Match(this.ReportInfo.ReportName, @"\d{4}");
        if (match.Success)
        {
            return match.Value;
        }

        if (Period == "Previous")
        {
            return (this.dealerVehicle.Year - 1).ToString();
        }
        if (Period == "Current")
        {
            return this.dealerVehicle.Year.ToString();

        }
        return null;
    }

    async Task LoadScheduledOrdersAsync()
    {
        // With the default dealer vehicle there is nothing to request, so the cache stays
        // unchanged.
        if (this.dealerVehicle.IsDefault is true)
        {
            return;
        }

        (await RequestHttpOrdersMessage.SendAsync(this.dealerVehicle, OrderSources.Pending, OrderScopes.Regular | OrderScopes.Order))
            .Where(static x => x.IsARetail is false)
            .GetChanges(EntryState.InUse)
            .CreateAdjustments()
            .ForEach(x => this.fastTurnCache.UpdateFastTurnProperty(x, "DealerInventoryScheduled"))
            .Consume();
    }

    // Exclude VIN retail orders
    // That are not saved to the server
    async Task ToggleVinRetailsAsync()
    {
        if (this.dealerVehicle.IsDefault is true)
        {
            return;
        }
        // The reply depends on the ExcludeVinRetails flag sent with the request, so the same call
        // serves both toggle directions.
        var vinRetails = await WeakReferenceMessenger.Default
         .Send(new VinRetailRequest(dealerVehicle, FastTurnOptions.ExcludeVinRetails));

        var modelYearFilter = GetFastTurnModelYear();
        if (modelYearFilter is not null)
        {
            // Each entry's second value is compared with the model year, so only rows for the
            // period's model year remain.
            vinRetails = vinRetails.Where(x => x.Skip(1).First().Value == modelYearFilter).ToArray();
        }

        // Rows whose first value is "Stock" adjust DealerInventoryVolume; all others adjust
        // DealerInventoryInTransit.
        static bool IsInventory(EntryValue[] x) => x.First().Value == "Stock";

        foreach (var grp in vinRetails.GroupBy(static x => new { IsStock = IsInventory(x) }).ToArray())
        {
            var propertyName = grp.Key.IsStock
                ? nameof(IFastTurnMutableItem.DealerInventoryVolume)
                : nameof(IFastTurnMutableItem.DealerInventoryInTransit);

            grp
                .CreateAdjustments()
                .ForEach(x => this.fastTurnCache.UpdateFastTurnProperty(x, propertyName))
                .Consume();
        }

    }


    public async Task OnNavigatedTo()
    {
        // The default dealer vehicle has no data, so no columns are set and nothing is loaded.
        if (AppSettings.State.ActiveDealerVehicle.IsDefault is true)
        {
            return;
        }

        // show scheduled columns right away
        this.dataProvider.ColumnCollection.ShowHideScheduledColumn(this.FastTurnOptions.IncludeScheduledOrders);
        this.dataProvider.ColumnCollection.ShowHideAdjustmentColumns(this.FastTurnOptions.EditFastTurns);
        await LoadFastTurnDataAsync();
    }


    /// <summary>
    /// Part of INavigationAware ipmlemenation
    /// </summary>
    /// <param name="navigationContext"></param>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Only the first navigation sets the period and starts loading; later navigations to this
        // cached instance change nothing.
        if (Period is null)
        {
            Period = navigationContext.Parameters["Period"].ToString();
            log.Information("{params}", Period);
            Title = Period;

            RequestTask = this.OnNavigatedTo();

            // Unregistering first keeps a second registration for the same message type from
            // throwing, since WeakReferenceMessenger rejects duplicate registrations.
            WeakReferenceMessenger.Default.Unregister<RequestFastTurnsForPeriod>(this);
            WeakReferenceMessenger.Default.Register<RequestFastTurnsForPeriod>(this, (r, m) =>
            {
                // Requests for another period are ignored, so only the view model whose Period
                // matches replies with its cached fast turns.
                if (m.FastTurnPerid != Period)
                {
                    return;
                }
                m.Reply(this.fastTurnCache.AllFastTurns);
            });
        }
    }

    /// <summary>
    /// Part of INavigationAware ipmlemenation
    /// </summary>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <summary>
    /// Part of INavigationAware ipmlemenation
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Prism reuses this instance only when the Period parameter equals the stored period; a
        // view model that has no period yet is never reused.
        return Period?.Equals(navigationContext.Parameters["Period"]) ?? false;
    }

    /// <summary>
    /// Part of IDestructable implementation is called when navigating away and
    /// this Viewmodel is not cached
    /// </summary>
    public void Destroy()
    {
        // Removes every registration from both messengers, including the period request handler
        // added in OnNavigatedTo, before the option events are unhooked and the data provider is
        // disposed.
        WeakReferenceMessenger.Default.UnregisterAll(this);
        StrongReferenceMessenger.Default.UnregisterAll(this);
        FastTurnOptions.PropertyChanged -= OnFastTurnOptionsChanged;
        FastTurnOptions.FastTurnCalculationsChanged -= OnFastTurnCalculationsChanged;
        dataProvider.Dispose();
    }
}
