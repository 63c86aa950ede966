using System.Collections.ObjectModel;
using FastTurns.Shared;
using Posh.Data;

namespace Posh.FastTurns;

public enum WorkflowChangedAction
{
    Add,
    Pop,
    Remove,
    /// <summary>
    /// Back to the step: the steps after it are removed.
    /// </summary>
    GoTo
}

/// <summary>
/// One step of the drill-down: a category and the codes chosen in it. A "Filter" step carries the
/// category it filters to in Codes[0].
/// </summary>
public class WorkflowStep
{
    public WorkflowStep(string categoryName, params string[] codes)
    {
        CategoryName = categoryName;
        Codes = codes;
    }

    public string CategoryName { get; }
    public string[] Codes { get; }
}

/// <summary>
/// The drill-down steps, first the summary, and the rows they lead to: the summary rows, or the
/// detail rows of the last step's category codes, narrowed to the filter step's category. The
/// calculators of the rows shown recalculate from those rows only.
/// </summary>
public class WorkflowCollection : ObservableCollection<WorkflowStep>
{
    public const string Summary = "Summary";
    public const string Filter = "Filter";

    private IFastTurn[] allFastTurns = Array.Empty<IFastTurn>();
    private bool navigateToBodyPep;

    public WorkflowCollection() => Add(new WorkflowStep(Summary));

    public WorkflowStep CurrentStep => this[Count - 1];

    public IFastTurn[] CurrentFastTurns { get; private set; } = Array.Empty<IFastTurn>();

    /// <summary>
    /// A Pep step taken from a Body step leads to the BodyPep rows of those bodies and peps.
    /// </summary>
    public bool NavigateToBodyPep
    {
        get => navigateToBodyPep;
        set
        {
            navigateToBodyPep = value;
            Update();
        }
    }

    public void BuildFastTurnCollections(IFastTurn[] fastTurns)
    {
        allFastTurns = fastTurns;
        Update();
    }

    public void ClearData()
    {
        allFastTurns = Array.Empty<IFastTurn>();
        RemoveAfter(1);
        CurrentFastTurns = Array.Empty<IFastTurn>();
    }

    public void AddStep(WorkflowStep step)
    {
        Add(step);
        Update();
    }

    /// <summary>
    /// The summary step stays.
    /// </summary>
    public void PopStep(WorkflowStep step)
    {
        if (IndexOf(step) > 0)
            Remove(step);
        Update();
    }

    public void RemoveUntil(WorkflowStep step, bool inclusive)
    {
        var index = IndexOf(step);
        if (index < 0)
            return;
        RemoveAfter(Math.Max(1, inclusive ? index : index + 1));
        Update();
    }

    /// <summary>
    /// Filters to the category, or removes its filter when it is the one set; null removes any.
    /// </summary>
    public void ToggleFilterStep(string? category)
    {
        var filter = this.FirstOrDefault(x => x.CategoryName == Filter);
        if (filter is not null)
            Remove(filter);
        if (category is not null && filter?.Codes[0] != category)
            Add(new WorkflowStep(Filter, category));
        Update();
    }

    private void RemoveAfter(int count)
    {
        while (Count > count)
            RemoveAt(Count - 1);
    }

    private void Update()
    {
        var steps = this.Where(x => x.CategoryName != Filter).ToArray();
        var step = steps[^1];
        IEnumerable<IFastTurn> rows;
        if (step.CategoryName == Summary)
        {
            rows = allFastTurns.Where(x => x.DataFormatLevel == FastTurnFormats.Summary);
        }
        else
        {
            var (category, codes) = (step.CategoryName, step.Codes);
            var previous = steps[^2];
            if (NavigateToBodyPep && category == FastTurnCategories.Pep && previous.CategoryName == FastTurnCategories.Body)
                (category, codes) = (FastTurnCategories.BodyPep, previous.Codes.SelectMany(b => step.Codes.Select(p => b + "-" + p)).ToArray());
            rows = allFastTurns.Where(x => x.DataFormatLevel == FastTurnFormats.Detail && x.Category == category && codes.Contains(x.CategoryCode));
        }

        var filter = this.FirstOrDefault(x => x.CategoryName == Filter)?.Codes[0];
        if (filter is not null)
            rows = rows.Where(x => x.Category == filter || x.SubCategory == filter);

        CurrentFastTurns = rows.ToArray();
        foreach (var group in CurrentFastTurns.Where(x => x.Calculator is FastTurnCalculator).GroupBy(x => (FastTurnCalculator)x.Calculator))
            group.Key.RecalculateUsing(group.ToArray());
    }
}
