/*
 * Runs order save, load, delete, numbering, wholesale, offline and recovery flows against
 * PrecisionApi, started in-process on a loopback port. OrderApi is a class fixture, so one server,
 * finder, cache, client, service and store serve every test in OrderApiTests. InitializeAsync
 * starts the server first and writes its bound address to AppSettings.Default.PrecisionUrl, then
 * builds the client and services. Each test uses its own dealer code, D1 to D9, so orders saved by
 * one test do not appear in another's loads. AppSettings.State is global, so tests that change it
 * set it back.
 */
using Microsoft.AspNetCore.Builder;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using Posh.Orders;
using Posh.Services;
using Posh.Shared;
using Posh.Tests.Data;

namespace Posh.Tests.Orders;

/// <summary>
/// The order API's stand-in on a free loopback port, and the order classes joined over it as the
/// program joins them, with a temporary local database.
/// </summary>
public sealed class OrderApi : IAsyncLifetime
{
    private WebApplication server;

    public SqliteDatabases Databases { get; } = new();
    public EntryKeyFinder KeyFinder { get; } = new();
    public OrdersCollection Orders { get; } = new();
    public OrdersDataCache Cache { get; private set; }
    public PrecisionHttpClient Client { get; private set; }
    public OrderService Service { get; private set; }
    public OrderStore Store { get; private set; }

    public async Task InitializeAsync()
    {
        // Port 0 lets the system choose a free port, and server.Urls then reports the port
        // actually bound.
        server = PrecisionApi.Program.Build("--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning");
        await server.StartAsync();
        // The slash is added to the reported address before it is stored.
        AppSettings.Default.PrecisionUrl = server.Urls.Single() + "/";
        Cache = new OrdersDataCache(KeyFinder);
        Client = new PrecisionHttpClient(new HttpClient(), KeyFinder);
        // RefreshOrdersService shares the client and the fixture's Orders list. Tests reach it as
        // Service.RefreshService to wait for it and count its results.
        Service = new OrderService(Client, new RefreshOrdersService(Client, Orders), Databases, KeyFinder);
        Store = new OrderStore(Databases, Client, Cache, new RuleToExpectationConverter(KeyFinder));
    }

    public async Task DisposeAsync()
    {
        // Vehicle() makes each test's vehicle the global active one, so it is reset to Default
        // when the fixture ends.
        AppSettings.State.ActiveDealerVehicle = DealerVehicle.Default;
        await server.DisposeAsync();
        Databases.Dispose();
    }
}

[Collection("LocalDb")]
public class OrderApiTests : IClassFixture<OrderApi>
{
    private readonly OrderApi api;

    public OrderApiTests(OrderApi api)
    {
        this.api = api;
        // The fixture's order list is shared, so it is emptied before each test. The network
        // status is set to 1, the value the offline test also restores after using -1.
        api.Orders.PofOrders.Clear();
        AppSettings.State.NetworkState.Status = 1;
    }

    /// <summary>The dealer's F-150, made the active vehicle.</summary>
    private static DealerVehicle Vehicle(string dealerCode, string vehicleName = "F-150")
    {
        // DealerID is parsed from the code after its first character, so "D4" gives 4. VehicleKey
        // is "K" plus the name, so each vehicle name has its own key.
        var vehicle = new DealerVehicle { DealerID = int.Parse(dealerCode[1..]), DealerCode = dealerCode, VehicleKey = "K" + vehicleName, VehicleName = vehicleName, Year = 2025 };
        vehicle.AddSpecialtyConfigurations([]);
        AppSettings.State.ActiveDealerVehicle = vehicle;
        return vehicle;
    }

    private PofOrderRow Row(IDealerVehicle vehicle, string entity, string orderNumber)
    {
        var row = new PofOrderRow(vehicle) { Body = "F150", Entity = entity, OrderNumber = orderNumber };
        api.Orders.PofOrders.Add(row);
        return row;
    }

    /// <summary>
    /// SaveOrders can return while the refresh audit is still running. The loop polls up to 200
    /// times at 50 ms, about 10 seconds, until RefreshService stops, and then the test asserts
    /// whatever state it reached.
    /// </summary>
    private async Task SaveAndAuditAsync(params PofOrderRow[] rows)
    {
        await api.Service.SaveOrders(rows);
        for (var i = 0; i < 200 && api.Service.RefreshService.IsRunning; i++)
            await Task.Delay(50);
    }

    /// <summary>
    /// Loads go through a message rather than the fixture's client. They default to analyst orders
    /// and always ask for unscheduled ones.
    /// </summary>
    private static Task<IEntityValues[]> LoadAsync(IDealerVehicle vehicle, OrderSources sources = OrderSources.Analyst)
        => RequestHttpOrdersMessage.SendAsync(vehicle, sources, OrderScopes.Unscheduled);

