/*
 * Polls the server for audit results of orders until each reaches a final status, updating the
 * matching rows in the orders collection as results arrive. MonitorOrders adds ids to a
 * lock-guarded set and starts a background loop when none is running. The loop snapshots the set,
 * fetches results, drops finished ids, raises Refreshing with that round's counts and sleeps for
 * RefreshInterval. Stop, run when the loop ends, clears the set and resets the interval, and
 * RefreshUI adds a round's counts to the observable totals.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Posh.Orders;

public partial class RefreshOrdersService : ObservableObject
{
    #region Fields

    private readonly TimeSpan DEFAULT_REFRESH_INTERVAL = TimeSpan.FromSeconds(10);
    private readonly ILogger log = Logging.ForContext("RefreshOrdersService");

    /// <summary>
    /// Ids still awaiting a final audit status; the set itself is the lock used by MonitorOrders,
    /// the polling loop and Stop.
    /// </summary>
    private readonly HashSet<string> _remainingIds = new();
    private readonly PrecisionHttpClient httpClient;
    private readonly OrdersCollection _ordersCollection;
    private int totalCount;

    private CancellationTokenSource cancellationTokenSource = new();
    /// <summary>
    /// Checked by MonitorOrders to decide whether a new polling loop must be started.
    /// </summary>
    private Task runningTask = Task.CompletedTask;
    #endregion
    public RefreshOrdersService(PrecisionHttpClient httpClient, OrdersCollection ordersCollection)
    {
        this.httpClient = httpClient;
        _ordersCollection = ordersCollection;
    }

    #region Public Properties

    [ObservableProperty]
    private TimeSpan refreshInterval = TimeSpan.FromSeconds(10);
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CompletedCount))]
    private int remainingCount;
    [ObservableProperty]
    private int failedCount;
    [ObservableProperty]
    private int successCount;
    [ObservableProperty]
    private bool isRunning;
    public event EventHandler<OrderServiceRefreshedEventArgs> Refreshing;
    public event EventHandler<PofOrderRow[]> MonitoringOrders;
    public event EventHandler Started;
    public event EventHandler Stopped;
    public int TotalCount
    {
        get => totalCount;
        private set
        {
            // Setting the total to 0 also zeroes the failed and success counters, so a new run
            // starts from clean numbers.
            if (SetProperty(ref totalCount, value))
            {
                OnPropertyChanged(nameof(CompletedCount));
                if (value == 0)
                {
                    FailedCount = 0;
                    SuccessCount = 0;
                }
            }
        }
    }
    /// <summary>
    /// With TotalCount 5 and RemainingCount 2, three orders have finished.
    /// </summary>
    public int CompletedCount => TotalCount - RemainingCount;
    #endregion

    #region Public Methods

    // Add to the list of orders that are currently in progress.
    public void MonitorOrders(PofOrderRow[] orders)
    {
        MonitoringOrders?.Invoke(this, orders);
        if (orders.Length == 0)
        {
            return;
        }

        // Check if the order is already monitored. If it is in _remainingIds then it is already being monitored.
        // If it is not in _remainingIds, add it to the count and add it to the _remainingIds.
        // If the order is already running, it will continue running to pick up the new order.

        string[] toMonitor = orders.Select(x => x.GarlavexOrderRefId).ToArray();

        lock (_remainingIds)
        {
            // A new run resets the totals, and the zero total also clears the failed and success
            // counts.
            if (!IsRunning)
            {
                IsRunning = true;
                TotalCount = 0;
                RemainingCount = 0;
            }
            // HashSet.Add returns false for ids already present, so only new ids raise the total:
            // monitoring A and B while A is pending adds 1.
            TotalCount += toMonitor.Select(x => _remainingIds.Add(x)).Count(x => x);
            RemainingCount = _remainingIds.Count;
        }

        // A loop that is still running picks up the new ids from the set on its next round.
        if (runningTask.IsCompleted)
        {
            cancellationTokenSource = new();
            runningTask = Task.Run(GetAuditResults, cancellationTokenSource.Token);
        }
    }

    public async Task<EntityValues[]> RequestRefreshOrdersAsync(IEnumerable<PofOrderRow> orders)
    {
        PofOrderRow[] ids = orders.ToArray();
        if (ids.Length == 0)
        {
            return Array.Empty<EntityValues>();
        }
        // The rows are only monitored once the refresh request returned without throwing.
        var result = await httpClient.RequestOrderRefresh(ids);

        MonitorOrders(ids);
        return result;
    }
    #endregion

    private void GetAuditResults()
    {
        IsRunning = true;
        try
        {
            while (_remainingIds.Count > 0 && !cancellationTokenSource.IsCancellationRequested)
            {
                string[] ids;
                lock (_remainingIds)
                {
                    // Copies the ids under the lock so the request works on a stable snapshot
                    // while MonitorOrders may add more.
                    ids = [.. _remainingIds];
                }
                // Blocks this background thread until the results arrive.
                AuditResult[] results = httpClient.GetAuditResults(ids, cancellationTokenSource.Token).Result;

                // A result counts as finished for PASS, FAIL, ERR, *PASS* or CANCELED; both of its
                // ids are removed, so an order tracked under either id is cleared.
                HashSet<string> completedOrders = results
                    .Where(x =>
                    {
                        return x.AuditStatus switch
                        {
                            "PASS" or "FAIL" or "ERR" or "*PASS*" or "CANCELED" => true,
                            _ => false,
                        };
                    })
                    .SelectMany(x => new[] { x.GarlavexOrderRefId, x.TmpGarlavexOrderRefId })
                    .ToHashSet();

                // remove from remaining
                lock (_remainingIds)
                {
                    _remainingIds.ExceptWith(completedOrders);
                }

                RemainingCount = _remainingIds.Count;

                UpdateOrders(results);

                // If we have remaining orders, wait the specified refresh interval before checking again.
                if (_remainingIds.Count > 0)
                {
                    System.Threading.Thread.Sleep(RefreshInterval);
                }
            }
        }
        finally
        {
            // Runs on normal exit and on exceptions alike, so IsRunning is reset and leftover ids
            // are dropped.
            Stop();
        }
    }

    /// <summary>
    /// Applies one round of results to every matching row and raises Refreshing with that round's
    /// counts; counts are per result, not per row, and CANCELED or unfinished statuses count as
    /// neither.
    /// </summary>
    public void UpdateOrders(AuditResult[] results)
    {
        OrdersChangeTracker changes = new();

        int successCount = 0;
        int failedCount = 0;

        // Update the display collections.
        IReadOnlyList<PofOrderRow> ordersList = _ordersCollection.GetEveryOrder();

        foreach (AuditResult result in results)
        {
            if (result.AuditStatus is "FAIL" or "ERR")
            {
                failedCount++;
            }
            else if (result.AuditStatus is "PASS" or "*PASS*")
            {
                successCount++;
            }

            var rowOrders = ordersList.Where(x => x.Matches(result));
            foreach (PofOrderRow order in rowOrders)
            {
                if (order is null)
                {
                    log.Warning("Order({order}) not found in OrdersCollection", result);
                    continue;
                }

                // A row matched while holding another id is given both of the result's ids.
                if (order.GarlavexOrderRefId != result.GarlavexOrderRefId)
                {
                    log.Information("Updating order({order}) with new garlavex({garlavex})", order.GarlavexOrderRefId, result.GarlavexOrderRefId);
                    order.GarlavexOrderRefId = result.GarlavexOrderRefId;
                    order.TmpGarlavexOrderRefId = result.TmpGarlavexOrderRefId;
                }

                Feature progress = order.Features.Progress;
                progress.CurrentValue = result.AuditStatus;

                if (result.Message.IsNotNullOrEmpty())
                {
                    progress.Tooltips.Add(result.Message);
                    order.Message = result.Message;
                }

                // Features still pending audit are skipped, and ids the row does not hold are
                // ignored through the null-conditional call.
                foreach (Feature feature in result.Entries)
                {
                    if (feature.ValidationInfo.AuditState != ValidationStates.PENDING)
                    {
                        order.Features[feature.UniqueId]?.Update(feature);
                    }
                }
            }
        }

        Refreshing?.Invoke(this, new OrderServiceRefreshedEventArgs(failedCount, successCount, changes));
    }

    public void Stop()
    {
        IsRunning = false;
        cancellationTokenSource?.Cancel(false);
        // The ids go with the count, so a stopped order is not polled again by the next round.
        lock (_remainingIds)
        {
            _remainingIds.Clear();
        }
        RemainingCount = 0;
        // Restores the 10-second default so a changed interval lasts only for the run it was set
        // in.
        RefreshInterval = DEFAULT_REFRESH_INTERVAL;
    }

    /// <summary>
    /// Adds one round's counts to the running totals and commits that round's tracker.
    /// </summary>
    public void RefreshUI(OrderServiceRefreshedEventArgs args)
    {
        FailedCount += args.FailedCount;
        SuccessCount += args.SuccessCount;
        args.Tracker.CommitChanges();
    }
}
