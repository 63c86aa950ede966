/*
 * Subclasses of FastTurnInputs that set defaults per input category by overriding its quantity
 * bases and factors. The Paint and Options inputs hold no region sales bases of their own: their
 * getters read DetailInputs and their setters drop any assigned value. The Options inputs also
 * keep a set of option codes, parsed from a comma-separated string, that HasOption checks against.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;
using Posh.Core;

namespace Posh.FastTurns
{
    public class FastTurnInputs_Detail : FastTurnInputs
    {
        public override int DemandScoreQtyBasis { get; set; } = 50;
        public override int SupplyRegionSalesQtyBasis { get; set; } = 100;
        public override int TurnRateRegionSalesQtyBasis { get; set; } = 100;
    }

    public class FastTurnInputs_Paint : FastTurnInputs
    {
        public override int DemandScoreQtyBasis { get; set; } = 50;
        public override int SupplyRegionSalesQtyBasis
        {
            // Always reads the detail value, so changing it there changes the paint basis too.
            get => DetailInputs.SupplyRegionSalesQtyBasis;
            // Left empty so that an assignment, such as from a settings loader, cannot make this
            // value drift away from the detail value.
            set { }
        }
        public override int TurnRateRegionSalesQtyBasis
        {
            get => DetailInputs.TurnRateRegionSalesQtyBasis;
            set { }
        }
    }

    public class FastTurnInputs_Summary : FastTurnInputs
    {
        /// <summary>
        /// Evaluated on each read, so it follows the currently active dealer vehicle rather than
        /// the one present at construction.
        /// </summary>
        public override bool IgnoreRegionNumbers => AppSettings.State.ActiveDealerVehicle.DivisionCode == "L";
        public override int DemandScoreQtyBasis { get; set; } = 100;
        public override int SupplyRegionSalesQtyBasis { get; set; } = 100;
        public override int TurnRateRegionSalesQtyBasis { get; set; } = 100;
    }

    public class FastTurnInputs_Options : FastTurnInputs
    {
        public override int DemandScoreQtyBasis { get; set; } = 50;
        public override int SupplyRegionSalesQtyBasis
        {
            get => DetailInputs.SupplyRegionSalesQtyBasis;
            set { }
        }
        public override int TurnRateRegionSalesQtyBasis
        {
            get => DetailInputs.TurnRateRegionSalesQtyBasis;
            set { }
        }

        /// <summary>
        /// Starts empty so a null or empty code list leaves HasOption returning false for every
        /// code.
        /// </summary>
        private readonly HashSet<string> _optionCodes = new();
        
        public FastTurnInputs_Options(string priorityOptionCodes)
        {
            // Split keeps whitespace and collapses duplicates: "A, B,A" gives {"A", " B"}, so
            // HasOption("B") is false.
            if (!string.IsNullOrEmpty(priorityOptionCodes))
                _optionCodes = priorityOptionCodes.Split(',').ToHashSet()!;
        }

        /// <summary>
        /// A null code becomes an empty string, which matches only when the list had an empty
        /// entry, as in "A,,B".
        /// </summary>
        public virtual bool HasOption(string optionCode) => _optionCodes.Contains(optionCode ?? string.Empty);
    }

    /// <summary>
    /// Overrides the turn-rate and overstock factors of the base and passes its code list on, so
    /// HasOption tests membership in this group.
    /// </summary>
    public class FastTurnInputs_OptionMedium : FastTurnInputs_Options
    {
        public override decimal TurnRateQuantityBasis { get; set; } = 20;
        public override decimal PcntAvgTurnRateMaxDealerFactor { get; set; } = 0.7M;
        public override decimal PcntAvgTurnRateMinRegionFactor { get; set; } = 0.1M;
        public override decimal TurnRateAdjustmentScalingFactor { get; set; } = 0.75M;
        public override decimal OverstockMaxMarketFactor { get; set; } = 0.9M;
        public override decimal OverstockSupplyAdjustment { get; set; } = 10;
        public override decimal SupplyAdjustmentScalingFactor { get; set; } = 0.33M;

        public FastTurnInputs_OptionMedium(string mediumPriorityOptionCodes)
            : base(mediumPriorityOptionCodes)
        {
        }
    }

    /// <summary>
    /// Same structure as the medium group, with its own code list.
    /// </summary>
    public class FastTurnInputs_OptionHigh : FastTurnInputs_Options
    {
        public override decimal TurnRateQuantityBasis { get; set; } = 20;
        public override decimal PcntAvgTurnRateMaxDealerFactor { get; set; } = 0.7M;
        public override decimal PcntAvgTurnRateMinRegionFactor { get; set; } = 0.1M;
        public override decimal TurnRateAdjustmentScalingFactor { get; set; } = 0.75M;
        public override decimal OverstockMaxMarketFactor { get; set; } = 0.9M;
        public override decimal OverstockSupplyAdjustment { get; set; } = 10;
        public override decimal SupplyAdjustmentScalingFactor { get; set; } = 0.33M;

        public FastTurnInputs_OptionHigh(string highPriorityOptionCodes)
            : base(highPriorityOptionCodes)
        {
        }
    }
}
