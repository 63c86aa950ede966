using Posh.Core;

namespace Posh.Data;

/// <summary>
/// Turns one item (a rule, a template) into the expectations an order is checked against.
/// </summary>
public interface IEntityEvaluationConverter<T>
{
    IEnumerable<Expectation> ConvertFrom(T item);
}

/// <summary>
/// A rule becomes one expectation: orders whose ApplyRunConditionTo holds (or, when
/// IsNegativeRunCond, lacks) one of the RunCondition codes must hold (or, when IsNegativeRule,
/// lack) one of the Criteria codes on ApplyCriteriaTo. Failing, it shows a warning or an error;
/// with AutoAddCriteria the criteria codes are added (or removed) instead.
/// </summary>
public class RuleToExpectationConverter : IEntityEvaluationConverter<IRule>
{
    private readonly IEntryKeyFinder _finder;

    public RuleToExpectationConverter(IEntryKeyFinder finder) { _finder = finder; }

    public IEnumerable<Expectation> ConvertFrom(IRule rule)
    {
        var codes = Split(rule.Criteria);
        var property = rule.ApplyCriteriaTo ?? string.Empty;
        var mustFind = !rule.IsNegativeRule;
        var keys = property == string.Empty ? Array.Empty<IEntryKey>()
            : codes.Select(x => _finder.GetEntryKey(property, x)).Distinct().ToArray();
        var autoApplyEntries = rule.AutoAddCriteria
            ? keys.Zip(codes, (k, c) => new EntryValue(k.PropertyName, k.UniqueId, c, mustFind ? EntryState.Applied : EntryState.Removed)).ToArray()
            : Array.Empty<EntryValue>();

        var expectation = new Expectation(autoApplyEntries, rule)
        {
            Qualifications = Split(rule.RunCondition).Any()
                ? new[] { new Condition(rule.ApplyRunConditionTo, !IsYes(rule.IsNegativeRunCond), Split(rule.RunCondition)) }
                : Array.Empty<Condition>(),
            Mode = !rule.AutoAddCriteria ? Expectation.AutoApplyModes.None
                : mustFind ? Expectation.AutoApplyModes.AutoAdd : Expectation.AutoApplyModes.AutoRemove,
            Reason = rule.PreferredDescription ?? rule.RuleDesc
        };
        expectation.Criteria = new Assertion(property, mustFind, codes, keys);
        expectation.Criteria.SetDefaultOutcome(new Outcome
        {
            ExpectationID = rule.RulesRuleID,
            Message = rule.RuleDesc,
            State = rule.AutoAddCriteria ? ValidationStates.AutoApply : rule.IsWarning ? ValidationStates.Warning : ValidationStates.Error,
            AssertionDescription = expectation.ToString()
        });
        yield return expectation;
    }

    private static string[] Split(string codes)
        => (codes ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();

    private static bool IsYes(string value)
        => value?.Trim().ToUpperInvariant() is "1" or "Y" or "YES" or "TRUE";
}
