namespace Posh.Data
{
    /// <summary>
    /// A rule an order is checked against: orders meeting RunCondition (on ApplyRunConditionTo)
    /// must meet Criteria (on ApplyCriteriaTo), or show a warning or an error.
    /// </summary>
    public interface IRule
    {
        string RuleID { get; set; }
        string ApplyCriteriaTo { get; set; }
        int RulesRuleID { get; }
        string ApplyRunConditionTo { get; }
        string AssignmentCategory { get; }
        bool AutoAddCriteria { get; }
        bool IsEnabled { get; set; }
        string IsNegativeRunCond { get; }
        bool IsWarning { get; }
        string RuleDesc { get; }
        string CustomComment { get; }
        string RunCondition { get; }
        string Tags { get; }
        string RuleAction { get; }
        string ToolTip { get; }
        string Criteria { get; }
        bool IsNegativeRule { get; }
        string PreferredDescription { get; }
    }
}
