namespace Posh.App.Core;

/// <summary>
/// Asks the grids to filter by category codes. Sent on the weak messenger as the interface.
/// </summary>
public interface IFilterCodeMessage
{
    bool IsCtrlDown { get; }
    bool IsShiftDown { get; }
    bool IsAltDown { get; }
    ICodeFilter[] GetFilters();
}

public interface ICategoryFilter
{
    string CategoryName { get; }
}

public interface ICodeFilter : ICategoryFilter
{
    string[] Codes { get; }
    FilterMessageActions FilterAction { get; }
}

/// <summary>
/// The senders and the grids name the same three actions differently.
/// </summary>
public enum FilterMessageActions
{
    NoAction,
    Add,
    Apply = Add,
    FilterTo = Add,
    Remove,
    RemoveFilter = Remove,
    RemoveFromFilter = Remove,
    Clear,
    ClearAll = Clear,
    ClearFilter = Clear
}
