using Posh.Data;

namespace Posh.FastTurns;

/// <summary>
/// The figures of a group of rows that the grid shows on the group's border row.
/// </summary>
public interface IFastTurnGroup
{
    string? CategoryDescription { get; }
    string? SubCategoryDescription { get; }
    short VinDealerSalesTotal { get; }
    short VinDealerSalesAvgDOL { get; }
    short DealerSalesTotal { get; }
    short DealerSalesAvgDOL { get; }
    short MarketAreaSalesTotal { get; }
    short MarketAreaSalesAvgDOL { get; }
    short RegionSalesTotal { get; }
    short RegionSalesAvgDOL { get; }
    short DealerInventoryTotal { get; }
    short RegionInventoryTotal { get; }
    int Proposed { get; }
}

/// <summary>
/// A separator row between groups of rows.
/// </summary>
public interface IFastTurnBorder { }

/// <summary>
/// The border row above a category's rows: its name and the sums of their figures, the days on
/// lot weighted by the sales.
/// </summary>
public class FastTurnBorder : FastTurn, IFastTurnBorder, IFastTurnGroup
{
    private readonly short dealerInventoryTotal;

    public FastTurnBorder(string? category, IFastTurn[] rows)
    {
        Category = CategoryDescription = category;
        DataFormatLevel = rows[0].DataFormatLevel;
        Period = rows[0].Period;
        VinDealerSalesTotal = (short)rows.Sum(x => x.VinDealerSalesTotal);
        VinDealerSalesAvgDOL = WeightedDol(rows, x => x.VinDealerSalesTotal, x => x.VinDealerSalesAvgDOL);
        DealerSalesTotal = (short)rows.Sum(x => x.DealerSalesTotal);
        DealerSalesAvgDOL = WeightedDol(rows, x => x.DealerSalesTotal, x => x.DealerSalesAvgDOL);
        MarketAreaSalesTotal = (short)rows.Sum(x => x.MarketAreaSalesTotal);
        MarketAreaSalesAvgDOL = WeightedDol(rows, x => x.MarketAreaSalesTotal, x => x.MarketAreaSalesAvgDOL);
        RegionSalesTotal = (short)rows.Sum(x => x.RegionSalesTotal);
        RegionSalesAvgDOL = WeightedDol(rows, x => x.RegionSalesTotal, x => x.RegionSalesAvgDOL);
        RegionInventoryVolume = (short)rows.Sum(x => x.RegionInventoryTotal);
        dealerInventoryTotal = (short)rows.Sum(x => x.DealerInventoryTotal);
        Proposed = rows.Sum(x => x.Proposed);
    }

    public override short DealerInventoryTotal => dealerInventoryTotal;

    private static short WeightedDol(IFastTurn[] rows, Func<IFastTurn, int?> sales, Func<IFastTurn, int?> dol) =>
        (short)Math.Round(rows.WeightedAverage(sales, dol) ?? 0);
}

public static class FastTurnBorderExtensions
{
    /// <summary>
    /// The rows in their order, each run of one category after its border row.
    /// </summary>
    public static IEnumerable<IFastTurn> CreateBorderRecords(this IEnumerable<IFastTurn> rows)
    {
        var group = new List<IFastTurn>();
        foreach (var row in rows.Append(null))
        {
            if (group.Count > 0 && row?.Category != group[0].Category)
            {
                yield return new FastTurnBorder(group[0].Category, group.ToArray());
                foreach (var member in group)
                    yield return member;
                group.Clear();
            }
            if (row is not null)
                group.Add(row);
        }
    }
}
