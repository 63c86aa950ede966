using System.Collections;
using System.Collections.Specialized;

namespace Posh.Orders;

/// <summary>
/// An order's option features by UniqueId (an anchor column's id, or the code itself). Reading an
/// id that is not there adds an empty feature for it and raises CollectionChanged.
/// </summary>
public class OptionsDictionary : IEnumerable<Feature>, INotifyCollectionChanged
{
    private readonly Dictionary<string, Feature> _features = new(StringComparer.OrdinalIgnoreCase);

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public Feature this[string uniqueId]
    {
        get
        {
            if (!_features.TryGetValue(uniqueId, out var feature))
            {
                feature = new Feature { UniqueId = uniqueId, PropertyName = "Options" };
                _features.Add(uniqueId, feature);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, feature));
            }
            return feature;
        }
    }

    public bool TryGetValue(string uniqueId, out Feature feature) => _features.TryGetValue(uniqueId, out feature);

    public IEnumerator<Feature> GetEnumerator() => _features.Values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
