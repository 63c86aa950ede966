// Stand-in for Telerik UI for WPF (not served by any registry): RadVirtualGrid and namespace
// Telerik.Windows.Controls.VirtualGrid, with the members Posh calls. The grid keeps its data
// provider, selection and column filters; it draws no cells of its own, so no cell is ever under
// the mouse and the decoration and value callbacks are not raised.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.VirtualGrid;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class RadVirtualGrid : Control
    {
        public static readonly DependencyProperty DataProviderProperty =
            DependencyProperty.Register(nameof(DataProvider), typeof(DataProvider), typeof(RadVirtualGrid),
                new PropertyMetadata(null, (d, e) => ((RadVirtualGrid)d).OnDataProviderChanged(e)));

        private readonly Dictionary<int, ColumnFilterDescriptor> _filters = new();

        public DataProvider DataProvider
        {
            get => (DataProvider)GetValue(DataProviderProperty);
            set => SetValue(DataProviderProperty, value);
        }

        public VirtualGridCellInfo CurrentCellInfo { get; set; }

        public ObservableCollection<VirtualGridCellInfo> SelectedCells { get; } = new();

        public VirtualGridSelectionUnit SelectionUnit { get; set; } = VirtualGridSelectionUnit.Row;

        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;

        public double RowHeight { get; set; }

        public double ColumnHeaderHeight { get; set; }

        public int SelectedIndex { get; set; } = -1;

        public event EventHandler<CellDecorationEventArgs> CellDecorationsNeeded;
        public event EventHandler<HeaderCellDecorationEventArgs> HeaderCellDecorationsNeeded;
        public event EventHandler<OverlayBrushesEventArgs> OverlayBrushesNeeded;
        public event EventHandler<VirtualGridSelectedCellsChangingEventArgs> SelectedCellsChanging;

        /// <summary>The column of the cell under the mouse; -1 when none is (no cell is shown here).</summary>
        public int GetColumnIndexAtMousePosition(CanvasInputBorder border) => border?.ColumnIndex ?? -1;

        /// <summary>The row of the cell under the mouse; -1 when none is.</summary>
        public int GetRowIndexAtMousePosition(CanvasInputBorder border) => border?.RowIndex ?? -1;

        /// <summary>Adds the region's cells to the selection, unless SelectedCellsChanging cancels it.</summary>
        public void SelectCellRegion(CellRegion region)
        {
            var added = Enumerable.Range(region.Top, region.Height)
                .SelectMany(row => Enumerable.Range(region.Left, region.Width).Select(column => new VirtualGridCellInfo(row, column, this)))
                .Where(cell => !SelectedCells.Contains(cell)).ToList();
            var changing = new VirtualGridSelectedCellsChangingEventArgs(added, new List<VirtualGridCellInfo>());
            SelectedCellsChanging?.Invoke(this, changing);
            if (changing.Cancel) return;
            foreach (var cell in added) SelectedCells.Add(cell);
        }

        /// <summary>Updates a shown cell's value; no cell is shown here.</summary>
        public void PushCellValue(int rowIndex, int columnIndex, object value) { }

        public void ScrollRowIndexIntoViewAsync(int rowIndex, Action scrollFinishedCallback, Action scrollFailedCallback) =>
            Dispatcher.BeginInvoke(rowIndex >= 0 && rowIndex < (DataProvider?.Source.Count ?? 0) ? scrollFinishedCallback : scrollFailedCallback);

        public void ClearColumnFilters()
        {
            foreach (var columnIndex in _filters.Keys.ToArray()) ClearFiltersForColumn(columnIndex);
        }

        public void ClearFiltersForColumn(int columnIndex)
        {
            if (!_filters.TryGetValue(columnIndex, out var filter)) return;
            filter.DistinctFilter.Clear();
            DataProvider?.RemoveColumnFilter(filter);
        }

        /// <summary>The column's filter, made on first use; null when the column does not exist.</summary>
        public ColumnFilterDescriptor GetFilterDescriptorForColumn(int columnIndex)
        {
            var properties = DataProvider?.ItemProperties;
            if (properties == null || columnIndex < 0 || columnIndex >= properties.Count) return null;
            if (!_filters.TryGetValue(columnIndex, out var filter))
                _filters[columnIndex] = filter = new ColumnFilterDescriptor(properties[columnIndex]);
            return filter;
        }

        /// <summary>The width of the column's widest text, its header's or a row's.</summary>
        public double FitColumnWidthToContent(int columnIndex)
        {
            if (DataProvider == null) return 0;
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            return DataProvider.ColumnTexts(columnIndex)
                .Select(text => new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, FontSize, Brushes.Black, pixelsPerDip).Width)
                .DefaultIfEmpty(0).Max() + 8;
        }

        private void OnDataProviderChanged(DependencyPropertyChangedEventArgs e)
        {
            _filters.Clear();
            if (e.OldValue is DataProvider old) old.ParentGrid = null;
            if (e.NewValue is DataProvider provider) provider.ParentGrid = this;
        }
    }
}

