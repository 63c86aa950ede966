using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;
using Posh.Orders;
using Telerik.Windows.Controls;

namespace Posh.App.Resources;

/// <summary>
/// Builds the grid's columns from the order columns: one column per column detail added, bound to
/// the row's value of that id, tagged with the detail and styled by its rules; a cleared
/// collection removes them again, the option columns; the grid's own columns stay, tagged or not.
/// DefaultColumnsCreated is raised after each batch of columns is added.
/// </summary>
public class ColumnBuilderBehavior : Behavior<RadGridView>
{
	public static readonly DependencyProperty ColumnCollectionProperty =
		DependencyProperty.Register(nameof(ColumnCollection), typeof(POFColumnCollection), typeof(ColumnBuilderBehavior),
			new PropertyMetadata(null, (d, e) => ((ColumnBuilderBehavior)d).OnColumnCollectionChanged(e)));

	public event EventHandler DefaultColumnsCreated;

	public POFColumnCollection ColumnCollection
	{
		get { return (POFColumnCollection)GetValue(ColumnCollectionProperty); }
		set { SetValue(ColumnCollectionProperty, value); }
	}

	protected override void OnAttached()
	{
		base.OnAttached();
		if (ColumnCollection is not null)
			AddColumns(ColumnCollection.Columns.ToArray());
	}

	private void OnColumnCollectionChanged(DependencyPropertyChangedEventArgs e)
	{
		if (e.OldValue is POFColumnCollection old)
			old.CollectionChanged -= ColumnCollection_CollectionChanged;
		if (e.NewValue is POFColumnCollection collection)
		{
			collection.CollectionChanged += ColumnCollection_CollectionChanged;
			if (AssociatedObject is not null)
				AddColumns(collection.Columns.ToArray());
		}
	}

	private void ColumnCollection_CollectionChanged(object sender, ColumnChangedEventArgs e)
	{
		if (e.Clear)
		{
			foreach (var column in AssociatedObject.Columns.Where(c => c.Tag is IColumnDetail { PropertyName: nameof(PofOrderRow.Options) }).ToArray())
				AssociatedObject.Columns.Remove(column);
		}
		AddColumns(e.ColumnsAdded);
	}

	private void AddColumns(IColumnDetail[] details)
	{
		if (AssociatedObject is null || details.Length == 0)
			return;

		foreach (var detail in details.Where(d => AssociatedObject.Columns[d.UniqueId] is null))
		{
			AssociatedObject.Columns.Add(new GridViewDataColumn
			{
				UniqueName = detail.UniqueId,
				Header = detail.Header,
				DataMemberBinding = new Binding($"[{detail.UniqueId}]"),
				Tag = detail,
				CellStyleSelector = RulesStyleSelector.Default,
			});
		}
		DefaultColumnsCreated?.Invoke(this, EventArgs.Empty);
	}
}
