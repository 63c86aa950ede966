/*
 * Shows or hides the grid's Options columns according to whether any row in the grid's Items view
 * has a value or a failed check in that column. It also removes grid columns when they leave the
 * bound column collection. Changes to the grid's item list, and to any row's Features properties,
 * start a 200 ms timer, so a burst of edits leads to a recalculation when the timer fires. Feature
 * subscriptions follow the source collection through its CollectionChanging event and are dropped
 * on detach.
 */
using Microsoft.Xaml.Behaviors;
using Posh.Orders;
using Precision.Common;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Posh.App.Resources;

internal class ColumnsVisibilityBehavior : Behavior<RadGridView>
{
	public static readonly DependencyProperty ColumnCollectionProperty =
		DependencyProperty.Register(nameof(ColumnCollection), typeof(POFColumnCollection), typeof(ColumnsVisibilityBehavior));

	private BulkObservableCollection<PofOrderRow> pofOrderRows;
	private DispatcherTimer showHideColumnsTimer;

	public POFColumnCollection ColumnCollection
	{
		get { return (POFColumnCollection)GetValue(ColumnCollectionProperty); }
		set { SetValue(ColumnCollectionProperty, value); }
	}

	protected override void OnAttached()
	{
		// A DispatcherTimer built with a callback starts at once, so it is stopped here and only
		// started by the change handlers below.
		showHideColumnsTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Normal,
			(s, e) => ShowHideColumns(), AssociatedObject.Dispatcher);
		showHideColumnsTimer.Stop();

		AssociatedObject.Items.CollectionChanged += VisibleRows_CollectionChanged;
		// Precondition: ItemsSource must be a BulkObservableCollection<PofOrderRow>, since the
		// result is dereferenced on the next line.
		pofOrderRows = AssociatedObject.ItemsSource as BulkObservableCollection<PofOrderRow>;
		pofOrderRows.CollectionChanging += PofOrderRows_CollectionChanging;

		// ColumnCollection must already be bound when the behavior attaches, because it is
		// dereferenced here.
		ColumnCollection.CollectionChanged += ColumnCollection_CollectionChanged;
		base.OnAttached();
	}

	private void ColumnCollection_CollectionChanged(object sender, ColumnChangedEventArgs e)
	{
		if (e.ColumnsRemoved.Any())
		{
			// Grid columns are found by the removed detail's UniqueId. BeginInit and EndInit batch
			// the removals into one grid update.
			AssociatedObject.BeginInit();
			foreach (IColumnDetail column in e.ColumnsRemoved)
			{
				GridViewColumn gridViewColumn = AssociatedObject.Columns[column.UniqueId];
				AssociatedObject.Columns.Remove(gridViewColumn);
			}
			AssociatedObject.EndInit();
		}
	}

	protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
	{
		if (e.NewValue is POFColumnCollection collection)
		{
			ColumnCollection = collection;
		}

		base.OnPropertyChanged(e);
	}

	private void VisibleRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		showHideColumnsTimer.Start();
	}

	/// <summary>
	/// The event is raised before the collection changes. Added rows get the Features handler and
	/// removed rows lose it. A Reset carries no OldItems, so on Reset the handler is removed from
	/// every row still in the collection.
	/// </summary>
	private void PofOrderRows_CollectionChanging(object sender, NotifyCollectionChangedEventArgs e)
	{
		var itemsToAdd = e.NewItems;
		if (itemsToAdd is not null)
		{
			var rowsToAdd = itemsToAdd.OfType<PofOrderRow>().ToList();
			rowsToAdd.ForEach(row => { row.Features.PropertyChanged += Features_PropertyChanged; });
		}
		var itemsToRemove = e.OldItems;
		if (itemsToRemove is not null)
		{
			var rowsToRemove = itemsToRemove.OfType<PofOrderRow>().ToList();
			rowsToRemove.ForEach(row => { row.Features.PropertyChanged -= Features_PropertyChanged; });
		}

		if (e.Action == NotifyCollectionChangedAction.Reset)
		{
			_ = pofOrderRows.ForEach(row => { row.Features.PropertyChanged -= Features_PropertyChanged; });
		}
	}

	private void Features_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		showHideColumnsTimer.Start();
	}

	/// <summary>
	/// Stopping the timer first makes one burst of changes give one pass. Only columns tagged with
	/// a ColumnDetail whose PropertyName is Options and whose UniqueId is non-empty are touched;
	/// every other column keeps its visibility.
	/// </summary>
	private void ShowHideColumns()
	{
		showHideColumnsTimer.Stop();
		if (AssociatedObject is null)
		{
			return;
		}

		PofOrderRow[] orders = AssociatedObject.Items.OfType<PofOrderRow>().ToArray();
		foreach (var column in AssociatedObject.Columns)
		{
			ColumnDetail orderColumn = column.Tag as ColumnDetail;
			if (orderColumn is not null && orderColumn.PropertyName == nameof(PofOrderRow.Options)
				&& orderColumn.UniqueId.IsNotNullOrEmpty())
			{
				column.IsVisible = DoesColumnRequireVisibility(orderColumn, orders);
			}
		}
	}

	/// <summary>
	/// Returns true at the first row whose entry has a non-empty current value or fails either
	/// audit or rule validation; an empty array gives false. Example: three rows that are all empty
	/// and valid give false and the column is hidden, but if one of them fails an audit the result
	/// is true.
	/// </summary>
	internal static bool DoesColumnRequireVisibility(ColumnDetail column, PofOrderRow[] rows)
	{
		foreach (PofOrderRow row in rows)
		{
			var order = column.EntryAccessor(column, row.Features);
			if (order.CurrentValue.IsNotNullOrEmpty() || !order.ValidationInfo.AuditResults.IsValid || !order.ValidationInfo.RuleResults.IsValid)
			{
				return true;
			}
		}
		return false;
	}

	protected override void OnDetaching()
	{
		showHideColumnsTimer.Stop();
		pofOrderRows.CollectionChanging -= PofOrderRows_CollectionChanging;
		_ = pofOrderRows.ForEach(row => { row.Features.PropertyChanged -= Features_PropertyChanged; });
		base.OnDetaching();
	}
}
