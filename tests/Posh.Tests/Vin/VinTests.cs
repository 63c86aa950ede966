/*
 * Puts VIN records, statuses, order guides and lot summaries into the remote database and reads
 * them through VinLoaderService. Retails and extra incoming orders are answered through
 * WeakReferenceMessenger. The last two tests build summaries from VIN rows with no database. Each
 * test gets its own databases and loader, and Dispose destroys the loader before disposing the
 * databases. Record and Row fill in defaults for dealer 1's F-150, so each test states only what
 * it checks.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using Posh.Messages;
using Posh.Shared;
using Posh.Tests.Data;
using Posh.Vin;

namespace Posh.Tests.Vin;

/// <summary>
/// VIN data is put in the stand-in remote database; VinLoaderService copies it into the local cache
/// as the program does.
/// </summary>
[Collection("LocalDb")]
public class VinTests : IDisposable
{
    private static readonly DealerVehicle Vehicle = new() { DealerID = 1, DealerCode = "F12345", VehicleKey = "K1", VehicleName = "F-150", Year = 2025 };

    private readonly SqliteDatabases dbs = new();
    private readonly VinLoaderService loader;

    /// <summary>
    /// xUnit makes a new instance per test, so each test has a fresh loader on fresh databases.
    /// </summary>
    public VinTests() => loader = new VinLoaderService(dbs);

    public void Dispose()
    {
        loader.Destroy();
        dbs.Dispose();
    }

    /// <summary>
    /// The defaults are dealer 1, a Stock order and model year 2025. dealerId lets a record belong
    /// to another dealer to show it is left out.
    /// </summary>
    private static VINDetailRecord Record(string vin, string status, int modelYear = 2025, string orderType = "Stock", int dealerId = 1) => new()
    {
        DealerID = dealerId, DealerCode = "F12345", Vehicle = "F-150", VIN = vin, Status = status, ModelYear = modelYear, OrderType = orderType,
        Body = "W1E", Pep = "300A", Available = "x"
    };

    /// <summary>
    /// Paint defaults to YZ, so the summary tests change it only where a second paint is needed.
    /// </summary>
    private static VINDetail Row(string vin, string status, string body, int? daysOnLot, string paint = "YZ") =>
        new() { VIN = vin, Status = status, Body = body, DaysOnLotNumber = daysOnLot, Paint = paint };

    [Fact]
    public async Task The_vehicles_VIN_details_become_rows_with_the_report_date_of_their_status_and_its_order_guides()
    {
        var a = Record("A", "Stock", 2024);
        a.DaysOnLot = "12";
        a.Powertrain = "99P|10A";
        // C belongs to dealer 2 and the W2B guide to F-250, so neither is loaded for this vehicle.
        dbs.AddToRemote(a, Record("B", "Sold"), Record("C", "Stock", dealerId: 2),
            new VINDetailStatus { DealerID = 1, DealerCode = "F12345", VehicleName = "F-150", ReportDate = new DateTime(2026, 1, 5) },
            new VinCustomOrderGuide { VehicleName = "F-150", ConcepCode = "W1E", Sort = "1" }, new VinCustomOrderGuide { VehicleName = "F-250", ConcepCode = "W2B" });

        var rows = (await loader.LoadVinDetails(Vehicle)).OrderBy(x => x.VIN).ToArray();
        var status = await loader.LoadVinStatus(Vehicle);
        var guides = await loader.LoadVinCustomOrderGuides(Vehicle);

        Assert.Equal(new[] { "A", "B" }, rows.Select(x => x.VIN));
        // DaysOnLot "12" becomes the number 12. The powertrain keeps only the code before the
        // pipe, so "99P|10A" gives 99P.
        Assert.Equal(("Stock", 12, "99P", 2024, "W1E", "x"), (rows[0].Status, rows[0].DaysOnLotNumber, rows[0].Powertrain, rows[0].ModelYear, rows[0].Body, rows[0].Available));
        // B has no DaysOnLot, so its number is null, and it keeps the default model year.
        Assert.Equal(("Sold", (int?)null, 2025), (rows[1].Status, rows[1].DaysOnLotNumber, rows[1].ModelYear));
        Assert.Equal((new DateTime(2026, 1, 5), "F12345"), (status.ReportDate, status.Dealer));
        Assert.Equal("W1E", Assert.Single(guides).ConcepCode);
        // The default vehicle matches no record, so nothing is loaded for it.
        Assert.Empty(await loader.LoadVinDetails(DealerVehicle.Default));
    }

    /// <summary>
    /// A retail is a VIN sold to a customer that is not delivered yet; excluded, each takes its unit
    /// away from the fast turns, included again it gives it back.
    /// </summary>
    [Fact]
    public async Task The_VIN_retail_request_answers_the_vehicles_undelivered_retails_as_entries()
    {
        // Three records are retails with statuses Stock, Shipped and Sold, and D is a plain stock
        // unit.
        dbs.AddToRemote(Record("A", "Stock", orderType: "Retail"), Record("B", "Shipped", 2024, "Retail"), Record("C", "Sold", orderType: "Retail"),
            Record("D", "Stock"));

        // The requests go only through the messenger: true asks for retails excluded, false for
        // included.
        var excluded = await WeakReferenceMessenger.Default.Send(new VinRetailRequest(Vehicle, true));
        var included = await WeakReferenceMessenger.Default.Send(new VinRetailRequest(Vehicle, false));

        // Status first and the model year second, as the fast-turn view reads them.
        Assert.Equal(new[] { "Shipped|2024", "Stock|2025" }, excluded.Select(x => x[0].Value + "|" + x[1].Value).Order());
        // Excluded retails each give an adjustment of -1 unit, and included ones +1.
        Assert.Equal(new[] { -1, -1 }, excluded.CreateAdjustments().Select(x => x.Units));
        Assert.Equal(new[] { 1, 1 }, included.CreateAdjustments().Select(x => x.Units));
    }

    [Fact]
    public async Task The_lot_summary_lists_the_dealers_units_per_category()
    {
        // The dealer 2 row is left out when loading dealer 1. Scheduled and InTransit, left unset
        // on the paint row, read back as 0.
        dbs.AddToRemote(
            new VinLotSummary { DealerID = 1, Category = "Body", GroupName = "W1E", InStock = 3, Scheduled = 2, InTransit = 1, Total = 6, MixPercentage = 60 },
            new VinLotSummary { DealerID = 1, Category = "Paint", GroupName = "YZ", InStock = 4, Total = 4, MixPercentage = 40 },
            new VinLotSummary { DealerID = 2, Category = "Body", GroupName = "W1C", InStock = 9, Total = 9 });

        var lots = (await loader.LoadVinLotSummary(1)).OrderBy(x => x.Category).ToArray();

        Assert.Equal(new[] { ("Body", "W1E", 3, 2, 1, 6), ("Paint", "YZ", 4, 0, 0, 4) },
            lots.Select(x => (x.Category, x.GroupName, x.InStock, x.Scheduled, x.InTransit, x.Total)));
        // MixPercentage is kept as a percentage, so 60 becomes 0.6 after dividing by 100.
        Assert.Equal(0.6m, lots[0].MixPercentage / 100);
        // Dealer id 0 matches no summary row.
        Assert.Empty(await loader.LoadVinLotSummary(0));
    }

    /// <summary>
    /// An order becomes a row: its named values set the columns, its option codes go to the column
    /// the other rows hold them in, any other code to Extra; the order then finds its row.
    /// </summary>
    [Fact]
    public async Task An_extra_incoming_order_is_folded_into_a_VIN_row()
    {
        // This row sets the column maps: 300A sits in Package1, 53A in Option1, and X1 and X2 in
        // Extra.
        var rows = new[] { new VINDetail { VIN = "A", Body = "W1E", Package1 = "300A", Option1 = "53A", Extra = "X1,X2" } };
        var order = new EntryValueCollection
        {
            GarlavexOrderRefId = "O1",
            EntryValues = new[]
            {
                new EntryValue("Body", "W1C"), new EntryValue("ModelYear", "2024"), new EntryValue("Options", "300A", "300A"),
                new EntryValue("Options", "53A", "53A"), new EntryValue("Options", "X2", "X2"), new EntryValue("Options", "99Z", "99Z")
            }
        };
        var converter = new VinConverter().WithColumnMaps(rows);
        // No recipient has registered for RequestExtraIncomingMessage yet, so no VIN-less rows
        // come back.
        Assert.Empty(await loader.LoadVinlessDetails(Vehicle, converter));

        var orderForm = new object();
        // The local orderForm object is the recipient, and it stays referenced until
        // UnregisterAll. Unregistering keeps later tests from receiving this order.
        WeakReferenceMessenger.Default.Register<RequestExtraIncomingMessage>(orderForm, (r, m) => m.Reply(new[] { order }));
        var vin = Assert.Single(await loader.LoadVinlessDetails(Vehicle, converter));
        WeakReferenceMessenger.Default.UnregisterAll(orderForm);

        // The row takes the order's ref id as its VIN and is flagged as an entity, and ModelYear
        // "2024" is parsed. X2 and 99Z are in no mapped column, so they are joined into Extra.
        Assert.Equal((true, "O1", "W1C", 2024, "300A", "53A", "X2,99Z"), (vin.IsAnEntity, vin.VIN, vin.Body, vin.ModelYear, vin.Package1, vin.Option1, vin.Extra));
        // The match lands on the new row, not on the existing row with VIN A.
        Assert.True(new[] { rows[0], vin }.TryFindMatch(order, out var found) && found == vin);
    }

    /// <summary>
    /// Units 10 and 15 days on lot, one unknown: 3 units averaging 12 days; W1E is 2 of 3 (67 %).
    /// </summary>
    [Fact]
    public void The_summary_counts_units_averages_days_on_lot_and_ranks_the_mixes()
    {
        var culture = CultureInfo.CurrentCulture;
        // Percent formatting depends on the current culture, so the invariant culture fixes the
        // "67 %" text. The old culture is restored in finally.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            var summary = new VinSummaryBuilderFactory();
            summary.CompileVinSummary(new[] { Row("A", "Stock", "W1E", 10), Row("B", "Stock", "W1C", 15, "E3"), Row("C", "Stock", "W1E", null) });

            // The known days average (10 + 15) / 2 = 12.5, which shows as 12.
            Assert.Equal((3, 12), (summary.NumberOfUnits, summary.AvgDOL));
            // Bodies and paints are ranked on their own and paired by rank, not by VIN. A and C
            // share W1E and YZ, so both lead with 2 of 3 units.
            Assert.Equal(new[] { ("W1E    67 %", "YZ    67 %"), ("W1C    33 %", "E3    33 %") }, summary.Summaries.Select(x => (x.Body, x.Paint)));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>
    /// W1E: 2 in stock (10 and 25 days: 17 on average) and 1 sold in 30 days; W1C: 1 sold in 50
    /// days and 1 scheduled. Inventory 2 + 1 = 3, sales 2. Hiding the scheduled unit leaves W1E all
    /// the inventory.
    /// </summary>
    [Fact]
    public void The_summary_rows_of_the_visible_VINs_give_units_days_on_lot_and_mixes_per_code()
    {
        // Each VIN becomes one entry, added to the calculator and to its body's feature. A feature
        // is made only once per body, so W1E holds A, B and C.
        var calculator = new VinCalculator();
        var features = new Dictionary<string, VinFeatureAsAFastTurn>();
        var entries = new[] { Row("A", "Stock", "W1E", 10), Row("B", "Stock", "W1E", 25), Row("C", "Sold", "W1E", 30), Row("D", "Sold", "W1C", 50), Row("E", "Scheduled", "W1C", null) }
            .Select(vin =>
            {
                var entry = new VinFastTurnEntry(vin);
                calculator.AddVinEntry(entry);
                if (!features.TryGetValue(vin.Body, out var feature))
                    calculator.AddFastTurn(features[vin.Body] = feature = new VinFeatureAsAFastTurn("Body", vin.Body, null));
                feature.AddVin(entry);
                return entry;
            }).ToArray();

        // Totals are calculated only after every entry and feature has been added.
        calculator.UpdateTotalsAndCalculate();

        var (w1e, w1c) = (features["W1E"], features["W1C"]);
        // W1E has 2 of the 3 inventory units (its two stock units and the scheduled W1C), giving
        // 2/3, and 1 of 2 sales, giving 0.5. Its days on lot average (10 + 25) / 2 = 17.5,
        // reported as 17.
        Assert.Equal((2, 17, 1, 30, 2m / 3, 0.5m), (w1e.DealerInventoryVolume, w1e.DealerInventoryAvgDOL, w1e.DealerSalesTotal, w1e.DealerSalesAvgDOL, w1e.DealerInventoryMix, w1e.DealerSalesMix));
        // W1C's one inventory unit is the scheduled VIN, which has no days on lot. Its sale took
        // 50 days.
        Assert.Equal((1, 1, 50, 1m / 3, 0.5m), (w1c.DealerInventoryTotal, w1c.DealerSalesTotal, w1c.DealerSalesAvgDOL, w1c.DealerInventoryMix, w1c.DealerSalesMix));

        // Hiding the scheduled VIN and recalculating leaves W1E's two stock units as all the
        // inventory.
        entries[4].IsVisible = false;
        calculator.UpdateTotalsAndCalculate();

        Assert.Equal((1m, 0m), (w1e.DealerInventoryMix, w1c.DealerInventoryMix));
    }
}
