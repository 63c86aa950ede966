using System.Text.Json.Serialization;

namespace FastTurns.Shared
{
    /// <summary>
    /// FastTurn Base Properties need by Calculation Engine. Includes Output values required to Update FastTurn Vehicles
    /// </summary>
    public interface IFastTurnBase
    {
        /// <summary>
        /// Gets the dealer identifier.
        /// </summary>
        /// <value>
        /// The dealer identifier.
        /// </value>
        int DealerID { get; }
        /// <summary>
        /// The Current 6 digit Dealer Code
        /// </summary>
        /// <value>
        /// The dealer code.
        /// </value>
        string DealerCode { get; }
        /// <summary>
        /// The Vehicle Name or VIN
        /// </summary>
        /// <value>
        /// The name of the vehicle.
        /// </value>
        string VehicleName { get; }
        /// <summary>
        /// Gets the period identifier.
        /// </summary>
        /// <value>
        /// The period identifier.
        /// </value>
        string Period { get; }
        /// <summary>
        /// Format level of FastTurn Record. Can be Summary, Detail or Totals
        /// </summary>
        /// <value>
        /// The data format level.
        /// </value>
        string DataFormatLevel { get; }
        /// <summary>
        /// Category of FastTurn. Total Category if Report Totals, 'Option' if SubCategory is Options, Series if Series.Size is populated, State in Transit (SIT) if first letter of dealer code is 'T', or Model
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        string Category { get; }
        /// <summary>
        /// A judged Category Code/ID distinct to FastTurn. Used in keys.
        /// </summary>
        /// <value>
        /// The category code.
        /// </value>
        string CategoryCode { get; }
        /// <summary>
        /// Category Description (includes Category)
        /// </summary>
        string CategoryDescription { get; }
        /// <summary>
        /// Category Description excluding Category
        /// </summary>
        string RawCategoryDescription { get; }
        /// <summary>
        /// A judged subcategory/SubCategoryCode. If SubCategory is the same as Category, then the SubCategoryCode is forced to 'OPT' if SubCategory is Option, 'SIT' if First letter of Dealer Code is a 'T', 'SR' if Truck is provided, or 'TTL' for all other cases.
        /// </summary>
        /// <value>
        /// The sub category code.
        /// </value>
        string SubCategoryCode { get; }
        /// <summary>
        /// Gets name of the sub category.
        /// </summary>
        /// <value>
        /// The name of the sub category.
        /// </value>
        string SubCategory { get; }
        /// <summary>
        /// Full Sub Category. Is the same as Category if SubCategory is the same as Category.
        /// </summary>
        string SubCategoryDescription { get; }
        /// <summary>
        /// Sub Category Description excluding Category. Raw Sub Category Description.
        /// </summary>
        string RawSubCategoryDescription { get; }
        /// <summary>
        /// The family
        /// </summary>
        /// <value>
        /// The family.
        /// </value>
        string Family { get; }
        /// <summary>
        /// Gets the family segment.
        /// </summary>
        /// <value>
        /// The family segment.
        /// </value>
        string FamilySegment { get; }
        /// <summary>
        /// Family Segment Total Index. Value used in SortBy Code.
        /// </summary>
        /// <value>
        /// The family segment total index.
        /// </value>
        short FamilySegmentTotalIndex { get; }
        /// <summary>
        /// Gets the dealer sales avg dol.
        /// </summary>
        /// <value>
        /// The dealer sales avg dol.
        /// </value>
        short DealerSalesAvgDOL { get; }
        /// <summary>
        /// Gets or sets the dealer sales mix.
        /// </summary>
        /// <value>
        /// The dealer sales mix.
        /// </value>
        decimal DealerSalesMix { get; set; }
        /// <summary>
        /// Gets the dealer sales raw.
        /// </summary>
        /// <value>
        /// The dealer sales raw.
        /// </value>
        short DealerSalesTotal { get; set; }
        /// <summary>
        /// Gets the vin dealer sales avg dol.
        /// </summary>
        /// <value>
        /// The dealer sales avg dol.
        /// </value>
        short VinDealerSalesAvgDOL { get; }
        /// <summary>
        /// Gets or sets the vin dealer sales raw.
        /// </summary>
        /// <value>
        /// The dealer sales raw.
        /// </value>
        short VinDealerSalesTotal { get; set; }
        /// <summary>
        /// Gets the vin dealer sales mix.
        /// </summary>
        /// <value>
        /// The dealer sales avg dol.
        /// </value>
        decimal VinDealerSalesMix { get; }
        /// <summary>
        /// Gets or sets the dealer sales Adjustment.
        /// </summary>
        /// <value>
        /// The dealer Sales Adjustment.
        /// </value>
        short DealerSalesAdjustment { get; set; }

