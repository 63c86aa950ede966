namespace Posh.FastTurns;

/// <summary>
/// A column of a grid: the row property it shows, its id, its width and whether it shows.
/// </summary>
public interface IIndexedColumn
{
    string ColumnId { get; }
    string PropertyName { get; }
    double Width { get; }
    bool IsVisible { get; }
}
