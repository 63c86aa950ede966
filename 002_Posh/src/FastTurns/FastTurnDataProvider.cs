using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Posh.Core;
using Posh.Data;
using Posh.UI.IResizeableColumn;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.VirtualGrid;
#nullable enable

namespace Posh.FastTurns;

/// <summary>
/// The rows of a fast-turn grid and its columns (ColumnCollection): a grid column shows the
/// property of the column at its index. Changed values are pushed to the grid, a row's own as they
/// change and its calculator's rows when it completes. A committed edit sets the row's value and
/// recalculates it.
/// </summary>
public class FastTurnDataProvider : DataProvider, IFastTurnDataProvider, IResizeColumnDataProvder, IDisposable
{
    private readonly BulkObservableCollection<IFastTurn> fastTurns;
    private readonly HashSet<IFastTurnCalculation> calculators = new();

    public FastTurnDataProvider(BulkObservableCollection<IFastTurn> fastTurns) : base(fastTurns)
    {
        this.fastTurns = fastTurns;
        fastTurns.CollectionChanging += OnRowsChanging;
    }

    public ColumnCollection ColumnCollection { get; set; } = null!;

    public event EventHandler? CellEditStarted;
    public event EventHandler<CellEditEndedEventArgs>? CellEditEnded;

    RadVirtualGrid IResizeColumnDataProvder.ParentGrid => ParentGrid;

    public override IList<ItemPropertyInfo> ItemProperties => ColumnCollection.PropInfoList;

    /// <summary>
    /// Shows the rows in their sort order and fits the columns to them.
    /// </summary>
    public void DisplayFastTurnData(IEnumerable<IFastTurn> rows)
    {
        fastTurns.Clear();
        fastTurns.AddRange(rows.OrderBy(x => x.CustomSort));
        ColumnCollection.AutoResizeColumnWidths();
    }

    public void Clear()
    {
        fastTurns.Clear();
        ParentGrid?.ClearColumnFilters();
    }

    public IFastTurn GetItemAt(int rowIndex) =>
        rowIndex > -1 && rowIndex < Source.Count ? (IFastTurn)Source.GetItemAt(rowIndex) : null!;

    public bool TryGetItemAt(int rowIndex, out IFastTurn? fastTurn)
    {
        fastTurn = GetItemAt(rowIndex);
        return fastTurn is not null;
    }

    /// <summary>
    /// Read from the row's own type, as a border row is not of the columns' type.
    /// </summary>
    public object GetValue(IFastTurn fastTurn, string propertyName) =>
        fastTurn.GetType().GetProperty(propertyName)?.GetValue(fastTurn)!;

    public void ResetTemplate() => ParentGrid?.InvalidateMeasure();

    /// <summary>
    /// Column headers are the property names in words; border columns and rows have none.
    /// </summary>
    protected override void OnHeaderValueNeeded(HeaderValueEventArgs e)
    {
        e.Value = e.HeaderOrientation == VirtualGridOrientation.Vertical && ColumnCollection.TryGetColumn(e.Index, out var column) && !column.IsBorder
            ? Regex.Replace(column.PropertyName, "(?<=[a-z])(?=[A-Z])", " ")
            : null;
    }

    /// <summary>
    /// Fractions show as percentages; zeros show only with the ShowZeros setting. Border columns
    /// show nothing.
    /// </summary>
    protected override void OnCellValueNeeded(CellValueEventArgs e)
    {
        var fastTurn = GetItemAt(e.RowIndex);
        if (fastTurn is null || !ColumnCollection.TryGetColumn(e.ColumnIndex, out var column) || column.IsBorder)
        {
            e.Value = null;
            return;
        }

        var value = GetValue(fastTurn, column.PropertyName);
        if (!AppSettings.Default.ShowZeros && value is not null and not string && Convert.ToDecimal(value) == 0)
        {
            value = null;
        }
        e.Value = value is decimal fraction ? fraction.ToString("P0") : value;
    }