        /// <summary>
        /// Gets the dealer sales avg dol.
        /// </summary>
        /// <value>
        /// The dealer sales avg dol.
        /// </value>
        short DealerInventoryAvgDOL { get; }
        /// <summary>
        /// Gets or sets the dealer sales raw.
        /// </summary>
        /// <value>
        /// The dealer sales raw.
        /// </value>
        short DealerInventoryTotal { get; }
        /// <summary>
        /// Gets the dealer sales mix.
        /// </summary>
        /// <value>
        /// The dealer sales avg dol.
        /// </value>
        decimal DealerInventoryMix { get; set; }
        /// <summary>
        /// Gets or sets the dealer sales intransit.
        /// </summary>
        /// <value>
        /// The dealer sales intransit.
        /// </value>
        short DealerInventoryInTransit { get; set; }
        /// <summary>
        /// Gets or sets current dealer sales on-hand.
        /// </summary>
        /// <value>
        /// The dealer sales on hand.
        /// </value>
        short DealerInventoryVolume { get; set; }

        /// <summary>
        /// Gets or sets the sales avg dol inventory sales.
        /// </summary>
        /// <value>
        /// The sales avg dol.
        /// </value>
        short MarketAreaSalesAvgDOL { get; set; }
        /// <summary>
        /// Gets or sets the percent (%) of sales combined in region.
        /// </summary>
        /// <value>
        /// The sales percentage.
        /// </value>
        decimal MarketAreaSalesMix { get; set; }
        /// <summary>
        /// Gets or sets themarket area sales total.
        /// </summary>
        /// <value>
        /// The marketSales total.
        /// </value>
        short MarketAreaSalesTotal { get; set; }

        /// <summary>
        /// Gets or sets the marker Area Sales Adjustment.
        /// </summary>
        /// <value>
        /// The marker Area Sales Adjustment.
        /// </value>
        short MarketAreaSalesAdjustment { get; set; }

        /// <summary>
        /// Gets the dealer sales avg dol.
        /// </summary>
        /// <value>
        /// The dealer sales avg dol.
        /// </value>
        short MarketAreaInventoryAvgDOL { get; }
        /// <summary>
        /// Gets or sets the dealer sales intransit.
        /// </summary>
        /// <value>
        /// The dealer sales intransit.
        /// </value>
        short MarketAreaInventoryInTransit { get; set; }
        /// <summary>
        /// Gets the dealer sales mix.
        /// </summary>
        /// <value>
        /// The dealer sales avg dol.
        /// </value>
        decimal MarketAreaInventoryMix { get; set; }
        /// <summary>
        /// Gets or sets the dealer sales raw.
        /// </summary>
        /// <value>
        /// The dealer sales raw.
        /// </value>
        short MarketAreaInventoryTotal { get; }
        /// <summary>
        /// Gets or sets current dealer sales on-hand.
        /// </summary>
        /// <value>
        /// The dealer sales on hand.
        /// </value>
        short MarketAreaInventoryVolume { get; set; }

        /// <summary>
        /// Gets the market avg dol inventory sales.
        /// </summary>
        /// <value>
        /// The market sales avg dol.
        /// </value>
        short RegionInventoryAvgDOL { get; }
        /// <summary>
        /// Gets or sets the in route market sales.
        /// </summary>
        /// <value>
        /// The market sales in route.
        /// </value>
        short RegionInventoryInTransit { get; set; }
        /// <summary>
        /// Gets the percent (%) of sales combined in region.
        /// </summary>
        /// <value>
        /// The region sales percentage.
        /// </value>
        decimal RegionInventoryMix { get; set; }
        /// <summary>
        /// Gets the current market sales on hand inventory.
        /// </summary>
        /// <value>
        /// The market sales on hand.
        /// </value>
        short RegionInventoryTotal { get; }
        /// <summary>
        /// Gets or sets on hand market sales projected by market.
        /// </summary>
        /// <value>
        /// The market sales adjustment.
        /// </value>
        short RegionInventoryVolume { get; set; }

