/*
 * Messages for the fast-turn workflow. They cover an async request for fast turns by dealer
 * vehicle and period, and notices to recalculate mix, select a row, go back, report workflow steps
 * and carry adjusted entry arrays.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using Posh.Data;
using Posh.FastTurns;

namespace Posh.Messages;

public class FastTurnRequestMessage : AsyncRequestMessage<IFastTurn[]>
{
    public FastTurnRequestMessage(IDealerVehicle dealerVehicle, string period)
    {
        DealerVehicle = dealerVehicle;
        Period = period;
    }
    public IDealerVehicle DealerVehicle { get; init; }
    public string Period { get; init; }
}

public class RecalculateMixMessage
{
    /// <summary>
    /// The array must not be empty, because First throws. The search text is the first item's
    /// FamilySegment with its Period removed. For example, "SEG-P1" minus "P1" gives "SEG-".
    /// </summary>
    public RecalculateMixMessage(IFastTurn[] selected)
    {
        var first = selected.First();
        LookupKeys = selected.Select(x => FastTurnConverter.CreateLookupKey(x)).ToArray();
        FamilySegmentSearch = first.FamilySegment.Replace(first.Period, string.Empty);
    }
    public string FamilySegmentSearch { get; init; }
    public string[] LookupKeys { get; init; }
}

public class SelectRowMessage
{
    public SelectRowMessage(IFastTurn selected) => Selected = selected;
    public IFastTurn Selected { get; init; }
    /// <summary>
    /// The "Summary" level uses the category code; any other level uses the subcategory code.
    /// </summary>
    public string SelectedCode => Selected.DataFormatLevel == "Summary" ? Selected.CategoryCode : Selected.SubCategoryCode;
    public string SelectedDescription => Selected.DataFormatLevel == "Summary" ? Selected.CategoryDescription : Selected.SubCategoryDescription;
}

public class FastTurnWorkflowBackMessage { }

public class WorkflowChangedMessage
{
    public WorkflowChangedAction Action { get; init; }
    public WorkflowStep Step { get; init; }
    public WorkflowChangedMessage(WorkflowChangedAction action, WorkflowStep step)
    {
        Action = action;
        Step = step;
    }
}
public class AdjustFastTurnMessage : ValueChangedMessage<IEntry[][]>
{
    /// <summary>
    /// Materializes the sequence into a jagged array before wrapping it.
    /// </summary>
    public static AdjustFastTurnMessage Create(IEnumerable<IEntry[]> entries) => new(entries.ToArray());
    public AdjustFastTurnMessage(IEntry[][] value) : base(value) { }
}
