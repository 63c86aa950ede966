/*
 * Runs a mix recalculation when Ctrl+E or Alt+E is pressed on the grid. The rows behind the
 * selected cells are gathered once each, and an Options subcategory is refused. The rows go to the
 * first PoshFastTurnCalculator among the current fast turns that share the first row's segment
 * total description. With Shift held the whole linked segment is used instead of the selection;
 * otherwise at least two rows must be selected.
 */
using Microsoft.Xaml.Behaviors;
using Posh.App.ViewModels;
using Posh.Data;
using Precision.Common;
using Telerik.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Posh.FastTurns.Resources
{
	public class RecalculateMixBehavior : Behavior<RadVirtualGrid>
	{
		/// <summary>
		/// Kept in a field so RemoveHandler receives the same delegate that AddHandler registered.
		/// </summary>
		private readonly KeyEventHandler onKeyDownEvent;

		public RecalculateMixBehavior()
		{
			onKeyDownEvent = OnKeyDown;
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			// Passing true delivers the key even after the grid's own key handling marks it
			// handled.
			AssociatedObject.AddHandler(UIElement.KeyDownEvent, onKeyDownEvent, true);
		}

		protected override void OnDetaching()
		{
			AssociatedObject.RemoveHandler(UIElement.KeyDownEvent, onKeyDownEvent);

			base.OnDetaching();
		}

		private void OnKeyDown(object sender, KeyEventArgs args)
		{
			if (IsKeyCombinationPressed(args))
			{
				var provider = AssociatedObject.DataProvider as IFastTurnDataProvider;
				// Row indexes are de-duplicated so a row with several selected cells is sent once.
				var rows = AssociatedObject.SelectedCells.Select(x => x.RowIndex).Distinct().Select(x => provider.GetItemAt(x)).ToArray();
				if (rows.None()) { return; }

				var first = rows.FirstOrDefault();

				// Only the first row's subcategory is checked.
				if (first.SubCategory == "Options")
				{
					Notification.Show("Welp!", "Recalculating Options isn't implemented just yet", null, "&#xe401;");
					return;
				}

				if (rows.Length == 0) { return; }
				if (AssociatedObject.DataContext is FastTurnViewModel context)
				{
					var linkedSegments = context.Workflow.CurrentFastTurns.Where(x => x.SegmentTotalDescription == first.SegmentTotalDescription).ToArray();
					if (KeyboardModifiers.IsShiftDown)
					{
						rows = linkedSegments;
					}
					else if (rows.Length == 1)
					{
						Notification.Show("Invalid Selection", "Select more than one row and try again", null, "&#xe401;");
						return;
					}

					// Nulls are skipped and only a PoshFastTurnCalculator is used; with none
					// found, nothing is recalculated.
					var calculator = linkedSegments.Select(x => x.Calculator).Where(x => x is not null).OfType<PoshFastTurnCalculator>().FirstOrDefault();
					calculator?.RecalculateUsing(rows);
				}
			}
		}

		private bool IsKeyCombinationPressed(KeyEventArgs args)
		{
			// For ALT keys, WPF will usually treat it as System key
			if (args.Key == Key.System && args.SystemKey == Key.E && KeyboardModifiers.IsAltDown)
			{
				return true;
			}

			if (KeyboardModifiers.IsControlDown && args.Key == Key.E)
			{
				return true;
			}

			return false;
		}
	}
}
