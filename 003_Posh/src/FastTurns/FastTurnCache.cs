/*
 * Records, per target property, the adjustment each order applied, so that a re-sent order first
 * subtracts its earlier units before adding new ones. Units are written into the matching rows
 * through reflection and TrySetValue. Each distinct calculator of the touched rows then
 * recalculates once.
 */
using Posh.App.Core;
using Posh.Data;

namespace Posh.FastTurns;

/// <summary>
/// The calculated rows of one period and its report details. Units proposed, scheduled or
/// adjusted by orders are added to the rows they fall in, which then recalculate. An order sent
/// again replaces what it added before; a removed one takes it away.
/// </summary>
public class FastTurnCache
{
    /// <summary>
    /// Holds at most one record per property and order; the record is replaced when that order is
    /// sent again.
    /// </summary>
    private readonly List<(string Property, EntryValueCollection Order, FastTurnAdjustment Adjustment)> applied = new();

    /// <summary>
    /// Has no rows, so every update touches nothing and recalculates nothing.
    /// </summary>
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
        // Only the Proposed records are forgotten; scheduled and adjustment records stay.
        applied.RemoveAll(x => x.Property == nameof(IFastTurn.Proposed));
        foreach (var ft in AllFastTurns)
            ft.Proposed = 0;
        Recalculate(AllFastTurns);
    }

    public void CreateAdjustmentsAndUpdateFastTurns(IReadOnlyList<EntryValueCollection> entries, string fastTurnProperty)
    {
        var rows = new List<IFastTurn>();
        foreach (var order in entries)
        {
            // An order counts as sent before when an earlier record for the same property Equals
            // it.
            var index = applied.FindIndex(x => x.Property == fastTurnProperty && x.Order.Equals(order));
            if (index >= 0)
            {
                // For example, an order that added 1 to two rows, when sent again, first takes 1
                // back from those rows.
                rows.AddRange(Update(applied[index].Adjustment, fastTurnProperty, -applied[index].Adjustment.Units));
                applied.RemoveAt(index);
            }
            var adjustment = new FastTurnAdjustment(order.EntryValues);
            // A deleted order (Units -1) is not applied or recorded, so its earlier units are only
            // taken back once. A deleted order that was never sent changes nothing.
            if (adjustment.Units < 0)
                continue;
            rows.AddRange(Update(adjustment, fastTurnProperty, adjustment.Units));
            applied.Add((fastTurnProperty, order, adjustment));
        }
        // The row list can repeat rows; Recalculate runs each calculator once.
        Recalculate(rows);
    }

    /// <summary>
    /// Not recorded, so a later send of the same order cannot take these units back. A deleted
    /// adjustment subtracts 1 here.
    /// </summary>
    public void UpdateFastTurnProperty(FastTurnAdjustment adjustment, string fastTurnProperty) =>
        Recalculate(Update(adjustment, fastTurnProperty, adjustment.Units));

    private IFastTurn[] Update(FastTurnAdjustment adjustment, string fastTurnProperty, int units)
    {
        var rows = AllFastTurns.Where(adjustment.Matches).ToArray();
        foreach (var ft in rows)
        {
            // Convert.ToInt32 reads both the short and the int unit properties; a property name
            // that does not exist makes this line throw.
            var value = Convert.ToInt32(ft.GetType().GetProperty(fastTurnProperty)!.GetValue(ft));
            ft.TrySetValue(fastTurnProperty, value + units);
        }
        return rows;
    }

    private static void Recalculate(IEnumerable<IFastTurn> rows)
    {
        // Rows without a calculator are skipped, and a calculator shared by many rows runs only
        // once.
        foreach (var calculator in rows.Select(x => x.Calculator).Where(x => x is not null).Distinct().ToArray())
            calculator.UpdateTotalsAndCalculate();
    }
}
