/*
 * Holds data only, with no logic. LocalDb.GetFastTurnsAsync reads these rows without tracking,
 * filtered on DealerID, VehicleName and Period, and fetches them from the remote database when the
 * local cache lacks them. Non-nullable strings start as null! so the nullable checks pass until
 * the row is loaded or set.
 */
namespace Posh.Data
{
    /// <summary>
    /// One stored fast-turn row of a dealer's vehicle and period: the IFastTurnBase data as the
    /// server compiles it. The inventory totals are not stored; they are summed from their parts.
    /// </summary>
    public class FastTurnEntity
    {
        /// <summary>
        /// Rows are linked by this key: FastTurnCutomTotalsMapping pairs a parent and a child
        /// HashKey for the same dealer, period and vehicle.
        /// </summary>
        public string HashKey { get; set; } = null!;
        public int DealerID { get; set; }
        /// <summary>
        /// Kept alongside DealerID, but the LocalDb fast-turn lookups match on DealerID, not this
        /// code.
        /// </summary>
        public string DealerCode { get; set; } = null!;
        public string VehicleName { get; set; } = null!;
        /// <summary>
        /// Matched with == against the requested period in LocalDb's fast-turn and totals-mapping
        /// queries.
        /// </summary>
        public string Period { get; set; } = null!;
        /// <summary>
        /// The descriptive fields from here to FamilySegment are nullable strings and may be
        /// absent.
        /// </summary>
        public string? DataFormatLevel { get; set; }
        public string? Category { get; set; }
        public string? CategoryCode { get; set; }
        public string? CategoryDescription { get; set; }
        public string? RawCategoryDescription { get; set; }
        public string? SubCategoryCode { get; set; }
        public string? SubCategory { get; set; }
        public string? SubCategoryDescription { get; set; }
        public string? RawSubCategoryDescription { get; set; }
        public string? Family { get; set; }
        public string? FamilySegment { get; set; }
        public short FamilySegmentTotalIndex { get; set; }

        /// <summary>
        /// Virtual, as is DealerInventoryAvgDOL, so a derived type can replace how these two
        /// averages are read or set; the other figures are not virtual.
        /// </summary>
        public virtual short DealerSalesAvgDOL { get; set; }
        /// <summary>
        /// Mix and other ratio figures are decimal, while counts and day averages are short,
        /// holding at most 32767.
        /// </summary>
        public decimal DealerSalesMix { get; set; }
        public short DealerSalesTotal { get; set; }
        public short DealerSalesAdjustment { get; set; }
        public short VinDealerSalesAvgDOL { get; set; }
        public short VinDealerSalesTotal { get; set; }
        public decimal VinDealerSalesMix { get; set; }

        public virtual short DealerInventoryAvgDOL { get; set; }
        public decimal DealerInventoryMix { get; set; }
        public short DealerInventoryInTransit { get; set; }
        public short DealerInventoryVolume { get; set; }

        public short MarketAreaSalesAvgDOL { get; set; }
        public decimal MarketAreaSalesMix { get; set; }
        public short MarketAreaSalesTotal { get; set; }
        public short MarketAreaSalesAdjustment { get; set; }
        public short MarketAreaInventoryAvgDOL { get; set; }
        public short MarketAreaInventoryInTransit { get; set; }
        public decimal MarketAreaInventoryMix { get; set; }
        public short MarketAreaInventoryVolume { get; set; }

        public short RegionInventoryAvgDOL { get; set; }
        public short RegionInventoryInTransit { get; set; }
        public decimal RegionInventoryMix { get; set; }
        public short RegionInventoryVolume { get; set; }
        public short RegionSalesAvgDOL { get; set; }
        public decimal RegionSalesMix { get; set; }
        public short RegionSalesTotal { get; set; }
        public short RegionSalesAdjustment { get; set; }

        public decimal TargetMix { get; set; }
        public decimal Variance { get; set; }
        public decimal AverageTurnPercent { get; set; }
        public decimal OverstockPercentage { get; set; }
        public decimal DemandScore { get; set; }
        public decimal SupplyAdjustment { get; set; }
        public decimal TurnRateAdjustment { get; set; }
        public string? CustomRowColor { get; set; }
        public string? CustomSort { get; set; }
        public Attributes? Attributes { get; set; }
    }
}
