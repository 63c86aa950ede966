namespace FastTurns.Shared
{
    /// <summary>
    /// Aggregation FastTurn WeightedAverages
    /// </summary>
    public struct WeightedAverages
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WeightedAverages"/> struct.
        /// </summary>
        /// <param name="activeFastTurns">The active fast turns.</param>
        public WeightedAverages(IFastTurnBase[] activeFastTurns)
        {
            // Each average is weighted by the sales total for its own level. Rows with more sales
            // count more toward the days-on-lot figure.
            RegionSalesDOL = Formulas.WeightedAverage(activeFastTurns, x => x.RegionSalesTotal, x => x.RegionSalesAvgDOL) ?? 0;
            // A null result, from an empty array or all-zero sales totals, becomes 0. A zero
            // average cannot be told apart from one with no data.
            MarketSalesDOL = Formulas.WeightedAverage(activeFastTurns, x => x.MarketAreaSalesTotal, x => x.MarketAreaSalesAvgDOL) ?? 0;
            // Example: dealer totals 4 and 1 with average DOL 30 and 80 give (120 + 80) / 5 = 40.
            DealerSalesDOL = Formulas.WeightedAverage(activeFastTurns, x => x.DealerSalesTotal, x => x.DealerSalesAvgDOL) ?? 0;
            // The VIN dealer average is weighted by VinDealerSalesTotal, not DealerSalesTotal. It
            // can differ from DealerSalesDOL for the same rows.
            VinDealerSalesDOL = Formulas.WeightedAverage(activeFastTurns, x => x.VinDealerSalesTotal, x => x.VinDealerSalesAvgDOL) ?? 0;

        }
        /// <summary>
        /// The average days-on-lot (DOL) for dealer sales.
        /// </summary>
        public decimal DealerSalesDOL { get; set; }
        /// <summary>
        /// The average days-on-lot (DOL) for VIN dealer sales.
        /// </summary>
        public decimal VinDealerSalesDOL { get; set; }
        /// <summary>
        /// The average days-on-lot (DOL) for market sale.
        /// </summary>
        public decimal MarketSalesDOL { get; set; }
        /// <summary>
        /// The average days-on-lot (DOL) for region sales.
        /// </summary>
        public decimal RegionSalesDOL { get; set; }
    }
}
