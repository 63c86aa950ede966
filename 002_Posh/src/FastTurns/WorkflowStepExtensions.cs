using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using FastTurns.Shared;
using Posh.Data;
using Posh.Messages;
#nullable enable

namespace Posh.FastTurns.Services;

public static class WorkflowStepExtensions
{
    /// <summary>
    /// The drill-down step of a click on a category or sub-category cell of these rows: a summary
    /// row's category codes, or the codes of a detail row's sub-category when that is a main
    /// category; a detail row's own category goes back a step. Null for any other cell.
    /// </summary>
    public static WorkflowChangedMessage? CreateWorkflowStep(this IFastTurn[] fastTurns, IndexedColumn column)
    {
        var first = fastTurns.FirstOrDefault();
        if (first is null || !(column.IsCategoryColumn || column.IsSubCategoryColumn))
        {
            return null;
        }

        if (first.DataFormatLevel == FastTurnFormats.Summary || column.IsCategoryColumn)
        {
            var codes = fastTurns.Where(x => x.Category == first.Category).Select(x => x.CategoryCode).Distinct().ToArray();
            var action = first.DataFormatLevel == FastTurnFormats.Summary ? WorkflowChangedAction.Add : WorkflowChangedAction.Pop;
            return new WorkflowChangedMessage(action, new WorkflowStep(first.Category, codes));
        }

        if (!FastTurnCategories.MainCategories.Contains(first.SubCategory))
        {
            return null;
        }
        var subCodes = fastTurns.Where(x => x.SubCategory == first.SubCategory).Select(x => x.SubCategoryCode).Distinct().ToArray();
        return new WorkflowChangedMessage(WorkflowChangedAction.Add, new WorkflowStep(first.SubCategory, subCodes));
    }

    /// <summary>
    /// Sends the step to the fast-turn views; false when there is none.
    /// </summary>
    public static bool Send(this WorkflowChangedMessage? message)
    {
        if (message is null)
        {
            return false;
        }
        WeakReferenceMessenger.Default.Send(message);
        return true;
    }
}
