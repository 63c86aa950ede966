// Stand-in for Telerik UI for WPF (not served by any registry), namespace
// Telerik.Windows.Controls.GridView: the grid's data control, cells, rows, column filters and
// keyboard commands, with the members Posh calls. The grid keeps its rows, columns, selection,
// filters and groups; it draws no cells of its own.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>The rows of ItemsSource that pass every column filter (in Items, grouped by the
    /// first group descriptor), the columns, the selection and the current cell.</summary>
    public class GridViewDataControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(GridViewDataControl),
                new PropertyMetadata(null, (d, e) => ((GridViewDataControl)d).OnItemsSourceChanged(e)));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(GridViewDataControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public GridViewDataControl()
        {
            Items = new DataItemCollection(this);
            Columns = new GridViewColumnCollection(this);
            SelectedCells.CollectionChanged += (_, e) => SelectedCellsChanged?.Invoke(this, new GridViewSelectedCellsChangedEventArgs(
                e.NewItems?.Cast<GridViewCellInfo>().ToList() ?? new(), e.OldItems?.Cast<GridViewCellInfo>().ToList() ?? new()));
            GroupDescriptors.CollectionChanged += (_, _) => Items.Refresh();
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataItemCollection Items { get; }

        public GridViewColumnCollection Columns { get; }

        public ObservableCollection<GridViewCellInfo> SelectedCells { get; } = new();

        public ObservableCollection<object> SelectedItems { get; } = new();

        /// <summary>
        /// Setting SelectedItem here leaves SelectedItems and SelectedCells as they were, whereas
        /// Telerik's grid makes the item it is given the selection.
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public StyleSelector RowStyleSelector { get; set; }

        /// <summary>
        /// This is null unless it is set, so OnKeyDown runs no commands by default; Telerik's grid
        /// starts out with a DefaultKeyboardCommandProvider of its own.
        /// </summary>
        public DefaultKeyboardCommandProvider KeyboardCommandProvider { get; set; }

        public object CurrentItem => Items.CurrentItem;

        /// <summary>The shown cell of CurrentCellInfo; null, as this stand-in shows no cells.</summary>
        public GridViewCell CurrentCell { get; protected set; }

        public GridViewCellInfo CurrentCellInfo { get; set; }

        public ObservableCollection<IGroupDescriptor> GroupDescriptors { get; } = new();

        internal Type ItemType => ItemsSource?.GetType().GetInterfaces()
            .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];

        /// <summary>
        /// CellLoaded, CellUnloaded and PastingCellClipboardContent are never raised here, because
        /// no cells are shown or pasted into; Telerik's grid raises them as cells load, unload and
        /// take pasted content.
        /// </summary>
        public event EventHandler<CellEventArgs> CellLoaded;
        public event EventHandler<CellEventArgs> CellUnloaded;
        public event EventHandler<GridViewSelectedCellsChangedEventArgs> SelectedCellsChanged;
        public event EventHandler<GridViewCellClipboardEventArgs> PastingCellClipboardContent;

        /// <summary>Ends the current cell's edit; false when no cell is being edited.</summary>
        public bool CancelEdit() => CurrentCell?.IsInEditMode == true;

        /// <summary>
        /// The column is found by its position in Columns, so a column moved to another display
        /// index is not followed; Telerik matches on the column's DisplayIndex.
        /// </summary>
        public GridViewColumn ColumnFromDisplayIndex(int displayIndex) => Columns[displayIndex];

        public void Select(IEnumerable<object> items)
        {
            foreach (var item in items.Where(i => !SelectedItems.Contains(i))) SelectedItems.Add(item);
            SelectedItem = SelectedItems.FirstOrDefault();
        }

        /// <summary>Calls back with the element showing the item: the grid itself here.</summary>
        public void ScrollIntoViewAsync(object dataItem, Action<FrameworkElement> scrollFinishedCallback) =>
            Dispatcher.BeginInvoke(() => scrollFinishedCallback(this));

        public void CollapseAllGroups()
        {
            foreach (DataItemCollection.Group group in Items.Groups) group.IsExpanded = false;
        }

        public bool ExpandGroup(IGroup group)
        {
            if (group is not DataItemCollection.Group g) return false;
            g.IsExpanded = true;
            return true;
        }

        /// <summary>Called after Items changed.</summary>
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        /// <summary>Called when ItemsSource changes: brings Items up to date, then calls OnItemsChanged.</summary>
        protected virtual void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Items.Refresh();
            OnItemsChanged(e);
        }

        /// <summary>Runs the commands the keyboard command provider gives for the key.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || KeyboardCommandProvider is null) return;
            foreach (var command in KeyboardCommandProvider.ProvideCommandsForKey(e.Key).OfType<RoutedCommand>())
                if (command.CanExecute(null, this)) command.Execute(null, this);
        }

        internal void ApplyFilters() => Items.Refresh();

        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged oldSource) oldSource.CollectionChanged -= OnItemsCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged newSource) newSource.CollectionChanged += OnItemsCollectionChanged;
            OnItemsCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        internal IEnumerable<object> FilteredSource()
        {
            var filters = Columns.Select(c => c.ColumnFilterDescriptor).OfType<MemberColumnFilterDescriptor>()
                .Where(f => f.DistinctFilter.DistinctValues.Any()).Select(f => f.Predicate()).ToArray();
            return (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Where(item => filters.All(pass => pass(item)));
        }
    }

    public class GridViewCellBase : ContentControl
    {
        public GridViewColumn Column { get; protected set; }
    }

    public class GridViewCell : GridViewCellBase
    {
        public object Value { get; protected set; }

        public bool IsInEditMode { get; protected set; }

        /// <summary>The editor shown while the cell is edited, else null.</summary>
        public FrameworkElement GetEditingElement() => IsInEditMode ? Content as FrameworkElement : null;
    }

    public class GridViewRow : Control
    {
        public static readonly DependencyProperty SelectedBackgroundProperty =
            DependencyProperty.Register("SelectedBackground", typeof(System.Windows.Media.Brush), typeof(GridViewRow));

        public static readonly DependencyProperty MouseOverBackgroundProperty =
            DependencyProperty.Register("MouseOverBackground", typeof(System.Windows.Media.Brush), typeof(GridViewRow));
    }

    public enum GridViewNewRowPosition { None, Top, Bottom }

    public class CellEventArgs(GridViewCellBase cell) : RadRoutedEventArgs
    {
        public GridViewCellBase Cell { get; } = cell;
    }

    public class GridViewSelectedCellsChangedEventArgs(IList<GridViewCellInfo> addedCells, IList<GridViewCellInfo> removedCells) : EventArgs
    {
        public IList<GridViewCellInfo> AddedCells { get; } = addedCells;

        public IList<GridViewCellInfo> RemovedCells { get; } = removedCells;
    }

    public interface IDistinctValuesFilterDescriptor
    {
        IEnumerable<object> DistinctValues { get; }
        void AddDistinctValue(object value);
        bool RemoveDistinctValue(object value);
        void Clear();
    }

    public interface IColumnFilterDescriptor
    {
        GridViewColumn Column { get; }
        IDistinctValuesFilterDescriptor DistinctFilter { get; }
        void Refresh();
    }

    /// <summary>Keeps the rows whose member value (as text) is one of the selected distinct values;
    /// with none selected every row passes. A change refilters the column's grid.</summary>
    public class MemberColumnFilterDescriptor : IColumnFilterDescriptor
    {
        private readonly DistinctValueList _distinctFilter;
        private FrameworkElement _probe;

        public MemberColumnFilterDescriptor(GridViewColumn column)
        {
            Column = column;
            _distinctFilter = new DistinctValueList(() => Column.DataControl?.ApplyFilters());
        }

        public GridViewColumn Column { get; }

        /// <summary>The path of the row's value: the column's binding path, else its unique name.</summary>
        public string Member => (Column as GridViewDataColumn)?.DataMemberBinding?.Path?.Path ?? Column.UniqueName;

        public IDistinctValuesFilterDescriptor DistinctFilter => _distinctFilter;

        /// <summary>The filter as an expression over a row (an object).</summary>
        public virtual Expression CreateFilterExpression(Expression instance) =>
            Expression.Call(Expression.Constant(this), typeof(MemberColumnFilterDescriptor).GetMethod(nameof(PassesDistinctValues)), instance);

        public bool PassesDistinctValues(object item)
        {
            _probe ??= new FrameworkElement();
            _probe.DataContext = item;
            BindingOperations.SetBinding(_probe, FrameworkElement.TagProperty, new Binding(Member));
            var value = _probe.Tag?.ToString();
            return _distinctFilter.DistinctValues.Any(v => v?.ToString() == value);
        }

        /// <summary>Called before the filter is evaluated.</summary>
        public virtual void Refresh() { }

        internal Func<object, bool> Predicate()
        {
            Refresh();
            var row = Expression.Parameter(typeof(object), "item");
            return Expression.Lambda<Func<object, bool>>(CreateFilterExpression(row), row).Compile();
        }

        private sealed class DistinctValueList : IDistinctValuesFilterDescriptor
        {
            private readonly List<object> _values = new();
            private readonly Action _changed;

            public DistinctValueList(Action changed) => _changed = changed;

            public IEnumerable<object> DistinctValues => _values;

            public void AddDistinctValue(object value)
            {
                if (_values.Contains(value)) return;
                _values.Add(value);
                _changed();
            }

            public bool RemoveDistinctValue(object value)
            {
                var removed = _values.Remove(value);
                if (removed) _changed();
                return removed;
            }

            public void Clear()
            {
                _values.Clear();
                _changed();
            }
        }
    }

    /// <summary>The grid's commands for a key: Enter moves down, Tab moves next, Escape cancels the
    /// cell edit.</summary>
    public class DefaultKeyboardCommandProvider
    {
        public DefaultKeyboardCommandProvider(GridViewDataControl dataControl) => DataControl = dataControl;

        protected GridViewDataControl DataControl { get; }

        /// <summary>
        /// Only these three keys give commands here, one command each; Telerik's default provider
        /// also answers other keys, such as the arrow keys and F2.
        /// </summary>
        public virtual IEnumerable<ICommand> ProvideCommandsForKey(Key key) => key switch
        {
            Key.Enter => new[] { RadGridViewCommands.MoveDown },
            Key.Tab => new[] { RadGridViewCommands.MoveNext },
            Key.Escape => new[] { RadGridViewCommands.CancelCellEdit },
            _ => Array.Empty<ICommand>(),
        };
    }
}
