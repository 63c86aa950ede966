using Telerik.Windows.Controls;

namespace Posh.UI.IResizeableColumn;

/// <summary>
/// The data provider of a grid whose columns ResizeColumnsDispatcher fits.
/// </summary>
public interface IResizeColumnDataProvder
{
    RadVirtualGrid ParentGrid { get; }

    /// <summary>
    /// Lays the grid's columns out again after columns were hidden, shown or resized.
    /// </summary>
    void ResetTemplate();
}
