/*
 * Turns global Ctrl shortcuts, received through the weak-reference messenger, into grid
 * navigation. Ctrl+S and Ctrl+A move to the next or previous row, and holding Shift keeps the
 * existing selection. Ctrl+Tab and Ctrl+Shift+Tab move between visible columns, and Ctrl+Alt+End
 * jumps to the last row. Row moves go through SelectAndScrollTo, which also sends the newly
 * selected order to other listeners.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Xaml.Behaviors;
using Posh.Messages;
using Posh.Orders;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.App.Resources;

public class HandleGlobalShortcutBehavior :
	Behavior<RadGridView>,
	IRecipient<GlobalShortcutMessage>
{
	public HandleGlobalShortcutBehavior()
	{
	}

	protected override void OnAttached()
	{
		// RegisterAll subscribes to each IRecipient message type this class implements.
		// UnregisterAll on detach stops messages reaching a grid that is no longer attached.
		WeakReferenceMessenger.Default.RegisterAll(this);
		base.OnAttached();
	}

	protected override void OnDetaching()
	{
		WeakReferenceMessenger.Default.UnregisterAll(this);
		base.OnDetaching();
	}

	public void Receive(GlobalShortcutMessage message)
	{
		if (!message.IsCtrlDown)
		{
			return;
		}
		if (message.Key is Key.Tab
			or Key.End
			or Key.A
			or Key.S)
		{
			// With no rows there is nothing to navigate to.
			if (AssociatedObject.Items.Count == 0)
			{
				return;
			}
			var currentCell = AssociatedObject.CurrentCellInfo;
			if (message.Key is Key.Down or Key.S)
			{
				SelectNextOrder(currentCell, message.IsShiftDown);
			}
			else if (message.Key is Key.Up or Key.A)
			{
				SelectPreviousOrder(currentCell, message.IsShiftDown);
			}
			else if (message.Key == Key.Tab)
			{
				if (message.IsShiftDown)
				{
					SelectColumn(currentCell, -1);
				}
				else
				{
					SelectColumn(currentCell, 1);
				}
			}
			else if (message.Key == Key.End)
			{
				if (message.IsAltDown)
				{
					AssociatedObject.Items.MoveCurrentToLast();
					SelectAndScrollTo(AssociatedObject, AssociatedObject.CurrentItem, false);
				}
			}
		}
	}

	/// <summary>
	/// Steps DisplayIndex by direction and recurses past hidden columns until it finds a visible
	/// one or reaches an edge. Example: the current column is at 2 and direction is 1; if column 3
	/// is hidden and column 4 is visible, column 4 becomes current. If no visible column lies
	/// before the edge, nothing changes. A cell with no column counts as index 0.
	/// </summary>
	private void SelectColumn(GridViewCellInfo cell, int direction)
	{
		if (cell == null)
		{
			return;
		}
		var index = (cell.Column?.DisplayIndex ?? 0) + direction;
		if (index < 0 || index >= AssociatedObject.Columns.Count)
		{
			return;
		}
		var column = AssociatedObject.ColumnFromDisplayIndex(index);
		var cellInfo = new GridViewCellInfo(cell.Item, column, AssociatedObject);
		if (column.IsVisible)
		{
			AssociatedObject.SelectedCells.Clear();
			AssociatedObject.SelectedCells.Add(cellInfo);
			AssociatedObject.CurrentCellInfo = cellInfo;
		}
		else
		{
			SelectColumn(cellInfo, direction);
		}
	}

	private void SelectPreviousOrder(GridViewCellInfo cell, bool preserveSelection)
	{
		// With no current cell, index 1 selects the first row. The first row (index 0) and an item
		// not found (-1) move nothing.
		int index = cell == null ? 1 : AssociatedObject.Items.IndexOf(cell.Item);
		if (index > 0)
		{
			SelectAndScrollTo(AssociatedObject, AssociatedObject.Items[index - 1], preserveSelection);
		}
	}

	private void SelectNextOrder(GridViewCellInfo cell, bool preserveSelection)
	{
		// With no current cell, or an item not found, the index is -1 and nothing moves. The last
		// row also stays put.
		int index = cell == null ? -1 : AssociatedObject.Items.IndexOf(cell.Item);
		if (index > -1 && index < AssociatedObject.Items.Count - 1)
		{
			SelectAndScrollTo(AssociatedObject, AssociatedObject.Items[index + 1], preserveSelection);
		}
	}

	/// <summary>
	/// Without preserveSelection, item and cell selection are cleared first. The current column is
	/// kept while moving to the new row, and the Contains check avoids adding the same cell twice.
	/// The row sent in the message is taken from the current cell, falling back to CurrentItem, and
	/// may be null.
	/// </summary>
	public static void SelectAndScrollTo(RadGridView grid, object o, bool preserveSelection)
	{
		if (!preserveSelection)
		{
			grid.SelectedItems.Clear();
			grid.SelectedCells.Clear();
		}
		if (grid.CurrentCell is not null)
		{
			GridViewColumn column = grid.CurrentCell.Column;
			GridViewCellInfo cell = new(o, column, grid);
			grid.CurrentCellInfo = cell;
			if (!grid.SelectedCells.Contains(cell))
			{
				grid.SelectedCells.Add(cell);
			}
		}
		grid.Select(new object[] { o });
		grid.Focus();
		grid.ScrollIntoViewAsync(o, e =>
		{
			e?.BringIntoView();
		});
		var row = grid.CurrentCell?.DataContext as PofOrderRow ?? grid.CurrentItem as PofOrderRow;
		SelectedOrderChangedMessage.Send(row);
	}
}
