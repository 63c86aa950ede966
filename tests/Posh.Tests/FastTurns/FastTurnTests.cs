/*
 * Tests FastTurnLoaderService and the calculations applied while loading. The loader picks out one
 * period's rows for the active vehicle's dealer from the remote file. The tests check the mix,
 * demand, turn, supply and target figures, workflow steps and filters, input changes, option
 * priorities, order adjustments, custom totals and suggestions. Each test gets its own
 * SqliteDatabases and sets the static active vehicle and Inputs in the constructor, and Dispose
 * puts both back to their defaults.
 */
using Newtonsoft.Json;
using Posh.App.Core;
using Posh.App.Views;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using Posh.Tests.Data;

namespace Posh.Tests.FastTurns;

/// <summary>
/// Rows are put in the stand-in remote database; loading copies them into the local cache and
/// calculates them as the program does. Summary inputs are the defaults: demand basis 100, dealer
/// sales max .6, market max .9, stock unit factor 1, supply basis 10, max market factor .9, supply
/// scaling .5, turn basis 35, max dealer .7, min region .1, turn scaling .75, region bases 100.
/// </summary>
[Collection("LocalDb")]
public class FastTurnTests : IDisposable
{
    /// <summary>
    /// Its DealerID 1 decides which remote rows the loader keeps; dealer 2's rows are left out.
    /// </summary>
    private static readonly DealerVehicle Vehicle = new() { DealerID = 1, DealerCode = "F12345", VehicleKey = "K1", VehicleName = "F-150", DivisionCode = "F" };

    private readonly SqliteDatabases dbs = new();
    private readonly FastTurnLoaderService loader;

    public FastTurnTests()
    {
        AppSettings.State.ActiveDealerVehicle = Vehicle;
        // A fresh InputsCollection undoes input changes another test made, such as zeroing the
        // low-priority option scaling.
        InputsCollection.Inputs = new InputsCollection();
        loader = new FastTurnLoaderService(dbs);
    }

    public void Dispose()
    {
        AppSettings.State.ActiveDealerVehicle = DealerVehicle.Default;
        InputsCollection.Inputs = new InputsCollection();
        dbs.Dispose();
    }

    private static FastTurnEntity Row(string hashKey, string level, string category, string code, string? sub = null, string? subCode = null,
        string period = "Current", int dealerId = 1) => new()
        {
            HashKey = hashKey, DealerID = dealerId, DealerCode = "F12345", VehicleName = "F-150", Period = period, DataFormatLevel = level,
            Category = category, CategoryCode = code, SubCategory = sub, SubCategoryCode = subCode, FamilySegment = $"{period}+{level}+{category}"
        };

    /// <summary>
    /// Body A sells 90 of the dealer's 120 (mix .75) and 200 of the market's 400 (.5) in 30 days
    /// against an average of 40; B sells 30 (.25) and 200 (.5) in 50 days. Both sell 100 in the
    /// region (.5) and 40 days at the dealer and in the region; the market stocks 60 and 40 (.6,
    /// .4), the region 50 each. The dealer has 8 of A (6 in stock) and 2 of B.
    /// </summary>
    private static FastTurnEntity Body(string code, string period = "Current", int dealerId = 1)
    {
        // The hash key joins code, period and dealer id, so Body A of dealer 1 in Current gets
        // ACurrent1, the key the custom totals mapping uses.
        var row = Row(code + period + dealerId, "Summary", "Body", code, period: period, dealerId: dealerId);
        var a = code == "A";
        row.DealerSalesTotal = (short)(a ? 90 : 30);
        row.DealerSalesAvgDOL = 40;
        row.MarketAreaSalesTotal = 200;
        row.MarketAreaSalesAvgDOL = (short)(a ? 30 : 50);
        row.MarketAreaInventoryVolume = (short)(a ? 60 : 40);
        row.RegionSalesTotal = 100;
        row.RegionSalesAvgDOL = 40;
        row.RegionInventoryVolume = 50;
        row.DealerInventoryVolume = (short)(a ? 6 : 2);
        // In-transit units count toward the dealer's holding, so A's share is (6 + 2) / (8 + 2) =
        // .8.
        row.DealerInventoryInTransit = (short)(a ? 2 : 0);
        return row;
    }

    private static FastTurnEntity Detail(string hashKey, string body, string sub, string subCode, short sales)
    {
        var row = Row(hashKey, "Detail", "Body", body, sub, subCode);
        row.DealerSalesTotal = sales;
        return row;
    }

