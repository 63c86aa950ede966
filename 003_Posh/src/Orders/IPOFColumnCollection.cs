using Posh.Data;

namespace Posh.Orders;

/// <summary>
/// The order grid's columns: anchor columns loaded for a vehicle, and the option columns appended
/// as orders show them.
/// </summary>
public interface IPOFColumnCollection
{
    SortedSet<IColumnDetail> Columns { get; }
    event EventHandler<ColumnChangedEventArgs> CollectionChanged;
    INewColumnsWatcher ColumnsWatcher { get; set; }
    void Load(IPofAnchorColumn[] columns, IDealerVehicle vehicle, bool usingStandardSet);
    void Clear();
    void AppendCollection(HashSet<string> uniqueIds);
}
