/*
 * Wraps a rule as a check run against a features collection: qualifying conditions gate it, an
 * Assertion decides validity, and optional entries can be auto-applied. Validate marks the matched
 * or fallback feature with a state and tooltip, copies warnings onto the Progress feature, and
 * returns an outcome built from the criteria's default. Descriptive data is read through from
 * BackingRule.
 */
using Posh.Core;
using Posh.Core.Entities;
using Posh.Data;
using Posh.Orders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Posh;

public class Expectation
{
    public int RuleID => BackingRule.RulesRuleID;
    public string RuleDesc => BackingRule.RuleDesc;
    public string CustomComment => BackingRule.CustomComment;
    public bool IsWarning => BackingRule.IsWarning;
    public string Tags => BackingRule.Tags;
    public string AssignmentCategory => BackingRule.AssignmentCategory;
    public string RuleAction => BackingRule.RuleAction;
    public string Reason { get; set; }

    public bool HasAutoApplyEntries => AutoApplyEntries.Any();
    static int nextId { get; set; } = 0;
    /// <summary>
    /// Each instance takes the current static counter value, so ids run 0, 1, 2 in construction
    /// order.
    /// </summary>
    public int Id { get; private set; } = nextId++;
    public IReadOnlyList<Condition> Qualifications { get; set; } = Array.Empty<Condition>();
    public Assertion Criteria { get; set; } = null;
    public IReadOnlyList<EntryValue> AutoApplyEntries { get; init; }
    public IRule BackingRule { get; init; }

    public AutoApplyModes Mode { get; init; }
    public enum AutoApplyModes { AutoRemove, AutoAdd, None = 9 }
    public bool Enabled { get; set; } = true;

    public string Explaination
    {
        get
        {
            string prefix = string.Empty;
            if (HasAutoApplyEntries)
            {
                // Criteria is read without a null check here, so it must be set before this text
                // is built; MustFindValue picks "Add", otherwise "Remove".
                prefix = Criteria.MustFindValue ? "Add" : "Remove";
                prefix = $"({AutoApplyEntries.Select(x => x.Value).StringJoin(",")}) will be {prefix} to {AutoApplyEntries.First().PropertyName}";
            }
            else prefix = IsWarning ? "show a Warning" : "show an Error";

            string should = $"{Qualifications.Select(x => x.Explaination).StringJoin(" and ")} then ";

            string reason = $"All orders";
            // With no qualifications the text starts "All orders" and the joined condition text is
            // not used.
            if (Qualifications.Any()) reason = $"Orders that {should}";

            return $"{reason} {Criteria.Explaination} or {prefix} because {this.Reason}";
        }
    }

    internal Expectation(EntryValue[] autoApplyEntries, IRule rule)
    {
        AutoApplyEntries = autoApplyEntries ?? Array.Empty<EntryValue>();
        BackingRule = rule;
    }

    public bool MeetsAllQualifications(FeaturesCollection entries)
    {
        return Qualifications.All(condition => condition.IsMet(entries));
    }

    public Outcome Validate(FeaturesCollection entries)
    {
        Feature matchedOn = null;

        // A disabled rule counts as valid without running the criteria, so matchedOn stays null in
        // that case.
        if (!BackingRule.IsEnabled || Criteria.IsValid(entries, out matchedOn))
        {
            // Only a feature still in the Initial state becomes Valid; a state already set by
            // another expectation is kept.
            if (matchedOn is not null && matchedOn.ValidationInfo.RuleState == ValidationStates.Initial)
            {
                matchedOn.ValidationInfo.RuleState = ValidationStates.Valid;
                matchedOn.RaisePropertyChanged();
            }
            return Criteria.DefaultOutcome with { MatchedOn = matchedOn, State = ValidationStates.Valid };
        }
        // criteria is messup
        else
        {
            string tip = BackingRule?.ToolTip ?? Criteria.Explaination;
            Feature f = matchedOn;
            if (matchedOn is null)
            {
                // With no matched feature, the failure goes on the feature of the first criteria
                // key, or on Progress when the criteria has no keys.
                if (Criteria.Keys.Any())
                {
					var uid = Criteria.Keys.First().UniqueId;
                    f = entries[uid];
				}
                else
                {
                    f = entries.Progress;
                }
			}

			f.ValidationInfo.RuleState = Criteria.DefaultOutcome.State;
            f.Tooltips.Add(tip);
            f.RaisePropertyChanged();

            // A warning also marks Progress, so the overall progress shows it.
            if (Criteria.DefaultOutcome.State == ValidationStates.Warning)
            {
                entries.Progress.ValidationInfo.RuleState = ValidationStates.Warning;
                entries.Progress.Tooltips.Add(tip);
                entries.Progress.RaisePropertyChanged();
            }

            // A must-find criterion reports its keys as missing, and a must-not-find one reports
            // the feature that matched.
            if (Criteria.MustFindValue)
            {
                return Criteria.DefaultOutcome with { MissingKeys = Criteria.Keys };
            }
            else
            {
                return Criteria.DefaultOutcome with { MatchedOn = matchedOn };
            }
        }
    }

    public override string ToString()
    {
        string ifclause = string.Empty;
        string applyEntries = string.Empty;
        // Joining the conditions uses Condition.ToString for each one.
        if (Qualifications.Any()) ifclause = $"If {string.Join(" and ", Qualifications)}";

        if (AutoApplyEntries.Any())
        {
            applyEntries = $" {string.Join(", ", AutoApplyEntries.Select(x => x.Value))} will be {AutoApplyEntries.First().ChangeState}";
        }
        return $"{ifclause} then {Criteria}. {applyEntries}";
    }
}
