/*
 * Spreads a given number of extra units over fast-turn rows one at a time, always giving the next
 * unit to the row with the lowest variance. The constructor works on a JSON deep copy of the rows,
 * so the caller's rows keep their values. Each pass recalculates totals and variances before the
 * next row is picked. The rows that received units are then returned as Suggestion records giving
 * a category or subcategory and a count.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Posh.Data;
using Precision.Common;

namespace Posh.FastTurns
{
    public class SuggestionCalculator : PoshFastTurnCalculator
    {
        /// <summary>
        /// Units still to hand out; it is added into the dealer inventory total and proposed sums,
        /// so the totals count every requested unit from the start.
        /// </summary>
        private int currentSuggestionCount;

        private readonly List<Suggestion> _suggestions;

        public static Suggestion[] CreateSuggestions(int suggestionCount, IFastTurn[] fastTurns)
        {
            var calc = new SuggestionCalculator(suggestionCount, fastTurns);
            var suggestions = calc.CreateSuggestions();
            return suggestions;
        }         

        public SuggestionCalculator(int suggestionCount, IFastTurn[] fastTurns)
        {
            _suggestions = new List<Suggestion>();
            currentSuggestionCount = suggestionCount;
            // Round-tripping through JSON produces new FastTurnWithSuggestion rows instead of
            // references to the caller's objects.
            var swizzled = CloneFastTurns(fastTurns);
            Initalize(swizzled);
            UpdateTotalsAndCalculate();
        }

        FastTurn[] CloneFastTurns(IFastTurn[] fastTurns)
        {
            //This will create a deep clone full of FastTurnWithSuggestions ready to use.
            var cloned = JsonConvert.SerializeObject(fastTurns);
            var deserialized = JsonConvert.DeserializeObject<FastTurnWithSuggestion[]>(cloned);
            return deserialized;
        }

        public override void UpdateTotalsAndCalculate()
        {
            SumOfDealerInventorySock = ActiveFastTurns.Sum(x => x.DealerInventoryVolume);
            // With 5 units left and a proposed sum of 40 across the active rows, SumOfProposed
            // comes out as 45.
            SumOfDealerInventoryTotal = ActiveFastTurns.Sum(x => x.DealerInventoryTotal) + currentSuggestionCount;

            SumOfProposed = ActiveFastTurns.Sum(x => x.Proposed) + currentSuggestionCount;

            SumOfMarketInventoryTotal = ActiveFastTurns.Sum(x => x.MarketAreaInventoryTotal);
            SumOfRegionInventoryTotal = ActiveFastTurns.Sum(x => x.RegionInventoryTotal);
            SumOfDealerSalesTotal = ActiveFastTurns.Sum(x => x.DealerSalesTotal + x.DealerSalesAdjustment);
            SumOfVinDealerSalesTotal = ActiveFastTurns.Sum(x => x.VinDealerSalesTotal);
            SumOfMarketSalesTotal = ActiveFastTurns.Sum(x => x.MarketAreaSalesTotal + x.MarketAreaSalesAdjustment);
            SumOfRegionSalesTotal = ActiveFastTurns.Sum(x => x.RegionSalesTotal + x.RegionSalesAdjustment);

            PerformCalculations();
        }

        public Suggestion[] CreateSuggestions()
        {
            Suggestion[] suggestions;
            // One unit is placed per pass; with a count of zero or less the loop never runs. Among
            // rows with equal variance, OrderBy keeps list order, so the earlier row wins.
            while (currentSuggestionCount > 0)
            {
                //Get the lowest to go
                var lowest = ActiveFastTurns.OrderBy(x => x.Variance).First();

                //Bump that bastard up
                lowest.Suggested++;
                currentSuggestionCount--;

                // Recalculating here lets the next pass pick from updated variances.
                UpdateTotalsAndCalculate();
            }

            //Operation complete
            suggestions = ActiveFastTurns.Where(x => x.Suggested > 0).Select(x => new Suggestion(x)).ToArray();
            return suggestions;
        }

        public class Suggestion
        {
            public string PropertyName { get; set; } = string.Empty;
            public string PropertyValue { get; set; } = string.Empty;
            public Suggestion()
            {

            }

            /// <summary>
            /// A non-empty subcategory takes priority; otherwise the row is reported by its
            /// category name and code.
            /// </summary>
            public Suggestion(IFastTurn ft)
            {
                if (ft.SubCategory.IsNotNullOrEmpty())
                {
                    PropertyName = ft.SubCategory;
                    PropertyValue = ft.SubCategoryCode;
                }
                else
                {
                    PropertyName = ft.Category;
                    PropertyValue = ft.CategoryCode;
                }

                Count = ft.Suggested;
            }

            public int Count { get; set; }
        }
    }
}
