/*
 * Holds an editable copy of the fast-turn calculation settings for the UI and writes it back into
 * the static FastTurnInputs state. Each new instance reads its values from FastTurnInputs when it
 * is built. The user then edits the properties, and ApplyChanges stores the instance in
 * AppSettings.Default and writes every value back into FastTurnInputs and its nested summary,
 * paint, detail, option-default, high and medium input sets. The nested OptionsViewModel copies
 * one priority's option inputs so that high and medium priority can be edited separately. A static
 * snapshot, taken at the first non-default construction, lets Reset write those starting values
 * back and return a fresh instance that reads them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Posh.Core;
using Posh.FastTurns;
using System.Linq;

namespace Posh.App.Views
{
    // these properties are the same as the ones in FastTurnInputs, but with a few modifications for the UI
    public class FastTurnCalculationInputsViewModel : ObservableObject
    {
        /// <summary>
        /// Snapshot of the values FastTurnInputs held when the first instance with isDefault false
        /// was built. Every value it holds is a copied int or decimal, so later ApplyChanges calls
        /// on other instances leave it unchanged. Reset depends on it being set.
        /// </summary>
        private static FastTurnCalculationInputsViewModel original;
        /// <summary>
        /// Each initializer reads the current static value when an instance is constructed, before
        /// the constructor body runs. A new instance therefore reflects whatever was last applied,
        /// not fixed defaults. The Display attribute carries the label, group, description and sort
        /// order; Order values here run from 8 to 24, and the two option groups use 30 and 31.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Order = 8, GroupName = "DEMAND SCORE", Name = "Quantity Basis Demand Score Summary", Description = "Applies to the demand score in the summary tables.  Is applied in several places (dealer sales, market sales, region sales, market inventory), always compared to the total for the group (i.e., all dealer sales in a summary table)")]
        public int QTY_BASIS_DEMAND_SCORE_FOR_SUMMARY { get; set; } = FastTurnInputs.SummaryInputs.DemandScoreQtyBasis;
        [System.ComponentModel.DataAnnotations.Display(Order = 9, GroupName = "DEMAND SCORE", Name = "Quantity Basis Demand Score Paint", Description = "Applies to the paint section of a detail table.")]
        public int QTY_BASIS_DEMAND_SCORE_FOR_PAINT { get; set; } = FastTurnInputs.PaintInputs.DemandScoreQtyBasis;
        [System.ComponentModel.DataAnnotations.Display(Order = 10, GroupName = "DEMAND SCORE", Name = "Quantity Basis Demand Score Detail", Description = "Applies to all sections of a detail table except paint and options.")]
        public int QTY_BASIS_DEMAND_SCORE_FOR_DETAIL { get; set; } = FastTurnInputs.DetailInputs.DemandScoreQtyBasis;
        [System.ComponentModel.DataAnnotations.Display(Order = 11, GroupName = "DEMAND SCORE", Name = "Quantity Basis Demand Score Options", Description = "Applies to the Options section of a detail table.")]
        public int QTY_BASIS_DEMAND_SCORE_FOR_OPTIONS { get; set; } = FastTurnInputs.OptionDefaultInputs.DemandScoreQtyBasis;
        [System.ComponentModel.DataAnnotations.Display(Order = 12, GroupName = "DEMAND SCORE", Name = "Dealer Sales Max Contribution", Description = "The contribution from dealer sales if the quantity basis is met.")]
        public decimal DEMAND_SCORE_DEALER_SALES_MAX_CONTRIBUTION { get; set; } = FastTurnInputs.DEMAND_SCORE_DEALER_SALES_MAX_CONTRIBUTION;
        [System.ComponentModel.DataAnnotations.Display(Order = 13, GroupName = "DEMAND SCORE", Name = "Market Sales Max Contribution to MS_Alternative", Description = "If market sales mix is above the quantity basis, this is the max contribution to MS_Alternative from Market Sales.  The rest comes from Region Sales.")]
        public decimal DEMAND_SCORE_MARKET_SALES_MAX_CONTRIBUTION { get; set; } = FastTurnInputs.DEMAND_SCORE_MARKET_SALES_MAX_CONTRIBUTION;

        /// <summary>
        /// These supply and turn-rate values also appear per priority in OptionsViewModel.
        /// ApplyChanges writes these to the top-level FastTurnInputs fields and the option copies
        /// to the high and medium sets, so the two never overwrite each other.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Order = 14, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Quantity Basis Supply Adjustment", Description = "Qty basis for overstock percentage is this times the number of items in the set.")]
        public decimal OVERSTOCK_SUPPLY_ADJUSTMENT { get; set; } = FastTurnInputs.OVERSTOCK_SUPPLY_ADJUSTMENT;
        [System.ComponentModel.DataAnnotations.Display(Order = 15, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Max Market Factor for Overstock %", Description = "The market factor that is applied if market sales > the qty basis.  The balance is from region.")]
        public decimal OVERSTOCK_MAX_MARKET_FACTOR { get; set; } = FastTurnInputs.OVERSTOCK_MAX_MARKET_FACTOR;
        [System.ComponentModel.DataAnnotations.Display(Order = 16, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Supply Adjustment Scaling Factor", Description = "The supply adjustment is the oversupply% * Demand Score * this factor")]
        public decimal SUPPLY_ADJUSTMENT_SCALING_FACTOR { get; set; } = FastTurnInputs.SUPPLY_ADJUSTMENT_SCALING_FACTOR;
        /// <summary>
        /// Region sales bases are split into summary and detail values here, while each
        /// OptionsViewModel carries a single basis per kind.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Order = 17, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Region Sales Quantity Basis Summary", Description = "For summary tables, the total number of region sales that need to be present to get a full adjustment.  Scales from there.")]
        public int QTY_BASIS_SUPPLY_REGION_SALES_FOR_SUMMARY { get; set; } = FastTurnInputs.SummaryInputs.SupplyRegionSalesQtyBasis;
        [System.ComponentModel.DataAnnotations.Display(Order = 18, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Region Sales Quantity Basis Detail", Description = "For detail tables, the total number of region sales that need to be present for the group to get a full adjustment.  Scales from there.")]
        public int QTY_BASIS_SUPPLY_REGION_SALES_FOR_DETAIL { get; set; } = FastTurnInputs.DetailInputs.SupplyRegionSalesQtyBasis;
        [System.ComponentModel.DataAnnotations.Display(Order = 19, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Quantity Basis Turn Rate", Description = "Applies to a single row")]
        public decimal TURN_RATE_QUANTITY_BASIS { get; set; } = FastTurnInputs.TURN_RATE_QUANTITY_BASIS;
        [System.ComponentModel.DataAnnotations.Display(Order = 20, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "% Avg Turn Max Dealer Factor", Description = "The maximum dealer factor for the % average turn rate.")]
        public decimal PCNT_AVG_TURN_RATE_MAX_DEALER_FACTOR { get; set; } = FastTurnInputs.PCNT_AVG_TURN_RATE_MAX_DEALER_FACTOR;
        [System.ComponentModel.DataAnnotations.Display(Order = 21, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "% Avg Turn Min Region Factor", Description = "The minimum that the region factor must factor into the % average turn rate calculation.")]
        public decimal PCNT_AVG_TURN_RATE_MIN_REGION_FACTOR { get; set; } = FastTurnInputs.PCNT_AVG_TURN_RATE_MIN_REGION_FACTOR;
        [System.ComponentModel.DataAnnotations.Display(Order = 22, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Turn Rate Adjustment Scaling Factor", Description = "The turn rate adjustment is the % avg turn rate * Demand Score * this factor")]
        public decimal TURN_RATE_ADJUSTMENT_SCALING_FACTOR { get; set; } = FastTurnInputs.TURN_RATE_ADJUSTMENT_SCALING_FACTOR;
        [System.ComponentModel.DataAnnotations.Display(Order = 23, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Region Sales Quantity Basis Summary", Description = "For summary tables, the total number of region sales that need to be present to get a full adjustment.  Scales from there.")]
        public int QTY_BASIS_TURN_RATE_REGION_SALES_FOR_SUMMARY { get; set; } = FastTurnInputs.SummaryInputs.TurnRateRegionSalesQtyBasis;
        [System.ComponentModel.DataAnnotations.Display(Order = 24, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Region Sales Quantity Basis Detail", Description = "For detail tables, the total number of region sales that need to be present for the group to get a full adjustment.  Scales from there.")]
        public int QTY_BASIS_TURN_RATE_REGION_SALES_FOR_DETAIL { get; set; } = FastTurnInputs.DetailInputs.TurnRateRegionSalesQtyBasis;

        /// <summary>
        /// isDefault marks the snapshot instance and makes it skip the snapshot step, which stops
        /// the nested construction from recursing. Only the first non-default construction creates
        /// the snapshot, because later ones find original already set.
        /// </summary>
        public FastTurnCalculationInputsViewModel(bool isDefault = false)
        {
            // handling the reset functionality.  original holds the defaults.  for default case we don't want to restore them.
            if (!isDefault && original == null)
            {
                // Built after this instance's property initializers have run, so both read the
                // same FastTurnInputs state and the snapshot starts with the same values as this
                // instance.
                original = new FastTurnCalculationInputsViewModel(true);
            }

            // Option sets are copied field by field into new view models rather than referenced,
            // so edits stay here until ApplyChanges writes them back.
            MediumPriorityOptions = new OptionsViewModel(FastTurnInputs.OptionMediumInputs);
            HighPriorityOptions = new OptionsViewModel(FastTurnInputs.OptionHighInputs);
        }

        /// <summary>
        /// ApplyChanges reads both option properties without a null check, so they must stay
        /// assigned; the constructor always sets them.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Order = 30, GroupName = "Option Priorities", Name = "High Priority")]
        public OptionsViewModel HighPriorityOptions { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Order = 31, GroupName = "Option Priorities", Name = "Medium Priority")]
        public OptionsViewModel MediumPriorityOptions { get; set; }

        /// <summary>
        /// Editable copy of one priority's FastTurnInputs_Options values. The outer ApplyChanges
        /// copies them into OptionHighInputs or OptionMediumInputs, depending on which property
        /// holds the instance.
        /// </summary>
        public class OptionsViewModel
        {
            private FastTurnInputs_Options inputs;
            /// <summary>
            /// Leaves every property at zero; only the constructor that takes an options set copies
            /// real values.
            /// </summary>
            public OptionsViewModel()
            {
            }

            /// <summary>
            /// Copies all nine values from option into value-type properties; a null option throws
            /// on the first read.
            /// </summary>
            public OptionsViewModel(FastTurnInputs_Options option)
            {
                OVERSTOCK_SUPPLY_ADJUSTMENT = option.OverstockSupplyAdjustment;
                OVERSTOCK_MAX_MARKET_FACTOR = option.OverstockMaxMarketFactor;
                SUPPLY_ADJUSTMENT_SCALING_FACTOR = option.SupplyAdjustmentScalingFactor;
                QTY_BASIS_SUPPLY_REGION_SALES = option.SupplyRegionSalesQtyBasis;
                TURN_RATE_QUANTITY_BASIS = option.TurnRateQuantityBasis;
                PCNT_AVG_TURN_RATE_MAX_DEALER_FACTOR = option.PcntAvgTurnRateMaxDealerFactor;
                PCNT_AVG_TURN_RATE_MIN_REGION_FACTOR = option.PcntAvgTurnRateMinRegionFactor;
                TURN_RATE_ADJUSTMENT_SCALING_FACTOR = option.TurnRateAdjustmentScalingFactor;
                QTY_BASIS_TURN_RATE_REGION_SALES = option.TurnRateRegionSalesQtyBasis;
            }

            [System.ComponentModel.DataAnnotations.Display(Order = 14, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Quantity Basis Supply Adjustment", Description = "Qty basis for overstock percentage is this times the number of items in the set.")]
            public decimal OVERSTOCK_SUPPLY_ADJUSTMENT { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Order = 15, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Max Market Factor for Overstock %", Description = "The market factor that is applied if market sales > the qty basis.  The balance is from region.")]
            public decimal OVERSTOCK_MAX_MARKET_FACTOR { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Order = 16, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Supply Adjustment Scaling Factor", Description = "The supply adjustment is the oversupply% * Demand Score * this factor")]
            public decimal SUPPLY_ADJUSTMENT_SCALING_FACTOR { get; set; }
            /// <summary>
            /// Order numbers mirror the outer class so the same fields line up. A priority has one
            /// region sales basis for supply and one for turn rate, instead of summary and detail
            /// variants.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Order = 18, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Region Sales Quantity Basis", Description = "For detail tables, the total number of region sales that need to be present for the group to get a full adjustment.  Scales from there.")]
            public int QTY_BASIS_SUPPLY_REGION_SALES { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Order = 19, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Quantity Basis Turn Rate", Description = "Applies to a single row")]
            public decimal TURN_RATE_QUANTITY_BASIS { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Order = 20, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "% Avg Turn Max Dealer Factor", Description = "The maximum dealer factor for the % average turn rate.")]
            public decimal PCNT_AVG_TURN_RATE_MAX_DEALER_FACTOR { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Order = 21, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "% Avg Turn Min Region Factor", Description = "The minimum that the region factor must factor into the % average turn rate calculation.")]
            public decimal PCNT_AVG_TURN_RATE_MIN_REGION_FACTOR { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Order = 22, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Turn Rate Adjustment Scaling Factor", Description = "The turn rate adjustment is the % avg turn rate * Demand Score * this factor")]
            public decimal TURN_RATE_ADJUSTMENT_SCALING_FACTOR { get; set; }
            [System.ComponentModel.DataAnnotations.Display(Order = 24, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Turn Rate Region Sales Max Contribution", Description = "For detail tables, the total number of region sales that need to be present for the group to get a full adjustment.  Scales from there.")]
            public int QTY_BASIS_TURN_RATE_REGION_SALES { get; set; }

            /// <summary>
            /// Returns a fixed placeholder, so any display that shows the object as text shows "
            /// ... " instead of the type name.
            /// </summary>
            public override string ToString() => " ... ";
        }
        /// <summary>
        /// Copies every edited value into FastTurnInputs, so later code that reads those statics
        /// uses them. The paint and option-default sets receive only their demand score basis;
        /// their other fields keep whatever they already held.
        /// </summary>
        public void ApplyChanges()
        {
            // Stores this instance as the settings value before the statics are written. Reset
            // calls this on the snapshot, so after a reset the setting holds the snapshot
            // instance.
            AppSettings.Default.FastTurnCalculationInputs = this;

            // Demand score bases go to four separate input sets, one per table kind, matching the
            // four properties at the top of the class.
            FastTurnInputs.SummaryInputs.DemandScoreQtyBasis = QTY_BASIS_DEMAND_SCORE_FOR_SUMMARY;
            FastTurnInputs.PaintInputs.DemandScoreQtyBasis = QTY_BASIS_DEMAND_SCORE_FOR_PAINT;
            FastTurnInputs.DetailInputs.DemandScoreQtyBasis = QTY_BASIS_DEMAND_SCORE_FOR_DETAIL;
            FastTurnInputs.OptionDefaultInputs.DemandScoreQtyBasis = QTY_BASIS_DEMAND_SCORE_FOR_OPTIONS;
            FastTurnInputs.DEMAND_SCORE_DEALER_SALES_MAX_CONTRIBUTION = DEMAND_SCORE_DEALER_SALES_MAX_CONTRIBUTION;
            FastTurnInputs.DEMAND_SCORE_MARKET_SALES_MAX_CONTRIBUTION = DEMAND_SCORE_MARKET_SALES_MAX_CONTRIBUTION;
            FastTurnInputs.OVERSTOCK_SUPPLY_ADJUSTMENT = OVERSTOCK_SUPPLY_ADJUSTMENT;
            FastTurnInputs.OVERSTOCK_MAX_MARKET_FACTOR = OVERSTOCK_MAX_MARKET_FACTOR;
            FastTurnInputs.SUPPLY_ADJUSTMENT_SCALING_FACTOR = SUPPLY_ADJUSTMENT_SCALING_FACTOR;
            FastTurnInputs.SummaryInputs.SupplyRegionSalesQtyBasis = QTY_BASIS_SUPPLY_REGION_SALES_FOR_SUMMARY;
            FastTurnInputs.DetailInputs.SupplyRegionSalesQtyBasis = QTY_BASIS_SUPPLY_REGION_SALES_FOR_DETAIL;
            FastTurnInputs.TURN_RATE_QUANTITY_BASIS = TURN_RATE_QUANTITY_BASIS;
            FastTurnInputs.PCNT_AVG_TURN_RATE_MAX_DEALER_FACTOR = PCNT_AVG_TURN_RATE_MAX_DEALER_FACTOR;
            FastTurnInputs.PCNT_AVG_TURN_RATE_MIN_REGION_FACTOR = PCNT_AVG_TURN_RATE_MIN_REGION_FACTOR;
            FastTurnInputs.TURN_RATE_ADJUSTMENT_SCALING_FACTOR = TURN_RATE_ADJUSTMENT_SCALING_FACTOR;
            FastTurnInputs.SummaryInputs.TurnRateRegionSalesQtyBasis = QTY_BASIS_TURN_RATE_REGION_SALES_FOR_SUMMARY;
            FastTurnInputs.DetailInputs.TurnRateRegionSalesQtyBasis = QTY_BASIS_TURN_RATE_REGION_SALES_FOR_DETAIL;


            // Priority values go to the high and medium sets, not to the top-level fields written
            // above, so the global and per-priority values stay independent.
            FastTurnInputs.OptionHighInputs.OverstockSupplyAdjustment = HighPriorityOptions.OVERSTOCK_SUPPLY_ADJUSTMENT;
            FastTurnInputs.OptionHighInputs.OverstockMaxMarketFactor = HighPriorityOptions.OVERSTOCK_MAX_MARKET_FACTOR;
            FastTurnInputs.OptionHighInputs.SupplyAdjustmentScalingFactor = HighPriorityOptions.SUPPLY_ADJUSTMENT_SCALING_FACTOR;
            FastTurnInputs.OptionHighInputs.SupplyRegionSalesQtyBasis = HighPriorityOptions.QTY_BASIS_SUPPLY_REGION_SALES;
            FastTurnInputs.OptionHighInputs.TurnRateQuantityBasis = HighPriorityOptions.TURN_RATE_QUANTITY_BASIS;
            FastTurnInputs.OptionHighInputs.PcntAvgTurnRateMaxDealerFactor = HighPriorityOptions.PCNT_AVG_TURN_RATE_MAX_DEALER_FACTOR;
            FastTurnInputs.OptionHighInputs.PcntAvgTurnRateMinRegionFactor = HighPriorityOptions.PCNT_AVG_TURN_RATE_MIN_REGION_FACTOR;
            FastTurnInputs.OptionHighInputs.TurnRateAdjustmentScalingFactor = HighPriorityOptions.TURN_RATE_ADJUSTMENT_SCALING_FACTOR;
            FastTurnInputs.OptionHighInputs.TurnRateRegionSalesQtyBasis = HighPriorityOptions.QTY_BASIS_TURN_RATE_REGION_SALES;

            FastTurnInputs.OptionMediumInputs.OverstockSupplyAdjustment = MediumPriorityOptions.OVERSTOCK_SUPPLY_ADJUSTMENT;
            FastTurnInputs.OptionMediumInputs.OverstockMaxMarketFactor = MediumPriorityOptions.OVERSTOCK_MAX_MARKET_FACTOR;
            FastTurnInputs.OptionMediumInputs.SupplyAdjustmentScalingFactor = MediumPriorityOptions.SUPPLY_ADJUSTMENT_SCALING_FACTOR;
            FastTurnInputs.OptionMediumInputs.SupplyRegionSalesQtyBasis = MediumPriorityOptions.QTY_BASIS_SUPPLY_REGION_SALES;
            FastTurnInputs.OptionMediumInputs.TurnRateQuantityBasis = MediumPriorityOptions.TURN_RATE_QUANTITY_BASIS;
            FastTurnInputs.OptionMediumInputs.PcntAvgTurnRateMaxDealerFactor = MediumPriorityOptions.PCNT_AVG_TURN_RATE_MAX_DEALER_FACTOR;
            FastTurnInputs.OptionMediumInputs.PcntAvgTurnRateMinRegionFactor = MediumPriorityOptions.PCNT_AVG_TURN_RATE_MIN_REGION_FACTOR;
            FastTurnInputs.OptionMediumInputs.TurnRateAdjustmentScalingFactor = MediumPriorityOptions.TURN_RATE_ADJUSTMENT_SCALING_FACTOR;
            FastTurnInputs.OptionMediumInputs.TurnRateRegionSalesQtyBasis = MediumPriorityOptions.QTY_BASIS_TURN_RATE_REGION_SALES;
        }

        /// <summary>
        /// Restores the snapshot and returns a new view model for the UI. original must already
        /// exist, which only happens after a non-default instance has been constructed; otherwise
        /// the call throws. Example: if SummaryInputs.DemandScoreQtyBasis was 50 at the first
        /// construction and the user applied 80, original.ApplyChanges writes 50 back, and the new
        /// instance's initializer then reads 50.
        /// </summary>
        public static FastTurnCalculationInputsViewModel Reset()
        {
            original.ApplyChanges();
            // Must come after the snapshot is applied, because the new instance's initializers and
            // option copies read FastTurnInputs; constructing it first would return the edited
            // values.
            return new FastTurnCalculationInputsViewModel(false);
        }
    }
}
