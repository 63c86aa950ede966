// Stand-in for Telerik UI for WPF (not served by any registry), namespace Telerik.Windows.Data:
// the collection views the grids keep their rows in, and grouping, with the members Posh calls.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Data
{
    /// <summary>A view of a source list that shows the items passing its filter.</summary>
    public class QueryableCollectionView : IEnumerable, INotifyCollectionChanged
    {
        private readonly IEnumerable _source;
        private List<object> _view = new();
        private Func<object, bool> _filter;

        public QueryableCollectionView(IEnumerable source)
        {
            _source = source;
            if (source is INotifyCollectionChanged changing) changing.CollectionChanged += (_, _) => Refresh();
            Refresh();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => _view.Count;

        internal Func<object, bool> Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                Refresh();
            }
        }

        public object GetItemAt(int index) => _view[index];

        /// <summary>Adds the item to the source list.</summary>
        public object AddNewItem(object newItem)
        {
            ((IList)_source).Add(newItem);
            return newItem;
        }

        public void Remove(object item) => ((IList)_source).Remove(item);

        public IEnumerator GetEnumerator() => _view.GetEnumerator();

        private void Refresh()
        {
            _view = _source.Cast<object>().Where(_filter ?? (_ => true)).ToList();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>The rows a grid shows: its source's rows that pass its filters, with a current item
    /// and the groups of its first group descriptor.</summary>
    public class DataItemCollection : ObservableCollection<object>
    {
        private readonly ObservableCollection<object> _groups = new();
        private readonly GridViewDataControl _owner;
        private int _currentPosition = -1;

        internal DataItemCollection(GridViewDataControl owner)
        {
            _owner = owner;
            Groups = new ReadOnlyObservableCollection<object>(_groups);
        }

        public ReadOnlyObservableCollection<object> Groups { get; }

        public object CurrentItem => _currentPosition >= 0 && _currentPosition < Count ? this[_currentPosition] : null;

        public bool MoveCurrentToLast()
        {
            _currentPosition = Count - 1;
            return _currentPosition >= 0;
        }

        internal void Refresh()
        {
            var current = CurrentItem;
            Items.Clear();
            foreach (var item in _owner.FilteredSource()) Items.Add(item);
            _currentPosition = current == null ? -1 : IndexOf(current);
            _groups.Clear();
            if (_owner.GroupDescriptors.FirstOrDefault() is IGroupingDescriptor descriptor)
                foreach (var group in descriptor.Group(Items)) _groups.Add(group);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        internal sealed class Group : IGroup
        {
            public Group(object key, IEnumerable items)
            {
                Key = key;
                Items = items;
            }

            public object Key { get; }

            public IEnumerable Items { get; }

            public bool IsExpanded { get; set; } = true;
        }
    }

    public enum FilterOperator { IsEqualTo, Contains }

    public interface IGroupDescriptor { }

    public interface IGroup
    {
        object Key { get; }
        IEnumerable Items { get; }
    }

    internal interface IGroupingDescriptor
    {
        IEnumerable<IGroup> Group(IEnumerable<object> items);
    }

    /// <summary>Groups the rows by a key, ordered by the key's sorting value.</summary>
    public class GroupDescriptor<TElement, TKey, TSortingKey> : IGroupDescriptor, IGroupingDescriptor
    {
        public Expression<Func<TElement, TKey>> GroupingExpression { get; set; }

        public Expression<Func<IGrouping<TKey, TElement>, TSortingKey>> GroupSortingExpression { get; set; }

        public object DisplayContent { get; set; }

        public ListSortDirection? SortDirection { get; set; }

        IEnumerable<IGroup> IGroupingDescriptor.Group(IEnumerable<object> items)
        {
            var groups = items.OfType<TElement>().GroupBy(GroupingExpression.Compile());
            if (GroupSortingExpression != null)
            {
                var sortKey = GroupSortingExpression.Compile();
                groups = SortDirection == ListSortDirection.Descending ? groups.OrderByDescending(sortKey) : groups.OrderBy(sortKey);
            }
            return groups.Select(g => new DataItemCollection.Group(g.Key, g.ToList())).ToList();
        }
    }
}
