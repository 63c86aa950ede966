using System.ComponentModel;

namespace Posh.Orders;

/// <summary>
/// One value of an order: a named field or an option. Setting CurrentValue marks the change
/// against OriginalValue (Added, Modified, Removed, or none when it is set back) until
/// ClearChangeState takes the current value as the original.
/// </summary>
public class Feature : IEntry, INotifyPropertyChanged
{
    private string currentValue;

    public event PropertyChangedEventHandler PropertyChanged;

    public string UniqueId { get; init; }
    public string PropertyName { get; init; }
    public string OriginalValue { get; private set; }

    public string CurrentValue
    {
        get => currentValue;
        set
        {
            if (value == currentValue) return;
            currentValue = value;
            ChangeState = value == OriginalValue ? EntryState.Undefined
                : value.IsNullOrEmpty() ? EntryState.Removed
                : OriginalValue.IsNullOrEmpty() ? EntryState.Added
                : EntryState.Modified;
            RaisePropertyChanged(nameof(CurrentValue));
        }
    }

    public EntryState ChangeState { get; set; }
    public ChangeOrigins ChangeOrigin { get; set; }
    public ValidationResults ValidationInfo { get; set; } = new();
    public HashSet<string> Tooltips => ValidationInfo.Tooltips;

    public void RaisePropertyChanged(string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public void ClearChangeState()
    {
        OriginalValue = currentValue;
        ChangeState = EntryState.Undefined;
    }

    /// <summary>
    /// Takes the audit result and tooltips of the same feature as the order API returned it.
    /// </summary>
    public void Update(Feature audit)
    {
        ValidationInfo.AuditResults = audit.ValidationInfo.AuditResults;
        Tooltips.UnionWith(audit.Tooltips);
        RaisePropertyChanged();
    }

    public bool Equals(IEntryKey other) => UniqueId == other?.UniqueId;

    public override string ToString() => $"[{UniqueId}]:{CurrentValue}";
}
