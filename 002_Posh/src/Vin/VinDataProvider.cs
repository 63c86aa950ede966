/*
 * Feeds a Telerik virtual grid from a watchable collection of VIN records, with the static
 * ColumnOrder table mapping each grid column index to a record property, header and value
 * accessor. Cells are read from VisibleRows, an array snapshot of the items Source currently
 * exposes. SendRebuildSummaryMessage refreshes that snapshot and broadcasts it as a
 * RefreshVinSummary message whenever the collection changes, data loads or an edit commits. A
 * property change on one record is pushed straight into its grid cell, and a committed edit is
 * written to every selected cell in that column. Clear suspends item notifications and LoadData
 * resumes them, so the two are used as a pair.
 */
using CommunityToolkit.Mvvm.Messaging;
using Posh.Core;
using Posh.Data;
using Posh.Messages;
using Serilog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telerik.Windows.Controls.VirtualGrid;
using Telerik.Windows.Data;

namespace Posh.Vin
{
    public class VinDataProvider : Telerik.Windows.Controls.VirtualGrid.DataProvider, IPoshDataProvider
    {
        private ILogger log = Log.ForContext<VinDataProvider>();

        /// <summary>
        /// Built on the first read of ItemProperties and never reset, so the column set is fixed
        /// from then on.
        /// </summary>
        private List<ItemPropertyInfo> propertiesList = null;
        /// <summary>
        /// Grid row indexes point into this array, so it stays as it was until
        /// SendRebuildSummaryMessage takes a new snapshot.
        /// </summary>
        public VINDetail[] VisibleRows { get; private set; }
        public WatchableCollection<VINDetail> AllRows { get; private set; }

        /// <summary>
        /// Create a VinDataProvider with an embedded VIN collection
        /// </summary>
        /// <returns></returns>
        public static VinDataProvider Create()
        {
            return new VinDataProvider(new WatchableCollection<VINDetail>());
        }

        /// <summary>
        /// Create a VinDataProvider capible of managing a VIN collection
        /// </summary>
        /// <param name="vinCollection"></param>
        public VinDataProvider(WatchableCollection<VINDetail> vinCollection)
            : base(vinCollection)
        {
            // Starts empty rather than null so cell lookups and IndexOf work before the first
            // snapshot.
            VisibleRows = Array.Empty<VINDetail>();
            AllRows = vinCollection;

            vinCollection.ItemPropertyChanged += OnVinPropertyChanged;

            // Every add, remove or clear on the source retakes the snapshot and sends a summary
            // flagged as not a new data set.
            Source.CollectionChanged += (o, e) => { SendRebuildSummaryMessage(false); };
        }

        private void OnVinPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change raised off the UI thread is dropped, not marshalled, so that cell shows its
            // old value until the grid reads it again.
            if (!ParentGrid.Dispatcher.CheckAccess())
            {
                return;
            }

            var cidx = ColumnOrder.GetColumnIndex(e.PropertyName);
            // Changes to properties with no column in ColumnOrder are ignored.
            if (cidx == -1) return;
            int ridx;
            var items = VisibleRows as object[];
            // The row index is the record's position in the VisibleRows snapshot, which is the
            // numbering the grid uses.
            ridx = Array.IndexOf(items, sender);
            if (cidx > -1)
            {
                // The pushed value comes from the column's accessor, so it matches what
                // OnCellValueNeeded would show, for example a date as MM/dd/yy.
                ParentGrid.PushCellValue(ridx, cidx,
                ColumnOrder[cidx].ValueAccessor(sender as VINDetail));
            }
        }


        public void LoadData(VINDetail[] vins)
        {
            // Sent before the rows are added, so the message flagged as a new data set carries the
            // snapshot taken at that moment.
            SendRebuildSummaryMessage(true);
            AllRows.AddRange(vins);

            // Undoes the suspension made in Clear so later edits to records reach
            // OnVinPropertyChanged.
            AllRows.ResumePropertyChangedNotifications();

            // Once row 0 is scrolled into view, it is selected and the column widths are refitted.
            ParentGrid.ScrollRowIndexIntoViewAsync(0, () => { ParentGrid.SelectedIndex = 0; SetGridColumnWidths(); }, () => { });
        }



        public void Clear()
        {
            // Stops per-item notifications before emptying the collection, until LoadData resumes
            // them.
            AllRows.SuspendPropertyChangedNotifications();
            AllRows.Clear();
            ParentGrid.ClearColumnFilters();
        }



        public override IList<ItemPropertyInfo> ItemProperties
        {
            get
            {
                if (this.propertiesList == null)
                {
                    // The join keeps ColumnOrder's order and drops any base property or column
                    // entry without a match, so grid column i is ColumnOrder[i] only while every
                    // entry matches a property.
                    var query = ColumnOrder.Join(base.ItemProperties,
                                                      c => c.PropertyName,
                                                      p => p.Name,
                                                      (c, p) => p);

                    this.propertiesList = query.ToList();
                }
                return this.propertiesList;
            }
        }

