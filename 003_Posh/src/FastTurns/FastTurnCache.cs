using Posh.Data;

namespace Posh.FastTurns;

/// <summary>
/// The calculated rows of one period and its report details. Units proposed, scheduled or
/// adjusted by orders are added to the rows they fall in, which then recalculate.
/// </summary>
public class FastTurnCache
{
    public static FastTurnCache Noop { get; } = new(Array.Empty<IFastTurn>(), new ReportDetails());

    public FastTurnCache(IFastTurn[] allFastTurns, ReportDetails reportInfo)
    {
        AllFastTurns = allFastTurns;
        ReportInfo = reportInfo;
    }

    public IFastTurn[] AllFastTurns { get; }

    public ReportDetails ReportInfo { get; }

    public void ClearProposed()
    {
        foreach (var ft in AllFastTurns)
            ft.Proposed = 0;
        Recalculate(AllFastTurns);
    }

    public void UpdateFastTurnProperty(FastTurnAdjustment adjustment, string fastTurnProperty) =>
        Recalculate(Update(adjustment, fastTurnProperty));

    private IFastTurn[] Update(FastTurnAdjustment adjustment, string fastTurnProperty)
    {
        var rows = AllFastTurns.Where(adjustment.Matches).ToArray();
        foreach (var ft in rows)
        {
            var value = Convert.ToInt32(ft.GetType().GetProperty(fastTurnProperty)!.GetValue(ft));
            ft.TrySetValue(fastTurnProperty, value + adjustment.Units);
        }
        return rows;
    }

    private static void Recalculate(IEnumerable<IFastTurn> rows)
    {
        foreach (var calculator in rows.Select(x => x.Calculator).Where(x => x is not null).Distinct().ToArray())
            calculator.UpdateTotalsAndCalculate();
    }
}
