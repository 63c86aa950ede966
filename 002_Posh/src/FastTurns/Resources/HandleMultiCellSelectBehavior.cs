/*
 * Decides when a left-button drag on the grid should switch from row selection to cell-region
 * selection, then hands the drag to a CellSelectManager. A mouse-down records the cell under the
 * pointer and starts watching moves and button-up. The first move onto a different cell switches
 * the grid to extended cell selection and starts the manager from the recorded cell. Button-up or
 * leaving the grid stops watching; while the manager is enabled it handles clicks itself, coming
 * back here through SelectionRestarted when a click cancels it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Precision.Common;
using Serilog;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.VirtualGrid;
#nullable enable

namespace Posh.FastTurns.Resources
{
	public class HandleMultiCellSelectBehavior : Behavior<RadVirtualGrid>
	{
		private readonly ILogger log;
		private CellSelectManager? cellSelectManager;
		/// <summary>
		/// Cell under the mouse-down that began tracking; becomes the manager's anchor.
		/// </summary>
		private VirtualGridCellInfo? startingCell;

		public HandleMultiCellSelectBehavior()
		{
			log = Logging.ForContext("HandleMultiCellSelectBehavior");
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			cellSelectManager = new CellSelectManager(this.AssociatedObject);
			cellSelectManager.SelectionRestarted += Restarted;
			this.AssociatedObject.PreviewMouseLeftButtonDown += OnMouseDown;
			this.AssociatedObject.MouseLeave += OnMouseLeave;
		}

		private void Restarted(object? sender, MouseEventArgs e)
		{
			StartTrackingMovement(e);
		}

		private void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			StartTrackingMovement(e);
		}

		private void OnMouseMoving(object? sender, MouseEventArgs e)
		{
			// The result is ignored here; the call matters for its side effect of starting cell
			// selection.
			CanStartMultiSelect(e);
		}

		private void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			StopTrackingMouseEvents();
		}

		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			StopTrackingMouseEvents();
		}

		private void StartTrackingMovement(MouseEventArgs e)
		{
			// While a cell session is active the manager owns mouse-downs.
			if (cellSelectManager.Enabled)
			{
				return;
			}

			var cell = this.AssociatedObject.FindCellOverMouse(e);
			// A Ctrl click on a cell other than the recorded one switches to cell mode from the
			// earlier cell, then the two-cell overload applies the Ctrl or Ctrl+Shift selection.
			if (KeyboardModifiers.IsControlDown && CanStartMultiSelect(e))
			{
				cellSelectManager.StartSelection(startingCell, cell);
				return;
			}

			startingCell = cell;
			// Clicks on headers or empty space don't start tracking.
			if (!startingCell.HasRowAndColumn())
			{
				return;
			}

			StartTrackingMouseEvents();
		}

		private bool CanStartMultiSelect(MouseEventArgs e)
		{
			if (cellSelectManager.Enabled)
			{
				return false;
			}

			var cell = this.AssociatedObject.FindCellOverMouse(e);

			if (startingCell == null)
			{
				return false;
			}

			// Same cell - continue normal per cell selection
			if (startingCell.IsSame(cell))
			{
				return false;
			}

			// New cell - start multi cell selection
			this.AssociatedObject.SelectionMode = SelectionMode.Extended;
			this.AssociatedObject.SelectionUnit = VirtualGridSelectionUnit.Cell;
			cellSelectManager.StartSelection(startingCell);
			// From here the manager's own MouseMove handler drives the drag.
			StopTrackingMouseEvents();
			return true;
		}

		private void StartTrackingMouseEvents()
		{
			// Removing first keeps each handler subscribed at most once across repeated
			// mouse-downs.
			this.AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseUp;
			this.AssociatedObject.PreviewMouseMove -= OnMouseMoving;

			this.AssociatedObject.PreviewMouseLeftButtonUp += OnMouseUp;
			this.AssociatedObject.PreviewMouseMove += OnMouseMoving;
			log.Verbose("Started tracking");
		}

		private void StopTrackingMouseEvents()
		{
			this.AssociatedObject.PreviewMouseMove -= OnMouseMoving;
			this.AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseUp;
			if (cellSelectManager.Enabled is false)
			{
				log.Verbose("Stopped tracking");
			}
		}

		protected override void OnDetaching()
		{
			cellSelectManager.Dispose();
			this.AssociatedObject.MouseLeave -= OnMouseLeave;
			this.AssociatedObject.PreviewMouseMove -= OnMouseMoving;
			this.AssociatedObject.PreviewMouseLeftButtonDown -= OnMouseDown;
			this.AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseUp;
			base.OnDetaching();
		}
	}
}
