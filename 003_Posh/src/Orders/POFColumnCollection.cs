/*
 * Keeps the current set of order columns, built from the anchor definitions chosen by Load and the
 * ids passed to AppendCollection, and reports each change through CollectionChanged.
 * RaiseCollectionChanged applies a change to the internal list before the event fires, so handlers
 * that read Columns see the updated set. ExistingUniqueIds stops an id from being added twice
 * until Clear resets it. ColumnsWatcher must be assigned before Clear or Dispose, because both
 * call it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Posh.Data;
using Precision.Common;
using Serilog;

namespace Posh.Orders
{
    public class POFColumnCollection : IPOFColumnCollection, IDisposable
    {
        #region IDisposable members

        private bool isDisposing = false;

        #endregion

        /// <summary>
        /// Builds a fresh copy on each read, so callers cannot change the internal list through it.
        /// </summary>
        public SortedSet<IColumnDetail> Columns => new SortedSet<IColumnDetail>(_currentColumns);

        public event EventHandler<ColumnChangedEventArgs> CollectionChanged;

        /// <summary>
        /// Holds the ids already turned into columns, and only Clear empties it.
        /// </summary>
        private readonly List<string> ExistingUniqueIds = new List<string>();

        private Dictionary<string, IPofAnchorColumn> anchorColumnLookup = new Dictionary<string, IPofAnchorColumn>(StringComparer.OrdinalIgnoreCase);

        public INewColumnsWatcher ColumnsWatcher { get; set; } = null;

        private readonly List<IColumnDetail> _currentColumns = new List<IColumnDetail>();

        public POFColumnCollection()
        {
        }

        /// <summary>
        /// Replaces the whole lookup on each call, and two kept anchors with the same UniqueId make
        /// ToDictionary throw.
        /// </summary>
        public void Load(IPofAnchorColumn[] columns, IDealerVehicle vehicle, bool usingStandardSet)
        {
            // Only anchors of the requested set are kept; their columns stand 50 after the anchor's
            // Index (AppendCollection), which leaves the anchors themselves unchanged.
            anchorColumnLookup = columns.Where(x => x.IsStandard == usingStandardSet)
                                        .Select(x => new { key = x.UniqueId, value = x })
                                        .ToDictionary(x => x.key, y => y.value);
        }

        public void Clear()
        {
            ExistingUniqueIds.Clear();
            _currentColumns.Clear();
            ColumnsWatcher.Clear();
            RaiseCollectionChanged(new ColumnChangedEventArgs()
            {
                Clear = true
            });
        }

        public void AppendCollection(HashSet<string> uniqueIds)
        {
            //we don't need to re-add an existing column:
            uniqueIds.ExceptWith(ExistingUniqueIds);

            // ExceptWith trims the caller's own set in place, so after the call that set holds
            // only the new ids.
            if (uniqueIds.Count > 0)
            {
                Log.Debug("New Columns: {0}", uniqueIds);

                var newColumns = new HashSet<ColumnDetail>();

                ColumnDetail c;
                foreach (var uId in uniqueIds)
                {
                    // An anchor with Index 7 becomes a column at 57. Any other id becomes an
                    // "Options" column at Index 300, whose value is read from the features'
                    // Options under that id.
                    if (anchorColumnLookup.TryGetValue(uId, out var col))
                        c = new ColumnDetail(col) { Index = col.Index + 50 };
                    else
                        c = new ColumnDetail(uId, uId, "Options")
                        {
                            Index = 300,
                            EntryAccessor = (IColumnDetail c, FeaturesCollection e) => e.Options[c.UniqueId]
                        };

                    ExistingUniqueIds.Add(c.UniqueId);
                    newColumns.Add(c);
                }

                RaiseCollectionChanged(new ColumnChangedEventArgs() { ColumnsAdded = newColumns.ToArray() });
            }
        }

        /// <summary>
        /// The steps run in a fixed order: clear, then remove, then add, so one args object can
        /// reset the list and fill it again.
        /// </summary>
        private void RaiseCollectionChanged(ColumnChangedEventArgs args)
        {
            if (args.Clear)
                _currentColumns.Clear();

            if (args.ColumnsRemoved.Any())
                _currentColumns.RemoveAll(x => args.ColumnsRemoved.Contains(x));

            if (args.ColumnsAdded.Any())
                _currentColumns.AddRange(args.ColumnsAdded);

            // During Dispose the list is still updated, but no handler is called.
            if (!isDisposing)
                CollectionChanged?.Invoke(this, args);
        }

        public void Dispose()
        {
            isDisposing = true;

            // No event is raised here, because isDisposing is already set.
            Clear();
            anchorColumnLookup.Clear();

            ColumnsWatcher.Dispose();
        }
    }
}
