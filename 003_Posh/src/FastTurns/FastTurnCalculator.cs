using Posh.Data;

namespace Posh.FastTurns;

/// <summary>
/// The base of the program's own calculators, which group rows by family segment. Calculators
/// that only stand in for one (no-op, VIN, suggestion) derive from PoshFastTurnCalculator instead.
/// </summary>
public abstract class FastTurnCalculator : PoshFastTurnCalculator
{
    public void Initalize(IFastTurn fastTurn) => Initalize(new[] { fastTurn });
}
