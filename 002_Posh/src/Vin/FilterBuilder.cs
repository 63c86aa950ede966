/*
 * Builds and applies distinct-value column filters on a RadVirtualGrid whose DataProvider is a
 * VinDataProvider. Public methods edit per-column ColumnFilterDescriptor objects that are fetched
 * from the grid and kept in a cache keyed by column index. Most of them return the builder so
 * edits can be chained. Nothing reaches the data until ApplyFilters pushes every cached descriptor
 * to the data provider. ToggleCustomFilter and ToggleFSeriesBodyFilter are preset toggles: they
 * find their columns by header name in VinDataProvider.ColumnOrder, edit the Available, Status or
 * Body filters, and then apply.
 */
using System.Windows.Input;
using System.Windows.Threading;
using Serilog;
using Posh.App.Core;
using Precision.Common;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.VirtualGrid;
using Telerik.Windows.Data;

namespace Posh.Vin;

public class FilterBuilder
{
    private readonly RadVirtualGrid _grid;
    private readonly VinDataProvider _dataProvider;
    /// <summary>
    /// Descriptors already fetched from the grid, keyed by column index; only these are sent to the
    /// data provider by ApplyFilters.
    /// </summary>
    private readonly Dictionary<int, ColumnFilterDescriptor> _columnFilters;

    public bool HasFilters { get; private set; }

    public FilterBuilder(RadVirtualGrid grid)
    {
        _grid = grid;
        // The as cast leaves this null if the grid uses any other provider type.
        _dataProvider = grid.DataProvider as VinDataProvider;
        _columnFilters = new Dictionary<int, ColumnFilterDescriptor>();
    }

    public static FilterBuilder Create(RadVirtualGrid grid) =>
        new(grid);

    /// <summary>
    /// Clear acts on the grid directly and needs no descriptor; a columnIndex of -1 clears every
    /// column. Add and Remove change the distinct values of that column's descriptor, and do
    /// nothing when the grid has no descriptor for the index. Returns this so calls can be chained,
    /// as ToggleCustomFilter does.
    /// </summary>
    public FilterBuilder UpdateDistinctFilter(FilterMessageActions action, int columnIndex, object value = null)
    {
        if (action == FilterMessageActions.Clear)
        {
            if (columnIndex == -1)
            {
                _grid.ClearColumnFilters();
            }
            else
            {
                _grid.ClearFiltersForColumn(columnIndex);
            }
        }
        else if (TryGetFilterDescriptor(columnIndex, out var filterDescriptor))
        {
            var filter = filterDescriptor.DistinctFilter;

            if (action == FilterMessageActions.Remove)
            {
                filter.RemoveDistinctValue(value);
            }
            else if (action == FilterMessageActions.Add)
            {
                filter.AddDistinctValue(value);
            }
        }

        return this;
    }

    public FilterBuilder ToggleFilter(int columnIndex, object value)
    {
        if (TryGetFilterDescriptor(columnIndex, out var filterDescriptor))
        {
            // Values are compared by their ToString text, so a selected 5 and an incoming "5"
            // count as the same value; a null matches only a null.
            if (filterDescriptor.DistinctFilter.DistinctValues.Any(x => x?.ToString() == value?.ToString()))
            {
                UpdateDistinctFilter(FilterMessageActions.Remove, columnIndex, value);
            }
            else
            {
                UpdateDistinctFilter(FilterMessageActions.Add, columnIndex, value);
            }
        }

        return this;
    }

    public void ApplyFilters()
    {
        foreach (var filter in _columnFilters.Values)
        {
            _dataProvider.ApplyFilter(filter);
        }

        // Widths are recalculated at ApplicationIdle priority, so this runs after the grid has
        // finished the work queued by the filter changes.
        _grid.Dispatcher.BeginInvoke(() =>
        {
            _dataProvider.SetGridColumnWidths();
        }, DispatcherPriority.ApplicationIdle);
    }