    [Fact]
    public async Task Saved_orders_come_back_with_their_ids_and_the_refresh_brings_their_final_audit()
    {
        var vehicle = Vehicle("D1");
        var good = Row(vehicle, "F150.PT1", "A100");
        // A null entity is what makes this order fail the audit with "Missing Entity".
        var bad = Row(vehicle, null, "A101");
        // The ids are taken before saving. After the save, each row's temporary id must still
        // equal the id it was sent with.
        var sentIds = new[] { good.GarlavexOrderRefId, bad.GarlavexOrderRefId };
        var batches = new List<OrderServiceRefreshedEventArgs>();
        EventHandler<OrderServiceRefreshedEventArgs> refreshed = (_, e) => batches.Add(e);
        api.Service.RefreshService.Refreshing += refreshed;
        try
        {
            await SaveAndAuditAsync(good, bad);
        }
        finally
        {
            // The handler is removed in finally because the service is shared, and a later refresh
            // must not add to this test's list.
            api.Service.RefreshService.Refreshing -= refreshed;
        }

        Assert.Equal(sentIds, new[] { good.TmpGarlavexOrderRefId, bad.TmpGarlavexOrderRefId });
        Assert.All(new[] { good, bad }, x => Assert.False(x.IsNew));
        Assert.Equal(("PASS", "FAIL", "Missing Entity"), (good.Progress, bad.Progress, bad.Message));
        Assert.Equal(ValidationStates.Error, bad.Features.EntityCode.ValidationInfo.AuditState);
        Assert.Contains("Entity is required", bad.Features.EntityCode.Tooltips);
        // Nothing remains after the refresh. Both orders are counted, and the batches together
        // report one success and one failure.
        Assert.Equal((0, 2, 1, 1), (api.Service.RefreshService.RemainingCount, api.Service.RefreshService.TotalCount,
            batches.Sum(x => x.SuccessCount), batches.Sum(x => x.FailedCount)));
    }

    [Fact]
    public async Task A_vehicles_orders_load_once_with_their_options_in_the_anchor_columns_and_its_rules_apply_to_them()
    {
        var vehicle = Vehicle("D2", "Bronco");
        // Two anchors and one auto-apply rule go into the remote database for dealer 2's Bronco.
        // Store.LoadAsync then reads them for that vehicle before any order is made.
        api.Databases.AddToRemote(
            new PofAnchorColumn { ID = 1, IsStandard = true, UniqueId = "Tow", VehicleName = "Bronco", Index = 1, OptionCodesString = "53A,53B" },
            new PofAnchorColumn { ID = 2, IsStandard = true, UniqueId = "Seats", VehicleName = "Bronco", Index = 2, OptionCodesString = "S1,S2" },
            new Rule { RulesRuleID = 7, DealerID = 2, VehicleName = "Bronco", RuleDesc = "An F150 tows", RunCondition = "F150", ApplyRunConditionTo = "Body",
                       Criteria = "53A", ApplyCriteriaTo = "Options", AutoAddCriteria = true });
        await api.Store.LoadAsync(vehicle);
        var row = Row(vehicle, "F150.PT1", "B100");
        // S2 is one of the codes the Seats anchor lists.
        row.Options["Seats"].CurrentValue = "S2";
        await SaveAndAuditAsync(row);

        // The passed order is both an analyst and a WBDO order: it comes once.
        var loaded = (EntityValues)Assert.Single(await LoadAsync(vehicle, OrderSources.Analyst | OrderSources.Wbdo));
        // The loaded order holds options by anchor id and other values by field name.
        Assert.Equal((row.GarlavexOrderRefId, "S2", "B100"), (loaded.GarlavexOrderRefId, loaded.Options["Seats"], loaded.Fields["OrderNumber"]));

        // A row rebuilt from the loaded values keeps its PASS progress. Running only the processor
        // adds the rule's 53A under Tow.
        var order = new PofOrderRow(loaded);
        api.Cache.EntityProcessor.AutoUpdateOrders(order.Features);
        Assert.Equal(("PASS", "53A"), (order.Progress, order.Options["Tow"].CurrentValue));
        Assert.Single(RequestExpectationMessage.Send());
    }