    /// <summary>
    /// Single throws if a code repeats, so each test keeps one row per category code.
    /// </summary>
    private static IFastTurn Find(FastTurnCache cache, string code) => cache.AllFastTurns.Single(x => x.CategoryCode == code);

    [Fact]
    public async Task A_vehicles_rows_of_a_period_are_loaded_and_calculated()
    {
        var progress = new FastTurnProgress
        {
            DealerCode = "F12345", VehicleName = "F-150", DealerID = 1,
            CurReportInfo = JsonConvert.SerializeObject(new ReportDetails { Dealer = "F12345", ReportName = "2025 F-150" })
        };
        // The Previous row and dealer 2's row share A's code, so the two codes expected below show
        // that only Current rows of dealer 1 are loaded.
        dbs.AddToRemote(Body("A"), Body("B"), Body("A", "Previous"), Body("A", dealerId: 2), progress);

        var cache = await loader.LoadFastTurnData("Current");

        Assert.Equal(new[] { "A", "B" }, cache.AllFastTurns.Select(x => x.CategoryCode).Order());
        Assert.Equal("2025 F-150", cache.ReportInfo.ReportName);
        IFastTurn a = Find(cache, "A"), b = Find(cache, "B");
        // A's dealer sales mix is 90 / 120 = .75, and its market inventory mix is 60 / 100 = .6.
        Assert.Equal(.75m, a.DealerSalesMix);
        Assert.Equal(.6m, a.MarketAreaInventoryMix);
        // Demand: sales above the basis, .6 * dealer mix + .4 * market mix.
        Assert.Equal(.65m, a.DemandScore);
        // B's demand is .6 * .25 + .4 * .5 = .35.
        Assert.Equal(.35m, b.DemandScore);
        // Turn: dealer weight .7, region at least .1, market .2 of 30/40 - 1 = -.25 gives -.05.
        Assert.Equal(-.05m, a.AverageTurnPercent);
        // The adjustment is demand .65 times the turn gap of .05 times the scaling of .75.
        Assert.Equal(.65m * .05m * .75m, a.TurnRateAdjustment);
        // Overstock: market weight min(400 / (2 * 10), .9) = .9 of .6/.5 - 1 = .2 gives .18.
        Assert.Equal(.18m, a.OverstockPercentage);
        Assert.Equal(-.18m * .65m * .5m, a.SupplyAdjustment);
        // B is understocked, since .4/.5 - 1 = -.2 times .9 gives -.18, so its adjustment is
        // positive, scaled by its own demand of .35.
        Assert.Equal(.18m * .35m * .5m, b.SupplyAdjustment);
        // Targets .615875 and .368375, normalised; the dealer holds 8 of 10.
        Assert.Equal(.615875m / .98425m, a.TargetMix);
        Assert.Equal(.368375m / .98425m, b.TargetMix);
        Assert.Equal(.8m, a.DealerInventoryMix);
        // Variance is A's held share minus its target share.
        Assert.Equal(.8m - a.TargetMix, a.Variance);
    }

    [Fact]
    public async Task Combined_loads_its_own_rows_and_the_report_dates_of_both_periods()
    {
        var current = new ReportDetails { Dealer = "F12345", ReportDate = DateTime.Today };
        var previous = new ReportDetails { Dealer = "F12345", ReportDate = DateTime.Today.AddDays(-1) };
        var progress = new FastTurnProgress
        {
            DealerCode = "F12345", VehicleName = "F-150", DealerID = 1,
            CurReportInfo = JsonConvert.SerializeObject(current), PreReportInfo = JsonConvert.SerializeObject(previous)
        };
        // A Current row for A is also present; every loaded row being Combined shows the period
        // filter at work.
        dbs.AddToRemote(Body("A", "Combined"), Body("B", "Combined"), Body("A"), progress);

        var cache = await loader.LoadFastTurnData("Combined");

        Assert.All(cache.AllFastTurns, x => Assert.Equal("Combined", x.Period));
        Assert.Equal(.65m, Find(cache, "A").DemandScore);
        // The two dates are joined by CRLF, and only Pre: is followed by a space.
        Assert.Equal($"Cur:{DateTime.Today.ToShortDateString()}\r\nPre: {DateTime.Today.AddDays(-1).ToShortDateString()}", cache.ReportInfo.ReportDateString);
    }