    /// <summary>
    /// An edit starts with the cell's own value, unformatted.
    /// </summary>
    protected override void OnEditCellValueNeeded(CellValueEventArgs e)
    {
        if (TryGetItemAt(e.RowIndex, out var fastTurn) && ColumnCollection.TryGetColumn(e.ColumnIndex, out var column))
        {
            e.Value = GetValue(fastTurn!, column.PropertyName);
        }
        CellEditStarted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A committed whole number, or an empty cell for none, is set on an editable column's row,
    /// which then recalculates.
    /// </summary>
    protected override void OnCellEditEnded(CellEditEndedEventArgs e)
    {
        var text = e.Value?.ToString();
        if (e.EditAction == VirtualGridEditAction.Commit
            && TryGetItemAt(e.RowIndex, out var fastTurn)
            && ColumnCollection.TryGetColumn(e.ColumnIndex, out var column) && !column.IsReadOnly
            && (string.IsNullOrWhiteSpace(text) || int.TryParse(text, out _)))
        {
            fastTurn!.TrySetValue(column.PropertyName, string.IsNullOrWhiteSpace(text) ? null : int.Parse(text));
            fastTurn.Calculator?.UpdateTotalsAndCalculate();
        }
        CellEditEnded?.Invoke(this, e);
    }

    private void OnRowsChanging(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (IFastTurn fastTurn in e.NewItems ?? e.OldItems!)
        {
            // Rows added in a range are announced twice, so the handlers are always removed first.
            fastTurn.PropertyChanged -= OnRowChanged;
            if (fastTurn.Calculator is not null && calculators.Remove(fastTurn.Calculator))
                fastTurn.Calculator.CalculationsCompleted -= OnCalculationsCompleted;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                fastTurn.PropertyChanged += OnRowChanged;
                if (fastTurn.Calculator is not null && calculators.Add(fastTurn.Calculator))
                    fastTurn.Calculator.CalculationsCompleted += OnCalculationsCompleted;
            }
        }
    }

    private void OnRowChanged(object? sender, PropertyChangedEventArgs e)
    {
        var row = IndexOf(sender);
        if (row > -1 && e.PropertyName is not null && ColumnCollection.TryGetColumn(e.PropertyName, out var column))
        {
            PushValue(row, column);
        }
    }

    private void OnCalculationsCompleted(object? sender, EventArgs e)
    {
        for (var row = 0; row < Source.Count; row++)
        {
            if (GetItemAt(row).Calculator == sender)
            {
                foreach (var column in ColumnCollection.Items.Where(x => x.IsVisible && !x.IsBorder))
                    PushValue(row, column);
            }
        }
    }

    private void PushValue(int row, IndexedColumn column)
    {
        if (ParentGrid is null || !ParentGrid.Dispatcher.CheckAccess())
        {
            return;
        }
        var value = new CellValueEventArgs(row, column.Index);
        OnCellValueNeeded(value);
        ParentGrid.PushCellValue(row, column.Index, value.Value);
    }

    private int IndexOf(object? row)
    {
        for (var i = 0; i < Source.Count; i++)
        {
            if (Source.GetItemAt(i) == row)
                return i;
        }
        return -1;
    }

    public void Dispose()
    {
        fastTurns.CollectionChanging -= OnRowsChanging;
        foreach (var fastTurn in fastTurns)
            fastTurn.PropertyChanged -= OnRowChanged;
        foreach (var calculator in calculators)
            calculator.CalculationsCompleted -= OnCalculationsCompleted;
        calculators.Clear();
    }
}

/// <summary>
/// Makes the data provider of a fast-turn grid, with the fast-turn columns.
/// </summary>
public static class FastTurnDataProviderFactory
{
    public static FastTurnDataProvider CreateDataProvider()
    {
        var provider = new FastTurnDataProvider(new BulkObservableCollection<IFastTurn>());
        var columns = new ColumnCollection(typeof(FastTurn));
        columns.ResizeColumnsDispatcher = new ResizeColumnsDispatcher(provider, columns);
        provider.ColumnCollection = columns;
        return provider;
    }
}
