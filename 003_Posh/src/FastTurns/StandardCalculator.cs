/*
 * Totals a group of fast-turn rows and then runs the base calculator's calculations. The
 * constructor first initializes from the given rows, then sums inventory, proposed units and sales
 * over the active rows. Each sales total includes that row's adjustment.
 */
using System.Linq;
using Posh.Data;

namespace Posh.FastTurns;

internal class StandardCalculator : FastTurnCalculator, IFastTurnCalculation
{
    public StandardCalculator(IFastTurn[] fastTurns)
    {
        Initalize(fastTurns);
        UpdateTotalsAndCalculate();
    }

    /// <summary>
    /// Refreshes only the dealer inventory and proposed sums before the base calculations, leaving
    /// the market, region and sales sums as they were.
    /// </summary>
    public override void PerformCalculations()
    {
        SumOfDealerInventoryTotal = ActiveFastTurns.Sum(x => x.DealerInventoryTotal);
        SumOfProposed = ActiveFastTurns.Sum(x => x.Proposed);

        base.PerformCalculations();

    }

    public override void UpdateTotalsAndCalculate()
    {
        SumOfDealerInventorySock = ActiveFastTurns.Sum(x => x.DealerInventoryVolume);
        SumOfDealerInventoryTotal = ActiveFastTurns.Sum(x => x.DealerInventoryTotal);
        SumOfProposed = ActiveFastTurns.Sum(x => x.Proposed);

        SumOfMarketInventoryTotal = ActiveFastTurns.Sum(x => x.MarketAreaInventoryTotal);
        SumOfRegionInventoryTotal = ActiveFastTurns.Sum(x => x.RegionInventoryTotal);

        // Each row's adjustment is added to its raw sales, so a row with 40 sales and an
        // adjustment of -5 adds 35.
        SumOfDealerSalesTotal = ActiveFastTurns.Sum(x => x.DealerSalesTotal + x.DealerSalesAdjustment);
        SumOfMarketSalesTotal = ActiveFastTurns.Sum(x => x.MarketAreaSalesTotal + x.MarketAreaSalesAdjustment);
        SumOfRegionSalesTotal = ActiveFastTurns.Sum(x => x.RegionSalesTotal + x.RegionSalesAdjustment);

        // This calls the base calculations directly, so the dealer sums just set are not summed a
        // second time by the override.
        base.PerformCalculations();
    }



}
