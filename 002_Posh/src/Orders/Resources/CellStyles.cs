/*
 * Holds grid cell styles looked up by key from the application's resources, so callers can assign
 * them without a lookup each time. Load must run once Application.Current has these resources and
 * before any property is read; until then every property is null.
 */
using System.Windows;

namespace Posh.Orders.Resources;

internal static class CellStyles
{
    public static Style ErrorStyle { get; set; }
    public static Style FailStyle { get; set; }
    public static Style WarningStyle { get; set; }
    public static Style AddStyle { get; set; }
    public static Style RemoveStyle { get; set; }
    public static Style ErrorRemoveStyle { get; set; }
    public static Style InfoStyle { get; set; }
    public static Style RuleAddStyle { get; set; }
    public static Style RuleUnchangedStyle { get; set; }

    public static Style AuditSuccessStyle { get; set; }
    public static Style HighlightStyle { get; set; }

    /// <summary>
    /// FindResource throws when a key is missing, and the as Style cast leaves a property null when
    /// the resource is not a Style. The setters are public, so a later Load or assignment replaces
    /// a style for all callers.
    /// </summary>
    public static void Load()
    {
        ErrorStyle = Application.Current.FindResource("ErrorCellStyle") as Style;
        WarningStyle = Application.Current.FindResource("WarningCellStyle") as Style;
        AddStyle = Application.Current.FindResource("AddCellStyle") as Style;
        RemoveStyle = Application.Current.FindResource("RemoveCellStyle") as Style;
        ErrorRemoveStyle = Application.Current.FindResource("ErrorRemoveCellStyle") as Style;
        InfoStyle = Application.Current.FindResource("InfoCellStyle") as Style;
        RuleAddStyle = Application.Current.FindResource("RuleAddCellStyle") as Style;
        RuleUnchangedStyle = Application.Current.FindResource("RuleUnchangedCellStyle") as Style;
        AuditSuccessStyle = Application.Current.FindResource("AuditSuccessCellStyle") as Style;
        HighlightStyle = Application.Current.FindResource("HighlightCellStyle") as Style;
        FailStyle = Application.Current.FindResource("FailCellStyle") as Style;
    }
    
}
