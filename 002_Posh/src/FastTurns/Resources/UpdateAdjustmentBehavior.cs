/*
 * A grid behavior that edits adjustment columns directly in the grid. A double-click adds 1 to an
 * integer cell with the left button and subtracts 1 with any other button. Backspace or Delete
 * clears the current column across all selected rows. Each change then triggers recalculation of
 * the affected totals. While the data provider reports a cell edit in progress, the key handler is
 * removed, so those keys reach the editor. It is added back when the edit ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using FastTurns.Shared;

using Microsoft.Xaml.Behaviors;

using Posh.Data;

using Serilog;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.VirtualGrid;

namespace Posh.FastTurns.Resources;

public class UpdateAdjustmentBehavior : Behavior<RadVirtualGrid> {
    private MouseButtonEventHandler? onCellDoubleClickEvent;
    private KeyEventHandler? onKeyDownEvent;

    /// <summary>
    /// Only these property names can be changed by click or delete, in addition to the column not
    /// being read-only.
    /// </summary>
    private static readonly HashSet<string> _allowedColumns
        = new HashSet<string>() {
            nameof(IFastTurn.DealerInventoryAdjustment),
            nameof(IFastTurn.DealerSalesAdjustment),
            nameof(IFastTurn.MarketAreaSalesAdjustment),
            nameof(IFastTurn.MarketAreaInventoryAdjustment),
            nameof(IFastTurn.RegionSalesAdjustment),
            nameof(IFastTurn.RegionInventoryAdjustment),
        };

    private readonly ILogger log;

    public UpdateAdjustmentBehavior() {
        log = Logging.ForContext(nameof(UpdateAdjustmentBehavior));
    }

    /// <summary>
    /// A hard cast, so it throws InvalidCastException if the grid's provider is of another type.
    /// </summary>
    public FastTurnDataProvider DataProvider
        => (FastTurnDataProvider)AssociatedObject.DataProvider;

    protected override void OnAttached() {
        base.OnAttached();
        onCellDoubleClickEvent = new MouseButtonEventHandler(OnCellDoubleClick);
        onKeyDownEvent = new KeyEventHandler(OnKeyDown);
        // Registered with handledEventsToo true, so the handler runs even for handled events, but
        // OnCellDoubleClick then returns when Handled is already set.
        AssociatedObject.AddHandler(RadVirtualGrid.PreviewMouseDoubleClickEvent, onCellDoubleClickEvent, true);
        AssociatedObject.AddHandler(RadVirtualGrid.PreviewKeyDownEvent, onKeyDownEvent, false);
        DataProvider.CellEditEnded += DataProvider_CellEditEnded;
        DataProvider.CellEditStarted += DataProvider_CellEditStarted;
    }

    private void DataProvider_CellEditStarted(object? sender, EventArgs e) {
        log.Verbose("CellEditStarted. Disabled DeleteKey event");
        AssociatedObject.RemoveHandler(RadVirtualGrid.PreviewKeyDownEvent, onKeyDownEvent);
    }

    private void DataProvider_CellEditEnded(object? sender, CellEditEndedEventArgs e) {
        log.Verbose("CellEditEnded. Enabled DeleteKey event");
        AssociatedObject.AddHandler(RadVirtualGrid.PreviewKeyDownEvent, onKeyDownEvent, false);
    }

    private void OnCellDoubleClick(object sender, MouseButtonEventArgs args) {
        if (args.Handled) {
            return;
        }

        VirtualGridCellInfo cell = AssociatedObject.FindCellOverMouse(args);
        if (cell.ColumnIndex == -1) {
            return;
        }

        // exit early to avoid implying that change are allowed on this column via mouse click
        // changes through DataProvider will still work and are allowed
        bool allowed = CanUpdateColumn(cell.ColumnIndex);
        if (!allowed) {
            return;
        }

        // Left button adds one, and right or middle subtracts one. For example, a cell of 3
        // becomes 4 on a left double-click.
        int delta = args.ChangedButton == MouseButton.Left ? 1 : -1;

        if (DataProvider.TryGetItemAt(cell.RowIndex, out IFastTurn? fastTurn)
            && DataProvider.ColumnCollection.TryGetColumn(cell.ColumnIndex, out IndexedColumn? column)) {
            object newValue = DataProvider.GetValue(fastTurn, column.PropertyName);
            if (newValue is int n) {
                int value = n + delta;
                fastTurn.TrySetValue(column.PropertyName, value);
            } else if (newValue is short s) {
                // The short result is cast back, so values outside the short range wrap rather
                // than throw in the default unchecked context.
                short value = (short)(s + delta);
                fastTurn.TrySetValue(column.PropertyName, value);
            } else {
                log.Warning("Can't Update Cell, '{value}' is not an integer", newValue);
            }
            // Runs even when the value was not an integer and nothing changed.
            fastTurn.Calculator?.UpdateTotalsAndCalculate();
        }

        // Set even when the row or column lookup failed, so later handlers see the click as
        // handled.
        args.Handled = true;
    }

    private void OnKeyDown(object sender, KeyEventArgs e) {
        if (e.Key is Key.Back or Key.Delete) {
            // Marks the key handled only when values were actually cleared.
            e.Handled = TryDeleteCellValues();
        }
    }

    /// <summary>
    /// checks out if the column by it's Index is allowed to be modified
    /// </summary>
    private bool CanUpdateColumn(int columnIndex) {
        if (!DataProvider.ColumnCollection.TryGetColumn(columnIndex, out IndexedColumn column)) {
            return false;
        }

        if (column.IsReadOnly) {
            log.Warning("Column[{index}] {name} is ReadOnly", columnIndex, column.PropertyName);
            return false;
        }

        return _allowedColumns.Contains(column.PropertyName);
    }

    protected override void OnDetaching() {
        AssociatedObject.RemoveHandler(RadVirtualGrid.PreviewMouseDoubleClickEvent, onCellDoubleClickEvent);
        AssociatedObject.RemoveHandler(RadVirtualGrid.PreviewKeyDownEvent, onKeyDownEvent);
        if (AssociatedObject.DataProvider is FastTurnDataProvider provider) {
            provider.CellEditEnded -= DataProvider_CellEditEnded;
            provider.CellEditStarted -= DataProvider_CellEditStarted;
        }
        base.OnDetaching();
    }

    /// <summary>
    /// Uses the current cell's column for every selected row. Selected cells in other columns clear
    /// only this column in their rows. Rows are deduplicated, and each distinct calculator
    /// recalculates once after all values are nulled.
    /// </summary>
    public bool TryDeleteCellValues() {
        HashSet<IFastTurnCalculation?> updates = new HashSet<IFastTurnCalculation?>();
        if (AssociatedObject.CurrentCellInfo == null) {
            return false;
        }
        int columnIndex = AssociatedObject.CurrentCellInfo.ColumnIndex;

        bool allowed = CanUpdateColumn(columnIndex);
        if (!allowed) {
            return false;
        }

        if (!DataProvider.ColumnCollection.TryGetColumn(columnIndex, out IndexedColumn column)) {
            return false;
        }

        if (column.IsReadOnly) {
            log.Warning("Can't delete cell, Column is ReadOnly");
        } else {
            foreach (int row in AssociatedObject.SelectedCells.Select(x => x.RowIndex)
                                                .Distinct()
                                                .ToArray()) {
                if (DataProvider.TryGetItemAt(row, out IFastTurn? fastTurn)) {
                    fastTurn.TrySetValue(column.PropertyName, null);
                    updates.Add(fastTurn.Calculator);
                }
            }

            foreach (IFastTurnCalculation? calc in updates) {
                calc?.UpdateTotalsAndCalculate();
            }

            return true;
        }

        return false;
    }
}
