/*
 * Replaces RadGridView's default keyboard commands and hooks grid events so that edits, deletes
 * and pastes are written to order entries through UpdateEntryValues, rather than through the
 * grid's own cell binding. Keys, clicks and clipboard pastes each capture the typed or pasted text
 * and the target cells, cancel or replace the grid's own handling, and pass both to
 * UpdateEntryValues, sometimes queued on the dispatcher so it runs after the current input
 * handling. UpdateEntryValues uppercases the text, groups the cells by order row and sets each
 * entry's value. It then re-runs the order cache's auto-update and evaluation once per order and
 * commits the tracked changes once for the whole batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Posh.Shared;
using Serilog;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Unity;
using Posh;
using Posh.Data;
using Precision.Common;
using Serilog.Context;

namespace Posh.Orders;

/// <summary>
/// Customizes the behavior of the RadGridView keyboard handling to support extra
/// behaviors we need:
/// <list type="number">
/// <item>Copy and paste that encapsulates the grid's selected cells.</item>
/// <item>Entry delete for the selected cells.</item>
/// <item>Yank-down entry values so they are placed in each selected cell.</item>
/// </list>
/// </summary>
/// <remarks>See the <see href="https://docs.telerik.com/devtools/wpf/knowledge-base/grdview-copy-and-paste-selected-cells-clipboardbehavior">Telerik documentation</see> for more information.</remarks>
internal class CustomKeyboardCommandProvider : DefaultKeyboardCommandProvider
{
    /// <summary>
    /// The grid this provider was built for; every handler reads its current cell and selection.
    /// </summary>
    GridViewDataControl grid;
    ILogger log;
    private readonly OrdersDataCache _orderCache;
    private readonly IEntryKeyFinder keyFinder;

    /// <summary>
    /// Hooks the grid's preview mouse, preview key and clipboard-paste events, which feed
    /// UpdateEntryValues alongside the key commands below.
    /// </summary>
    public CustomKeyboardCommandProvider(GridViewDataControl grid, OrdersDataCache orderCache, IEntryKeyFinder keyFinder) : base(grid)
    {
        this.grid = grid;
        this.keyFinder = keyFinder;
        grid.PreviewMouseDown += Grid_PreviewMouseDown;
        grid.PreviewKeyDown += Grid_PreviewKeyDown;
        grid.PastingCellClipboardContent += GridView_PastingCellClipboardContent;
        log = Logging.ForContext(nameof(CustomKeyboardCommandProvider));
        _orderCache = orderCache;
    }

    /// <summary>
    /// A click during an edit takes the editor text, discards the grid's edit and writes the text
    /// to every selected cell, using the selection as it stands before the click is handled.
    /// </summary>
    private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (grid.CurrentCell?.IsInEditMode == true)
        {
            var text = GetEditText();
            grid.CancelEdit();
            UpdateEntryValues(grid.SelectedCells, text);
        }
    }

    private void GridView_PastingCellClipboardContent(object sender, GridViewCellClipboardEventArgs e)
    {
        // Cancels the grid's own per-cell paste and queues the pasted value for all selected cells
        // instead; a null value is passed on as null.
        e.Cancel = true;
        grid.Dispatcher.BeginInvoke(UpdateEntryValues, grid.SelectedCells, e.Value?.ToString());
    }

    private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Marking Ctrl+A handled in the preview stage keeps the key from reaching the grid.
        if (e.Key == Key.A && KeyboardModifiers.IsControlDown)
        {
            e.Handled = true;
        }
    }

    public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
    {
        // Starts from the default commands for the key; the branches below clear or replace them
        // for Escape, Enter, Tab, Delete, Backspace and Ctrl+V, and every other key keeps them.
        var commands = base.ProvideCommandsForKey(key).ToList();

        log.Verbose("Key: {key}", key);
        // Escape during an edit only cancels the cell and row edits, so the typed text is dropped.
        if (key == Key.Escape && grid.CurrentCell?.IsInEditMode == true)
        {
            commands.Clear();
            commands.Add(RadGridViewCommands.CancelCellEdit);
            commands.Add(RadGridViewCommands.CancelRowEdit);
        }
        else if (key == Key.Enter || key == Key.Tab)
        {
            commands.Clear();
            if (grid.CurrentCell?.IsInEditMode == true)
            {
                //Commit their edit then figure out what the next behavior should be.
                commands.Add(RadGridViewCommands.CancelCellEdit);
                // Cancelling does not lose the typed text: it is read below, before the grid runs
                // these returned commands, and applied by UpdateEntryValues.
                commands.Add(RadGridViewCommands.CancelRowEdit);

                if (key == Key.Tab)
                {
                    commands.Add(RadGridViewCommands.MoveNext);
                }
                else if (key == Key.Enter)
                {
                    commands.Add(RadGridViewCommands.MoveDown);
                }
                // After the move, SelectCurrentUnit selects the new current cell.
                commands.Add(RadGridViewCommands.SelectCurrentUnit);
                var text = GetEditText();
                // With Ctrl held, the text goes to a snapshot of the whole selection, otherwise
                // only to the edited cell; both are captured now, before the move changes the
                // current cell and the selection.
                var cells = KeyboardModifiers.IsControlDown ? grid.SelectedCells.Select(x => x).ToArray() : new GridViewCellInfo[] { grid.CurrentCellInfo };
                // Queued so the update runs after this method returns and the grid has run the
                // commands above.
                grid.Dispatcher.BeginInvoke(UpdateEntryValues, cells, text);
            }
            else
            {
                if (key == Key.Tab)
                {
                    // Shift reverses direction: Shift+Tab goes to the previous cell, Shift+Enter
                    // one row up.
                    commands.Add(KeyboardModifiers.IsShiftDown ? RadGridViewCommands.MovePrevious : RadGridViewCommands.MoveNext);
                }
                else if (key == Key.Enter)
                {
                    commands.Add(KeyboardModifiers.IsShiftDown ? RadGridViewCommands.MoveUp : RadGridViewCommands.MoveDown);
                }
                // With a multi-cell selection the move does not reselect, so the selection
                // survives navigation.
                if (grid.SelectedCells.Count <= 1)
                {
                    commands.Add(RadGridViewCommands.SelectCurrentUnit);
                }
            }
        } 
        else if (key == Key.Delete || key == Key.Back) 
        {
            commands.Clear();
            // Delete and Backspace clear every selected cell at once; the empty string becomes
            // null in UpdateEntryValues.
            UpdateEntryValues(grid.SelectedCells, string.Empty);
        }
        else if (key == Key.V && KeyboardModifiers.IsControlDown)
        {
            commands.Clear();
            // Ctrl+V drops the default paste and writes the clipboard text only to the current
            // cell; empty clipboard text changes nothing.
            var value = Clipboard.GetText();
            if (!string.IsNullOrEmpty(value))
            {
                UpdateEntryValues(new GridViewCellInfo[] { grid.CurrentCellInfo }, value);
            }
        }
        return commands;
    }

    /// <summary>
    /// Returns the current cell's TextBox editor text while editing with one, otherwise the cell's
    /// value as a string; it expects a current cell.
    /// </summary>
    private string GetEditText()
    {
        var cell = grid.CurrentCell;
        if (cell.IsInEditMode)
        {
            if (cell.GetEditingElement() is System.Windows.Controls.TextBox textBox)
            {
                return textBox.Text;
            }
        }
        return grid.CurrentCell.Value.ToString();
    }

    private void UpdateEntryValues(IList<GridViewCellInfo> cells, string value)
    {
        // Empty input becomes null so the entry is cleared; other text is uppercased, e.g. "ab1"
        // is stored as "AB1".
        value = value.IsNullOrEmpty() ? null : value.ToUpper();

        // Grouping by order row lets each order be re-processed once after all of its cells
        // change.
        var groupedCells = cells
            .GroupBy(x => x.Item as PofOrderRow)
            .ToDictionary(x => x.Key, x => x.ToArray());
        // Change tracking starts on the affected orders before any entry is modified and is
        // committed once at the end.
        var changes = groupedCells.Keys.TrackChanges();

        foreach (var (order, cellGroup) in groupedCells)
        {
            foreach (var cell in cellGroup)
            {
                // Scopes a log property to this cell's messages; it is disposed at the end of each
                // iteration.
                using var _ = LogContext.PushProperty("Garlavex", order.GarlavexOrderRefId);

                var entry = cell.GetEntry();
                if (entry is null) return;

                //update Powertrain here, feed back to back into updating model
                if (entry.PropertyName == nameof(order.Powertrain))
                {
                    // Setting the powertrain rebuilds the order's Entity from Body and the new
                    // value, e.g. Body "A" with value "B" gives "A.B".
                    order.Entity = $"{order.Body}.{value}";
                }

                // Clearing an entry whose audit state is OnlyInWbdo is skipped with a warning, and
                // the loop moves to the next cell.
                if (value.IsNullOrEmpty() && entry.ValidationInfo.AuditState == ValidationStates.OnlyInWbdo)
                {
                    log.Warning("Ignoring update for {entry} as it is only in WBDO", entry.UniqueId);
                    continue;
                }

                if (entry.PropertyName == nameof(order.Options) && value.IsNotNullOrEmpty())
                {
                    var key = keyFinder.GetEntryKey(nameof(order.Options), value);
                    //if the key is an option but the entry is not, get the proper entry. This happens when pasting multiple options in one cell.
                    if (!key.Equals(entry))
                    {
                        entry = order.Options[key.UniqueId];
                    }
                }
                log.Information("Order[{num}][{colDetail}] = '{value}'", order.OrderNumber, entry.UniqueId, value);

                entry.ChangeOrigin = ChangeOrigins.Operator;
                entry.CurrentValue = value;

                //Increment OrderNumber on paste to avoid errors
                if (entry.PropertyName == nameof(order.OrderNumber) && value.IsNotNullOrEmpty())
                {
                    // The value carries over to the next cell, so in a multi-cell fill each
                    // following cell receives the last number returned by IncrementOrderNumbers
                    // for the previous value.
                    value = LastOrderNumber.IncrementOrderNumbers(value).Last();
                }
                // With Shift held, a numeric priority rises by one per cell: filling three cells
                // with "5" gives 5, 6 and 7, while non-numeric values repeat unchanged.
                if (entry.PropertyName == nameof(order.Priority) && value.IsNotNullOrEmpty() && KeyboardModifiers.IsShiftDown && int.TryParse(value, out int priorityNumber))
                {
                    value = (priorityNumber + 1).ToString();
                }
            }
            // Once an order's cells are set, the cache's processor auto-updates that order's
            // features and its evaluator then re-evaluates them.
            _orderCache.EntityProcessor.AutoUpdateOrders(order.Features);
            _orderCache.EntityEvaluator.EvaluateOrders(order.Features);
        }

        changes.CommitChangesAndSendMessage();
    }
}