namespace Telerik.Windows.Controls.VirtualGrid
{
    /// <summary>The rows of a RadVirtualGrid: a filtered view (Source) of the source list, its
    /// columns (ItemProperties, one per property of the row type) and the grid's callbacks.</summary>
    public class DataProvider
    {
        private readonly IEnumerable _source;
        private readonly List<ColumnFilterDescriptor> _filters = new();

        public DataProvider(IEnumerable source)
        {
            _source = source;
            Source = new QueryableCollectionView(source);
        }

        public QueryableCollectionView Source { get; }

        protected internal RadVirtualGrid ParentGrid { get; internal set; }

        public virtual IList<ItemPropertyInfo> ItemProperties =>
            (_source.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                ?.GetGenericArguments()[0].GetProperties() ?? Array.Empty<System.Reflection.PropertyInfo>())
            .Select(p => new ItemPropertyInfo(p.Name, p.PropertyType, p)).ToList();

        public void ApplyFilterDescriptor(ColumnFilterDescriptor descriptor)
        {
            if (!_filters.Contains(descriptor)) _filters.Add(descriptor);
            Refilter();
        }

        public void RemoveColumnFilter(ColumnFilterDescriptor descriptor)
        {
            _filters.Remove(descriptor);
            Refilter();
        }

        public void RemoveAllColumnFilters()
        {
            _filters.Clear();
            Refilter();
        }

        /// <summary>
        /// The grid here never calls DistinctValuesLoading, FilterOperatorsLoading,
        /// DataMemberNeeded or OnCellEditEnded, because it shows no filtering popup and no cell
        /// editor; Telerik's grid calls them as it builds a column's filter choices and ends a cell
        /// edit.
        /// </summary>
        protected internal virtual void DistinctValuesLoading(DistinctValuesLoadingEventArgs e) { }

        protected internal virtual void FilterOperatorsLoading(FilterOperatorsLoadingEventArgs e) { }

        protected internal virtual void OnFilteringCompleted() { }

        /// <summary>Column headers show the property's name.</summary>
        protected internal virtual void OnHeaderValueNeeded(HeaderValueEventArgs e)
        {
            if (e.HeaderOrientation == VirtualGridOrientation.Vertical && e.Index < ItemProperties.Count)
                e.Value = ItemProperties[e.Index].Name;
        }

        /// <summary>
        /// Here only ColumnTexts calls this, when a column's width is fitted; Telerik's grid asks
        /// for it for each cell it draws. RowIndex counts rows of the filtered view Source, not of
        /// the source list.
        /// </summary>
        protected internal virtual void OnCellValueNeeded(CellValueEventArgs e) =>
            e.Value = (ItemProperties[e.ColumnIndex].Descriptor as System.Reflection.PropertyInfo)?.GetValue(Source.GetItemAt(e.RowIndex));

        /// <summary>The value a cell's editor starts with, asked for when an edit of the cell begins.</summary>
        protected internal virtual void OnEditCellValueNeeded(CellValueEventArgs e) => OnCellValueNeeded(e);

        protected internal virtual void DataMemberNeeded(DataMemberEventArgs e) { }

        protected internal virtual void OnCellEditEnded(CellEditEndedEventArgs e) { }

        internal IEnumerable<string> ColumnTexts(int columnIndex)
        {
            var header = new HeaderValueEventArgs(VirtualGridOrientation.Vertical, columnIndex);
            OnHeaderValueNeeded(header);
            yield return header.Value?.ToString();
            for (var row = 0; row < Source.Count; row++)
            {
                var cell = new CellValueEventArgs(row, columnIndex);
                OnCellValueNeeded(cell);
                yield return cell.Value?.ToString();
            }
        }

        private void Refilter()
        {
            var filters = _filters.Where(f => f.DistinctFilter.DistinctValues.Any()).ToArray();
            Source.Filter = filters.Length == 0 ? null : item => filters.All(f => f.Passes(item));
            OnFilteringCompleted();
        }
    }

    public class VirtualGridCellInfo(int rowIndex, int columnIndex, RadVirtualGrid owner) : IEquatable<VirtualGridCellInfo>
    {
        public int RowIndex { get; } = rowIndex;

