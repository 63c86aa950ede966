/*
 * Gets the UniqueName of the column behind a grid cell or cell info. It returns null when the
 * column is not a GridViewDataColumn.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.App;

public static class GetBoundValueExtension {
    public static string? GetDataMemberPath(this GridViewCellBase gridViewCell) {
        return (gridViewCell.Column as GridViewDataColumn)?.UniqueName;
    }

    public static string? GetDataMemberPath(this GridViewCellInfo cell) {
        return (cell.Column as GridViewDataColumn)?.UniqueName;
    }
}
