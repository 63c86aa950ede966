/*
 * Exposes the fast-turn calculation tuning values as bindable properties, grouped and ordered by
 * Display attributes for an editor that reads those attributes. Each getter reads from the shared
 * static InputsCollection.Inputs. Each setter writes into one or more of its input sets (detail,
 * summary, paint) and then calls RaiseFastTurnCalculationsChanged on the FastTurnOptions passed to
 * the constructor. Shared settings are copied into all three sets. The "_ForSummary" and
 * "_ForDetail" pairs let summary and detail values differ. The nested OptionsViewModel wraps a
 * single option input set per priority level, and its setters touch only that set.
 */
#nullable enable
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using Posh.FastTurns;

namespace Posh.App.Views;

/// <summary>
/// Top-level editor model. Shared settings read their value from the detail set, so if the summary
/// or paint set is changed elsewhere to a different value, the editor still shows the detail value.
/// </summary>
public class InputsViewModel : ObservableObject
{
    /// <summary>
    /// Used by every setter to signal that calculations must be redone. It is assigned at the end
    /// of the constructor, but the option models are built from the parameter, so they do not
    /// depend on the order of assignment.
    /// </summary>
    private readonly FastTurnOptions events;
    /// <summary>
    /// Expression-bodied, so it is re-read on every get and set. Top-level properties therefore
    /// always act on whatever InputsCollection.Inputs returns at that moment, and all instances of
    /// this view model share the same data.
    /// </summary>
    private static InputsCollection Inputs => InputsCollection.Inputs;

    /// <summary>
    /// Builds one OptionsViewModel for each priority level, each wrapping the option input set that
    /// InputsCollection.Inputs returns during construction.
    /// </summary>
    public InputsViewModel(FastTurnOptions events)
    {
        // The option models keep the FastTurnInputs objects they receive here in readonly fields.
        // Unlike the top-level properties, they keep editing those objects even if Inputs later
        // returns different ones.
        HighPriorityOptions = new OptionsViewModel(Inputs.OptionHighInputs, events);
        MediumPriorityOptions = new OptionsViewModel(Inputs.OptionMediumInputs, events);
        LowPriorityOptions = new OptionsViewModel(Inputs.OptionLowInputs, events);

        // Stored last. The option models already received the same instance directly through the
        // constructor parameter.
        this.events = events;
    }

