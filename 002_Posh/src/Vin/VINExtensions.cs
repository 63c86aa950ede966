/*
 * Builds per-field distribution summaries of vehicle details as aligned text lines, plus helpers
 * that read an array past its end and split a detail's comma-separated Extra into option values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Posh.Data;

namespace Posh.Vin;

public static class VINExtensions
{
    /// <summary>
    /// Each line is the key padded to the longest key plus three, followed by its share of all
    /// details as a whole percent. For example, 3 of 4 keyed "Sedan" gives "Sedan" padded to 8
    /// characters, then about 75%. Empty input yields an empty array.
    /// </summary>
    public static string[] CalculateSummary(this VINDetail[] details, Func<VINDetail, string> keySelector)
    {
        var count = (decimal)details.Length;

        var countBy = details.GroupBy(keySelector)
                           .OrderByDescending(x => x.Count())
                           .Select(x => new KeyValuePair<string, decimal>(x.Key, x.Count() / count))
                           .ToArray();
        
        var maxLen = countBy.Length == 0 ? 0 : countBy.Max(x => x.Key?.Length ?? 0);

        return countBy.Select(x => string.Format($"{{0,-{maxLen + 3}}}{{1,5:P0}}", x.Key, x.Value))
                    .ToArray();
    }

    public static T TryFindByIndex<T>(this T[] array, int index)
    {
        if (array.Length <= index)
        {
            return default;
        }
        return array[index];
    }

    public static IEnumerable<VINDetail> GetVINDetailOptions(this VINDetail[] details)
    {
        foreach (var d in details)
        {
            foreach (var x in d.GetVINDetailOptions()) yield return new VINDetail { Extra = x };
        }
    }

    public static string[] GetVINDetailOptions(this VINDetail d)
    {
        if (d is null)
        {
            return Array.Empty<string>();
        }

        // Union with an empty array also drops repeated options within one Extra.
        return (Array.Empty<string>()).Union(d.Extra?.Split(',') ?? Array.Empty<string>()).Where(x => x != null).ToArray();
    }
}
