/*
 * Extension methods for Telerik's RadVirtualGrid. One finds the row and column under the mouse for
 * an input event. The other sizes rows and column headers from the palette font.
 */
using System.Windows;
using System.Windows.Input;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.VirtualGrid;
using Telerik.Windows.Controls.VisualStudio2019Palette;

using VisualStudioPalette = Telerik.Windows.Controls.VisualStudio2019Palette.Palette;

namespace Posh.App;

public static class VirtualGridExtensions {
    public static (int rowIndex, int columnIndex)
        GetRowColumnFromMousePosition(this RadVirtualGrid grid, MouseEventArgs e) {
        // Null when the event did not originate on a CanvasInputBorder; that null is passed on to
        // both index lookups.
        var source = e.OriginalSource as CanvasInputBorder;
        int columnIndex = grid.GetColumnIndexAtMousePosition(source);
        int rowIndex = grid.GetRowIndexAtMousePosition(source);
        return (rowIndex, columnIndex);
    }

    /// <summary>
    ///     Height of rows is determined by the height of the font dynamically.
    /// </summary>
    public static void UpdateVirtualGridVisualElements(this RadVirtualGrid grid) {
        // For example, font size 12 with line spacing 1.2 gives ceil(14.4) = 15. The row height is
        // then 22.5 and the header height is 65.
        double height = Math.Ceiling(VisualStudioPalette.FontSize * grid.FontFamily.LineSpacing);
        grid.RowHeight = height + (height * 0.5);
        grid.ColumnHeaderHeight = 4 * height + 5;
    }
}
