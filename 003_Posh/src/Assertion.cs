using Posh.Orders;

namespace Posh;

/// <summary>
/// The criteria of an expectation: a Condition on PropertyName, the keys of the entries it is
/// about, and the outcome it gives when it fails. With no property name the nth code is checked
/// on the entry of the nth key, so every key must hold its code (or, when the value must not be
/// found, none may).
/// </summary>
public class Assertion
{
    private readonly Condition _condition;
    private readonly string[] _codes;

    public Assertion(string propertyName, bool mustFindValue, string[] codes, IEntryKey[] keys)
    {
        _condition = new Condition(propertyName, mustFindValue, codes);
        _codes = codes;
        Keys = keys;
    }

    public string Description { get; init; }
    public string PropertyName => _condition.PropertyName;
    public bool MustFindValue => _condition.MustFindValue;
    public string Explaination => Description ?? _condition.Explaination;
    public IEnumerable<IEntryKey> Keys { get; }
    public Outcome DefaultOutcome { get; private set; } = new();

    public void SetDefaultOutcome(Outcome outcome) => DefaultOutcome = outcome;

    public bool IsValid(FeaturesCollection features, out Feature matchedOn)
    {
        if (PropertyName.IsNotNullOrEmpty() || !Keys.Any())
        {
            var isMet = _condition.IsMet(features, out var entry);
            matchedOn = entry as Feature;
            return isMet;
        }

        matchedOn = null;
        foreach (var (key, code) in Keys.Zip(_codes))
        {
            var feature = features[key.UniqueId];
            if (code.Equals(feature.CurrentValue, StringComparison.OrdinalIgnoreCase) != MustFindValue)
            {
                matchedOn = feature;
                return false;
            }
        }
        return true;
    }

    public override string ToString() => Description ?? _condition.ToString();
}
