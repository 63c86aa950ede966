/*
 * Carries the numbers one fast-turn calculation runs with, as a value type filled once by one of
 * three constructors. The parameterless one zeroes everything. The one taking a row reads the
 * static FastTurnInputSettings.Values, choosing quantity bases by planning level and scaling
 * factors by the category that ix derives. The one taking OptionSettings copies a priority bundle
 * without looking at level or category. FastTurnInputSettings.GetCalculatorInputs decides which of
 * the last two a row gets.
 */
using FastTurns.Shared;
using System;

namespace Posh.FastTurns.Legacy
{
    /// <summary>
    /// Being a struct, every assignment copies all the values, so changing one holder's copy leaves
    /// the others untouched.
    /// </summary>
    public struct FastTurnInputs
    {
        /// <summary>
        /// Every constructor here sets it to false, so a caller wanting true must assign it after
        /// construction.
        /// </summary>
        public bool IgnoreRegionNumbers;


        public int DemandScore_QuantityBasis
        { get; set; }

        public decimal DemandScore_DealerSalesMaxContribution
        { get; set; }

        public decimal DemandScore_MarketSalesMaxContributionToMSAlternative
        { get; set; }

        public decimal DemandScore_StockUnitFactor
        { get; set; }

        // no default values



        // SupplyAdjustment
        public int OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis
        { get; set; }

        public decimal OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent
        { get; set; }

        public decimal OverstockSupplyAdjustment_ScalingFactor
        { get; set; }

        public int OverstockSupplyAdjustment_RegionSalesQuantityBasis
        { get; set; }

        // TurnRateAdjustment
        public int TurnRateAdjustment_QuantityBasisTurnRate
        { get; set; }

        public decimal TurnRateAdjustment_MaxDealerFactor
        { get; set; }

        public decimal TurnRateAdjustment_MinRegionFactor
        { get; set; }

        public decimal TurnRateAdjustment_ScalingFactor
        { get; set; }

        public int TurnRateAdjustment_RegionSalesQuantityBasis
        { get; set; }


        /// <summary>
        /// Zeroes every value explicitly; default(FastTurnInputs) yields the same zeros without
        /// running this constructor.
        /// </summary>
        public FastTurnInputs()
        {
            IgnoreRegionNumbers = false;

            DemandScore_DealerSalesMaxContribution = 0m;
            DemandScore_MarketSalesMaxContributionToMSAlternative = 0m;
            DemandScore_StockUnitFactor = 0m;

            DemandScore_QuantityBasis = 0;

            OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = 0;

            OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = 0m;

            OverstockSupplyAdjustment_ScalingFactor = 0m;

            OverstockSupplyAdjustment_RegionSalesQuantityBasis = 0;

            TurnRateAdjustment_QuantityBasisTurnRate = 0;

            TurnRateAdjustment_MaxDealerFactor = 0m;

            TurnRateAdjustment_MinRegionFactor = 0m;

            TurnRateAdjustment_ScalingFactor = 0m;

            TurnRateAdjustment_RegionSalesQuantityBasis = 0;
        }

