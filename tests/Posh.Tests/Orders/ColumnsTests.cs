/*
 * Checks how the grid's columns come from anchor columns and how option codes map back to them.
 * Anchors() builds a new array on each call: Tow and Wheels are in the standard set, Roof is not.
 */
using Posh.Data;
using Posh.Orders;

namespace Posh.Tests.Orders;

public class ColumnsTests
{
    /// <summary>
    /// Index ranks anchors against each other, so Wheels (10) sorts before Tow (20).
    /// OptionCodesString lists the codes each anchor claims.
    /// </summary>
    private static IPofAnchorColumn[] Anchors() => new IPofAnchorColumn[]
    {
        new PofAnchorColumn { UniqueId = "Tow", IsStandard = true, Index = 20, OptionCodesString = "53A,53B" },
        new PofAnchorColumn { UniqueId = "Wheels", IsStandard = true, Index = 10, OptionCodesString = "64A" },
        new PofAnchorColumn { UniqueId = "Roof", IsStandard = false, Index = 5, OptionCodesString = "17R" },
    };

    [Fact]
    public void The_anchor_columns_give_the_grids_columns_in_their_order_before_other_options()
    {
        var anchors = Anchors();
        var vehicle = new DealerVehicle { DealerID = 1, VehicleName = "F-150" };
        var order = new FeaturesCollection();
        order.Options["Tow"].CurrentValue = "53B";
        order.Options["99Z"].CurrentValue = "99Z";

        // Each pass loads the same anchors into a new collection, so a second load must give the
        // same columns. The anchors' Index values must also stay 20, 10 and 5 afterwards.
        foreach (var load in new[] { 1, 2 })
        {
            var columns = new POFColumnCollection();
            IColumnDetail[] added = null;
            columns.CollectionChanged += (s, e) => added = e.ColumnsAdded;
            columns.Load(anchors, vehicle, usingStandardSet: true);

            columns.AppendCollection(new HashSet<string> { "99Z", "Tow", "Wheels", "Roof" });

            Assert.Equal(4, added.Length);
            // Roof is not in the standard set, so it is a plain options column like 99Z.
            Assert.Equal(new[] { "60:Wheels", "70:Tow", "300:99Z", "300:Roof" }, columns.Columns.Select(x => x.ToString()));
            var details = columns.Columns.Cast<ColumnDetail>().ToArray();
            // Tow reads 53B, which the order set under the anchor's id. 99Z reads its own code.
            // Wheels and Roof read null because the order set nothing there.
            Assert.Equal(new[] { null, "53B", "99Z", null }, details.Select(x => x.EntryAccessor(x, order).CurrentValue));
        }
        Assert.Equal(new[] { 20, 10, 5 }, anchors.Select(x => x.Index));
    }

    [Fact]
    public void Option_codes_find_their_anchor_column_in_the_chosen_set_whatever_their_case()
    {
        var finder = new EntryKeyFinder();
        finder.Load(Anchors());

        Assert.Equal("Tow", finder.GetEntryKey("Options", "53b").UniqueId);
        // With the standard set in use, 17R belongs only to the non-standard Roof anchor, so the
        // code comes back as it was given.
        Assert.Equal("17R", finder.GetUniqueIdFromOption("17r".ToUpper()));

        finder.UsingStandardSet = false;

        // Turning the standard set off selects the other set. There 17r finds Roof whatever its
        // case, and 53b, whose anchor Tow is standard, comes back unchanged.
        Assert.Equal("Roof", finder.GetUniqueIdFromOption("17r"));
        Assert.Equal("53b", finder.GetUniqueIdFromOption("53b"));
    }
}
