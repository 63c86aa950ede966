/*
 * Presents an order template through IRule. The ID and description come from the template,
 * IsEnabled, Criteria, IsNegativeRule and PreferredDescription just store values, and most other
 * members return fixed values.
 */
namespace Posh.Data;

public class TemplateRule : IRule
{
	private readonly PofOrderTemplate backingTemplate;
	private bool isEnabled = true;

	public string? Criteria { get; set; } = string.Empty;

	public bool IsNegativeRule { get; set; } = false;

	public string? PreferredDescription { get; set; } = string.Empty;

	public TemplateRule(PofOrderTemplate template) { backingTemplate = template; }

	#region Implementation of IRule

	public string RuleID
	{
		get => backingTemplate.TemplateName;
		// Writes are rejected by throwing, so any caller that assigns RuleID or ApplyCriteriaTo
		// through IRule fails at run time.
		set => throw new NotImplementedException("TemplateRule is readonly");
	}

	public string? ApplyCriteriaTo { get => null; set => throw new NotImplementedException("TemplateRule is readonly"); }
	public int RulesRuleID { get => 0; }
	public string ApplyRunConditionTo { get => string.Empty; }
	public string AssignmentCategory { get => string.Empty; }
	public bool AutoAddCriteria { get => true; }
	public bool IsEnabled { get => isEnabled; set => isEnabled = value; }
	public string IsNegativeRunCond { get => null; }
	public bool IsWarning { get => false; }
	/// <summary>
	/// Falls back to the template name only when Description is null; an empty description is kept.
	/// </summary>
	public string RuleDesc { get => backingTemplate.Description ?? backingTemplate.TemplateName; }
	/// <summary>
	/// Reading this through IRule throws for every template rule.
	/// </summary>
	public string CustomComment { get => throw new NotImplementedException(); }
	public string RunCondition { get => null; }
	public string Tags { get => "Order Template"; }
	public string RuleAction { get => "Apply Template"; }
	public string ToolTip { get => null; }
	#endregion
}