        /// <summary>
        /// Values is read once into a local, so every field of this instance comes from the same
        /// settings object even if RestoreInputs replaces Values meanwhile.
        /// </summary>
        public FastTurnInputs(Posh.Data.IFastTurn fastTurn)
        {
            IgnoreRegionNumbers = false;

            // Each of these input values are static across each of planning levels:
            // Totals | Summary | Detail ; and subcalculations: 
            // Body, Powertrain, Paint, ( Pep, BodyPep ), Trim
            var is_ = FastTurnInputSettings.Values;
            {
                DemandScore_DealerSalesMaxContribution = is_.DemandScore_DealerSalesMaxContribution;
                DemandScore_MarketSalesMaxContributionToMSAlternative = is_.DemandScore_MarketSalesMaxContributionToMSAlternative;
                DemandScore_StockUnitFactor = is_.DemandScore_StockUnitFactor;

                OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = is_.SupplyAdjustment_QuantityBasis;

                OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = is_.SupplyAdjustment_MaxMarketFactorForOverstockPercent;

                TurnRateAdjustment_QuantityBasisTurnRate = is_.TurnRateAdjustment_QuantityBasisTurnRate;

                TurnRateAdjustment_MaxDealerFactor = is_.TurnRateAdjustment_MaxDealerFactor;

                TurnRateAdjustment_MinRegionFactor = is_.TurnRateAdjustment_MinRegionFactor;
            }

            // Each of these input values are changed across these planning levels: (Totals | Summary | Detail )
            if (fastTurn.DataFormatLevel == FastTurnFormats.Summary)
            {
                // With the defaults a Summary row gets 100 for the demand quantity basis and for
                // both region-sales bases.
                DemandScore_QuantityBasis = is_.DemandScore_QuantityBasis_Summary;

                OverstockSupplyAdjustment_RegionSalesQuantityBasis = is_.SupplyAdjustment_RegionSalesQuantityBasis_Summary;

                TurnRateAdjustment_RegionSalesQuantityBasis = is_.TurnRateAdjustment_RegionSalesQuantityBasis_Summary;
            }
            else // Totals | Detail
            {
                // Totals and Detail rows share the _Detail values.
                DemandScore_QuantityBasis = is_.DemandScore_QuantityBasis_Detail;

                OverstockSupplyAdjustment_RegionSalesQuantityBasis = is_.SupplyAdjustment_RegionSalesQuantityBasis_Detail;

                TurnRateAdjustment_RegionSalesQuantityBasis = is_.TurnRateAdjustment_RegionSalesQuantityBasis_Detail;

                // This is a special sub-calculation where initial quantity basis is different for this calculation.
                if (fastTurn.SubCategory == FastTurnCategories.Paint)
                {
                    // Paint is tested on SubCategory, not through ix, so a Totals row whose
                    // SubCategory is Paint gets the Paint quantity basis while its scaling factors
                    // still come from Body; at Summary level the Paint basis is never used.
                    DemandScore_QuantityBasis = is_.DemandScore_QuantityBasis_Paint;
                }

            }


            // Each of these input values also match planning levels but are adjusted to match the sub-calculation categories:
            // Body, Powertrain, Paint, ( Pep, BodyPep ), Trim
            var category = ix(fastTurn);
            // With the defaults a Detail row in Trim gets supply 0.20 and turn rate 0.35, while a
            // Totals row always lands on Body with 0.5 and 0.75.
            switch (category)
            {
                case FastTurnCategories.Body:
                    OverstockSupplyAdjustment_ScalingFactor = is_.SupplyAdjustment_ScalingFactor_Body;
                    TurnRateAdjustment_ScalingFactor = is_.TurnRateAdjustment_ScalingFactor_Body;
                    break;

                case FastTurnCategories.Powertrain:
                // Summary rows whose Category is Entity share the Powertrain factors.
                case FastTurnCategories.Entity: // Totals | Summary => category:=SubCategory.Entity
                    OverstockSupplyAdjustment_ScalingFactor = is_.SupplyAdjustment_ScalingFactor_Powertrain;
                    TurnRateAdjustment_ScalingFactor = is_.TurnRateAdjustment_ScalingFactor_Powertrain;
                    break;

                case FastTurnCategories.Paint:
                    OverstockSupplyAdjustment_ScalingFactor = is_.SupplyAdjustment_ScalingFactor_Paint;
                    TurnRateAdjustment_ScalingFactor = is_.TurnRateAdjustment_ScalingFactor_Paint;
                    break;


                case FastTurnCategories.Pep:
                // Pep and BodyPep share one pair of factors.
                case FastTurnCategories.BodyPep:
                    OverstockSupplyAdjustment_ScalingFactor = is_.SupplyAdjustment_ScalingFactor_Pep;
                    TurnRateAdjustment_ScalingFactor = is_.TurnRateAdjustment_ScalingFactor_Pep;
                    break;

                case FastTurnCategories.Trim:
                    OverstockSupplyAdjustment_ScalingFactor = is_.SupplyAdjustment_ScalingFactor_Trim;
                    TurnRateAdjustment_ScalingFactor = is_.TurnRateAdjustment_ScalingFactor_Trim;
                    break;

                default:
                    // A category with no case, a null Summary Category included, ends construction
                    // with PoshException; option rows avoid this because GetCalculatorInputs sends
                    // them to the OptionSettings constructor.
                    throw new Data.PoshException($"Silly Developer! No inputs are defined for this category: {category}");
            }

        }


        /// <summary>
        /// Copies one priority bundle field by field; the level, category and Paint rules of the
        /// row constructor do not apply here.
        /// </summary>
        public FastTurnInputs(FastTurnInputSettings.OptionSettings optionSettings)
        {
        
            IgnoreRegionNumbers = false;


                DemandScore_DealerSalesMaxContribution = optionSettings.DemandScore_DealerSalesMaxContribution;
                DemandScore_MarketSalesMaxContributionToMSAlternative = optionSettings.DemandScore_MarketSalesMaxContributionToMSAlternative;
                DemandScore_StockUnitFactor = optionSettings.DemandScore_StockUnitFactor;

            DemandScore_QuantityBasis = optionSettings.DemandScore_QuantityBasis;


                OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = optionSettings.SupplyAdjustment_QuantityBasis;

                OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = optionSettings.SupplyAdjustment_MaxMarketFactorForOverstockPercent;

                TurnRateAdjustment_QuantityBasisTurnRate = optionSettings.TurnRateAdjustment_TurnRateQuantityBasis;

                TurnRateAdjustment_MaxDealerFactor = optionSettings.TurnRateAdjustment_MaxDealerFactor;

                TurnRateAdjustment_MinRegionFactor = optionSettings.TurnRateAdjustment_MinRegionFactor;



            // The scaling factors come straight from the bundle, so the low-priority bundle yields
            // zero for both.
            OverstockSupplyAdjustment_ScalingFactor = optionSettings.SupplyAdjustment_ScalingFactor;

            OverstockSupplyAdjustment_RegionSalesQuantityBasis = optionSettings.SupplyAdjustment_RegionSalesQuantityBasis;



            TurnRateAdjustment_ScalingFactor = optionSettings.TurnRateAdjustment_ScalingFactor;

                TurnRateAdjustment_RegionSalesQuantityBasis = optionSettings.TurnRateAdjustment_RegionSalesQuantityBasis;


        }


        /// <summary>
        /// Gives the key for the scaling-factor switch: Summary rows use Category, Totals rows
        /// always use Body whatever their other fields hold, and any other level uses SubCategory
        /// with null turned into an empty string.
        /// </summary>
        internal static string ix(Posh.Data.IFastTurn fastTurn)
        {
            if (fastTurn.DataFormatLevel == FastTurnFormats.Summary)
                return fastTurn.Category;

            if (fastTurn.DataFormatLevel == FastTurnFormats.Totals)
                return FastTurnCategories.Body;

            return fastTurn.SubCategory ?? String.Empty;
        }

    }


}
