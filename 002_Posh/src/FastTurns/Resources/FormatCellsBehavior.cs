/*
 * Styles the virtual grid's cells and column headers by column and by row. The data provider is
 * captured when the grid raises Initialized, and each decoration callback reads the column
 * definition and the row item through it. Border rows or border columns get a fixed border look.
 * Other cells take alignment, font, and a background chosen from a value-based indexed brush, the
 * row's custom color or the column default. Their foreground can be overridden by the row's
 * "Foreground" attribute; overlay brushes come from the shared palette.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using Posh.Data;
using Precision.Common;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.VirtualGrid;
using Telerik.Windows.Diagrams.Core;
using VisualStudio2019Palette = Telerik.Windows.Controls.VisualStudio2019Palette;
#nullable enable

namespace Posh.FastTurns.Resources
{
	public class FormatCellsBehavior : Behavior<RadVirtualGrid>
	{
		/// <summary>
		/// Null until the grid raises Initialized and again after detaching; it also stays null
		/// when the grid's provider is not an IFastTurnDataProvider.
		/// </summary>
		private IFastTurnDataProvider? dataProvider;
		/// <summary>
		/// Font for the labelled columns of border rows.
		/// </summary>
		private FontFamily selectedFont = new FontFamily("Calibri Bold Italic");

		public ColumnCollection ColumnCollection => dataProvider.ColumnCollection;

		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.CellDecorationsNeeded += VirtualGrid_CellDecorationsNeeded;
			this.AssociatedObject.Initialized += VirtualGrid_Initialized;
			this.AssociatedObject.OverlayBrushesNeeded += VirtualGrid_OverlayBrushesNeeded;
			this.AssociatedObject.HeaderCellDecorationsNeeded += VirtualGrid_HeaderCellDecorationsNeeded;
		}

		private void VirtualGrid_HeaderCellDecorationsNeeded(object sender, HeaderCellDecorationEventArgs e)
		{
			FormatHeaderCells(e);
		}

		private void VirtualGrid_CellDecorationsNeeded(object? sender, CellDecorationEventArgs e)
		{
			FormatGridCells(e);
		}

		protected override void OnDetaching()
		{
			dataProvider = null;
			this.AssociatedObject.CellDecorationsNeeded -= VirtualGrid_CellDecorationsNeeded;
			this.AssociatedObject.Initialized -= VirtualGrid_Initialized;
			this.AssociatedObject.OverlayBrushesNeeded -= VirtualGrid_OverlayBrushesNeeded;
			selectedFont = null;
			base.OnDetaching();
		}

		private void FormatHeaderCells(HeaderCellDecorationEventArgs e)
		{
			// Only column (horizontal) headers are colored; row headers keep the grid's own
			// styling.
			if (e.HeaderOrientation == VirtualGridOrientation.Vertical)
			{
				return;
			}

			// Indexes with no column definition keep the default header.
			if (!ColumnCollection.TryGetColumn(e.ColumnIndex, out var column))
			{
				return;
			}

			e.Background = column.HeaderBackground;
		}

		private void FormatGridCells(CellDecorationEventArgs e)
		{
			if (!dataProvider.ColumnCollection.TryGetColumn(e.ColumnIndex, out var column))
			{
				return;
			}


			var fastTurn = dataProvider.GetItemAt(e.RowIndex);
			// Border styling replaces all other formatting for that cell.
			if (TrySetBorderBrush(fastTurn, column, e))
			{
				return;
			}

			e.CellTextAlignment = column.TextAlignment;
			// Columns whose property name contains DOL or ADJ, in any case, get one unit below the
			// palette's extra-extra-small font size.
			if (column.PropertyName.Contains("DOL", StringComparison.OrdinalIgnoreCase) ||
				column.PropertyName.Contains("ADJ", StringComparison.OrdinalIgnoreCase))
			{
				e.FontSize = VisualStudio2019Palette.Palette.FontSizeXXS - 1;
			}

			e.Background = SetBackgroundColor(column, fastTurn) ?? Palette.Brushes.DEFAULT;
			e.FontFamily = column.FontFamily;

			var FOREGROUND_OVERRIDE = fastTurn.Attributes.GetValue("Foreground");
			// COMBINED_CUR is both a palette key and a trigger for semi-bold text.
			if (FOREGROUND_OVERRIDE == "COMBINED_CUR")
			{
				e.Foreground = Palette.Brushes[FOREGROUND_OVERRIDE];
				e.FontWeight = FontWeights.SemiBold;
				return;
			}

			// Any other non-empty attribute value is used as a palette key; otherwise the column's
			// foreground applies.
			if (FOREGROUND_OVERRIDE.IsNotNullOrEmpty())
			{
				e.Foreground = Palette.Brushes[FOREGROUND_OVERRIDE];
				return;
			}

			e.Foreground = column.Foreground;
		}

		private void VirtualGrid_Initialized(object sender, EventArgs e)
		{
			dataProvider = this.AssociatedObject.DataProvider as IFastTurnDataProvider;
		}

		private void VirtualGrid_OverlayBrushesNeeded(object sender, OverlayBrushesEventArgs e)
		{
			e.Brushes.AddRange(Palette.Brushes.ALL_BRUSHES);
		}

		private bool TrySetBorderBrush(IFastTurn fastTurn, IndexedColumn column, CellDecorationEventArgs e)
		{
			// Applies when the row is an IFastTurnBorder or the column is a border column.
			if (fastTurn is not IFastTurnBorder && !column.IsBorder)
			{
				return false;
			}

			// The listed group columns get white text in the selected font; any other column gets
			// the same brush as the background, so its text blends in.
			switch (column.PropertyName)
			{
				case nameof(IFastTurnGroup.CategoryDescription):
				case nameof(IFastTurnGroup.VinDealerSalesTotal):
				case nameof(IFastTurnGroup.SubCategoryDescription):
				case nameof(IFastTurnGroup.DealerSalesTotal):
				case nameof(IFastTurnGroup.RegionSalesTotal):
				case nameof(IFastTurnGroup.DealerSalesAvgDOL):
				case nameof(IFastTurnGroup.RegionSalesAvgDOL):
				case nameof(IFastTurnGroup.VinDealerSalesAvgDOL):
				case nameof(IFastTurnGroup.DealerInventoryTotal):
				case nameof(IFastTurnGroup.MarketAreaSalesTotal):
				case nameof(IFastTurnGroup.RegionInventoryTotal):
				case nameof(IFastTurnGroup.MarketAreaSalesAvgDOL):
				case nameof(IFastTurnGroup.Proposed):
					e.FontFamily = selectedFont;
					e.Foreground = Brushes.White;
					break;
				default:
					e.Foreground = Palette.Brushes.BORDER;
					break;
			}

			e.Background = Palette.Brushes.BORDER;

			return true;
		}

		/// <summary>
		/// Order of precedence: a column with an indexed brush is colored by the cell's value;
		/// otherwise the row's custom color applies only when the column has no default color;
		/// otherwise the column default, which may be null.
		/// </summary>
		private Brush? SetBackgroundColor(IndexedColumn column, IFastTurn ft)
		{
			if (Palette.Brushes.ContainsIndexedBrushFor(column.PropertyName))
			{
				var val = dataProvider.GetValue(ft, column.PropertyName)?.ToString();
				// Percent signs are trimmed and the number is scaled by 100 before rounding, so
				// "0.42" maps to 42 and "42%" to 4200. An empty or unparsable value gives null and
				// the caller falls back to the default brush.
				if (!string.IsNullOrEmpty(val) && decimal.TryParse(val.Trim('%'), out var value))
				{
					return Palette.Brushes.GetIndexedBrush(column.PropertyName, (value * 100).Round());
				}

				return null;
			}

			if (column.DefaultColor is null && ft.CustomRowColor.IsNotNullOrEmpty())
			{
				return Palette.Brushes[ft.CustomRowColor];
			}

			return column.DefaultColor;
		}
	}
}
