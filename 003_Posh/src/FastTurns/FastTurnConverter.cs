using Newtonsoft.Json;
using Posh.App.Core;
using Posh.Core;
using Posh.Data;

namespace Posh.FastTurns;

public static class FastTurnConverter
{
    /// <summary>
    /// The row's category code, and below the summary its sub category code: "Body:R9C" or
    /// "Body:R9C|Pep:101A".
    /// </summary>
    public static string CreateLookupKey(IFastTurn ft) =>
        ft.SubCategory is null || ft.SubCategory == ft.Category
            ? $"{ft.Category}:{ft.CategoryCode}"
            : $"{ft.Category}:{ft.CategoryCode}|{ft.SubCategory}:{ft.SubCategoryCode}";

    public static FastTurn[] ToFastTurns(this IEnumerable<FastTurnEntity> rows) =>
        JsonConvert.DeserializeObject<FastTurn[]>(JsonConvert.SerializeObject(rows))!;

    public static IEnumerable<FastTurnAdjustment> CreateAdjustments(this IEnumerable<EntryValue[]> orders) =>
        orders.Select(x => new FastTurnAdjustment(x));

    public static IEnumerable<FastTurnAdjustment> CreateAdjustments(this IEnumerable<EntryValueCollection> orders) =>
        orders.Select(x => x.EntryValues.ToArray()).CreateAdjustments();
}

/// <summary>
/// One order's unit in the rows its values fall in; a removed order takes its unit away.
/// </summary>
public class FastTurnAdjustment
{
    private readonly ILookup<string, string> values;

    public FastTurnAdjustment(IReadOnlyList<EntryValue> entries)
    {
        entries = entries.ChangeWheelbaseCategoryToOptions();
        values = entries.ToLookup(x => x.PropertyName, x => x.Value);
        Units = entries.Any(x => x.ChangeState.HasFlag(EntryState.Deleted)) ? -1 : 1;
    }

    public int Units { get; }

    /// <summary>
    /// The order holds the row's category code and, below the summary, its sub category code.
    /// </summary>
    public bool Matches(IFastTurn ft) =>
        values[ft.Category].Contains(ft.CategoryCode)
        && (ft.SubCategory is null || ft.SubCategory == ft.Category || values[ft.SubCategory].Contains(ft.SubCategoryCode));
}
