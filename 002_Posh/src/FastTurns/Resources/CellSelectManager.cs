/*
 * Turns a mouse drag over a Telerik RadVirtualGrid into a rectangular cell-region selection
 * anchored at a starting cell. StartSelection records the anchor, hooks the grid's preview mouse,
 * double-click and selection-changing events once per session, and subscribes MouseMove. Each move
 * with the left button held selects the rectangle between the anchor and the cell under the
 * pointer. Releasing the button pauses by unhooking only MouseMove, so a later Ctrl or Shift click
 * can resume through TryResumeSelection. Any other click, a double-click or a failed region
 * cancels, resetting the grid to single-row selection; a plain click also raises
 * SelectionRestarted.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Precision.Common;
using Serilog;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.VirtualGrid;
#nullable enable

namespace Posh.FastTurns.Resources
{
	public class CellSelectManager : IDisposable
	{
		private readonly RadVirtualGrid _grid;
		/// <summary>
		/// Corner that every region is drawn from; set by StartSelection only when given a non-null
		/// cell, and cleared by CancelSelection.
		/// </summary>
		private VirtualGridCellInfo? anchorCell;
		private readonly ILogger log;

		/// <summary>
		/// Raised after a click that could not resume cancels the session, passing that click on so
		/// a listener can begin tracking a new drag.
		/// </summary>
		public event EventHandler<MouseEventArgs>? SelectionRestarted;

		/// <summary>
		/// True from the StartSelection that hooks the events until CancelSelection.
		/// </summary>
		public bool Enabled { get; private set; } = false;

		public CellSelectManager(RadVirtualGrid vg)
		{
			log = Logging.ForContext("CellSelectManager");
			_grid = vg;
		}

		/// <summary>
		/// Ending a drag only unhooks MouseMove; the anchor and the other hooks stay so a modifier
		/// click can resume the same session.
		/// </summary>
		private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			PauseSelection();
			e.Handled = true;
		}

		private void OnMouseMove(object? sender, MouseEventArgs e)
		{
			// A move with the button already up, for example after a release outside the grid,
			// pauses instead of extending the region.
			if (e.LeftButton != MouseButtonState.Pressed)
			{
				PauseSelection();
				return;
			}

			UpdateSelection(_grid.FindCellOverMouse(e));
		}

		private void OnSelectedCellsChanging(object? sender, VirtualGridSelectedCellsChangingEventArgs e)
		{
			if (KeyboardModifiers.IsAltDown && e.RemovedCells.Any())
			{
				// Altering the selection manually breaks VG's internal state - so just don't remove the cell
				// Modifying the SelectedCells collection doesn't work either, so don't try
				e.Cancel = true;
				log.Debug("Don't unselect cell");
			}
		}

		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Alt clicks are left to the grid's own handling and keep the current session intact.
			if (KeyboardModifiers.IsAltDown)
			{
				return;
			}

			log.Verbose("Multi-Cell PreviewLeftButtonDown");
			// A Ctrl or Shift click on a data cell resumes the session; anything else ends it and
			// hands the click to SelectionRestarted listeners.
			if (!TryResumeSelection(_grid.FindCellOverMouse(e)))
			{
				CancelSelection();
				SelectionRestarted?.Invoke(this, e);
			}
		}

		private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			log.Verbose("OnPreviewMouseDoubleClick");
			CancelSelection();
			e.Handled = true;
		}

		/// <summary>
		/// With Ctrl and Shift held, extends from the existing anchor to currentCell; with Ctrl
		/// alone, selects startingCell as a one-cell region; without Ctrl, does nothing. It neither
		/// hooks events nor sets the anchor.
		/// </summary>
		public void StartSelection(VirtualGridCellInfo? startingCell, VirtualGridCellInfo? currentCell = null)
		{
			log.Verbose("StartSelection w/ 2 Cells");
			if (KeyboardModifiers.IsControlDown)
			{
				if (KeyboardModifiers.IsShiftDown)
				{
					UpdateSelection(currentCell);
					return;
				}

				var region = startingCell.CreateRegion(startingCell);
				_grid.SelectCellRegion(region);
			}
		}

		public void StartSelection(VirtualGridCellInfo? startingCell)
		{
			// A null cell keeps the current anchor, which is how a Shift resume extends from the
			// earlier corner.
			if (startingCell != null)
			{
				anchorCell = startingCell;
			}

			if (Enabled is false)
			{
				log.Verbose("Multi-Cell anchorCell {@cell}", startingCell);

				// Start listening to mouse events that are needed for cell selection
				_grid.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
				_grid.PreviewMouseUp -= OnPreviewMouseUp;
				_grid.SelectedCellsChanging -= OnSelectedCellsChanging;
				_grid.PreviewMouseDoubleClick -= OnPreviewMouseDoubleClick;
				Enabled = true;
				_grid.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
				_grid.PreviewMouseUp += OnPreviewMouseUp;
				_grid.SelectedCellsChanging += OnSelectedCellsChanging;
				_grid.PreviewMouseDoubleClick += OnPreviewMouseDoubleClick;
				log.Verbose("Multi-Cell now listening to events");
			}
			else
			{
				log.Verbose("Multi-Cell select resumed");
			}

			// MouseMove is added on every call, resumes included, because PauseSelection removed
			// it.
			_grid.MouseMove += OnMouseMove;
		}

		/// <summary>
		/// Returns false for a cell outside the data area or for a click with neither Ctrl nor
		/// Shift. Ctrl moves the anchor to the clicked cell; Shift keeps the old anchor so the next
		/// move extends from it.
		/// </summary>
		public bool TryResumeSelection(VirtualGridCellInfo? newCell)
		{
			if (newCell.HasRowAndColumn() is false)
			{
				return false;
			}

			if (KeyboardModifiers.IsControlDown)
			{
				StartSelection(newCell);
			}
			else if (KeyboardModifiers.IsShiftDown)
			{
				StartSelection(null);
			}
			else
			{
				return false;
			}

			log.Verbose("Multi-Cell select resumed {@cell}", newCell);
			return true;
		}

		private void PauseSelection()
		{
			_grid.MouseMove -= OnMouseMove;
			log.Verbose("Multi-Cell select paused");
		}

		public void UpdateSelection(VirtualGridCellInfo? newCell)
		{
			// Nothing to do while the pointer is still on the anchor; two nulls also count as the
			// same.
			if (newCell.IsSame(anchorCell))
			{
				return;
			}

			try
			{
				// Any exception from building or applying the region ends the whole session.
				var region = anchorCell.CreateRegion(newCell);
				_grid.SelectCellRegion(region);
			}
			catch
			{
				log.Warning("Failed to select region");
				CancelSelection();
			}
		}

		/// <summary>
		/// Resets the grid to single-row selection and unhooks every handler, so the next
		/// mouse-down goes through the owner's normal tracking again.
		/// </summary>
		private void CancelSelection()
		{
			log.Verbose("Multi-Cell select cancelled");
			Enabled = false;
			anchorCell = null;
			_grid.SelectionUnit = VirtualGridSelectionUnit.Row;
			_grid.SelectionMode = SelectionMode.Single;
			_grid.MouseMove -= OnMouseMove;
			_grid.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
			_grid.PreviewMouseUp -= OnPreviewMouseUp;
			_grid.SelectedCellsChanging -= OnSelectedCellsChanging;
			_grid.PreviewMouseDoubleClick -= OnPreviewMouseDoubleClick;
		}

		public void Dispose()
		{
			_grid.MouseMove -= OnMouseMove;
			_grid.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
			_grid.PreviewMouseUp -= OnPreviewMouseUp;
		}
	}

	public static class SelectCells_Extensions
	{
		/// <summary>
		/// The cell under the mouse; its row or column is -1 when the mouse is not over a data cell.
		/// </summary>
		public static VirtualGridCellInfo FindCellOverMouse(this RadVirtualGrid grid, MouseEventArgs e)
		{
			var (rowIndex, columnIndex) = App.VirtualGridExtensions.GetRowColumnFromMousePosition(grid, e);
			return new VirtualGridCellInfo(rowIndex, columnIndex, grid);
		}

		public static bool HasRowAndColumn(this VirtualGridCellInfo? cell)
		{
			// An index of -1 marks a position outside the data cells, such as a header or empty
			// space.
			return cell is not null && cell.RowIndex > -1 && cell.ColumnIndex > -1;
		}

		/// <summary>
		/// Same row and column; two nulls count as the same.
		/// </summary>
		public static bool IsSame(this VirtualGridCellInfo? cell, VirtualGridCellInfo? other)
		{
			return cell?.RowIndex == other?.RowIndex && cell?.ColumnIndex == other?.ColumnIndex;
		}

		/// <summary>
		/// Turns two corners given in any order into a top-left origin plus an inclusive width and
		/// height: cells at row 5, column 2 and row 3, column 4 give left 2, top 3, width 3 and
		/// height 3.
		/// </summary>
		public static CellRegion CreateRegion(this VirtualGridCellInfo firstCell, VirtualGridCellInfo secondCell)
		{
			var left = Math.Min(firstCell.ColumnIndex, secondCell.ColumnIndex);
			var right = Math.Max(firstCell.ColumnIndex, secondCell.ColumnIndex);

			var top = Math.Min(firstCell.RowIndex, secondCell.RowIndex);
			var bottom = Math.Max(firstCell.RowIndex, secondCell.RowIndex);

			return new CellRegion(left, top, right - left + 1, bottom - top + 1);
		}
	}
}
