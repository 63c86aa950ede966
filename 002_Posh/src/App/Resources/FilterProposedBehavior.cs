/*
 * Extends the double-click filter so that the row under the current cell stays in view and
 * selected after a filter is applied. That row is scrolled back into view when the column's filter
 * is cleared. Double-clicks on null values apply no filter.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.App.Resources;

public class FilterProposedBehavior : FilterOnDoubleClickBehavior
{
	private object previousSelectedItem;

	protected override void ApplyFilter(GridViewColumn column, string value, bool allowClear)
	{
		// The item is captured before filtering, because filtering can change which cell is
		// current.
		previousSelectedItem = AssociatedObject.CurrentCell?.DataContext;
		base.ApplyFilter(column, value, allowClear);
		AssociatedObject.ScrollIntoViewAsync(previousSelectedItem, e =>
		{
			e.BringIntoView();
			AssociatedObject.SelectedItem = previousSelectedItem;
		});
	}

	protected override void OnDataCellDoubleClicked(GridViewCell cell, object value)
	{
		if (value is null)
		{
			return;
		}
		base.OnDataCellDoubleClicked(cell, value);
	}

	protected override void ClearFiltersOnColumn(GridViewColumn column)
	{
		if (previousSelectedItem is not null)
		{
			AssociatedObject.ScrollIntoViewAsync(previousSelectedItem, e => e.BringIntoView());
		}
		base.ClearFiltersOnColumn(column);
	}
}
