/*
 * Grid view that splits multi-item Remove notifications from its source collection into one
 * single-item Remove per element before the base grid handles them.
 */
using System.Collections.Specialized;
using Serilog;
using Serilog.Context;
using Telerik.Windows.Controls;

namespace Posh.App;

public class PoshGridView : RadGridView
{
    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnItemsChanged(e);
    }

    protected override void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Removing three items at once becomes three Remove events; each rebuilt event carries
        // only the item, with no old index.
        if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Count > 1)
        {
            foreach (var oldItem in e.OldItems)
            {
                base.OnItemsCollectionChanged(sender, new NotifyCollectionChangedEventArgs(e.Action, oldItem));
            }
        }
        else
        {
            base.OnItemsCollectionChanged(sender, e);
        }
    }
}
