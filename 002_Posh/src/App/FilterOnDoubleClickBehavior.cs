using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.App;

/// <summary>
/// Double-clicking a data cell filters its column to the cell's value; double-clicking a value the
/// column is already filtered on clears the column's filter.
/// </summary>
public class FilterOnDoubleClickBehavior : Behavior<RadGridView>
{
    protected override void OnAttached()
    {
        AssociatedObject.MouseDoubleClick += OnMouseDoubleClick;
        base.OnAttached();
    }

    protected override void OnDetaching()
    {
        AssociatedObject.MouseDoubleClick -= OnMouseDoubleClick;
        base.OnDetaching();
    }

    private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        var element = e.OriginalSource as DependencyObject;
        while (element is not null and not GridViewCell)
            element = VisualTreeHelper.GetParent(element);

        if (element is GridViewCell { Column: not null } cell && !ShouldIgnoreColumns(cell.Column.UniqueName))
            OnDataCellDoubleClicked(cell, cell.Value);
    }

    /// <summary>
    /// Columns named here are not filtered by a double-click.
    /// </summary>
    protected virtual bool ShouldIgnoreColumns(string columnName) => false;

    protected virtual void OnDataCellDoubleClicked(GridViewCell cell, object value)
    {
        ApplyFilter(cell.Column, value?.ToString(), excludeFilter: true);
    }

    /// <summary>
    /// Adds the value to the column's filter. With excludeFilter the value replaces the column's
    /// filter instead, and a value already in it clears the column's filter.
    /// </summary>
    protected virtual void ApplyFilter(GridViewColumn column, string value, bool excludeFilter)
    {
        var filter = column.ColumnFilterDescriptor.DistinctFilter;
        if (excludeFilter)
        {
            if (filter.DistinctValues.Contains(value))
            {
                ClearFiltersOnColumn(column);
                return;
            }
            filter.Clear();
        }
        filter.AddDistinctValue(value);
    }

    protected virtual void ClearFiltersOnColumn(GridViewColumn column)
    {
        column.ClearFilters();
    }

    protected void ClearFiltersOnAllColumns()
    {
        foreach (var column in AssociatedObject.Columns)
            column.ClearFilters();
    }

    protected void ClearValueFromFilter(GridViewColumn column, string value)
    {
        column.ColumnFilterDescriptor.DistinctFilter.RemoveDistinctValue(value);
    }
}
