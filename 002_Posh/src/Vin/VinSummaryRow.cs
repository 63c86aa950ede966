/*
 * Presents one row of a column-keyed table as dynamic members, where each key's array holds that
 * column's values for every row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;

namespace Posh.Vin;

public class VinSummaryRow : DynamicObject, INotifyPropertyChanged
{
    public IDictionary<string,string[]> Data => data;
    readonly IDictionary<string, string[]> data;
    readonly int _rowId;
    
    public VinSummaryRow()
    {
        data = new Dictionary<string, string[]>();
    }
    
    public VinSummaryRow(int rowId, Dictionary<string, string[]> everything)
    {
        // Stored as passed, not copied.
        data = everything;
        _rowId = rowId;
    }
    
    public override IEnumerable<string> GetDynamicMemberNames()
    {
        return data.Keys;
    }
    
    public override bool TryGetMember(GetMemberBinder binder, out object? result)
    {
        result = null;
        // A missing key or an array too short for the row index, such as row 2 of a two-value
        // array, leaves result null and the lookup fails.
        if(data.TryGetValue(binder.Name, out var val))
            if(val.Length > _rowId) {
                result = val[_rowId].ToString();
            }

        return result != null;
    }
    
    public event PropertyChangedEventHandler PropertyChanged;
}