    [Fact]
    public async Task A_rule_switched_off_in_the_rules_list_is_no_longer_checked()
    {
        // This rule has no AutoAddCriteria, so it is only evaluated. An F150 order without 53A
        // breaks it.
        var vehicle = Vehicle("D9", "Maverick");
        api.Databases.AddToRemote(new Rule { RulesRuleID = 9, DealerID = 9, VehicleName = "Maverick", RuleDesc = "An F150 tows",
                                             RunCondition = "F150", ApplyRunConditionTo = "Body", Criteria = "53A", ApplyCriteriaTo = "Options" });
        await api.Store.LoadAsync(vehicle);
        var order = new PofOrderRow(vehicle) { Body = "F150" };
        api.Cache.EntityEvaluator.EvaluateOrders(order.Features);
        Assert.False(Assert.Single(order.Features.ActiveRules).IsValid);

        // The rules list shows the store's rules (not a fresh load) and switches them.
        Assert.Single(await api.Store.GetRulesAsync(hardLoad: false)).IsEnabled = false;
        // The row's change state is cleared before the second evaluation, as the grid does between
        // edits.
        order.ClearChangeState();
        api.Cache.EntityEvaluator.EvaluateOrders(order.Features);

        Assert.True(Assert.Single(order.Features.ActiveRules).IsValid);
    }

    [Fact]
    public async Task A_deleted_order_is_gone()
    {
        var vehicle = Vehicle("D3");
        var kept = Row(vehicle, "F150.PT1", "C100");
        var deleted = Row(vehicle, "F150.PT1", "C101");
        // Both orders are saved and audited before the delete, so the load afterwards returns the
        // kept order's id alone.
        await SaveAndAuditAsync(kept, deleted);

        await api.Service.DeleteAnalystOrders([deleted]);

        Assert.Equal(new[] { kept.GarlavexOrderRefId }, (await LoadAsync(vehicle)).Select(x => x.GarlavexOrderRefId));
    }

    [Fact]
    public async Task The_next_order_numbers_follow_the_last_one_of_each_of_the_dealers_vehicles()
    {
        // Dealer 4 has a Ranger order ending at B009 and F-150 orders ending at A099. The next
        // numbers follow the last order of each vehicle, A100 and B010, and are sorted before
        // comparison.
        var ranger = Vehicle("D4", "Ranger");
        await SaveAndAuditAsync(Row(ranger, "R.PT1", "B009"));
        var f150 = Vehicle("D4");
        await SaveAndAuditAsync(Row(f150, "F150.PT1", "A098"));
        await SaveAndAuditAsync(Row(f150, "F150.PT1", "A099"));
        await api.Store.LoadAsync(f150);

        var next = await api.Store.GetLastOrderNumbers(true);

        Assert.Equal(new[] { "A100", "B010" }, next.Select(x => x.OrderNumber).Order());
        // The letter prefix stays and the number counts up: from A100, three numbers give A101 to
        // A103. Z999 becomes Z1000, so the number grows a digit rather than wrapping.
        Assert.Equal(new[] { "A101", "A102", "A103" }, LastOrderNumber.IncrementOrderNumbers("A100", 3));
        Assert.Equal("Z1000", LastOrderNumber.IncrementOrderNumbers("Z999").Single());
    }

    [Fact]
    public async Task Wholesale_commitments_are_loaded_saved_and_refreshed()
    {
        var vehicle = Vehicle("D5");
        await SaveAndAuditAsync(Row(vehicle, "F150.PT1", "E100"));
        // The saved F150.PT1 order gives one commitment with body F150, powertrain PT1 and no
        // analyst count yet.
        var commitment = Assert.Single((await api.Client.LoadWholesaleDetailsAsync(vehicle)).Commitments);
        Assert.Equal(("F150", "PT1", 0), (commitment.Body, commitment.Powertrain, commitment.AnalystCommitmentCount));

        commitment.AnalystCommitmentCount = 3;
        await api.Client.SaveWholesaleCommitments([commitment], vehicle);
        // The refresh returns 3, the analyst count just saved. With both counts at 3,
        // SetValidationResults gives an audit state of Success.
        commitment.WbdoCommitmentCount = Assert.Single(await api.Client.RefreshWholesaleCommitmentsFromWbdo(vehicle)).WbdoCommitmentCount;
        commitment.SetValidationResults();

        Assert.Equal((3, ValidationStates.Success), (commitment.WbdoCommitmentCount, commitment.AuditResults.ValidationInfo.AuditState));
        var details = await api.Client.LoadWholesaleDetailsAsync(vehicle);
        Assert.Equal(3, Assert.Single(details.Commitments).AnalystCommitmentCount);
        Assert.NotNull(details.CommitmentsDownloadedOn);
    }

