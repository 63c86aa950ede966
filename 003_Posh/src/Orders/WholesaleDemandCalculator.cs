/*
 * Spreads 100 demand points across the commitments of each wholesale vehicle. Each commitment's
 * entity code is matched to a summary fast-turn target mix: by exact entity code, then by a body
 * code it contains, else a default of 0.1. Mixes sharing a matched code split their share evenly,
 * are scaled to percentages, and the top scorer absorbs rounding.
 */
using Posh.Data;
using Precision.Common;

namespace Posh.Orders;

public static class WholesaleDemandCalculator
{
    public static void CalculateDemandScore(this IList<WholesaleOtdCommitment> commitments, IFastTurn[] allFastTurns)
    {
        var fastTurns = allFastTurns.Where(x => x.DataFormatLevel == "Summary" && x.Category is "Entity" or "Body").ToArray();

        var commitmentGroupings = commitments.GroupBy(x => x.WholesaleVehicleName).Select(x => x.ToArray()).ToArray();
        foreach (var commitment in commitmentGroupings)
        {
            var fasTurnMatched = commitment.Select(x => x.Entity).Select(x => FindFastTurnMatch(x, fastTurns)).CalculateDemandScore();


            foreach (var mix in fasTurnMatched)
            {
                // Matched by entity code, so when two commitments share a code only the first one
                // receives the count.
                var otdCommitment = commitment.FirstOrDefault(x => x.Entity == mix.OTDEntityCode);
                if (otdCommitment != null)
                    otdCommitment.DemandCount = mix.DemandCount;
            }
        }
    }

    internal static FastTurnTargetMix FindFastTurnMatch(string entityCode, IFastTurn[] fastTurns)
    {
        var match = fastTurns.Where(x => x.Category == "Entity").Where(x => x.CategoryCode == entityCode)
            .Select(x => new FastTurnTargetMix(entityCode, x.CategoryCode, x.TargetMix)).FirstOrDefault();

        // A body code matches when it appears anywhere in the entity code; a null body code
        // becomes empty, which every string contains.
        match ??= fastTurns.Where(x => x.Category == "Body").Where(x => entityCode.Contains(x.CategoryCode ?? string.Empty))
            .Select(x => new FastTurnTargetMix(entityCode, x.CategoryCode, x.TargetMix)).FirstOrDefault();

        match ??= new FastTurnTargetMix(entityCode, null, 0.1M);
         

        return match;
    }

    internal static FastTurnTargetMix[] CalculateDemandScore(this IEnumerable<FastTurnTargetMix> tm)
    {
        var commitments = tm.ToArray();

        // Example: two entries matched to the same code with 0.4 each become 0.2 each; unmatched
        // defaults share the null key and split the same way.
        commitments.GroupBy(x => x.MatchedCode)
            .SelectMany(x => x.Select(y => new { count = x.Count(), target = y }))
            .ForEach(x => x.target.TargetMix /= x.count);

        var totalTargetMix = commitments.Sum(x => x.TargetMix);

        // A zero total would divide by zero, so nothing is scored.
        if (totalTargetMix == 0)
            return Array.Empty<FastTurnTargetMix>();

        // Example: three mixes of 0.2 give 33 each, summing to 99, so the first highest scorer
        // gets the missing point and ends at 34.
        commitments.Where(x => x.MatchedCode.IsNotNullOrEmpty()).ForEach(x =>
            x.DemandCount = (int) Math.Round(x.TargetMix / totalTargetMix * 100, MidpointRounding.AwayFromZero));

        var highest = commitments.OrderByDescending(x => x.DemandCount).First();

        highest.DemandCount += 100 - commitments.Sum(x => x.DemandCount);

        return commitments;
    }

    internal class FastTurnTargetMix
    {
        public FastTurnTargetMix(string entityCode, string matchedCode, decimal targetMix)
        {
            this.OTDEntityCode = entityCode;
            MatchedCode = matchedCode;
            TargetMix = targetMix;
        }

        public string OTDEntityCode { get; set; }
        public string MatchedCode { get; set; }
        public decimal TargetMix { get; set; }
        public int? DemandCount { get; set; }
    }
}