        public int ColumnIndex { get; } = columnIndex;

        public RadVirtualGrid Owner { get; } = owner;

        public bool Equals(VirtualGridCellInfo other) => other != null && other.RowIndex == RowIndex && other.ColumnIndex == ColumnIndex;

        public override bool Equals(object obj) => Equals(obj as VirtualGridCellInfo);

        public override int GetHashCode() => HashCode.Combine(RowIndex, ColumnIndex);
    }

    public readonly record struct CellRegion(int Left, int Top, int Width, int Height);

    /// <summary>The element a shown cell is drawn on, with its row and column.</summary>
    public class CanvasInputBorder : Border
    {
        public int RowIndex { get; set; } = -1;

        public int ColumnIndex { get; set; } = -1;
    }

    public enum VirtualGridOrientation { Horizontal = 0, Vertical = 1, Row = Horizontal }

    public enum VirtualGridSelectionUnit { Cell = 1, Row = 2, Column = 3 }

    public enum VirtualGridEditAction { Cancel = 0, Commit = 1 }

    public class CellDecorationEventArgs(int rowIndex, int columnIndex) : EventArgs
    {
        public int RowIndex { get; } = rowIndex;
        public int ColumnIndex { get; } = columnIndex;
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public FontFamily FontFamily { get; set; }
        public double? FontSize { get; set; }
        public FontWeight? FontWeight { get; set; }
        public TextAlignment? CellTextAlignment { get; set; }
    }

    public class HeaderCellDecorationEventArgs(int rowIndex, int columnIndex, VirtualGridOrientation headerOrientation)
        : CellDecorationEventArgs(rowIndex, columnIndex)
    {
        public VirtualGridOrientation HeaderOrientation { get; } = headerOrientation;
    }

    public class OverlayBrushesEventArgs : EventArgs
    {
        public IList<Brush> Brushes { get; } = new List<Brush>();
    }

    public class VirtualGridSelectedCellsChangingEventArgs(IList<VirtualGridCellInfo> addedCells, IList<VirtualGridCellInfo> removedCells) : CancelEventArgs
    {
        public IList<VirtualGridCellInfo> AddedCells { get; } = addedCells;
        public IList<VirtualGridCellInfo> RemovedCells { get; } = removedCells;
    }

    public class HeaderValueEventArgs(VirtualGridOrientation headerOrientation, int index) : EventArgs
    {
        public VirtualGridOrientation HeaderOrientation { get; } = headerOrientation;
        public int Index { get; } = index;
        public object Value { get; set; }
    }

    public class CellValueEventArgs(int rowIndex, int columnIndex) : EventArgs
    {
        public int RowIndex { get; } = rowIndex;
        public int ColumnIndex { get; } = columnIndex;
        public object Value { get; set; }
    }

    public class CellEditEndedEventArgs(int rowIndex, int columnIndex, object value, VirtualGridEditAction editAction) : EventArgs
    {
        public int RowIndex { get; } = rowIndex;
        public int ColumnIndex { get; } = columnIndex;
        public object Value { get; } = value;
        public VirtualGridEditAction EditAction { get; } = editAction;
    }

    public class DataMemberEventArgs : EventArgs
    {
        public bool IsFilterable { get; set; }
    }

    public class DistinctValuesLoadingEventArgs : CancelEventArgs
    {
        public IEnumerable ItemsSource { get; set; }
    }

    public class FilterOperatorsLoadingEventArgs : EventArgs
    {
        public List<FilterOperator> AvailableOperators { get; } = new();
        public FilterOperator? DefaultOperator1 { get; set; }
    }

    /// <summary>A column's filter: the rows whose value (as text) is one of the distinct values.</summary>
    public class ColumnFilterDescriptor
    {
        private readonly ItemPropertyInfo _property;

        public ColumnFilterDescriptor(ItemPropertyInfo property) => _property = property;

        public DistinctValuesFilterDescriptor DistinctFilter { get; } = new();

        internal bool Passes(object item)
        {
            var value = (_property.Descriptor as System.Reflection.PropertyInfo)?.GetValue(item)?.ToString();
            return DistinctFilter.DistinctValues.Any(v => v?.ToString() == value);
        }
    }

    public class DistinctValuesFilterDescriptor
    {
        private readonly List<object> _values = new();

        public IEnumerable<object> DistinctValues => _values;

        public void AddDistinctValue(object value)
        {
            if (!_values.Contains(value)) _values.Add(value);
        }

        public bool RemoveDistinctValue(object value) => _values.Remove(value);

        public void Clear() => _values.Clear();
    }
}
