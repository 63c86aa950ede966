/*
 * Finds the Feature behind a Telerik grid cell, for both live cells and cell info records. For
 * order rows, the column's Tag must hold a ColumnDetail whose EntryAccessor picks the feature out
 * of the row's Features. Commitment rows give their AuditResults, and any other item gives null.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.Orders;

static class GetEntryExtension
{
    public static Feature? GetEntry(this GridViewCell cell)
    {
        if (cell.DataContext is PofOrderRow pofVin)
        {
            var columnDetail = cell.Column.Tag as ColumnDetail;

            return columnDetail?.EntryAccessor?.Invoke(columnDetail, pofVin.Features);
        }

        if (cell.DataContext is WholesaleOtdCommitment commitment)
        {
            return commitment.AuditResults;
        }

        return null;
    }

    public static Feature? GetEntry(this GridViewCellInfo cell)
    {
        if (cell.Item is PofOrderRow pofVin)
        {
            var columnDetail = cell.Column.Tag as ColumnDetail;
        
            return columnDetail?.EntryAccessor.Invoke(columnDetail, pofVin.Features);
        }

        if (cell.Item is WholesaleOtdCommitment commitment)
        {
            return commitment.AuditResults;
        }
        
        return null;
    }

    public static IColumnDetail? GetColumnDetail(this GridViewColumn column)
    {
        return column.Tag as IColumnDetail;
    }
}
