/*
 * Checks on a timer whether the local table cache is out of date and, when online and stale,
 * synchronizes remote changes into it; StartMonitoring schedules the checks and StopMonitoring
 * halts them.
 */
using Posh.Core;
using Posh.Data;
using Prism.Ioc;

namespace Posh.Services;

public sealed class DatabaseSyncWatcher : ITableSyncService, IDisposable
{
    private const int DelayMinutes = 5;

    private readonly ILogger log = Serilog.Log.ForContext<DatabaseSyncWatcher>();
    private readonly System.Threading.Timer timer;
    private readonly DeleteLocalDataService _syncEngine;

    public DatabaseSyncWatcher(IDbContextFactory factory, IContainerProvider containerProvider)
    {
        this._syncEngine = new(factory, containerProvider);

        // Created without a schedule, so no check runs until StartMonitoring.
        timer = new System.Threading.Timer(CheckForTableUpdates);
    }

    public void StartMonitoring()
    {
        // First check after 5 ms, then every 300,000 ms (5 minutes).
        timer.Change(dueTime: 5, period: (int)TimeSpan.FromMinutes(DelayMinutes).TotalMilliseconds);
    }
    public void StopMonitoring()
    {
        // Passing -1 for both values disables the timer until StartMonitoring is called again.
        timer.Change(-1, -1);
    }

    /// <summary>
    /// A failure is logged here: thrown out of the timer's callback it would end the program.
    /// </summary>
    private void CheckForTableUpdates(object? state)
    {
        try
        {
            // Waiting on the async check brings any failure out here, wrapped in an
            // AggregateException, where the catch below logs it.
            CheckForTableUpdates().Wait();
        }
        catch (Exception e)
        {
            log.Error(e, "Failed to synchronize the table cache");
        }
    }

    public async Task CheckForTableUpdates()
    {
        // When offline the check does nothing and waits for the next tick.
        if (NetworkStatusWatcher.IsOnline)
        {
            bool hasChanges = await _syncEngine.HasSyncChanges(CancellationToken.None);
            if (hasChanges)
            {
                log.Warning("Table cache is stale", hasChanges);
                await _syncEngine.SynchronizeRemoteChanges(CancellationToken.None);
            }
            else
                log.Information("Table cache is current");
        }
    }

    #region IDisposable

    public void Dispose()
    {
        timer?.Dispose();
    }

    #endregion
}
