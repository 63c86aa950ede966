/*
 * Hides a fixed set of grid columns, matched by UniqueName, whenever the linked column builder
 * reports that its default columns were created. The handler is hooked when a dependency property
 * of this behavior changes and unhooked on detach.
 */
using Microsoft.Xaml.Behaviors;
using Precision.Common;
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.App.Resources;

public class LightningColumnsBehavior : Behavior<RadGridView>
{
	public static readonly DependencyProperty ColumnBuilderBehaviorProperty =
		DependencyProperty.Register(nameof(ColumnBuilderBehavior), typeof(ColumnBuilderBehavior), typeof(LightningColumnsBehavior), new PropertyMetadata(null));

	private RadGridView GridView { get { return AssociatedObject; } }

	public ColumnBuilderBehavior ColumnBuilderBehavior
	{
		get { return (ColumnBuilderBehavior)GetValue(ColumnBuilderBehaviorProperty); }
		set { SetValue(ColumnBuilderBehaviorProperty, value); }
	}

	protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
	{
		// ColumnBuilderBehavior is dereferenced without a check, so it must be set by the time any
		// property change arrives.
		ColumnBuilderBehavior.DefaultColumnsCreated += DefaultColumnsCreated;
		base.OnPropertyChanged(e);
	}

	private void DefaultColumnsCreated(object sender, EventArgs e)
	{
		// The empty string in the list also hides columns that have no UniqueName. Cast assumes
		// that every column is a GridViewDataColumn.
		string[] columnsToHide = new string[] { string.Empty, "PreviewStatus", "Progress", "OrderNumber", "Priority", "Wheelbase", "Powertrain", "Message" };
		var columns = GridView.Columns.Cast<GridViewDataColumn>().ToArray();
		if (columns.Any())
		{
			_ = columns.Where(x => columnsToHide.Contains(x.UniqueName)).ForEach(x => x.IsVisible = false);
		}
	}

	protected override void OnDetaching()
	{
		ColumnBuilderBehavior.DefaultColumnsCreated -= DefaultColumnsCreated;
		base.OnDetaching();
	}
}
