/*
 * Tests two grid helpers. ProposedCoordinator turns a row's proposed unit into an
 * UpdateOrderMessage sent on the weak-reference messenger. CreateBorderRecords puts a totals row
 * at the head of each category. All rows are built in memory.
 */
using CommunityToolkit.Mvvm.Messaging;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using Posh.FastTurns.Utilities;
using Posh.Shared;

namespace Posh.Tests.FastTurns;

public class FastTurnGridTests
{
    /// <summary>
    /// Rows default to the Summary level with zero figures; tests fill in only the values they
    /// check.
    /// </summary>
    private static FastTurn Row(string category, string code, short sales = 0, short dol = 0, short stock = 0, int proposed = 0,
        string level = "Summary", string? sub = null, string? subCode = null) => new()
        {
            DataFormatLevel = level, Category = category, CategoryCode = code, SubCategory = sub, SubCategoryCode = subCode,
            DealerSalesTotal = sales, DealerSalesAvgDOL = dol, DealerInventoryVolume = stock, Proposed = proposed
        };

    [Fact]
    public void A_proposed_unit_of_a_row_goes_to_the_selected_orders_and_comes_back_off_those_that_hold_it()
    {
        var finder = new EntryKeyFinder();
        // The finder maps option code 53A to the standard anchor column Tow, which is why the
        // option's entries carry Tow as their id.
        finder.Load(new IPofAnchorColumn[] { new PofAnchorColumn { UniqueId = "Tow", IsStandard = true, OptionCodesString = "53A" } });
        var sent = new List<EntryValue[]>();
        var recipient = new object();
        WeakReferenceMessenger.Default.Register<UpdateOrderMessage>(recipient, (_, m) => sent.Add(m.Value));
        try
        {
            var option = Row("Body", "A", level: "Detail", sub: "Options", subCode: "53A");
            // The second argument picks the direction: false adds the option's unit and true
            // removes it again.
            ProposedCoordinator.SendProposedAdjustmentMessage(option, false, finder);
            ProposedCoordinator.SendProposedAdjustmentMessage(option, true, finder);
            ProposedCoordinator.SendProposedAdjustmentMessage(Row("Body", "B"), false, finder);
        }
        finally
        {
            WeakReferenceMessenger.Default.Unregister<UpdateOrderMessage>(recipient);
        }

        var values = sent.Select(x => x.Select(y => (y.UniqueId, y.Value, y.ChangeState))).ToArray();
        // An added option sends its body as a read-only entry followed by the option as Added.
        Assert.Equal(new[] { ("Body", "A", EntryState.ReadOnly), ("Tow", "53A", EntryState.Added) }, values[0]);
        // A removal sends the option itself twice, first as the read-only entry and then as the
        // Removed one.
        Assert.Equal(new[] { ("Tow", "53A", EntryState.ReadOnly), ("Tow", "53A", EntryState.Removed) }, values[1]);
        // A Summary row sends only its own category code, as Added.
        Assert.Equal(new[] { ("Body", "B", EntryState.Added) }, values[2]);
        // The option entry's PropertyName is the row's SubCategory.
        Assert.Equal("Options", sent[0][1].PropertyName);
    }

    [Fact]
    public void Each_category_of_rows_follows_a_border_row_with_its_totals()
    {
        var rows = new IFastTurn[] { Row("Body", "A", 90, 40, 6, 1), Row("Body", "B", 30, 20, 2), Row("Paint", "P1", 10, 7) };

        var shown = rows.CreateBorderRecords().ToArray();

        // Border rows show the category description and data rows their code, and each border
        // comes before its category's rows.
        Assert.Equal(new[] { "Body", "A", "B", "Paint", "P1" }, shown.Select(x => x is IFastTurnBorder ? x.CategoryDescription : x.CategoryCode));
        var body = shown[0];
        // Days on lot weighted by sales: (90 * 40 + 30 * 20) / 120.
        Assert.Equal((120, 35, 9, 1), (body.DealerSalesTotal, body.DealerSalesAvgDOL, body.DealerInventoryTotal, body.Proposed));
        // DealerInventoryTotal is stock plus proposed, so Body gets 6 + 2 + 1 = 9; Paint's single
        // row carries no stock, so its total is 0.
        Assert.Equal((10, 7, 0), (shown[3].DealerSalesTotal, shown[3].DealerSalesAvgDOL, shown[3].DealerInventoryTotal));
    }
}