    [Fact]
    public async Task A_workflow_step_and_a_filter_recalculate_the_rows_shown_only()
    {
        // The paint of all bodies is one group: 30 + 10 of A's and 60 of B's.
        dbs.AddToRemote(Body("A"), Body("B"),
            Detail("AP1", "A", "Paint", "P1", 30), Detail("AP2", "A", "Paint", "P2", 10), Detail("BP1", "B", "Paint", "P1", 60), Detail("AT1", "A", "Trim", "T1", 40));
        var cache = await loader.LoadFastTurnData("Current");
        var rows = cache.AllFastTurns.ToDictionary(x => x.HashKey);
        var workflow = new WorkflowCollection();
        // Before any step is added, only the Summary rows A and B are shown.
        workflow.BuildFastTurnCollections(cache.AllFastTurns);
        Assert.Equal(new[] { "A", "B" }, workflow.CurrentFastTurns.Select(x => x.CategoryCode).Order());
        // AP1's mix is taken over all 100 paint units across both bodies, so it is 30 / 100.
        Assert.Equal(.3m, rows["AP1"].DealerSalesMix);
        Assert.Equal(.6m, rows["BP1"].TargetMix);

        // Stepping into Body A shows only A's detail rows and recalculates over them: AP1 becomes
        // 30 of A's 40 paint, and BP1, no longer shown, drops to a target of 0.
        workflow.AddStep(new WorkflowStep("Body", "A"));

        Assert.Equal(new[] { "AP1", "AP2", "AT1" }, workflow.CurrentFastTurns.Select(x => x.HashKey).Order());
        Assert.Equal(.75m, rows["AP1"].DealerSalesMix);
        Assert.Equal(0m, rows["BP1"].TargetMix);

        // The Paint filter hides Trim's AT1, and toggling it a second time removes the filter.
        workflow.ToggleFilterStep("Paint");
        Assert.Equal(new[] { "AP1", "AP2" }, workflow.CurrentFastTurns.Select(x => x.HashKey).Order());

        workflow.ToggleFilterStep("Paint");
        // Popping the step returns the view to the two Summary rows.
        workflow.PopStep(workflow.CurrentStep);
        Assert.Equal(2, workflow.CurrentFastTurns.Length);
    }

    [Fact]
    public async Task A_changed_input_on_the_inputs_screen_changes_the_result()
    {
        dbs.AddToRemote(Body("A"), Body("B"));
        var cache = await loader.LoadFastTurnData("Current");
        var a = Find(cache, "A");

        // The inputs screen stores the value, then asks the views to recalculate.
        var options = new FastTurnOptions();
        // Whenever the options raise the change event, the handler recalculates all rows through
        // A's calculator.
        options.FastTurnCalculationsChanged += (_, _) => ((PoshFastTurnCalculator)a.Calculator).RecalculateUsing(cache.AllFastTurns);
        // Setting the property must reach that event; otherwise A would keep its demand of .65.
        new InputsViewModel(options).DemandScoreDealerSalesMaxContribution = .8m;

        // .8 * .75 + .2 * .5
        Assert.Equal(.7m, a.DemandScore);
    }

    [Fact]
    public async Task An_option_of_a_priority_the_database_lists_takes_that_prioritys_adjustments()
    {
        // Low priority options get no supply adjustment; X1 is high priority for this vehicle.
        InputsCollection.Inputs.OptionLowInputs.SupplyAdjustmentScalingFactor = 0m;
        FastTurnEntity Option(string code)
        {
            // Of A's figures, half the dealer sales, a quarter of the market's, half its stock.
            var row = Row(code, "Detail", "Body", "A", "Options", code);
            row.DealerSalesTotal = 45;
            row.MarketAreaSalesTotal = 50;
            row.MarketAreaInventoryVolume = 30;
            row.RegionSalesTotal = 50;
            row.RegionInventoryVolume = 25;
            return row;
        }
        // HighPriorityOptions names only X1, so X2 falls under the low-priority inputs, whose
        // scaling was set to 0 above.
        dbs.AddToRemote(Body("A"), Option("X1"), Option("X2"), new FastTurnCalculatorOptionPriority { VehicleName = "F-150", HighPriorityOptions = "X1" });

        var cache = await loader.LoadFastTurnData("Current");
        IFastTurn x1 = cache.AllFastTurns.Single(x => x.SubCategoryCode == "X1"), x2 = cache.AllFastTurns.Single(x => x.SubCategoryCode == "X2");

        // Demand .6 * .5 + .4 * .25 = .4; overstock .9 * (.5/.25 - 1) capped at .2.
        Assert.Equal(.4m, x1.DemandScore);
        // X1 uses the high-priority scaling of .5 on the capped overstock of .2 and its demand of
        // .4.
        Assert.Equal(-.2m * .4m * .5m, x1.SupplyAdjustment);
        Assert.Equal(0m, x2.SupplyAdjustment);
    }

