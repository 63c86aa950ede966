using FastTurns.Shared;
using Posh.Core;
using Posh.Data;

namespace Posh.FastTurns;

/// <summary>
/// Loads the active dealer vehicle's fast-turn rows of a period from the local database and hands
/// them out calculated, each time as new rows. What was read is kept until Clear.
/// </summary>
public class FastTurnLoaderService
{
    private readonly IDbContextFactory dbContextFactory;
    private readonly Dictionary<string, Task<(FastTurnEntity[] Rows, ReportDetails ReportInfo)>> loaded = new();

    public FastTurnLoaderService(IDbContextFactory dbContextFactory)
    {
        this.dbContextFactory = dbContextFactory;
        if (AppSettings.Default.FastTurnInputs is not null)
            InputsCollection.RestoreInputs(AppSettings.Default.FastTurnInputs);
    }

    public void Clear()
    {
        lock (loaded)
            loaded.Clear();
    }

    public async Task<FastTurnCache> LoadFastTurnData(string period)
    {
        var vehicle = AppSettings.State.ActiveDealerVehicle;
        var key = $"{vehicle.DealerID}|{vehicle.VehicleName}|{period}";
        Task<(FastTurnEntity[] Rows, ReportDetails ReportInfo)>? read;
        lock (loaded)
        {
            if (!loaded.TryGetValue(key, out read))
                loaded[key] = read = ReadAsync(vehicle, period);
        }
        var (rows, reportInfo) = await read;
        var fastTurns = rows.ToFastTurns();
        CreateCalculators(fastTurns);
        return new FastTurnCache(fastTurns.ToArray<IFastTurn>(), reportInfo);
    }

    /// <summary>
    /// One aggregator per custom totals row, over the rows the mappings name as its children.
    /// </summary>
    public async Task<FastTurnAggregator[]> GetFastTurnCustomTotals(IFastTurn[] allFastTurns)
    {
        if (allFastTurns.Length == 0)
            return Array.Empty<FastTurnAggregator>();
        using var db = dbContextFactory.GetLocalContext();
        var mappings = await db.GetFastTurnCustomTotalsMappingsAsync(AppSettings.State.ActiveDealerVehicle, allFastTurns[0].Period);
        var byHashKey = allFastTurns.ToDictionary(x => x.HashKey);
        return mappings.GroupBy(x => x.ParentHashKey)
            .Where(x => byHashKey.ContainsKey(x.Key))
            .Select(x => new FastTurnAggregator(byHashKey[x.Key], x.Select(y => byHashKey.GetValueOrDefault(y.ChildHashKey)).OfType<IFastTurn>().ToArray()))
            .ToArray();
    }

    /// <summary>
    /// The vehicle's option priorities and region setting go to the inputs before its rows are
    /// calculated.
    /// </summary>
    private async Task<(FastTurnEntity[] Rows, ReportDetails ReportInfo)> ReadAsync(IDealerVehicle vehicle, string period)
    {
        using var db = dbContextFactory.GetLocalContext();
        var priorities = await db.GetFastTurnOptionPriorityAsync(vehicle);
        if (priorities is not null)
            InputsCollection.SetFastTurnOptionInputs(priorities);
        InputsCollection.Inputs.SummaryInputs.IgnoreRegionNumbers = vehicle.DivisionCode == "L";
        var reportInfo = (await db.GetFastTurnProgressAsync(vehicle)).GetFastTurnReportInfo(period);
        return (await db.GetFastTurnsAsync(vehicle, period), reportInfo);
    }

    /// <summary>
    /// The rows of a sub category in a family segment are calculated together. Options are each
    /// measured against their summary entry, one calculator per priority; wheelbases, which
    /// exclude each other, are calculated as a group. An IR row follows the options it names.
    /// </summary>
    private static void CreateCalculators(FastTurn[] rows)
    {
        var options = new List<OptionsCalculator>();
        foreach (var group in rows.Where(x => !x.HasAttribute(FastTurnAttributeKeys.IR)).GroupBy(x => (x.FamilySegment, x.SubCategory, x.IsWheelbase())))
        {
            var fastTurns = group.ToArray<IFastTurn>();
            var parent = group.Key.SubCategory == FastTurnCategories.Options && !group.Key.Item3 ? FindSummaryEntry(rows, fastTurns[0]) : null;
            if (parent is null)
                _ = new StandardCalculator(fastTurns);
            else
                options.AddRange(fastTurns.GroupBy(InputsCollection.GetInputs).Select(x => new OptionsCalculator(x.ToArray(), parent, x.Key)));
        }

        foreach (var ir in rows.Where(x => x.HasAttribute(FastTurnAttributeKeys.IR)))
        {
            var code = ir.Attributes!.GetValue(FastTurnAttributeKeys.IR)!.Split('*')[0];
            var family = options.FirstOrDefault(x => x.ActiveFastTurns.Any(y => y.SubCategoryCode == code));
            if (family is not null)
                _ = new ReframingCalculator(ir, family);
        }
    }

    /// <summary>
    /// The summary row of the options' category code, else the report's totals row.
    /// </summary>
    private static IFastTurn? FindSummaryEntry(FastTurn[] rows, IFastTurn option) =>
        rows.FirstOrDefault(x => x.DataFormatLevel == FastTurnFormats.Summary && x.SubCategory != FastTurnCategories.Options
                                 && x.Category == option.Category && x.CategoryCode == option.CategoryCode)
        ?? rows.FirstOrDefault(x => x.DataFormatLevel == FastTurnFormats.Totals);
}
