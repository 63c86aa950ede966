using Posh.Data;

namespace Posh.FastTurns;

/// <summary>
/// A calculator of the engine that tells when a pass is done, so totals rows can follow it.
/// </summary>
public interface IFastTurnCalculation : global::FastTurns.Shared.IFastTurnCalculation
{
    event EventHandler CalculationsCompleted;
}

/// <summary>
/// A calculator that can recalculate its group from another set of its rows.
/// </summary>
public interface IPoshFastTurnCalculation : IFastTurnCalculation
{
    void RecalculateUsing(IFastTurn[] fastTurns);
}
