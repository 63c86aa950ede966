/*
 * Adds filtering to a RadVirtualGrid of VINs. Double-clicking a cell toggles a filter on that
 * cell's value, and double-clicking a header clears that column's filters. Filter-code messages
 * from either messenger add or remove filters by category. Each action builds a fresh
 * FilterBuilder over the grid, queues its changes and applies them in one call. Column indexes
 * come from VinDataProvider.ColumnOrder, so a message category must match a column name there or
 * an option value found in the visible rows.
 */
using CommunityToolkit.Mvvm.Messaging;
using Posh.App;
using Posh.App.Core;
using Posh.Data;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Posh.Vin.Resources
{
    public class HandleVinFilterBehavior : Behavior<RadVirtualGrid>, IRecipient<IFilterCodeMessage>
    {
        private readonly Serilog.ILogger log = Logging.ForContext(nameof(HandleVinFilterBehavior));

        public VinColumn[] Columns => VinDataProvider.ColumnOrder;
        public VinDataProvider? DataProvider => this.AssociatedObject.DataProvider as VinDataProvider;

        private MouseButtonEventHandler onCellDoubleClickEvent;

        protected override void OnAttached()
        {
            WeakReferenceMessenger.Default.RegisterAll(this);
            StrongReferenceMessenger.Default.RegisterAll(this);
            onCellDoubleClickEvent = new MouseButtonEventHandler(OnCellDoubleClick);
            // Passing true for handledEventsToo means the double click still arrives when the grid
            // has already marked it handled.
            AssociatedObject.AddHandler(RadVirtualGrid.MouseDoubleClickEvent, onCellDoubleClickEvent, true);
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            WeakReferenceMessenger.Default.UnregisterAll(this);
            // The strong messenger keeps the behavior referenced until it is unregistered, so
            // skipping this would keep the behavior alive and receiving messages after detaching.
            StrongReferenceMessenger.Default.UnregisterAll(this);
            this.AssociatedObject.RemoveHandler(RadVirtualGrid.MouseDoubleClickEvent, onCellDoubleClickEvent);
            base.OnDetaching();
        }

        private void OnCellDoubleClick(object? sender, MouseButtonEventArgs e)
        {
            FilterBuilder filterBuilder = new FilterBuilder(this.AssociatedObject);
            (int rowIndex, int columnIndex) = this.AssociatedObject.GetRowColumnFromMousePosition(e);

            // A column index of -1 means the click fell outside any column, so there is nothing to
            // filter.
            if (columnIndex == -1)
            {
                return;
            }

            // clear all filters if double click on the header
            if (rowIndex == -1)
            {
                log.Debug("Clearing filters on column {columnIndex}", columnIndex);
                filterBuilder.UpdateDistinctFilter(FilterMessageActions.Clear, columnIndex, null);
            }
            else
            {
                var cellValue = DataProvider.GetCellValue(columnIndex, rowIndex);
                filterBuilder.ToggleFilter(columnIndex, cellValue);
            }
            filterBuilder.ApplyFilters();
            this.AssociatedObject.SelectedCells.Clear();
        }

        public void Receive(IFilterCodeMessage message)
        {
            FilterBuilder filterBuilder = new FilterBuilder(this.AssociatedObject);
            foreach (var filter in message.GetFilters())
            {
                // A category that names no column is treated as an option value, and the column is
                // looked up from the codes instead.
                int columnIndex = Columns.GetColumnIndex(filter.CategoryName);
                if (columnIndex == -1)
                {
                    columnIndex = GetOptionColumnIndexByValue(filter.Codes);
                }
                if (columnIndex == -1)
                {
                    return;
                }
                foreach (var code in filter.Codes)
                {
                    filterBuilder.UpdateDistinctFilter(filter.FilterAction, columnIndex, code);
                }
            }
            filterBuilder.ApplyFilters();

            // When the applied filters leave fewer than 10 visible rows, the same codes are
            // removed again and reapplied, whatever action the message asked for. For example, an
            // add that leaves 6 rows is taken straight back off.
            if (DataProvider.VisibleRows.Count() < 10)
            {
                foreach (var filter in message.GetFilters())
                {
                    int columnIndex = Columns.GetColumnIndex(filter.CategoryName);
                    if (columnIndex == -1)
                    {
                        columnIndex = GetOptionColumnIndexByValue(filter.Codes);
                    }
                    if (columnIndex == -1)
                    {
                        return;
                    }
                    foreach (var code in filter.Codes)
                    {
                        filterBuilder.UpdateDistinctFilter(FilterMessageActions.RemoveFilter, columnIndex, code);
                    }
                }
                filterBuilder.ApplyFilters();
            }
        }

        private int GetOptionColumnIndexByValue(string[] codes)
        {
            // Expands the visible rows into template entries and takes the property name of the
            // first entry whose value is one of the codes.
            string? col = VinConverter.TemplateValueMap.CreateHashSet(DataProvider.VisibleRows).Where(x => codes.Contains(x.Value)).Select(x => x.PropertyName).FirstOrDefault();
            // A match in the Extra property is reported as -1, the same as no match at all.
            if (col == "Extra")
            {
                return -1;
            }
            return this.Columns.GetColumnIndex(col);
        }
    }
}