        /// <summary>
        /// Each entry gives the property name, the header text, the accessor for the cell value and
        /// sometimes a background brush. Its position is the column index used by every lookup
        /// here. Dates show as MM/dd/yy, or null when unset.
        /// </summary>
        public static readonly VinColumn[] ColumnOrder = new[] {
            new VinColumn("Available", "X"          , v => v.Available),
            new VinColumn("OrderType", "OT"         , v => v.OrderType),
            new VinColumn("Status",    "Status"     , v => v.Status),
            new VinColumn("DaysOnLotNumber", "DOL"  , v => v.DaysOnLotNumber),
            new VinColumn("ModelYear", "MY"         , v => v.ModelYear),
            new VinColumn("OrderNumber", "Order"    , v => v.OrderNumber),
            new VinColumn("Body",      "Body"       , v => v.Body),
            new VinColumn("Pep",       "Pep"        , v => v.Pep)           {Background=VinBrushes.GREY },
            new VinColumn("Powertrain","PT"         , v => v.Powertrain)    {Background=VinBrushes.BLUE },
            new VinColumn("Paint",     "Paint"      , v => v.Paint)         {Background=VinBrushes.GREY },
            new VinColumn("Trim",      "Trim"       , v => v.Trim)          {Background=VinBrushes.GREY },
            new VinColumn("Package1",  "Pkg"        , v => v.Package1)      {Background=VinBrushes.YELLOW},
            new VinColumn("Package2",  "Pkg"        , v => v.Package2)      {Background=VinBrushes.YELLOW},
            new VinColumn("Package3",  "Pkg"        , v => v.Package3)      {Background=VinBrushes.YELLOW},
            new VinColumn("Wheelbase", "WB"         , v => v.Wheelbase),
            new VinColumn("Navigation","Nav"        , v => v.Navigation)    {Background=VinBrushes.GREY },
            new VinColumn("Roof",      "Roof"       , v => v.Roof),
            new VinColumn("Wheels",    "Wheel"      , v => v.Wheels),
            new VinColumn("Tow",       "Tow"        , v => v.Tow),
            new VinColumn("Option1",   "Opt"        , v => v.Option1),
            new VinColumn("Option2",   "Opt"        , v => v.Option2),
            new VinColumn("Option3",   "Opt"        , v => v.Option3),
            new VinColumn("Axle",      "Axle"       , v => v.Axle),
            new VinColumn("Tires",     "Tires"      , v => v.Tires),
            new VinColumn("Emission",  "Emis"       , v => v.Emission),
            new VinColumn("Extra",     "Extra"      , v => v.Extra),
            new VinColumn("SoldDate",  "SoldOn"     , v => v.SoldDate.HasValue ? v.SoldDate.Value.ToString("MM/dd/yy") : null),
            new VinColumn("VIN",       "Vin"        , v => v.VIN),
            new VinColumn("ScheduledDate", "Sched"  , v => v.ScheduledDate.HasValue ? v.ScheduledDate.Value.ToString("MM/dd/yy") : null),
            new VinColumn("ProductionDate", "Prod"  , v => v.ProductionDate.HasValue ? v.ProductionDate.Value.ToString("MM/dd/yy") : null),
            new VinColumn("ShipDate",  "Ship"       , v => v.ShipDate.HasValue ? v.ShipDate.Value.ToString("MM/dd/yy") : null),
            new VinColumn("ArrivalDate", "Arrive"   , v => v.ArrivalDate.HasValue ? v.ArrivalDate.Value.ToString("MM/dd/yy") : null),
            new VinColumn("DaysAgoSold", "Sold"     , v => v.DaysAgoSold),
            new VinColumn("PriorDealer","Prior"     , v => v.PriorDealer),
            new VinColumn("Trade",     "Traded"     , v => v.Trade),
            new VinColumn("OrderSource","Src"       , v => v.OrderSource),
        };

        public object GetCellValue(int columnIndex, int rowIndex)
        {
            // A negative row or a column index past the table gives null; otherwise the accessor
            // runs on the snapshot row.
            if (rowIndex > -1 && ColumnOrder.Length > columnIndex)
            {
                var item = VisibleRows[rowIndex];
                var value = ColumnOrder[columnIndex].ValueAccessor(item);
                return value;
            }
            return null;
        }

        public VINDetail GetItemAt(int rowIndex)
        {
            if (rowIndex <= -1)
            {
                return null;
            }
            // Reads from Source itself, not from the VisibleRows snapshot.
            return Source.GetItemAt(rowIndex) as VINDetail;
        }


        public void ApplyFilter(ColumnFilterDescriptor filter)
        {
            this.ApplyFilterDescriptor(filter);
        }

        protected override void DistinctValuesLoading(DistinctValuesLoadingEventArgs e)
        {
            base.DistinctValuesLoading(e);
            // Filter value lists are sorted by their string form, with null items getting a null
            // sort key.
            e.ItemsSource = e.ItemsSource.OfType<object>().OrderBy(x => x?.ToString()).ToList();
        }

