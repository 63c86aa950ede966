/*
 * Wraps a Rule for UI binding. Every property reads straight through to the wrapped instance, and
 * only IsEnabled can be changed, which raises a change notification. No values are copied, so
 * later changes made directly to the Rule show up on the next read but raise no notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace Posh.Data;

public class ObservableRule : ObservableObject
{
    private readonly Rule rule;

    public ObservableRule(Rule rule)
    {
        this.rule = rule;
    }

    public int RulesRuleID => rule.RulesRuleID;
    
    public string RuleDesc => rule.RuleDesc;
    
    public string? CustomComment => rule.CustomComment;
    
    public string PreferredDescription => rule.PreferredDescription;

    public string? RunCondition => rule.RunCondition;
    
    public string? ApplyRunConditionTo => rule.ApplyRunConditionTo;
    
    public string? IsNegativeRunCond => rule.IsNegativeRunCond;
    
    public bool IsWarning => rule.IsWarning;
    
    public bool AutoAddCriteria => rule.AutoAddCriteria;
    
    public string? ApplyCriteriaTo => rule.ApplyCriteriaTo;
    
    public string? Tags => rule.Tags;
    
    public string Criteria => rule.Criteria;
    
    public bool IsNegativeRule => rule.IsNegativeRule;
    
    public string AssignmentCategory => rule.AssignmentCategory;
    
    public string? RuleAction => rule.RuleAction;
    
    public DateTime EnableDate => rule.EnableDate;
    
    public bool IsEnabled
    {
        get => rule.IsEnabled;
        // SetProperty compares the old and new values. Only when they differ does it run the
        // callback that writes to the wrapped Rule and then notify listeners for IsEnabled.
        set => SetProperty(rule.IsEnabled, value, rule, (u, n) => rule.IsEnabled = n);
    }
}
