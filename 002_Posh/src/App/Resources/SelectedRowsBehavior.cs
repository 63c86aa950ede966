/*
 * Mirrors the grid's cell selection into a bound list of rows and announces changes to the current
 * order. On each selection change the list is cleared and refilled with the distinct PofOrderRow
 * items of the selected cells. When cells are added and the current cell's row differs from the
 * last one announced, SelectedOrderChangedMessage is sent.
 */
using Microsoft.Xaml.Behaviors;
using Posh.Messages;
using Posh.Orders;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.App.Resources;

public class SelectedRowsBehavior : Behavior<RadGridView>
{
	public static readonly DependencyProperty SelectedRowsProperty =
		DependencyProperty.Register(nameof(SelectedRows), typeof(List<PofOrderRow>), typeof(SelectedRowsBehavior), new PropertyMetadata(null));

	public List<PofOrderRow> SelectedRows
	{
		get { return (List<PofOrderRow>)GetValue(SelectedRowsProperty); }
		set { SetValue(SelectedRowsProperty, value); }
	}

	/// <summary>
	/// The last row announced; reselecting cells within the same row sends no new message.
	/// </summary>
	private PofOrderRow _currentRow { get; set; }

	protected override void OnAttached()
	{
		AssociatedObject.SelectedCellsChanged += AssociatedObject_SelectedCellsChanged;
		base.OnAttached();
	}

	private void AssociatedObject_SelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
	{
		SetSelectedRows();
		if (e.AddedCells.Count > 0)
		{
			SetCurrentRow();
		}
	}

	private void SetSelectedRows()
	{
		// The bound list is refilled in place rather than replaced, so it must be set before
		// selection changes.
		var selectedRows = SelectedRows;
		selectedRows.Clear();
		// Items of other types are dropped, and Distinct folds several cells of one row into one
		// entry. Example: three cells in row A and one in row B give two rows.
		var rows = AssociatedObject.SelectedCells.Select(x => (object)x.Item).OfType<PofOrderRow>().Distinct();
		Log.Debug($"Selected {rows.Count()} rows");
		selectedRows.AddRange(rows);
	}

	private void SetCurrentRow()
	{
		var currentCell = AssociatedObject.CurrentCell;
		if (currentCell?.DataContext is PofOrderRow row && row != _currentRow)
		{
			_currentRow = row;
			SelectedOrderChangedMessage.Send(row);
		}
	}

	protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
	{
		// Stores the new value of whichever dependency property changed; the cast yields null for
		// values that are not a List<PofOrderRow>.
		SelectedRows = e.NewValue as List<PofOrderRow>;
		base.OnPropertyChanged(e);
	}

	protected override void OnDetaching()
	{
		AssociatedObject.SelectedCellsChanged -= AssociatedObject_SelectedCellsChanged;
		base.OnDetaching();
	}
}
