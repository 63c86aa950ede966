/*
 * Covers PofOrderRow as the order list uses it. The tests edit it through properties, the indexer
 * and Features, and track changes so a saved order becomes MOD. They also copy a row, check which
 * rows may be created in WBDO, and fill rows from fast-turn suggestions checked against rules.
 * Vehicle is shared and only read, and each test makes its own rows.
 */
using System.ComponentModel;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using Posh.Orders;

namespace Posh.Tests.Orders;

/// <summary>
/// An order row holding its features and options, edited and filled with suggestions as the order
/// list does.
/// </summary>
public class OrderRowTests
{
    private static readonly DealerVehicle Vehicle = new() { DealerID = 1, DealerCode = "F12345", VehicleKey = "K1", VehicleName = "F-150", Year = 2025 };

    [Fact]
    public void An_order_row_holds_its_features_and_options_and_an_edit_marks_a_saved_order_modified()
    {
        var row = new PofOrderRow(Vehicle) { Progress = "PASS" };
        var changed = new List<(object sender, string name)>();
        row.PropertyChanged += (s, e) => changed.Add((s, e.PropertyName));
        // The tracker collects the row's own property changes until CommitChanges is called.
        var tracker = new[] { row }.TrackChanges();

        row.Body = "F150";
        // The indexer writes the option entry of that name, and it reads back through
        // Options["Tow"].
        row["Tow"] = "53A";
        row.Features.UpdateEntry(new EntryValue("Pep", "300A"));
        tracker.CommitChanges();

        Assert.Equal(("F150", "53A", "300A"), (row.Features.Body.CurrentValue, row.Options["Tow"].CurrentValue, row.Pep));
        // The edits turn a PASS order into MOD once they are committed.
        Assert.Equal("MOD", row.Progress);
        // An option reports at once with itself as sender; the row's own names wait for the commit.
        Assert.Equal(new object[] { row.Options["Tow"], row, row, row }, changed.Select(x => x.sender));
        // The row reports one name per edited feature, in edit order, followed by Progress.
        Assert.Equal(new[] { "CurrentValue", "Body", "Pep", "Progress" }, changed.Select(x => x.name));

        // The copy keeps the values but starts as a new order, with NEW progress and its own ref
        // id.
        var copy = row.CreateCopy(Vehicle);
        Assert.Equal(("F150", "53A", "NEW"), (copy.Body, copy["Tow"], copy.Progress));
        Assert.True(copy.IsNew);
        Assert.NotEqual(row.GarlavexOrderRefId, copy.GarlavexOrderRefId);
    }

    [Fact]
    public void The_order_form_creates_in_WBDO_the_new_and_stashed_orders_of_its_vehicle_only()
    {
        var other = new DealerVehicle { DealerID = 1, DealerCode = "F12345", VehicleKey = "K2", VehicleName = "Ranger", Year = 2025 };
        var stashed = new PofOrderRow(Vehicle) { Progress = "STORED" };

        // A new row, and a STORED row of the same vehicle, may be created in WBDO. A STORED row
        // checked against another vehicle may not, and neither may a row with any of the listed
        // progress values.
        Assert.True(new PofOrderRow(Vehicle).CanCreateInWbdo(Vehicle));
        Assert.True(stashed.CanCreateInWbdo(Vehicle));
        Assert.False(stashed.CanCreateInWbdo(other));
        Assert.All(new[] { "PEND", "PASS", "*PASS*", "STOCK", "SCHED", "MOD" },
            progress => Assert.False(new PofOrderRow(Vehicle) { Progress = progress }.CanCreateInWbdo(Vehicle)));
    }

    /// <summary>
    /// Both body rows have the same family and identical totals, so they differ only in body code.
    /// </summary>
    private static FastTurn BodyRow(string body) => new()
    {
        Family = "Combined+Summary+Body", FamilySegment = "Combined+Summary", DataFormatLevel = "Summary",
        Category = "Body", CategoryCode = body, DealerSalesTotal = 10, MarketAreaSalesTotal = 10, RegionSalesTotal = 10
    };

    [Fact]
    public void Suggestions_fill_the_orders_column_from_the_fast_turns_that_break_no_rule()
    {
        var finder = new EntryKeyFinder();
        var rules = new RuleToExpectationConverter(finder);
        var expectations = new[]
        {
            new Rule { RulesRuleID = 1, RuleDesc = "No F250 here", Criteria = "F250", ApplyCriteriaTo = "Body", IsNegativeRule = true },
            new Rule { RulesRuleID = 2, RuleDesc = "F150 gets a tow package", RunCondition = "F150", ApplyRunConditionTo = "Body", Criteria = "53A", ApplyCriteriaTo = "Options", AutoAddCriteria = true }
        }.SelectMany(rules.ConvertFrom).ToArray();
        // The processor and the factory are given the same expectations, so a suggestion is both
        // checked and then auto-filled by these rules.
        var processor = new EntityProcessor();
        processor.AddItems(expectations);
        var orders = new[] { new PofOrderRow(Vehicle), new PofOrderRow(Vehicle) };

        // The first argument matches the family prefix of the fast-turn rows. Body and Pep are the
        // columns asked for, and every row passed in is filled.
        new SuggestionBuilderFactory("Combined", new IFastTurn[] { BodyRow("F250"), BodyRow("F150") }, processor, expectations)
            .CreateSuggestionsAndUpdatePofOrder(new[] { "Body", "Pep" }, orders);

        // F250, listed first, is refused by rule 1, so each row gets F150 with origin UI. Rule 2
        // then adds 53A to each row, read here through the indexer.
        Assert.All(orders, x => Assert.Equal(("F150", ChangeOrigins.UI, "53A"), (x.Body, x.Features.Body.ChangeOrigin, x["53A"])));
    }
}
