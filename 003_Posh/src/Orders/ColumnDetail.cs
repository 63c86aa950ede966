namespace Posh.Orders;

/// <summary>
/// A column of the order grid. Columns sort by Index, then by UniqueId, and are equal when their
/// UniqueIds are.
/// </summary>
public interface IColumnDetail : IComparable<IColumnDetail>
{
    string UniqueId { get; }
    string Header { get; }
    string PropertyName { get; }
    string BackgroundColor { get; }
    int Index { get; }
}

public class ColumnDetail : IColumnDetail
{
    /// <summary>
    /// An anchor column: an options column that reads the option of its UniqueId.
    /// </summary>
    public ColumnDetail(Data.IPofAnchorColumn column)
        : this(column.UniqueId, column.Header ?? column.UniqueId, "Options")
    {
        Index = column.Index;
    }

    public ColumnDetail(string uniqueId, string header, string propertyName)
    {
        UniqueId = uniqueId;
        Header = header;
        PropertyName = propertyName;
    }

    public string UniqueId { get; }
    public string Header { get; }
    public string PropertyName { get; }
    public string BackgroundColor { get; set; }
    public int Index { get; set; }

    /// <summary>
    /// Gives the feature a row shows in this column; by default the one of the column's UniqueId.
    /// </summary>
    public Func<IColumnDetail, FeaturesCollection, Feature> EntryAccessor { get; set; } = (c, e) => e[c.UniqueId];

    public int CompareTo(IColumnDetail other)
    {
        var byIndex = Index.CompareTo(other.Index);
        return byIndex != 0 ? byIndex : string.CompareOrdinal(UniqueId, other.UniqueId);
    }

    public override bool Equals(object obj) => obj is IColumnDetail other && other.UniqueId == UniqueId;

    public override int GetHashCode() => UniqueId.GetHashCode();

    public override string ToString() => $"{Index}:{UniqueId}";
}

/// <summary>
/// The columns added to or removed from a column collection, or that it was cleared.
/// </summary>
public class ColumnChangedEventArgs : EventArgs
{
    public bool Clear { get; set; }
    public IColumnDetail[] ColumnsAdded { get; set; } = Array.Empty<IColumnDetail>();
    public IColumnDetail[] ColumnsRemoved { get; set; } = Array.Empty<IColumnDetail>();
}