    private bool TryGetFilterDescriptor(int columnIndex, out ColumnFilterDescriptor filter)
    {
        // A cache hit returns the stored descriptor; otherwise the grid is asked and a non-null
        // answer is cached, so later calls for that index reuse the same object.
        if (!_columnFilters.TryGetValue(columnIndex, out filter))
        {
            filter = _grid.GetFilterDescriptorForColumn(columnIndex);

            if (filter == null)
            {
                filter = _grid.GetFilterDescriptorForColumn(columnIndex);
            }

            if (filter != null)
                _columnFilters.Add(columnIndex, filter);
        }

        return filter != null;
    }

    public void ToggleCustomFilter(CustomFilters state)
    {
        try
        {
            // Both columns are looked up by name; if either is missing or has no descriptor, the
            // call returns without touching any filter.
            var availableColumnIndex = VinDataProvider.ColumnOrder.GetColumnIndex("Available");
            var statusColumnIndex = VinDataProvider.ColumnOrder.GetColumnIndex("Status");

            if (availableColumnIndex == -1 || statusColumnIndex == -1)
            {
                return;
            }

            var availableFilter = _grid.GetFilterDescriptorForColumn(availableColumnIndex);
            var statusFilter = _grid.GetFilterDescriptorForColumn(statusColumnIndex);

            if (availableFilter == null || statusFilter == null)
            {
                return;
            }

            // Active clears Status and keeps rows whose Available value is "x". Sold keeps Status
            // "Sold" together with Available " " (a single space). Off clears both. Each clear
            // comes before its add, so the new value replaces the earlier selection instead of
            // joining it.
            if (state == CustomFilters.Active)
            {
                UpdateDistinctFilter(FilterMessageActions.Clear, statusColumnIndex)
                .UpdateDistinctFilter(FilterMessageActions.Clear, availableColumnIndex)
                .UpdateDistinctFilter(FilterMessageActions.Add, availableColumnIndex, "x");
            }
            else if (state == CustomFilters.Sold)
            {
                UpdateDistinctFilter(FilterMessageActions.Clear, statusColumnIndex)
                .UpdateDistinctFilter(FilterMessageActions.Add, statusColumnIndex, "Sold")
                .UpdateDistinctFilter(FilterMessageActions.Clear, availableColumnIndex)
                .UpdateDistinctFilter(FilterMessageActions.Add, availableColumnIndex, " ");
            }
            else if (state == CustomFilters.Off)
            {
                UpdateDistinctFilter(FilterMessageActions.Clear, statusColumnIndex)
                .UpdateDistinctFilter(FilterMessageActions.Clear, availableColumnIndex);
            }

            ApplyFilters();
        }
        catch (Exception e)
        {
            // Any failure, including one thrown by ApplyFilters, is logged with the requested
            // state and not rethrown.
            Log.Error(e, "ToggleFilterOnAvailableColumn state=='{state}' Failed", state);
        }
    }

    public void ToggleFSeriesBodyFilter(Key key)
    {
        var columnIndex = VinDataProvider.ColumnOrder.GetColumnIndex("Body");

        var valueSet = new HashSet<string>();
        var updatedSet = new HashSet<string>();

        if (TryGetFilterDescriptor(columnIndex, out var filter))
        {
            // The current selection is captured as text before every value is removed, so the
            // filter always starts this step empty.
            valueSet = filter.DistinctFilter.DistinctValues.Select(x => x?.ToString()).ToHashSet();

            foreach (var value in filter.DistinctFilter.DistinctValues.ToArray())
            {
                filter.DistinctFilter.RemoveDistinctValue(value);
            }
        }

        if (key == Key.T)
        {
            updatedSet = new HashSet<string>(new[] { "W2B", "W3B", "W3D" });
        }
        else if (key == Key.B)
        {
            updatedSet = new HashSet<string>(new[] { "F2B", "W2B", "W3B", "W3D", "X2B", "W4D" });
        }

        // Acts as a toggle: if the old selection equals the preset, the filter stays cleared;
        // otherwise the preset is added. For example, pressing T while exactly W2B, W3B and W3D
        // are selected clears the filter, while pressing B instead replaces them with the
        // six-value set. Any other key gives an empty preset, so the filter ends cleared.
        if (!valueSet.SetEquals(updatedSet))
        {
            foreach (var value in updatedSet)
            {
                UpdateDistinctFilter(FilterMessageActions.Add, columnIndex, value);
            }
        }

        ApplyFilters();
    }
}
