using Posh.Core.Entities;

namespace Posh;

/// <summary>
/// The result of checking one expectation on an order, or of an audit. Only Valid and None count
/// as valid; Error, Warning and AutoApply mark a rule the order does not meet.
/// </summary>
public record Outcome : IValidationResult
{
    public int ExpectationID { get; init; }
    public string Message { get; set; }
    public ValidationStates State { get; set; }
    public string AssertionDescription { get; init; }
    public IEntry MatchedOn { get; init; }
    public IEnumerable<IEntryKey> MissingKeys { get; init; } = Array.Empty<IEntryKey>();

    public bool IsValid => State is ValidationStates.Valid or ValidationStates.None;
}
