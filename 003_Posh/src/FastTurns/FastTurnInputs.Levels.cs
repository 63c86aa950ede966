/*
 * Gives one level's calculation inputs their starting values, and an implicit conversion copies
 * them, one property at a time, into the engine's own inputs type under the engine's property
 * names.
 */
namespace Posh.FastTurns;

/// <summary>
/// The calculation inputs of one level (summary, detail, paint or an option priority) as the
/// inputs screen edits them and InputsCollection keeps them. The engine takes them as its own
/// FastTurnInputs.
/// </summary>
public class FastTurnInputs
{
    /// <summary>
    /// Defaults to false; the fast-turn loader sets this on the summary inputs to true only when
    /// the active vehicle's division code is "L".
    /// </summary>
    public bool IgnoreRegionNumbers { get; set; }
    public int DemandScoreQtyBasis { get; set; } = 50;
    public decimal DemandScoreDealerSalesMixMaxContribution { get; set; } = .6m;
    public decimal DemandScoreMarketSalesMaxContribution { get; set; } = .9m;
    public decimal DemandScoreStockUnitFactor { get; set; } = 1m;
    /// <summary>
    /// Held as a decimal for editing, but the engine takes an int, so any fraction is dropped on
    /// conversion.
    /// </summary>
    public decimal OverstockSupplyAdjustment { get; set; } = 10;
    public decimal OverstockMaxMarketFactor { get; set; } = .9m;
    public decimal SupplyAdjustmentScalingFactor { get; set; } = .5m;
    public int SupplyRegionSalesQtyBasis { get; set; } = 100;
    /// <summary>
    /// Like OverstockSupplyAdjustment, the fraction is lost when the engine copy is made.
    /// </summary>
    public decimal TurnRateQuantityBasis { get; set; } = 35;
    public decimal PcntAvgTurnRateMaxDealerFactor { get; set; } = .7m;
    public decimal PcntAvgTurnRateMinRegionFactor { get; set; } = .1m;
    public decimal TurnRateAdjustmentScalingFactor { get; set; } = .75m;
    public int TurnRateRegionSalesQtyBasis { get; set; } = 100;

    /// <summary>
    /// Every conversion builds a new engine object, so later edits here do not reach a copy already
    /// handed out. The two int casts truncate toward zero, so 35.9 becomes 35.
    /// </summary>
    public static implicit operator global::FastTurns.Shared.FastTurnInputs(FastTurnInputs inputs) => new()
    {
        IgnoreRegionNumbers = inputs.IgnoreRegionNumbers,
        DemandScore_QuantityBasis = inputs.DemandScoreQtyBasis,
        DemandScore_DealerSalesMaxContribution = inputs.DemandScoreDealerSalesMixMaxContribution,
        DemandScore_MarketSalesMaxContributionToMSAlternative = inputs.DemandScoreMarketSalesMaxContribution,
        DemandScore_StockUnitFactor = inputs.DemandScoreStockUnitFactor,
        OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = (int)inputs.OverstockSupplyAdjustment,
        OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = inputs.OverstockMaxMarketFactor,
        OverstockSupplyAdjustment_ScalingFactor = inputs.SupplyAdjustmentScalingFactor,
        OverstockSupplyAdjustment_RegionSalesQuantityBasis = inputs.SupplyRegionSalesQtyBasis,
        TurnRateAdjustment_QuantityBasisTurnRate = (int)inputs.TurnRateQuantityBasis,
        TurnRateAdjustment_MaxDealerFactor = inputs.PcntAvgTurnRateMaxDealerFactor,
        TurnRateAdjustment_MinRegionFactor = inputs.PcntAvgTurnRateMinRegionFactor,
        TurnRateAdjustment_ScalingFactor = inputs.TurnRateAdjustmentScalingFactor,
        TurnRateAdjustment_RegionSalesQuantityBasis = inputs.TurnRateRegionSalesQtyBasis
    };
}
