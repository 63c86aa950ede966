/*
 * Tests the WeightedAverage extension: each value is weighed by its sales, the result is null with
 * no rows or zero total weight, and a missing value counts as zero.
 */
using FastTurns.Shared;

namespace Posh.Tests;

public class FormulasTests
{
    [Fact]
    public void WeightedAverage_weighs_each_value_by_its_sales()
    {
        // (2 * 10 + 3 * 20) / (2 + 3) = 16
        var rows = new[] { (sales: (int?)2, dol: (int?)10), (sales: 3, dol: 20) };

        // The first tuple's types carry over to the second, so the plain 3 and 20 are also read as
        // nullable ints.
        Assert.Equal(16m, rows.WeightedAverage(x => x.sales, x => x.dol));
    }

    [Fact]
    public void WeightedAverage_is_null_without_rows_or_weights()
    {
        var none = Array.Empty<(int? sales, int? dol)>();
        var unweighted = new[] { (sales: (int?)0, dol: (int?)30), (sales: null, dol: 40) };

        Assert.Null(none.WeightedAverage(x => x.sales, x => x.dol));
        // The weights 0 and null add up to a zero total weight, so the result is null.
        Assert.Null(unweighted.WeightedAverage(x => x.sales, x => x.dol));
    }

    [Fact]
    public void WeightedAverage_counts_a_missing_value_as_zero()
    {
        // (1 * 30 + 1 * 0) / 2 = 15
        var rows = new[] { (sales: (int?)1, dol: (int?)30), (sales: 1, dol: null) };

        Assert.Equal(15m, rows.WeightedAverage(x => x.sales, x => x.dol));
    }
}
