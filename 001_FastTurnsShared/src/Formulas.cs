namespace FastTurns.Shared
{
    /// <summary>
    /// Used to Calculate FastTurn Cards and Aggregates
    /// </summary>
    public static class Formulas
    {
        /// <summary>
        /// Averages the records by denominator
        /// </summary>
        /// <typeparam name="T">object to enumerate</typeparam>
        /// <param name="records">records to enumerate</param>
        /// <param name="fnDenominator">reads denominator</param>
        /// <param name="avg">reads avg</param>
        public static decimal? WeightedAverage<T>(this IEnumerable<T> records, Func<T, int?> fnDenominator, Func<T, int?> avg)
        {
            // Method 1. - Average all DOL by weighted sales
            var values = records.Select(x => new { denominator = fnDenominator(x) ?? 0, avg = (decimal)(avg(x) ?? 0) }).ToArray();

            // If no records. Return Nothing
            if (!values.Any()) return default;

            // Null weights and values have already been turned into 0. A record with a null weight
            // adds nothing to either sum. A record with a null value still adds its weight, which
            // pulls the average toward 0.
            var sumTotals = values.Sum(x => x.denominator);
            // The weight is an int and the value a decimal, so each product is computed in
            // decimal. Example: weights 2 and 3 with values 10 and 20 give 2*10 + 3*20 = 80.
            var sumAverageTotals = values.Sum(x => x.denominator * x.avg);

            // If All Values are 0 , then return Nothing
            if (sumTotals == 0) return default;

            // Calculate the DOL
            var dol = sumAverageTotals / sumTotals;
            // Following that example, 80 / 5 = 16 days. The result is not rounded.
            return dol;
        }
    }
}