        /// <summary>
        /// Gets the average dol region sales.
        /// </summary>
        /// <value>
        /// The sales avg dol.
        /// </value>
        short RegionSalesAvgDOL { get; }
        /// <summary>
        /// Gets the percent (%) of sales combined in region area sales.
        /// </summary>
        /// <value>
        /// The region sales percentage.
        /// </value>
        decimal RegionSalesMix { get; set; }
        /// <summary>
        /// Gets current region sales of sales.
        /// </summary>
        /// <value>
        /// The region sales total.
        /// </value>
        short RegionSalesTotal { get; set; }
        /// <summary>
        /// Gets or sets the current region area total sales projections on hand.
        /// </summary>
        /// <value>
        /// The region sales adjustment.
        /// </value>
        short RegionSalesAdjustment { get; set; }
        /// <summary>
        /// Gets or sets the calculator used to calculate FastTurn calcuations.
        /// </summary>
        /// <value>
        /// The calculator.
        /// </value>
        [JsonIgnore]
        IFastTurnCalculation Calculator { get; set; }

        /// <summary>
        /// Gets or sets the target mix.
        /// </summary>
        /// <value>
        /// The target mix.
        /// </value>
        decimal TargetMix { get; set; }
        /// <summary>
        /// Gets or sets the variance.
        /// </summary>
        /// <value>
        /// The variance.
        /// </value>
        decimal Variance { get; set; }
        /// <summary>
        /// Gets the average turn percent.
        /// </summary>
        /// <value>
        /// The average turn percent.
        /// </value>
        decimal AverageTurnPercent { get; set; }
        /// <summary>
        /// Gets the overstock percentage.
        /// </summary>
        /// <value>
        /// The overstock percentage.
        /// </value>
        decimal OverstockPercentage { get; set; }
        /// <summary>
        /// Gets the demand score.
        /// </summary>
        /// <value>
        /// The demand score.
        /// </value>
        decimal DemandScore { get; set; }
        /// <summary>
        /// Gets the market factor.
        /// </summary>
        /// <value>
        /// The market factor.
        /// </value>
        decimal SupplyAdjustment { get; set; }
        /// <summary>
        /// Gets the turn rate factor.
        /// </summary>
        /// <value>
        /// The turn rate factor.
        /// </value>
        decimal TurnRateAdjustment { get; set; }
        /// <summary>
        /// Adds highlighting to record. Red, Green, Yellow, None.
        /// </summary>
        /// <value>
        /// The color of the custom row.
        /// </value>
        string CustomRowColor { get; }
        /// <summary>
        /// Gets the custom sort.
        /// </summary>
        /// <value>
        /// The custom sort.
        /// </value>
        string CustomSort { get; }
        /// <summary>
        /// Gets the unique hash Key. Used to match record with existing record.
        /// </summary>
        /// <value>
        /// The hash key.
        /// </value>
        string HashKey { get; }
        /// <summary>
        /// Determines whether the specified attribute name has attribute.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns>
        ///   <c>true</c> if the specified attribute name has attribute; otherwise, <c>false</c>.
        /// </returns>
        bool HasAttribute(string attributeName, string? attributeValue = null);
    }

    /// <summary>
    /// FastTurnCalculation Properties and Methods.
    /// </summary>
    public interface IFastTurnCalculation
    {
        /// <summary>
        /// FastTurn Identifier. Used in HashKey of FastTurn Records
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the family segment.
        /// </summary>
        /// <value>
        /// The family segment.
        /// </value>
        string FamilySegment { get; }
        /// <summary>
        /// Performs the calculations.
        /// </summary>
        void PerformCalculations();
        /// <summary>
        /// Update totals and Performs the calculations of FastTurn Calculator.
        /// </summary>
        void UpdateTotalsAndCalculate();
        /// <summary>
        /// Gets the sum of sales retail.
        /// </summary>
        /// <value>
        /// The sum of sales retail.
        /// </value>
        decimal SumOfDealerSalesTotal { get; }

    }
}