    [Fact]
    public async Task An_orders_units_go_to_the_rows_it_falls_in_until_it_changes_or_is_removed()
    {
        dbs.AddToRemote(Body("A"), Body("B"));
        var cache = await loader.LoadFastTurnData("Current");
        IFastTurn a = Find(cache, "A"), b = Find(cache, "B");
        // Each order pairs a Body entry with a fixed Pep entry; the order id ties later changes to
        // the earlier entries.
        EntryValueCollection Order(string id, string body, EntryState state) =>
            new() { GarlavexOrderRefId = id, EntryValues = new[] { new EntryValue("Body", body, state), new EntryValue("Pep", "101A", state) } };

        // Two InUse orders on B give B 2 proposed units, so B holds (2 + 2) of (10 + 2) = 4/12.
        cache.CreateAdjustmentsAndUpdateFastTurns(new[] { Order("1", "B", EntryState.InUse), Order("2", "B", EntryState.InUse) }, "Proposed");
        Assert.Equal((0, 2), (a.Proposed, b.Proposed));
        Assert.Equal(4m / 12m, b.DealerInventoryMix);

        // Modifying order 1 to A moves its unit from B to A.
        cache.CreateAdjustmentsAndUpdateFastTurns(new[] { Order("1", "A", EntryState.Modified) }, "Proposed");
        Assert.Equal((1, 1), (a.Proposed, b.Proposed));

        // Removing order 2 takes B's unit back, leaving 11 units in all and B holding 2/11.
        cache.CreateAdjustmentsAndUpdateFastTurns(new[] { Order("2", "B", EntryState.Removed) }, "Proposed");
        Assert.Equal((1, 0), (a.Proposed, b.Proposed));
        Assert.Equal(2m / 11m, b.DealerInventoryMix);
    }

    [Fact]
    public async Task A_custom_totals_row_follows_its_children()
    {
        // T is the parent key that both mappings point to, and ACurrent1 and BCurrent1 are the
        // keys Body builds.
        var total = Row("T", "Totals", "Total", "T");
        total.DealerSalesTotal = 120;
        FastTurnCutomTotalsMapping Child(string hashKey) => new() { DealerID = 1, Period = "Current", VehicleName = "F-150", ParentHashKey = "T", ChildHashKey = hashKey };
        dbs.AddToRemote(Body("A"), Body("B"), total, Child("ACurrent1"), Child("BCurrent1"));
        var cache = await loader.LoadFastTurnData("Current");

        // One aggregator is returned for the single parent, and it keeps T in step with its
        // children until it is disposed.
        var aggregator = Assert.Single(await loader.GetFastTurnCustomTotals(cache.AllFastTurns));
        // One InUse Body B entry becomes a single adjustment, applied to the Proposed property.
        cache.UpdateFastTurnProperty(new[] { new[] { new EntryValue("Body", "B", EntryState.InUse) } }.CreateAdjustments().Single(), "Proposed");

        var t = cache.AllFastTurns.Single(x => x.HashKey == "T");
        // T sums its children: 1 proposed from B, and an inventory of 8 + 2 + 1 = 11.
        Assert.Equal((1, 11), (t.Proposed, (int)t.DealerInventoryTotal));
        // T's mix is 1 because it holds the whole of its children's inventory.
        Assert.Equal(1m, t.DealerInventoryMix);
        aggregator.Dispose();
    }

    [Fact]
    public async Task Suggestions_go_one_at_a_time_to_the_row_furthest_under_its_target()
    {
        dbs.AddToRemote(Body("A"), Body("B"));
        var cache = await loader.LoadFastTurnData("Current");

        // Of 12 units, A's 8 are above its target of .63 and B's 2, then 3, below its .37.
        var suggestion = Assert.Single(SuggestionCalculator.CreateSuggestions(2, cache.AllFastTurns));

        // Both units go to B and are merged into one suggestion with a Count of 2.
        Assert.Equal(("Body", "B", 2), (suggestion.PropertyName, suggestion.PropertyValue, suggestion.Count));
        // Creating suggestions does not write them into any row's Suggested value.
        Assert.All(cache.AllFastTurns, x => Assert.Equal(0, x.Suggested));
    }
}
