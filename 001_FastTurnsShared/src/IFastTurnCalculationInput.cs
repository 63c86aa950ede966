namespace FastTurns.Shared
{
    /// <summary>
    /// One row of the turn calculation, at the granularity that DataFormatLevel names. Only the
    /// inventory and sales counts, mixes and average days on lot are read-only or settable as
    /// declared. Every writable member (mixes, targets, variance, adjustments, demand, overstock
    /// and turn figures) can be overwritten through this interface, so a consumer may see values
    /// changed after the row was built. All volume, total, average-days and adjustment members are
    /// short, which limits them to -32768 through 32767. Any sum or product of them has to widen to
    /// int or decimal before it can grow past that range. Mixes, percentages and scores are
    /// decimal, so ratios keep their fractional digits. HasAttribute takes an optional
    /// attributeValue that defaults to null, so callers can check by name alone.
    /// </summary>
    public interface IFastTurnCalculationInput
    {
        /// <summary>
        /// This is settable so that the calculator can be attached or swapped after the row exists.
        /// Nothing here requires it to be non-null.
        /// </summary>
        IFastTurnCalculation Calculator { get; set; }
        /// <summary>
        /// This is read-only, so the level is fixed for the row's whole life.
        /// </summary>
        string DataFormatLevel { get; }
        /// <summary>
        /// Category
        /// </summary>
        string Category { get; }
        /// <summary>
        /// SubCategory
        /// </summary>
        string SubCategory { get; }
        /// <summary>
        /// SubCategoryCode
        /// </summary>
        string SubCategoryCode { get; }
        /// <summary>
        /// DealerInventoryVolume
        /// </summary>
        short DealerInventoryVolume { get; set; }
        /// <summary>
        /// DealerInventoryMix
        /// </summary>
        decimal DealerInventoryMix { get; set; }
        /// <summary>
        /// DealerInventoryTotal
        /// </summary>
        short DealerInventoryTotal { get; }
        /// <summary>
        /// DealerSalesAvgDOL
        /// </summary>
        short DealerSalesAvgDOL { get; }
        /// <summary>
        /// DealerSalesMix
        /// </summary>
        decimal DealerSalesMix { get; set; }
        /// <summary>
        /// DealerSalesTotal
        /// </summary>
        short DealerSalesTotal { get; set; }
        /// <summary>
        /// FamilySegment
        /// </summary>
        string FamilySegment { get; }
        /// <summary>
        /// FamilySegmentTotalIndex
        /// </summary>
        short FamilySegmentTotalIndex { get; }
        /// <summary>
        /// MarketAreaInventoryMix
        /// </summary>
        decimal MarketAreaInventoryMix { get; set; }
        /// <summary>
        /// MarketAreaInventoryTotal
        /// </summary>
        short MarketAreaInventoryTotal { get; }
        /// <summary>
        /// MarketAreaSalesAvgDOL
        /// </summary>
        short MarketAreaSalesAvgDOL { get; set; }
        /// <summary>
        /// MarketAreaSalesMix
        /// </summary>
        decimal MarketAreaSalesMix { get; set; }
        /// <summary>
        /// MarketAreaSalesTotal
        /// </summary>
        short MarketAreaSalesTotal { get; set; }
        /// <summary>
        /// RegionInventoryMix
        /// </summary>
        decimal RegionInventoryMix { get; set; }
        /// <summary>
        /// RegionInventoryTotal
        /// </summary>
        short RegionInventoryTotal { get; }
        /// <summary>
        /// RegionSalesAvgDOL
        /// </summary>
        short RegionSalesAvgDOL { get; }
        /// <summary>
        /// RegionSalesTotal
        /// </summary>
        short RegionSalesTotal { get; set; }
        /// <summary>
        /// RegionSalesMix
        /// </summary>
        decimal RegionSalesMix { get; set; }
        /// <summary>
        /// TargetMix
        /// </summary>
        decimal TargetMix { get; set; }
        /// <summary>
        /// Variance
        /// </summary>
        decimal Variance { get; set; }
        /// <summary>
        /// DealerSalesAdjustment
        /// </summary>
        short DealerSalesAdjustment { get; set; }
        /// <summary>
        /// MarketAreaSalesAdjustment
        /// </summary>
        short MarketAreaSalesAdjustment { get; set; }
        /// <summary>
        /// RegionSalesAdjustment
        /// </summary>
        short RegionSalesAdjustment { get; set; }
        /// <summary>
        /// Average Turn Percent
        /// </summary>
        decimal AverageTurnPercent { get; set; }
        /// <summary>
        /// Overstock Percentage
        /// </summary>
        decimal OverstockPercentage { get; set; }
        /// <summary>
        /// Demand Score
        /// </summary>
        decimal DemandScore { get; set; }
        /// <summary>
        /// Supply Adjustment
        /// </summary>
        decimal SupplyAdjustment { get; set; }
        /// <summary>
        /// TurnRateAdjustment
        /// </summary>
        decimal TurnRateAdjustment { get; set; }
        /// <summary>
        /// HasAttribute
        /// </summary>
        bool HasAttribute(string attributeName, string attributeValue = null);
    }
}
