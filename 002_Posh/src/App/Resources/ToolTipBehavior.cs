/*
 * Gives grid data cells tooltips built from their entry's tooltip lines. When a data cell loads,
 * mouse enter and leave handlers are added, and they are removed when it unloads. Entering a cell
 * joins the lines with CRLF into its ToolTip, and leaving clears it.
 */
using Microsoft.Xaml.Behaviors;
using Posh.Orders;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.App.Resources;

public class ToolTipBehavior : Behavior<RadGridView>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.CellLoaded += AssociatedObject_CellLoaded;
		AssociatedObject.CellUnloaded += AssociatedObject_CellUnloaded;
	}

	protected override void OnDetaching()
	{
		AssociatedObject.CellLoaded -= AssociatedObject_CellLoaded;
		AssociatedObject.CellUnloaded -= AssociatedObject_CellUnloaded;
		base.OnDetaching();
	}

	private void AssociatedObject_CellUnloaded(object sender, CellEventArgs e)
	{
		// Removing with a new delegate instance works because delegates compare equal by target
		// and method.
		e.Cell.RemoveHandler(GridViewDataControl.MouseEnterEvent, new MouseEventHandler(OnCellMouseEnter));
		e.Cell.RemoveHandler(GridViewDataControl.MouseLeaveEvent, new MouseEventHandler(OnCellMouseLeave));
	}

	private void AssociatedObject_CellLoaded(object sender, CellEventArgs e)
	{
		if (e.Cell is GridViewCell)
		{
			// The true argument makes the handlers also run for events the grid has already marked
			// handled.
			e.Cell.AddHandler(GridViewDataControl.MouseEnterEvent, new MouseEventHandler(OnCellMouseEnter), true);
			e.Cell.AddHandler(GridViewDataControl.MouseLeaveEvent, new MouseEventHandler(OnCellMouseLeave), true);
		}
	}

	internal void OnCellMouseEnter(object sender, MouseEventArgs e)
	{
		if (sender is GridViewCell gridCell)
		{
			// With no entry or no tooltip lines, the cell's ToolTip is left as it is.
			var tooltips = gridCell.GetEntry()?.Tooltips;
			if (tooltips is not null && tooltips.Any())
			{
				gridCell.ToolTip = string.Join("\r\n", tooltips);
			}
		}
	}

	internal void OnCellMouseLeave(object sender, MouseEventArgs e)
	{
		(sender as GridViewCell).ToolTip = null;
	}
}
