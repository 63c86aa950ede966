/*
 * Holds the tunable numbers that the fast-turn calculators read, and picks which set a given
 * fast-turn row gets. Option rows are ranked by their SubCategoryCode against two static code sets
 * filled by SetOptionInputs, and each gets the high, medium or low OptionSettings bundle. Every
 * other row is built from the per-level and per-category properties of the shared static Values
 * instance. RestoreInputs replaces Values with a JSON copy of a caller's settings. The code sets
 * and Values are static, so one change affects every later call of GetCalculatorInputs, and
 * SetOptionInputs has to run first or every option falls to low priority.
 */
using FastTurns.Shared;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Posh.FastTurns.Legacy
{
    public class FastTurnInputSettings
    {
        // NOTE: this field and other static collections were created to
        // not have to continually retrieve them from the database just before each calculation.
        public static HashSet<string> HighPriorityOptionCodes { get; set; } = new HashSet<string>();

        /// <summary>
        /// Checked before HighPriorityOptionCodes, so it wins for a code listed in both sets.
        /// </summary>
        public static HashSet<string> MediumPriorityOptionCodes { get; set; } = new HashSet<string>();


        /// <summary>
        /// Bundle for high-priority option codes; next to the medium bundle it halves
        /// DemandScore_QuantityBasis (50 against 100) and doubles both scaling factors (supply 0.4
        /// against 0.20, turn rate 0.60 against 0.40), with the remaining values equal.
        /// </summary>
        public OptionSettings HighPriorityOptions { get; set; } = new OptionSettings
        {
            DemandScore_QuantityBasis = 50,
            DemandScore_DealerSalesMaxContribution = 0.6m,
            DemandScore_MarketSalesMaxContributionToMSAlternative = 0.9m,
            DemandScore_StockUnitFactor = 0.8m,
            SupplyAdjustment_QuantityBasis = 50,
            SupplyAdjustment_MaxMarketFactorForOverstockPercent = 0.9m,
            SupplyAdjustment_ScalingFactor = 0.4m,
            SupplyAdjustment_RegionSalesQuantityBasis = 100,
            TurnRateAdjustment_TurnRateQuantityBasis = 35,
            TurnRateAdjustment_MaxDealerFactor = 0.7m,
            TurnRateAdjustment_MinRegionFactor = 0.1m,
            TurnRateAdjustment_ScalingFactor = 0.60m,
            TurnRateAdjustment_RegionSalesQuantityBasis = 100,
        };


        /// <summary>
        /// Bundle for codes in MediumPriorityOptionCodes; it differs from the low bundle only in
        /// its two scaling factors, 0.20 and 0.40 against 0 and 0.
        /// </summary>
        public OptionSettings MediumPriorityOptions { get; set; } = new OptionSettings
        {
            DemandScore_QuantityBasis = 100,
            DemandScore_DealerSalesMaxContribution = 0.6m,
            DemandScore_MarketSalesMaxContributionToMSAlternative = 0.9m,
            DemandScore_StockUnitFactor = 0.8m,
            SupplyAdjustment_QuantityBasis = 50,
            SupplyAdjustment_MaxMarketFactorForOverstockPercent = 0.9m,
            SupplyAdjustment_ScalingFactor = 0.20m,
            SupplyAdjustment_RegionSalesQuantityBasis = 100,
            TurnRateAdjustment_TurnRateQuantityBasis = 35,
            TurnRateAdjustment_MaxDealerFactor = 0.7m,
            TurnRateAdjustment_MinRegionFactor = 0.1m,
            TurnRateAdjustment_ScalingFactor = 0.40m,
            TurnRateAdjustment_RegionSalesQuantityBasis = 100,
        };

        /// <summary>
        /// Fallback bundle for every option row whose code is in neither set; both of its scaling
        /// factors are zero.
        /// </summary>
        public OptionSettings LowPriorityOptions { get; set; } = new OptionSettings
        {
            DemandScore_QuantityBasis = 100,
            DemandScore_DealerSalesMaxContribution = 0.6m,
            DemandScore_MarketSalesMaxContributionToMSAlternative = 0.9m,
            DemandScore_StockUnitFactor = 0.8m,
            SupplyAdjustment_QuantityBasis = 50,
            SupplyAdjustment_MaxMarketFactorForOverstockPercent = 0.9m,
            SupplyAdjustment_ScalingFactor = 0.0m,
            SupplyAdjustment_RegionSalesQuantityBasis = 100,
            TurnRateAdjustment_TurnRateQuantityBasis = 35,
            TurnRateAdjustment_MaxDealerFactor = 0.7m,
            TurnRateAdjustment_MinRegionFactor = 0.1m,
            TurnRateAdjustment_ScalingFactor = 0.0m,
            TurnRateAdjustment_RegionSalesQuantityBasis = 100,
        };


        /// <summary>
        /// The properties from here down feed the FastTurnInputs constructor for non-option rows:
        /// _Summary names apply at Summary level, _Detail names at Totals and Detail, _Paint to a
        /// Paint subcategory outside Summary, and the _Body to _Trim factors are picked by the
        /// category that FastTurnInputs.ix returns.
        /// </summary>
        public int DemandScore_QuantityBasis_Summary { get; set; } = 100;
        public int DemandScore_QuantityBasis_Paint { get; set; } = 100;
        public int DemandScore_QuantityBasis_Detail { get; set; } = 100;
        public decimal DemandScore_DealerSalesMaxContribution { get; set; } = 0.6m;
        public decimal DemandScore_MarketSalesMaxContributionToMSAlternative { get; set; } = 0.9m;
        public decimal DemandScore_StockUnitFactor { get; set; } = 100m;

        public int SupplyAdjustment_QuantityBasis { get; set; } = 10;
        public decimal SupplyAdjustment_MaxMarketFactorForOverstockPercent { get; set; } = 0.9m;
        public int SupplyAdjustment_RegionSalesQuantityBasis_Summary { get; set; } = 100;
        public int SupplyAdjustment_RegionSalesQuantityBasis_Detail { get; set; } = 100;
        public decimal SupplyAdjustment_ScalingFactor_Body { get; set; } = 0.5m;
        public decimal SupplyAdjustment_ScalingFactor_Pep { get; set; } = 0.5m;
        public decimal SupplyAdjustment_ScalingFactor_Powertrain { get; set; } = 0.5m;
        public decimal SupplyAdjustment_ScalingFactor_Paint { get; set; } = 0.35m;
        public decimal SupplyAdjustment_ScalingFactor_Trim { get; set; } = 0.20m;

        public int TurnRateAdjustment_QuantityBasisTurnRate { get; set; } = 35;
        public decimal TurnRateAdjustment_MaxDealerFactor { get; set; } = 0.7m;
        public decimal TurnRateAdjustment_MinRegionFactor { get; set; } = 0.1m;
        public int TurnRateAdjustment_RegionSalesQuantityBasis_Summary { get; set; } = 100;
        public int TurnRateAdjustment_RegionSalesQuantityBasis_Detail { get; set; } = 100;
        public decimal TurnRateAdjustment_ScalingFactor_Body { get; set; } = 0.75m;
        public decimal TurnRateAdjustment_ScalingFactor_Pep { get; set; } = 0.75m;
        public decimal TurnRateAdjustment_ScalingFactor_Powertrain { get; set; } = 0.75m;
        public decimal TurnRateAdjustment_ScalingFactor_Paint { get; set; } = 0.50m;
        public decimal TurnRateAdjustment_ScalingFactor_Trim { get; set; } = 0.35m;

        #region  Options related methods

        /// <summary>
        /// Returns the input set for one row; for an Options subcategory only the row's code is
        /// consulted, not its level or category.
        /// </summary>
        public static FastTurnInputs GetCalculatorInputs(Posh.Data.IFastTurn fastTurn)
        {
            if ( fastTurn.SubCategory == FastTurnCategories.Options )
            {

                // A null code is looked up as an empty string rather than passed to Contains.
                if (MediumPriorityOptionCodes.Contains(fastTurn.SubCategoryCode ?? String.Empty))
                {
                    return new FastTurnInputs(FastTurnInputSettings.Values.MediumPriorityOptions);
                }
                else if (HighPriorityOptionCodes.Contains(fastTurn.SubCategoryCode ?? String.Empty))
                {
                    return new FastTurnInputs(FastTurnInputSettings.Values.HighPriorityOptions);
                }

                return new FastTurnInputs(FastTurnInputSettings.Values.LowPriorityOptions);
            }

            // Every non-option row goes through the constructor that reads Values by planning
            // level and category, which throws PoshException for a category it has no factors for.
            return new FastTurnInputs(fastTurn);
        }//GetCalculatorInputs

        /// <summary>
        /// Replaces the priority code sets from comma-separated strings; call it before
        /// GetCalculatorInputs, since both sets start empty.
        /// </summary>
        public static void SetOptionInputs(Data.FastTurnCalculatorOptionPriority optionPriorities)
        {
            // A null or empty string leaves the current set in place, so this method can replace a
            // list but never empty it.
            if (!String.IsNullOrEmpty(optionPriorities.MediumPriorityOptions))
            {
                // Pieces are kept exactly as split, with no trimming, so "A, B" yields the code "
                // B"; repeated codes collapse to one entry, and a new set is assigned rather than
                // the old one being changed.
                MediumPriorityOptionCodes = optionPriorities.MediumPriorityOptions
                    .Split(',')
                    .ToHashSet();
            }

            if (!String.IsNullOrEmpty(optionPriorities.HighPriorityOptions))
            {
                HighPriorityOptionCodes = optionPriorities.HighPriorityOptions
                    .Split(',')
                    .ToHashSet();
            }

        }//SetOptionInputs

        #endregion

        /// <summary>
        /// Shared settings read by GetCalculatorInputs and the FastTurnInputs row constructor;
        /// RestoreInputs swaps in a copy, whereas assigning directly would make Values and the
        /// caller's object the same instance.
        /// </summary>
        public static FastTurnInputSettings Values { get; set; } = new FastTurnInputSettings();



        public static void RestoreInputs(FastTurnInputSettings inputs)
        {
            // Do DeepCopy of the static Values, so the referenced instance's members are not modified
            // with the instance property members.
            var json = JsonConvert.SerializeObject(inputs);
            // The serialize-then-deserialize round trip also builds new nested OptionSettings
            // objects, so neither the top-level settings nor the priority bundles stay shared with
            // the argument.
            Values = JsonConvert.DeserializeObject<FastTurnInputSettings>(json);
        }

        /// <summary>
        /// Per-priority parameter bundle copied one to one by FastTurnInputs, where
        /// SupplyAdjustment_* lands in OverstockSupplyAdjustment_* and
        /// TurnRateAdjustment_TurnRateQuantityBasis in TurnRateAdjustment_QuantityBasisTurnRate.
        /// </summary>
        public class OptionSettings
        {
            public int DemandScore_QuantityBasis
            { get; set; }

            public decimal DemandScore_DealerSalesMaxContribution
            {
                get;
                set;
            }

            public decimal DemandScore_MarketSalesMaxContributionToMSAlternative
            {
                get;
                set;
            }

            public decimal DemandScore_StockUnitFactor
            {
                get;
                set;
            }


            public int SupplyAdjustment_QuantityBasis
            {
                get;
                set;
            }

            public decimal SupplyAdjustment_MaxMarketFactorForOverstockPercent
            { get;
                set;
            }

            public int SupplyAdjustment_RegionSalesQuantityBasis
            {
                get;
                set;
            }


            public decimal SupplyAdjustment_ScalingFactor
            {
                get;
                set;
            }




            public int TurnRateAdjustment_TurnRateQuantityBasis
            {
                get;
                set;
            }

            public decimal TurnRateAdjustment_MaxDealerFactor
            { get;
                set;
            }

            public decimal TurnRateAdjustment_MinRegionFactor
            { get;
                set;
            }

            public int TurnRateAdjustment_RegionSalesQuantityBasis
            {
                get;
                set;
            }

            public decimal TurnRateAdjustment_ScalingFactor
            {
                get;
                set;
            }


        }

    }
}
