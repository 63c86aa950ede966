/*
 * Collects order rows whose changes should be announced. Rows given to TrackChanges have their
 * change states cleared and notifications paused until CommitChanges resumes them and records any
 * that changed, while AddChanges records rows directly with a chosen state.
 * CommitChangesAndSendMessage commits and then broadcasts the recorded rows.
 */
using Posh.App.Core;

namespace Posh.Orders;

public class OrdersChangeTracker
{
    private readonly HashSet<PofOrderRow> orders = new();
    /// <summary>
    /// Rows recorded for the outgoing messages, filled by AddChanges and by CommitChanges for
    /// tracked rows that report changes.
    /// </summary>
    private readonly HashSet<EntryValueCollection> entityValues = new();

    /// <summary>
    /// Clearing change states first means only edits made after this call count as changes at
    /// commit.
    /// </summary>
    public FeaturesCollection TrackChanges(PofOrderRow order)
    {
        order.Features.ClearChangeStates();
        order.SuspendNotifications();

        orders.Add(order);
        return order.Features;
    }

    public void AddChanges(IEnumerable<PofOrderRow> orders, EntryState withState = EntryState.Modified)
        => orders.ForEach(x => AddChanges(x, withState));

    public void AddChanges(PofOrderRow order, EntryState withState = EntryState.Modified)
        => entityValues.Add(new EntryValueCollection(order, withState));

    public void CommitChanges()
    {
        foreach (PofOrderRow order in orders)
        {
            order.ResumeNotifications();
            if (order.HasChanges)
            {
                var state = order.Features.Progress.ChangeState;
                // Only a progress feature that was modified or added marks the row as MOD, but
                // every changed row is still recorded below.
                if (state is EntryState.Modified or EntryState.Added)
                {
                    order.Progress = "MOD";
                }
                entityValues.Add(new EntryValueCollection(order, EntryState.Modified));
            }
        }
    }

    public void CommitChangesAndSendMessage()
    {
        CommitChanges();

        // Notify of updated orders after resuming notifications.
        if (entityValues.Count > 0)
        {
            Messages.NotifyFastTurnOrdersChangedMessage.Send(entityValues.ToArray(), "Proposed");
        }
        // This message is sent only when rows were tracked with TrackChanges, and it carries the
        // recorded rows rather than the tracked set.
        if (orders.Count > 0)
        {
            Messages.NotifyVinOrdersChangedMessage.Send(entityValues.ToArray());
        }
    }
}

public static class DisplayCollectionExtensions
{
    public static OrdersChangeTracker TrackChanges(this IEnumerable<PofOrderRow> orders)
    {
        OrdersChangeTracker tracker = new();
        foreach (PofOrderRow dataRow in orders)
        {
            tracker.TrackChanges(dataRow);
        }

        return tracker;
    }

    /// <summary>
    /// Records every row with the given state; unlike TrackChanges it neither clears change states
    /// nor pauses notifications.
    /// </summary>
    public static OrdersChangeTracker CreateChanges(this IEnumerable<PofOrderRow> orders,
        EntryState withState = EntryState.Modified)
    {
        OrdersChangeTracker tracker = new();
        tracker.AddChanges(orders, withState);

        return tracker;
    }
}

public class OrderServiceRefreshedEventArgs : EventArgs
{
    public OrderServiceRefreshedEventArgs(int failedCount, int successCount, OrdersChangeTracker tracker)
    {
        FailedCount = failedCount;
        SuccessCount = successCount;
        Tracker = tracker;
    }

    public int FailedCount { get; }
    public int SuccessCount { get; }
    public OrdersChangeTracker Tracker { get; }
}
