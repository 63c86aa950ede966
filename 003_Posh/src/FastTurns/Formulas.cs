using FastTurns.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using Posh.Data;
using Data = Posh.Data;

namespace Posh.FastTurns
{
    public static class Formulas
    {
        public const string Fx_1_DS = "Fx_1_DS";
        public const string Fx_2_MS = "Fx_2_MS";
        public const string Fx_3_RS = "Fx_3_RS";
        public const string Fx_4_MI = "Fx_4_MI";

        #region Calculated ( Without an F(x) Variable )

        // Dealer Inventory Mix 
        public static decimal CalculateDealerInventoryMix(int? calcDealerInventoryTotal, int ftdealerInventoryTotal)
        {
            // When no calculated total is supplied, the row's own total is the divisor, so the mix
            // comes out as 1 unless that total is zero.
            var divisor = calcDealerInventoryTotal.GetValueOrDefault(ftdealerInventoryTotal);

            // A zero divisor returns a mix of 0 instead of throwing DivideByZeroException.
            if (divisor == 0)
                return 0m;
            return (decimal)ftdealerInventoryTotal / divisor;
        }


        // Inventory Mix Variance to Target Mix
        public static decimal CalculateVarToTarget(decimal dealerInventoryMix, decimal targetMix) =>
            dealerInventoryMix - targetMix;


        // Dealer Heat ( Sells More than ... )
        public static decimal CalculateDealerHeat(decimal dealerSalesMix, decimal dealerInventoryMix) =>
            dealerSalesMix - dealerInventoryMix;


        // Inventory Mix Variance to Stock
        public static decimal CalculateMarketInventoryVarToStock(decimal dealerInventoryMix, decimal marketAreaInventoryMix) =>
            dealerInventoryMix - marketAreaInventoryMix;


       [Obsolete("No longer used")]
        // Target Mix
        public static decimal CalculateTargetMix(Data.IFastTurn ft, string trgMixFormula, decimal SumOfDealerSalesTotal, decimal SumOfMarketSalesTotal)
        {
            decimal result = 0m;
            // Example for Fx_1_DS: a dealer mix of 0.20 and a market mix of 0.10 give 0.6*20 +
            // 0.4*10 = 16, which is returned as 0.16.
            int quantityBasisQty = ft.DataFormatLevel == FastTurnFormats.Summary ? 100 : 40;   // summary : detail or subcalc.
            decimal marketAreaSalesMix = (ft.MarketAreaSalesMix * 100m);
            decimal regionSalesMix = (ft.RegionSalesMix * 100m);
            decimal dealerSalesMix = (ft.DealerSalesMix * 100m);
            decimal marketInventoryMix = (ft.MarketAreaInventoryMix * 100m);


            if (trgMixFormula == Fx_1_DS)
            {
                result = (0.6m) * dealerSalesMix + (0.4m) * marketAreaSalesMix;
            }
            else
            {
                decimal secondRefCalc;
                if (trgMixFormula == Fx_2_MS)
                    secondRefCalc = (0.9m) * marketAreaSalesMix + (0.1m) * regionSalesMix;

                else if (trgMixFormula == Fx_3_RS)
                    secondRefCalc = (0.9m) * SumOfMarketSalesTotal / quantityBasisQty * marketAreaSalesMix + (1 - (0.9m) * SumOfMarketSalesTotal / quantityBasisQty) * regionSalesMix;

                else // Without any return of F(x) variable, will flow to here
                    secondRefCalc = (0.9m) * SumOfMarketSalesTotal / quantityBasisQty * marketAreaSalesMix + (1 - (0.9m) * SumOfMarketSalesTotal / quantityBasisQty) * marketInventoryMix;


                result = (0.6m) * SumOfDealerSalesTotal / quantityBasisQty * dealerSalesMix
                    + (1 - (0.6m) * SumOfDealerSalesTotal / quantityBasisQty) * secondRefCalc;

            }//[1]


            // Return the result, but fully rounded, 
            return Math.Round(result, 3) / 100m;

        }//CalculateTargetMix
        #endregion


        // WeightedAverage<T> - T is a generic Type, where 'this' -> the input param [records] is an
        // enumerable List of the specified object. The function takes to delegates functions as input to
        // use as a selector functions against charted values -> being the denominator and average.
        // NOTE: the return value is nullable, so to resulting type calling the function, the method needs 
        // handle the object null value returend or do a GetValueOrDefault() extension method.
        public static decimal? WeightedAverage<T>(this IEnumerable<T> records,
            Func<T, int?> fnDenominator, Func<T, int?> avg)
        {
            // A null weight or value counts as zero, so that record adds nothing to the sum of
            // weights.
            var values = records.Select(x => new { denominator = fnDenominator(x).GetValueOrDefault(), avg = (decimal)avg(x).GetValueOrDefault() }).ToArray();
            // Returns null both for an empty input and when all the weights add up to zero.
            if (values.Length == 0)
                return null;
            int weightedQty = values.Sum(x => x.denominator);
            var wedCapacity = values.Sum(x => (decimal)x.denominator * x.avg);
            if (weightedQty == 0)
                return null;

            // Example: weights 2 and 3 with values 10 and 20 give (20 + 60) / 5 = 16.
            return wedCapacity / weightedQty;
        }
    }

    public struct WeightedAverages
    {
        /// <summary>
        /// A set with no sales leaves each average at 0, because GetValueOrDefault turns the null
        /// result into 0.
        /// </summary>
        public WeightedAverages(Data.IFastTurn[] activeFastTurns)
        {
            RegionSalesDOL = activeFastTurns.WeightedAverage(x => x.RegionSalesTotal, x => x.RegionSalesAvgDOL).GetValueOrDefault();

            MarketSalesDOL = activeFastTurns.WeightedAverage(x => x.MarketAreaSalesTotal, x => x.MarketAreaSalesAvgDOL).GetValueOrDefault();

            DealerSalesDOL = activeFastTurns.WeightedAverage(x => x.DealerSalesTotal, x => x.DealerSalesAvgDOL).GetValueOrDefault();
        }

        public decimal DealerSalesDOL { get; set; }
        public decimal MarketSalesDOL { get; set; }
        public decimal RegionSalesDOL { get; set; }

    }
}
