/*
 * Maps a dealer's rule row through EF Core and adds members that IRule needs but are not stored: a
 * string RuleID over the numeric RulesRuleID, ToolTip taken from CustomComment, and IsEnabled.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Posh.Data
{
    /// <summary>
    /// A dealer's order rule for a vehicle: orders that meet RunCondition must meet Criteria, or
    /// show a warning or an error.
    /// </summary>
    public class Rule : IRule
    {
        public int RulesRuleID { get; set; }
        public int DealerID { get; set; }
        public string VehicleName { get; set; } = null!;
        public string RunCondition { get; set; } = null!;
        public string Criteria { get; set; } = null!;
        public string RuleDesc { get; set; } = null!;
        public string? CustomComment { get; set; }
        public string? PreferredDescription { get; set; }
        public string? ApplyRunConditionTo { get; set; }
        public string? IsNegativeRunCond { get; set; }
        public string? ApplyCriteriaTo { get; set; }
        public string? Tags { get; set; }
        public string? AssignmentCategory { get; set; }
        public string? RuleAction { get; set; }
        public bool IsWarning { get; set; }
        public bool AutoAddCriteria { get; set; }
        public bool IsNegativeRule { get; set; }
        public DateTime EnableDate { get; set; }

        [NotMapped]
        public string RuleID
        {
            get => RulesRuleID.ToString();
            // int.Parse turns "42" into RulesRuleID 42. It throws FormatException for text such as
            // "R12", and OverflowException for numbers beyond the int range.
            set => RulesRuleID = int.Parse(value);
        }

        [NotMapped]
        public string? ToolTip => CustomComment;

        /// <summary>
        /// This is not stored, so every rule read from the database starts enabled, and disabling
        /// one lasts only while that object lives.
        /// </summary>
        [NotMapped]
        public bool IsEnabled { get; set; } = true;
    }
}