    /// <summary>
    /// Order controls the position of the property within the editor and GroupName the heading it
    /// appears under. Order values here skip numbers (8, 9, 10, 12, ...), and only their relative
    /// order matters.
    /// </summary>
    [Display(Order = 8, GroupName = "DEMAND SCORE", Name = "Quantity Basis Demand Score Summary", Description = "Applies to the demand score in the summary tables.  Is applied in several places (dealer sales, market sales, region sales, market inventory), always compared to the total for the group (i.e., all dealer sales in a summary table)")]
    public int DemandScoreQtyBasis_ForSummary
    {
        get => Inputs.SummaryInputs.DemandScoreQtyBasis;
        // Writes only the summary set. The paint and detail quantity bases are set by the next two
        // properties, so the three can hold different values.
        set
        {
            Inputs.SummaryInputs.DemandScoreQtyBasis = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 9, GroupName = "DEMAND SCORE", Name = "Quantity Basis Demand Score Paint", Description = "Applies to the paint section of a detail table.")]
    public int DemandScoreQtyBasis_ForPaint
    {
        get => Inputs.PaintInputs.DemandScoreQtyBasis;
        set
        {
            // Only the paint set is changed here. Summary and detail keep their own quantity
            // basis.
            Inputs.PaintInputs.DemandScoreQtyBasis = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 10, GroupName = "DEMAND SCORE", Name = "Quantity Basis Demand Score Detail", Description = "Applies to all sections of a detail table except paint and options.")]
    public int DemandScoreQtyBasis_ForDetail
    {
        get => Inputs.DetailInputs.DemandScoreQtyBasis;
        set
        {
            // Only the detail set is written. Paint is not included, unlike the region sales bases
            // further down, where detail and paint move together.
            Inputs.DetailInputs.DemandScoreQtyBasis = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 12, GroupName = "DEMAND SCORE", Name = "Dealer Sales Max Contribution", Description = "The contribution from dealer sales if the quantity basis is met.")]
    public decimal DemandScoreDealerSalesMaxContribution
    {
        // The getter reports the detail value, while the setter below writes the same value to all
        // three sets.
        get => Inputs.DetailInputs.DemandScoreDealerSalesMixMaxContribution;
        set
        {
            // Copies one value into detail, summary and paint. For example, setting 0.6 leaves all
            // three sets holding 0.6, so later reads from any of them agree.
            Inputs.DetailInputs.DemandScoreDealerSalesMixMaxContribution = value;
            Inputs.SummaryInputs.DemandScoreDealerSalesMixMaxContribution = value;
            Inputs.PaintInputs.DemandScoreDealerSalesMixMaxContribution = value;
            // Raised once, after all three writes, so a recalculation triggered by this event sees
            // every set already updated rather than a mix of old and new values.
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    /// <summary>
    /// Same three-way write as the dealer sales contribution. It uses Order 13, which the stock
    /// unit factor below also uses.
    /// </summary>
    [Display(Order = 13, GroupName = "DEMAND SCORE", Name = "Market Sales Max Contribution to MS_Alternative", Description = "If market sales mix is above the quantity basis, this is the max contribution to MS_Alternative from Market Sales.  The rest comes from Region Sales.")]
    public decimal DemandScoreMarketSalesMaxContribution
    {
        get => Inputs.DetailInputs.DemandScoreMarketSalesMaxContribution;
        set
        {
            // Detail, summary and paint all receive the value before the change event fires.
            Inputs.DetailInputs.DemandScoreMarketSalesMaxContribution = value;
            Inputs.SummaryInputs.DemandScoreMarketSalesMaxContribution = value;
            Inputs.PaintInputs.DemandScoreMarketSalesMaxContribution = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    /// <summary>
    /// Shares Order 13 with the market sales contribution, so the editor has no explicit order
    /// between these two.
    /// </summary>
    [Display(Order = 13, GroupName = "DEMAND SCORE", Name = "Stock Unit Factor", Description = "Stock units are multiplied by this factor when calculating the mix for var to target.")]
    public decimal DemandScoreStockUnitFactor
    {
        get => Inputs.DetailInputs.DemandScoreStockUnitFactor;
        set
        {
            // Written to all three sets, like the other shared factors.
            Inputs.DetailInputs.DemandScoreStockUnitFactor = value;
            Inputs.SummaryInputs.DemandScoreStockUnitFactor = value;
            Inputs.PaintInputs.DemandScoreStockUnitFactor = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    /// <summary>
    /// Starts the overstock group. Per its description, the effective quantity basis is this value
    /// multiplied by the number of items in the set. For example, 2.5 with 4 items gives a basis of
    /// 10.
    /// </summary>
    [Display(Order = 14, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Quantity Basis Supply Adjustment", Description = "Qty basis for overstock percentage is this times the number of items in the set.")]
    public decimal OverstockSupplyAdjustment
    {
        get => Inputs.DetailInputs.OverstockSupplyAdjustment;
        set
        {
            // Shared across detail, summary and paint.
            Inputs.DetailInputs.OverstockSupplyAdjustment = value;
            Inputs.SummaryInputs.OverstockSupplyAdjustment = value;
            Inputs.PaintInputs.OverstockSupplyAdjustment = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 15, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Max Market Factor for Overstock %", Description = "The market factor that is applied if market sales > the qty basis.  The balance is from region.")]
    public decimal OverstockMaxMarketFactor
    {
        get => Inputs.DetailInputs.OverstockMaxMarketFactor;
        set
        {
            // Written to all three sets. Per the description, any share of the factor not taken by
            // market comes from region.
            Inputs.DetailInputs.OverstockMaxMarketFactor = value;
            Inputs.SummaryInputs.OverstockMaxMarketFactor = value;
            Inputs.PaintInputs.OverstockMaxMarketFactor = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 16, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Supply Adjustment Scaling Factor", Description = "The supply adjustment is the oversupply% * Demand Score * this factor")]
    public decimal SupplyAdjustmentScalingFactor
    {
        get => Inputs.DetailInputs.SupplyAdjustmentScalingFactor;
        set
        {
            // Per its description, the supply adjustment is the oversupply % times the demand
            // score times this factor. For example, 0.2 × 0.5 × 2 gives 0.2.
            Inputs.DetailInputs.SupplyAdjustmentScalingFactor = value;
            Inputs.SummaryInputs.SupplyAdjustmentScalingFactor = value;
            Inputs.PaintInputs.SupplyAdjustmentScalingFactor = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    /// <summary>
    /// Summary-only counterpart of the next property. It uses Order 17, while the detail version
    /// uses 18.
    /// </summary>
    [Display(Order = 17, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Region Sales Quantity Basis Summary", Description = "For summary tables, the total number of region sales that need to be present to get a full adjustment.  Scales from there.")]
    public int SupplyRegionSalesQtyBasis_ForSummary
    {
        get => Inputs.SummaryInputs.SupplyRegionSalesQtyBasis;
        set
        {
            // Writes only the summary set.
            Inputs.SummaryInputs.SupplyRegionSalesQtyBasis = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 18, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Region Sales Quantity Basis Detail", Description = "For detail tables, the total number of region sales that need to be present for the group to get a full adjustment.  Scales from there.")]
    public int SupplyRegionSalesQtyBasis_ForDetail
    {
        get => Inputs.DetailInputs.SupplyRegionSalesQtyBasis;
        set
        {
            // Detail and paint receive the same basis, but summary does not. For example, setting
            // 50 here leaves the summary basis at whatever the previous property set.
            Inputs.DetailInputs.SupplyRegionSalesQtyBasis = value;
            Inputs.PaintInputs.SupplyRegionSalesQtyBasis = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    /// <summary>
    /// Decimal, unlike the integer quantity bases elsewhere in this class, so fractional values are
    /// accepted.
    /// </summary>
    [Display(Order = 19, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Quantity Basis Turn Rate", Description = "Applies to a single row")]
    public decimal TurnRateQuantityBasis
    {
        get => Inputs.DetailInputs.TurnRateQuantityBasis;
        set
        {
            // Written to all three sets.
            Inputs.DetailInputs.TurnRateQuantityBasis = value;
            Inputs.SummaryInputs.TurnRateQuantityBasis = value;
            Inputs.PaintInputs.TurnRateQuantityBasis = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 20, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "% Avg Turn Max Dealer Factor", Description = "The maximum dealer factor for the % average turn rate.")]
    public decimal PcntAvgTurnRateMaxDealerFactor
    {
        get => Inputs.DetailInputs.PcntAvgTurnRateMaxDealerFactor;
        set
        {
            // Shared setting, copied into detail, summary and paint before the change event fires.
            Inputs.DetailInputs.PcntAvgTurnRateMaxDealerFactor = value;
            Inputs.SummaryInputs.PcntAvgTurnRateMaxDealerFactor = value;
            Inputs.PaintInputs.PcntAvgTurnRateMaxDealerFactor = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 21, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "% Avg Turn Min Region Factor", Description = "The minimum that the region factor must factor into the % average turn rate calculation.")]
    public decimal PcntAvgTurnRateMinRegionFactor
    {
        get => Inputs.DetailInputs.PcntAvgTurnRateMinRegionFactor;
        set
        {
            // Shared setting, copied into all three sets.
            Inputs.DetailInputs.PcntAvgTurnRateMinRegionFactor = value;
            Inputs.SummaryInputs.PcntAvgTurnRateMinRegionFactor = value;
            Inputs.PaintInputs.PcntAvgTurnRateMinRegionFactor = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    /// <summary>
    /// Per its description, the turn rate adjustment is the % avg turn rate times the demand score
    /// times this factor. It uses the same pattern as the supply adjustment scaling factor.
    /// </summary>
    [Display(Order = 22, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Turn Rate Adjustment Scaling Factor", Description = "The turn rate adjustment is the % avg turn rate * Demand Score * this factor")]
    public decimal TurnRateAdjustmentScalingFactor
    {
        get => Inputs.DetailInputs.TurnRateAdjustmentScalingFactor;
        set
        {
            // Written to detail, summary and paint.
            Inputs.DetailInputs.TurnRateAdjustmentScalingFactor = value;
            Inputs.SummaryInputs.TurnRateAdjustmentScalingFactor = value;
            Inputs.PaintInputs.TurnRateAdjustmentScalingFactor = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    /// <summary>
    /// Summary-only turn rate basis, paired with the detail and paint one below.
    /// </summary>
    [Display(Order = 23, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Region Sales Quantity Basis Summary", Description = "For summary tables, the total number of region sales that need to be present to get a full adjustment.  Scales from there.")]
    public int TurnRateRegionSalesQtyBasis_ForSummary
    {
        get => Inputs.SummaryInputs.TurnRateRegionSalesQtyBasis;
        set
        {
            // Only the summary set changes.
            Inputs.SummaryInputs.TurnRateRegionSalesQtyBasis = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    [Display(Order = 24, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Region Sales Quantity Basis Detail", Description = "For detail tables, the total number of region sales that need to be present for the group to get a full adjustment.  Scales from there.")]
    public int TurnRateRegionSalesQtyBasis_ForDetail
    {
        get => Inputs.DetailInputs.TurnRateRegionSalesQtyBasis;
        set
        {
            // Detail and paint are kept equal. Summary is left to the previous property.
            Inputs.DetailInputs.TurnRateRegionSalesQtyBasis = value;
            Inputs.PaintInputs.TurnRateRegionSalesQtyBasis = value;
            events.RaiseFastTurnCalculationsChanged();
        }
    }

    /// <summary>
    /// Expanded in the editor under "Option Impacts". Assigning a different OptionsViewModel to one
    /// of these properties does not change InputsCollection. Only edits made through the wrapped
    /// FastTurnInputs reach the shared data.
    /// </summary>
    [Display(Order = 30, GroupName = "Option Impacts", Name = "High")] public OptionsViewModel HighPriorityOptions { get; set; }
    [Display(Order = 31, GroupName = "Option Impacts", Name = "Medium")] public OptionsViewModel MediumPriorityOptions { get; set; }
    [Display(Order = 32, GroupName = "Option Impacts", Name = "Low")] public OptionsViewModel LowPriorityOptions { get; set; }

    /// <summary>
    /// Editor model for a single priority level's option inputs. Unlike the top level, each
    /// property maps one-to-one onto a member of a single FastTurnInputs, so no value is copied
    /// into other sets.
    /// </summary>
    public class OptionsViewModel
    {
        /// <summary>
        /// The input set this instance edits, fixed at construction.
        /// </summary>
        private readonly FastTurnInputs inputs;
        private readonly FastTurnOptions events;

        /// <summary>
        /// The event source is passed in rather than created here, so every option model signals
        /// through the same FastTurnOptions as the parent.
        /// </summary>
        public OptionsViewModel(FastTurnInputs option, FastTurnOptions events)
        {
            inputs = option;
            this.events = events;
        }

        /// <summary>
        /// Exposed as a method rather than a property, so it is not one of the Display-annotated
        /// members.
        /// </summary>
        public FastTurnInputs GetInputs() => inputs;

        /// <summary>
        /// Display orders and groups mirror the parent's, so the nested grid lays out in the same
        /// sequence.
        /// </summary>
        [Display(Order = 8, GroupName = "DEMAND SCORE", Name = "Quantity Basis Demand Score", Description = "Is applied in several places (dealer sales, market sales, region sales, market inventory), always compared to the total for the group")]
        public int DemandScoreQtyBasis
        {
            get => inputs.DemandScoreQtyBasis;
            set
            {
                // Changes only this priority level's set, then raises the shared change event.
                inputs.DemandScoreQtyBasis = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 12, GroupName = "DEMAND SCORE", Name = "Dealer Sales Mix Max Contribution", Description = "The contribution from dealer sales if the quantity basis is met.")]
        public decimal DemandScoreDealerSalesMixMaxContribution
        {
            get => inputs.DemandScoreDealerSalesMixMaxContribution;
            set
            {
                // Unlike the parent's property of similar name, this writes to one set only.
                inputs.DemandScoreDealerSalesMixMaxContribution = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 13, GroupName = "DEMAND SCORE", Name = "Market Sales Max Contribution to MS_Alternative", Description = "If market sales mix is above the quantity basis, this is the max contribution to MS_Alternative from Market Sales.  The rest comes from Region Sales.")]
        public decimal DemandScoreMarketSalesMaxContribution
        {
            get => inputs.DemandScoreMarketSalesMaxContribution;
            set
            {
                // Single-set write followed by the change event.
                inputs.DemandScoreMarketSalesMaxContribution = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 13, GroupName = "DEMAND SCORE", Name = "Stock Unit Factor", Description = "Stock units are multiplied by this factor when calculating the mix for var to target.")]
        public decimal DemandScoreStockUnitFactor
        {
            get => inputs.DemandScoreStockUnitFactor;
            set
            {
                // Affects only this priority level's stock unit factor.
                inputs.DemandScoreStockUnitFactor = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 14, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Quantity Basis Supply Adjustment", Description = "Qty basis for overstock percentage is this times the number of items in the set.")]
        public decimal OverstockSupplyAdjustment
        {
            get => inputs.OverstockSupplyAdjustment;
            set
            {
                // Only this option set's quantity basis for overstock changes.
                inputs.OverstockSupplyAdjustment = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 15, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Max Market Factor for Overstock %", Description = "The market factor that is applied if market sales > the qty basis.  The balance is from region.")]
        public decimal OverstockMaxMarketFactor
        {
            get => inputs.OverstockMaxMarketFactor;
            set
            {
                // Single-set write.
                inputs.OverstockMaxMarketFactor = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 16, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Supply Adjustment Scaling Factor", Description = "The supply adjustment is the oversupply% * Demand Score * this factor")]
        public decimal SupplyAdjustmentScalingFactor
        {
            get => inputs.SupplyAdjustmentScalingFactor;
            set
            {
                // Only this priority level's scaling factor changes.
                inputs.SupplyAdjustmentScalingFactor = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        /// <summary>
        /// The option level has one region sales basis, with no summary/detail split, so only Order
        /// 18 appears here and there is no 17.
        /// </summary>
        [Display(Order = 18, GroupName = "Overstock Percentage / Supply Adjustment", Name = "Region Sales Quantity Basis", Description = "The total number of region sales that need to be present for the group to get a full adjustment.  Scales from there.")]
        public int SupplyRegionSalesQtyBasis
        {
            get => inputs.SupplyRegionSalesQtyBasis;
            set
            {
                // Written only to this set.
                inputs.SupplyRegionSalesQtyBasis = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 19, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Quantity Basis Turn Rate", Description = "Applies to a single row")]
        public decimal TurnRateQuantityBasis
        {
            get => inputs.TurnRateQuantityBasis;
            set
            {
                // Decimal, as at the parent level.
                inputs.TurnRateQuantityBasis = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 20, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "% Avg Turn Max Dealer Factor", Description = "The maximum dealer factor for the % average turn rate.")]
        public decimal PcntAvgTurnRateMaxDealerFactor
        {
            get => inputs.PcntAvgTurnRateMaxDealerFactor;
            set
            {
                // Only this priority level's set is updated.
                inputs.PcntAvgTurnRateMaxDealerFactor = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 21, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "% Avg Turn Min Region Factor", Description = "The minimum that the region factor must factor into the % average turn rate calculation.")]
        public decimal PcntAvgTurnRateMinRegionFactor
        {
            get => inputs.PcntAvgTurnRateMinRegionFactor;
            set
            {
                // Only this priority level's set is updated.
                inputs.PcntAvgTurnRateMinRegionFactor = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        [Display(Order = 22, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Turn Rate Adjustment Scaling Factor", Description = "The turn rate adjustment is the % avg turn rate * Demand Score * this factor")]
        public decimal TurnRateAdjustmentScalingFactor
        {
            get => inputs.TurnRateAdjustmentScalingFactor;
            set
            {
                // Single-set write followed by the change event.
                inputs.TurnRateAdjustmentScalingFactor = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        /// <summary>
        /// One basis for the turn rate at the option level, using the parent's detail Order 24.
        /// </summary>
        [Display(Order = 24, GroupName = "Percent Average Turn / Turn Rate Adjustment", Name = "Region Sales Quantity Basis", Description = "The total number of region sales that need to be present for the group to get a full adjustment.  Scales from there.")]
        public int TurnRateRegionSalesQtyBasis
        {
            get => inputs.TurnRateRegionSalesQtyBasis;
            set
            {
                // Only this option set changes.
                inputs.TurnRateRegionSalesQtyBasis = value;
                events.RaiseFastTurnCalculationsChanged();
            }
        }

        /// <summary>
        /// Returns fixed text, so any display that falls back to ToString for a nested object shows
        /// this text instead of the type name.
        /// </summary>
        public override string ToString() => " ... ";
    }
}
