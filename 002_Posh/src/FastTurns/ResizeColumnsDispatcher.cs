/*
 * Batches column auto-size requests on a DispatcherTimer and applies them in one pass on the next
 * tick. Requests come from ColumnCollection.AutoResizeColumnWidths and from any column visibility
 * change. Each tick resets the grid template if the batch holds hidden or fixed-width columns. It
 * then fits each visible auto-size column to its content through the provider's grid.
 */
using Posh.UI.IResizeableColumn;
using Precision.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using static Serilog.Log;

namespace Posh.FastTurns;

public class ResizeColumnsDispatcher
{
    private readonly IResizeColumnDataProvder _parent;
    private readonly DispatcherTimer _timer = new DispatcherTimer();


    private readonly int DELAY_MS = 100;

    /// <summary>
    /// Collects pending columns between ticks; the set drops a column queued twice before a tick.
    /// </summary>
    private readonly HashSet<IndexedColumn> _columnsToResize = new HashSet<IndexedColumn>();
    public ResizeColumnsDispatcher(IResizeColumnDataProvder parent, ColumnCollection columnCollection)
    {
        _parent = parent;
        _timer.Interval = TimeSpan.FromMilliseconds(DELAY_MS);
        _timer.Tick += timer_Tick;
        columnCollection.ColumnVisibilityChanged += ColumnCollection_ColumnVisibilityChanged;
    }

    public void InvokeSetGridColumnWidths(params IndexedColumn[] columnsToResize)
    {
        columnsToResize.ForEach(x => _columnsToResize.Add(x));
        // Starting the timer defers the work, so calls arriving before the tick are handled
        // together.
        _timer.Start();
    }

    private void ColumnCollection_ColumnVisibilityChanged(object sender, EventArgs e)
    {
        this.InvokeSetGridColumnWidths(sender as IndexedColumn);
    }

    private void timer_Tick(object sender, EventArgs e)
    {
        UpdateColumnsWidths();
    }

    private void UpdateColumnsWidths()
    {
        // Stopping first makes the timer fire once per batch, not every 100 ms.
        _timer.Stop();
        var columns = _columnsToResize.ToArray();
        lock(_columnsToResize)
        {
            _columnsToResize.Clear();
        }

        // A hidden or fixed-width column in the batch makes the layout reset, not refit.
        if(columns.Any(x => x.IsVisible == false) || columns.Any(x => x.IsAutoSize == false))
        {
            _parent.ResetTemplate();
        }
        foreach (var indexedColumn in columns)
        {
            if(indexedColumn.IsVisible && indexedColumn.IsAutoSize)
            {
                indexedColumn.Width = _parent.ParentGrid.FitColumnWidthToContent(indexedColumn.Index);
                Verbose("Column {column} AutoSized to {width}", indexedColumn.PropertyName, indexedColumn.Width);
            }
        }
    }
}
