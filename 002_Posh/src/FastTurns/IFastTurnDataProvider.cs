using Posh.Data;

namespace Posh.FastTurns;

/// <summary>
/// The rows and columns of a fast-turn grid, by the grid's row and column indices.
/// </summary>
public interface IFastTurnDataProvider
{
    ColumnCollection ColumnCollection { get; }

    /// <summary>
    /// Null when no row has the index.
    /// </summary>
    IFastTurn GetItemAt(int rowIndex);

    /// <summary>
    /// The row's value of the property; null when it has no such property.
    /// </summary>
    object GetValue(IFastTurn fastTurn, string propertyName);
}