        protected override void FilterOperatorsLoading(FilterOperatorsLoadingEventArgs e)
        {
            // Makes Contains the first default operator whenever the column offers it.
            if (e.AvailableOperators.Contains(FilterOperator.Contains))
            {
                e.DefaultOperator1 = FilterOperator.Contains;
            }
            base.FilterOperatorsLoading(e);
        }

        public void AddItem(VINDetail vin)
        {
            // Changing Source raises CollectionChanged, which retakes the snapshot.
            Source.AddNewItem(vin);
        }

        public void RemoveItem(VINDetail vin)
        {
            Source.Remove(vin);
        }

        protected override void OnFilteringCompleted()
        {

            base.OnFilteringCompleted();
            // After filtering, scrolls to the top, selects index 1 and refits the column widths.
            ParentGrid.ScrollRowIndexIntoViewAsync(0, () => { ParentGrid.SelectedIndex = 1; SetGridColumnWidths(); }, () => { });
        }

        public void RemoveFilter(ColumnFilterDescriptor filterDescriptor)
        {
            this.RemoveColumnFilter(filterDescriptor);
        }

        protected override void OnHeaderValueNeeded(HeaderValueEventArgs e)
        {

            // Row headers stay blank; column headers use the base behaviour.
            if (e.HeaderOrientation == VirtualGridOrientation.Row)
            {
                e.Value = null;
            }
            else
            {
                base.OnHeaderValueNeeded(e);
            }
        }

        protected override void OnCellValueNeeded(CellValueEventArgs valueEventArgs)
        {
            valueEventArgs.Value = GetCellValue(valueEventArgs.ColumnIndex, valueEventArgs.RowIndex);
        }

        /// <summary>
        /// Called when the DataProvider needs a new DataMemberDescriptor for the sepecified member (ColumnDescriptor).
        /// </summary>
        /// <param name="e"></param>
        protected override void DataMemberNeeded(DataMemberEventArgs e)
        {
            // Every column is marked filterable before the base descriptor is built.
            e.IsFilterable = true;
            base.DataMemberNeeded(e);
        }


        public void ToggleCustomFilter(CustomFilters state)
        {
            // A new FilterBuilder is made for each call, so it keeps no state here between
            // toggles.
            FilterBuilder.Create(this.ParentGrid).ToggleCustomFilter(state);
        }

        public void ToggleFSeriesBody(System.Windows.Input.Key key)
        {
            FilterBuilder.Create(this.ParentGrid).ToggleFSeriesBodyFilter(key);
        }

        public void SendRebuildSummaryMessage(bool isDataSetNew = false)
        {
            log.Debug("Sending RefreshVinSummary");
            // Retakes the snapshot that cell reads, edits and property pushes index into.
            VisibleRows = Source.Cast<VINDetail>().ToArray();
            // The message carries this snapshot array itself, with a flag telling receivers
            // whether the data set is new.
            WeakReferenceMessenger.Default.Send(new RefreshVinSummary(VisibleRows) { IsDataSetNew = isDataSetNew });
        }

        protected override void OnCellEditEnded(CellEditEndedEventArgs e)
        {
            // An edit that is not in a real cell, with column or row -1, is ignored.
            if (e.ColumnIndex == -1 || e.RowIndex == -1)
            {
                return;
            }
            if (e.EditAction == VirtualGridEditAction.Commit)
            {

                var column = ColumnOrder[e.ColumnIndex];

                // The value goes to every selected cell in the edited column. If cells in rows 2,
                // 5 and 7 of Paint are selected, all three records get it.
                var indices = ParentGrid.SelectedCells
                    .Where(x => x.ColumnIndex == e.ColumnIndex)
                    .Select(x => x.RowIndex).ToArray();

                foreach (var i in indices)
                {
                    // The value is passed as a string, or null, and marked MANUAL.
                    VisibleRows[i].TryUpdateProperty(new EntryValue(column.PropertyName, e.Value?.ToString(), EntryState.MANUAL));
                }

                // Rebuilds the summary so it shows the edited values.
                SendRebuildSummaryMessage(false);
            }
        }

        public void SetGridColumnWidths()
        {
            for (var i = 0; i < ColumnOrder.Length; i++)
            {
                var fit = ParentGrid.FitColumnWidthToContent(i);
                // Each width is the content fit, but never below 20.
                ColumnOrder[i].Width = Math.Max(fit, 20);
            }

        }
        public double SetGridColumnWidth(Telerik.Windows.Controls.RadVirtualGrid vg, int index)
        {
            var col = ColumnOrder[index];

            var width = col.Width;
            // A hidden column gets width 0. An auto-size column is refitted when a grid is given,
            // and the new width is stored. Any other column keeps its stored width.
            if (!col.IsVisible)
            {
                width = 0;
            }
            else if (col.IsAutoSize && vg != null)
            {
                width = vg.FitColumnWidthToContent(index);
                col.Width = width;
            }
            return width;

        }


        public void RemoveAllColumnFilters()
        {
            base.RemoveAllColumnFilters();
            // Clears the grid's own filter state as well as the provider's filters.
            ParentGrid.ClearColumnFilters();
        }
    }

}
