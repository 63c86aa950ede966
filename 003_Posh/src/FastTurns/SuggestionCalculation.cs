/*
 * Spreads a fixed number of suggested units, SuggestionCount, across fast-turn rows.
 * CreateSuggestions visits each distinct calculator once. Rows under an options calculator are
 * sized one at a time by SimpleCalculation. Other calculators go through
 * MutuallyExclusiveCalculation, which adds one unit per pass to the row whose inventory mix sits
 * furthest below its target. The static SuggestionCount and ExcludeProposed settings are shared by
 * every method and must be set before calling.
 */
using Precision.Common;
using Posh.Data;
using Serilog;
using System;
using System.Linq;
using System.Text;

namespace Posh.FastTurns;

public static class SuggestionCalculation
{
    public static int SuggestionCount { get; set; }
    public static bool ExcludeProposed { get; set; } = true;

    public static void CreateSuggestions(IFastTurn[] fastTurns)
    {
        // Distinct runs before OfType, so rows that share a calculator are handled together once,
        // and rows whose calculator is not a FastTurnCalculator are left out.
        var calculators = fastTurns.Select(x => x.Calculator).Distinct().OfType<FastTurnCalculator>().ToArray();
        foreach (var calculator in calculators)
        {
            if (calculator is OptionsCalculator)
            {
                calculator.ActiveFastTurns.ForEach(ft => SimpleCalculation(ft));
            }
            else
            {
                MutuallyExclusiveCalculation(calculator, calculator is OptionsCalculator);
            }
        }
    }

    public static void SimpleCalculation(IFastTurn fastTurn)
    {

        if (!(fastTurn.Calculator is FastTurnCalculator calculator))
        {
            return;
        }

        // A row with no category, or a detail-level row with no subcategory, is left with its
        // Suggested value unchanged.
        if (fastTurn.CategoryCode.IsNullOrEmpty() || fastTurn.DataFormatLevel == "Detail" && fastTurn.SubCategoryCode.IsNullOrEmpty())
        {
            return;
        }

        decimal num = 0m;
        if (fastTurn.VarToTarget < 0m)
        {
            // Units short of target are the negative variance times the inventory total, for
            // example -0.05 with 200 units gives 10. A zero total gives none.
            decimal num2 = calculator.SumOfDealerInventoryTotal == 0 ? decimal.Zero : 1m / calculator.SumOfDealerInventoryTotal;
            if (num2 == decimal.Zero)
            {
                num = 0m;
            }
            else
            {
                num = Math.Abs(fastTurn.VarToTarget / num2);
            }
        }

        // A zero or positive variance gives 0. Math.Round on a decimal rounds halves to even, so
        // 2.5 becomes 2, and the result never exceeds SuggestionCount.
        fastTurn.Suggested = (int)Math.Min(Math.Round(num), SuggestionCount);
    }

    public static void SimpleCalculationv2(IFastTurn fastTurn)
    {

        if (fastTurn.CategoryCode.IsNullOrEmpty() || fastTurn.DataFormatLevel == "Detail" && fastTurn.SubCategoryCode.IsNullOrEmpty())
        {
            return;
        }

        decimal num = 0m;
        // There is no type check here, so the cast throws if Calculator is not a
        // FastTurnCalculator.
        var calculator = (FastTurnCalculator)fastTurn.Calculator!;

        // Projected total after suggestions. With 200 units, 20 proposed and a SuggestionCount of
        // 10, excluding proposed gives 190.
        var sumOfDealerInventoryTotal = calculator.SumOfDealerInventoryTotal 
            - (ExcludeProposed ? calculator.SumOfProposed : 0 )
            + SuggestionCount;

        // The variance is recomputed against the projected total and this row's own count, rather
        // than read from the stored VarToTarget.
        var varToTarget = calculator.CalculateVarToTarget_Internal(fastTurn, sumOfDealerInventoryTotal, fastTurn.DealerInventoryTotal - (ExcludeProposed ? fastTurn.Proposed : 0));
        if (varToTarget < 0m)
        {
            decimal num2 = sumOfDealerInventoryTotal == 0 ? decimal.Zero : 1m / sumOfDealerInventoryTotal;
            
            if (num2 == decimal.Zero)
            {
                num = 0m;
            }
            else
            {
                num = Math.Abs(varToTarget / num2);
            }
        }

        fastTurn.Suggested = (int)Math.Min(Math.Round(num),  SuggestionCount);
    }

    public static void MutuallyExclusiveCalculation(FastTurnCalculator calculator, bool isOptional)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"{calculator.FamilySegment}");
        // Uses the same eligibility rule as the simple calculations: a category is required, and
        // detail rows also need a subcategory.
        var collection = calculator.ActiveFastTurns.Where(x => x.CategoryCode.IsNotNullOrEmpty() && (x.DataFormatLevel == "Summary" || x.SubCategoryCode.IsNotNullOrEmpty())).ToArray();
        if (collection.None())
        {
            return;
        }

        if (collection.Length == 1)
        {
            // A single eligible row receives every suggested unit.
            collection[0].Suggested = SuggestionCount;
            return;
        }

        // Mix is measured against the inventory total after all suggested units are added, so the
        // denominator stays fixed across iterations. Proposed units left out of the rows are left
        // out of it too.
        var sumOfDealerInventoryTotal = calculator.SumOfDealerInventoryTotal - (ExcludeProposed ? calculator.SumOfProposed : 0) + SuggestionCount;
        for (var num = 1; num <= SuggestionCount; num++)
        {
            stringBuilder.AppendLine($"Itt:{num}");
            StringBuilder mixBuilder = new StringBuilder();
            var array = collection.Select(delegate (IFastTurn ft)
            {
                int dealerInventoryTotal = GetDealerInventoryTotal(ft);
                // This is the mix the row would have with one more unit, minus its target, so the
                // most negative value marks the row furthest under target.
                var num5 = calculator.CalculateDealerInventoryMix(ft, sumOfDealerInventoryTotal, dealerInventoryTotal + 1) - ft.TargetMix;

                mixBuilder.AppendLine($"{(ft.SubCategoryCode.IsNullOrWhiteSpace() ? ft.CategoryCode : ft.SubCategoryCode)}: {dealerInventoryTotal} = {Math.Round(num5 * 100m, 4)}");
                return new { ft, k = num5 };
            }).ToArray();
            var smallest = array.Min((x) => x.k);

            if (isOptional)
            {
                // r is half of one unit's share of the total, for example 0.0025 when the total is
                // 200. Passes stop once no row is at least that far below target.
                var r = 1m / sumOfDealerInventoryTotal / 2m;
                if (smallest  + r > 0m)
                {
                    break;
                }
            }
            // On a tie, the row that comes first in collection order receives the unit.
            var at = array.Where(x => x.k == smallest).First().ft;
            at.Suggested++;

            var sl = ((at.SubCategoryCode.IsNullOrWhiteSpace() ? at.CategoryCode : at.SubCategoryCode));
            // The chosen row's code is starred in the verbose log.
            mixBuilder.Replace(sl, "*" + sl);
            
            stringBuilder.AppendLine(mixBuilder.ToString());

        }
        Log.Verbose("{a}", stringBuilder.ToString());
    }

    /// <summary>
    /// The row's current count includes units already suggested in earlier passes and leaves out
    /// proposed units when ExcludeProposed is set.
    /// </summary>
    public static int GetDealerInventoryTotal(IFastTurn ft) => ft.DealerInventoryTotal + ft.Suggested - (ExcludeProposed ? ft.Proposed : 0);
}
