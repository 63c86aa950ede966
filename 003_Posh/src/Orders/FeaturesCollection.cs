using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Posh.Core;
using Posh.Core.Entities;

namespace Posh.Orders;

/// <summary>
/// An order's features: the named fields and the options, with the rules that qualified on it and
/// their outcomes. A feature's change is passed on with the feature as sender and its
/// PropertyName as the name; a value change of any other feature marks Progress Modified, so the
/// order shows as modified.
/// </summary>
public class FeaturesCollection : IEntryCollection, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public FeaturesCollection()
    {
        Body = Create("Body");
        EntityCode = Create("Entity");
        OrderNumber = Create("OrderNumber");
        Paint = Create("Paint");
        Pep = Create("Pep");
        Powertrain = Create("Powertrain");
        Priority = Create("Priority");
        Progress = Create("Progress");
        Trim = Create("Trim");
        Wheelbase = Create("Wheelbase");
        Comment = Create("Comment");
        Options.CollectionChanged += (s, e) => e.NewItems.OfType<Feature>().ForEach(x => x.PropertyChanged += Feature_PropertyChanged);
    }

    public Feature Body { get; }
    public Feature EntityCode { get; }
    public Feature OrderNumber { get; }
    public Feature Paint { get; }
    public Feature Pep { get; }
    public Feature Powertrain { get; }
    public Feature Priority { get; }
    public Feature Progress { get; }
    public Feature Trim { get; }
    public Feature Wheelbase { get; }
    public Feature Comment { get; }
    public OptionsDictionary Options { get; } = new();

    public ICollection<int> QualifyingRules { get; } = new List<int>();
    public ICollection<Outcome> ActiveRules { get; } = new List<Outcome>();

    /// <summary>
    /// The named feature for its id ("Entity" is EntityCode); any other id is an option, added
    /// when missing.
    /// </summary>
    public Feature this[string uniqueId] => Named().FirstOrDefault(x => x.UniqueId == uniqueId) ?? Options[uniqueId];

    public bool HasChanges => this.OfType<Feature>().Any(x => x.ChangeState != EntryState.Undefined);

    /// <summary>
    /// Clears the change states, and the rule results so the next evaluation starts afresh.
    /// </summary>
    public void ClearChangeStates()
    {
        QualifyingRules.Clear();
        ActiveRules.Clear();
        foreach (var feature in this.OfType<Feature>())
        {
            feature.ClearChangeState();
            feature.ValidationInfo.RuleResults = new();
            feature.Tooltips.Clear();
        }
    }

    public IEnumerable<EntryValue> GetChanges(EntryState withState)
        => this.Where(x => x.CurrentValue.IsNotNullOrEmpty())
               .Select(x => new EntryValue(x.PropertyName, x.UniqueId, x.CurrentValue, withState))
               .ToArray();

    /// <summary>
    /// Sets the value on the feature of its UniqueId, or clears it when the value is marked
    /// removed. Returns null when the feature already holds it; else the feature, marked Updated.
    /// </summary>
    public Feature UpdateEntry(EntryValue value)
    {
        var feature = this[value.UniqueId];
        var newValue = value.ChangeState.HasFlag(EntryState.Deleted) ? null : value.Value;
        if (feature.CurrentValue == newValue) return null;

        feature.CurrentValue = newValue;
        feature.ChangeState = EntryState.Updated;
        return feature;
    }

    public bool HasMatchingEntries(EntryValue[] values)
        => values.All(v => Find(v.UniqueId) is { } x && string.Equals(x.CurrentValue, v.Value, StringComparison.OrdinalIgnoreCase));

    public IEnumerator<IEntry> GetEnumerator() => Named().Concat(Options).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    IEntry IEntryCollection.Body => Body;
    IEntry IEntryCollection.EntityCode => EntityCode;
    IEntry IEntryCollection.OrderNumber => OrderNumber;
    IEntry IEntryCollection.Paint => Paint;
    IEntry IEntryCollection.Pep => Pep;
    IEntry IEntryCollection.Powertrain => Powertrain;
    IEntry IEntryCollection.Trim => Trim;
    IEntry IEntryCollection.Wheelbase => Wheelbase;
    IEnumerable<IEntry> IEntryCollection.Options => Options;

    private IEnumerable<Feature> Named()
        => new[] { Body, EntityCode, OrderNumber, Paint, Pep, Powertrain, Priority, Progress, Trim, Wheelbase, Comment };

    private Feature Find(string uniqueId)
        => Named().FirstOrDefault(x => x.UniqueId == uniqueId) ?? (Options.TryGetValue(uniqueId, out var option) ? option : null);

    private Feature Create(string name)
    {
        var feature = new Feature { UniqueId = name, PropertyName = name };
        feature.PropertyChanged += Feature_PropertyChanged;
        return feature;
    }

    private void Feature_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var feature = (Feature)sender;
        if (e.PropertyName == nameof(Feature.CurrentValue) && feature != Progress)
            Progress.ChangeState = EntryState.Modified;
        PropertyChanged?.Invoke(feature, new PropertyChangedEventArgs(feature.PropertyName));
    }
}
