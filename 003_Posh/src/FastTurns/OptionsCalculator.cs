using System;
using System.ComponentModel;
using Posh.FastTurns;
using Posh.Data;


namespace Posh.FastTurns
{
    /// <summary>
    /// Calculates options under one summary entry, taking its totals from that parent instead of
    /// summing the child rows.
    /// </summary>
    class OptionsCalculator : FastTurnCalculator, IFastTurnCalculation
    {
        readonly Data.IFastTurn ftParent;

        public OptionsCalculator(Data.IFastTurn[] fastTurns,  Data.IFastTurn ftSummaryEntry, FastTurnInputs optionInputs)
        {
            // Initalize has to run before UpdateTotalsAndCalculate, which is called at the end of
            // this constructor.
            Initalize(fastTurns);

            Inputs = optionInputs;

            ftParent = ftSummaryEntry;

            // The calculator subscribes to the parent here and never unsubscribes, so the parent
            // keeps it alive.
            ftParent.PropertyChanged += ftParent_PropertyChanged;

            UpdateTotalsAndCalculate();
        }

        #region Events

        void ftParent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // NOTE := Overridden calculator does not use all of the totals values for a calculation,
            // so just limit the method to act on the properties of the summary entry that are totals.
            if (!(e.PropertyName?.EndsWith("Total") ?? false))
                return;

            UpdateTotalsAndCalculate();
        }

        #endregion


        #region Property overrides

        public override void UpdateTotalsAndCalculate()
        {
            // Make calculate the sum total of the summary category, this can also be a checkpoint to do validate the
            // calculation with the previous version number value during testing.
            SumOfDealerSalesTotal = ftParent.DealerSalesTotal;
            SumOfDealerInventoryTotal = ftParent.DealerInventoryTotal;
            SumOfDealerInventorySock = ftParent.DealerInventoryVolume;
            SumOfProposed = ftParent.Proposed;

            SumOfMarketSalesTotal = ftParent.MarketAreaSalesTotal;
            SumOfMarketInventoryTotal = ftParent.MarketAreaInventoryTotal;
            
            SumOfRegionSalesTotal = ftParent.RegionSalesTotal;
            SumOfRegionInventoryTotal = ftParent.RegionInventoryTotal;


            PerformCalculations();
        }

       public override decimal CalculatePercentAvgTurnRate( Data.IFastTurn ft, global::FastTurns.Shared.WeightedAverages wAvg )
        {
            // Turn rate is measured against the parent's own average days on lot. The weighted
            // averages passed in are ignored.
            var wAvgParent = new global::FastTurns.Shared.WeightedAverages
            {
                DealerSalesDOL = ftParent.DealerSalesAvgDOL,
                MarketSalesDOL = ftParent.MarketAreaSalesAvgDOL,
                RegionSalesDOL = ftParent.RegionSalesAvgDOL
            };

            return base.CalculatePercentAvgTurnRate(ft, wAvgParent);
        }//CalculatePercentAvgTurnRate

        /// <summary>
        /// Empty override: the option target mixes are left as calculated, without normalisation.
        /// </summary>
        public override void NormalizeTargetMixes()
        {

         
        }//NormalizeTargetMixes

        #endregion

    }
}