    [Fact]
    public void Demand_counts_split_100_by_target_mix_with_halves_rounded_up()
    {
        var commitments = new[] { "A.1", "A.2", "B.1" }.Select(x => new WholesaleOtdCommitment { Entity = x, WholesaleVehicleName = "F-150" }).ToList();

        // A's mix is shared by the two entities it matches: 0.1, 0.1 and 0.6 of 0.8 give 12.5,
        // 12.5 and 75, rounded to 13, 13 and 75; the highest gives up the 1 over 100.
        commitments.CalculateDemandScore(new IFastTurn[]
        {
            new FastTurn { DataFormatLevel = "Summary", Category = "Body", CategoryCode = "A", TargetMix = 0.2m },
            new FastTurn { DataFormatLevel = "Summary", Category = "Entity", CategoryCode = "B.1", TargetMix = 0.6m }
        });

        Assert.Equal(new int?[] { 13, 13, 74 }, commitments.Select(x => x.DemandCount));
    }

    [Fact]
    public async Task A_refused_save_is_reported_with_the_APIs_message_and_marks_the_order_failed()
    {
        var vehicle = Vehicle("D6");
        // Both rows share order number C300, so the API refuses the save, and the final load shows
        // that neither row was stored.
        var rows = new[] { Row(vehicle, "F150.PT1", "C300"), Row(vehicle, "F150.PT1", "C300") };

        var ex = await Assert.ThrowsAsync<APIProblemException>(() => api.Service.SaveOrders(rows));
        // UpdateSaveStatus applies the exception to the rows, and the first row's progress becomes
        // ERR.
        rows.UpdateSaveStatus(ex);

        Assert.Equal("Save Failed: A message from BelvoVex.io\r\nOrders not saved", ex.Header);
        Assert.Equal(new[] { "Each order needs an order number of its own." }, ex.Messages);
        // Content holds the API's messages for each order, keyed by order number.
        Assert.Equal(new[] { "Order number C300 is already used." }, ex.Content["C300"]);
        Assert.Equal("ERR", rows[0].Progress);
        Assert.Empty(await LoadAsync(vehicle));
    }

    [Fact]
    public async Task Offline_nothing_is_sent_and_a_save_is_kept_locally()
    {
        var vehicle = Vehicle("D7");
        var row = Row(vehicle, "F150.PT1", "D700");
        // -1 makes SaveOrders send nothing. Status is restored in finally because the setting is
        // global and the fixture is shared.
        AppSettings.State.NetworkState.Status = -1;
        try
        {
            await api.Service.SaveOrders([row]);
            Assert.Empty(await LoadAsync(vehicle));
        }
        finally
        {
            AppSettings.State.NetworkState.Status = 1;
        }

        // The offline save marks the row STORED and keeps its number in the local stash. Going
        // back online alone does not send it, as the last load shows.
        Assert.Equal("STORED", row.Progress);
        using (var db = api.Databases.GetLocalContext())
            Assert.Contains("D700", await db.GetStashedOrdersAsync(vehicle));
        Assert.Empty(await LoadAsync(vehicle));
    }

    [Fact]
    public async Task Auto_save_keeps_the_order_form_locally_once_an_order_is_unsaved_and_recovery_reads_it_back()
    {
        var vehicle = Vehicle("D8");
        var saved = Row(vehicle, "F150.PT1", "D800");
        // The saved row is marked PASS. The unsaved row keeps its new state and gets option 99X,
        // which no anchor claims.
        saved.Progress = "PASS";
        var unsaved = Row(vehicle, "F150.PT2", "D801");
        unsaved.Options["99X"].CurrentValue = "99X";
        var autoSave = new AutoSaveService(api.Databases, api.Orders);
        using var stop = new CancellationTokenSource();
        await autoSave.StartAsync(stop.Token);
        try
        {
            // The auto-save service runs in the background, so recovery is polled up to 300 times
            // at 100 ms until it returns anything.
            for (var i = 0; i < 300 && (await api.Service.RecoverOrdersAsync(vehicle)).Length == 0; i++)
                await Task.Delay(100);
        }
        finally
        {
            // Cancel comes before StopAsync, both in finally, so the background service never
            // outlives the test.
            stop.Cancel();
            await autoSave.StopAsync(CancellationToken.None);
        }

        var recovered = (await api.Service.RecoverOrdersAsync(vehicle)).Select(x => new PofOrderRow(x)).ToArray();
        // Both rows come back in order: the saved row still PASS and the unsaved one as NEW. The
        // unsaved row keeps its id, its entity and its extra option.
        Assert.Equal(new[] { ("D800", "PASS"), ("D801", "NEW") }, recovered.Select(x => (x.OrderNumber, x.Progress)));
        Assert.Equal((unsaved.GarlavexOrderRefId, "F150.PT2", "99X"), (recovered[1].GarlavexOrderRefId, recovered[1].Entity, recovered[1].Options["99X"].CurrentValue));
    }
}
