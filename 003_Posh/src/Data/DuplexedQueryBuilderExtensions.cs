using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Posh.Services;
using Precision.Common;
using Serilog;
using Serilog.Context;
using EFCore.BulkExtensions;

// ReSharper disable once CheckNamespace
namespace Posh.Data
{

    public static class DuplexedQueryBuilderExtensions
    {

        /// <summary>
        /// First checks local db to determine if <see cref="TableSync.RefreshRequired"/> is true.
        /// If it is true and there is a network connection the method attempts to retrieve the latest records from the remote database
        /// using the supplied <paramref name="query"/>, delete all local existing records from the local cache using the <paramref name="query"/>
        /// then save all retrieved records (if any) using BulkInsertOrUpdate. Else it simply returns the records queried from the local cache.
        /// If a network connection exists but either the remote db query throws an exception or a local db operation fails, the query isn't saved
        /// to the local db and the error is logged. The exception is rethrown for the calle to handle.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="query">The IQueryable object used to query the records. Must use the LocalDb context.</param>
        /// <param name="context">Instance of <see cref="LocalDb"/> used to create the <paramref name="query"/>, query remote db and store the results in local db. </param>
        /// <returns>A task resulting in the array of TEntity objects returned by the <paramref name="query"/></returns>
        public static async Task<TEntity[]> IfMissing<TEntity>(this IQueryable<TEntity> query, LocalDb context, CancellationToken cancellationToken = default)
            where TEntity : class
        {

            // Both this method and BulkSaveAsync log under a context type, so entries can be
            // filtered by source.
            var log = Log.ForContext<PoshDbContext>();
            string EntityName = typeof(TEntity).Name;

            IQueryable<TEntity> remoteQuery = null;

            var results = Array.Empty<TEntity>();

            // The sync entry decides whether the local cache is served or a remote refresh runs.
            TableSync sync = context.GetCachedTableSyncEntryUsingQuery(query);
            results = await query.ToArrayAsync(cancellationToken);
            // when we don't know if it is really online or not we want to check firt our local cache
            if (!sync.RefreshRequired || !NetworkStatusWatcher.IsOnline)
            {
                // Offline, the local cache is read even when a refresh is flagged, so callers
                // still get the last saved records.
                log.Debug("{count} {name} records returned from LocalDb", results.Length, EntityName);
                // if the LocalDb has no records, but we are online we need to retrieve the records from the Remote Db.
                if (results.Length == 0 && !sync.LastRequestReturnedZeroRecords)
                    sync.RefreshRequired = true;
            }
            //if refresh is required and there is a network connection to the remote db... attempt to query it
            if (sync.RefreshRequired && NetworkStatusWatcher.IsOnline)
            {

                // Locally cached rows matching the query are removed before the remote fetch, so
                // rows gone from the remote do not stay in the cache. Remote failure after this
                // leaves the cache empty for this query.
                if (results.Length > 0)
                {
                    // bulkdelete is  much quicker than saving 
                    await context.BulkDeleteAsync(results);
                }
                // The elapsed time since this point is passed to BulkSaveAsync and reported there
                // as the remote query duration.
                var w = Stopwatch.StartNew();
                log.Debug("Querying RemoteDb for {name}", EntityName);
                // use a RemoteDbContext to perform the remote query.
                using (var remoteDb = context.RemoteDbContext.Get())
                {
                    try
                    {
                        // Create a new Remote query object using the LocalDbQuery
                        remoteQuery = remoteDb.FromExpression(() => query);
                        // Query the Remote db
                        results = await remoteQuery.ToArrayAsync(cancellationToken);
                        //save the results to the local db as a cache
                        await context.BulkSaveAsync(sync, results, cancellationToken, w.Elapsed);
                    }
                    catch
                    {
                        // The query string is only available if FromExpression succeeded;
                        // otherwise null is logged.
                        log.Error("Failed to query {name} from remote using query:\r\n{remoteQuery}", EntityName, remoteQuery?.ToQueryString());
                        throw;
                    }
                }
            }
            // Returns remote results when a refresh ran, else the local results, or an empty array
            // if neither ran.
            return results;
        }
        public static async Task BulkSaveAsync<TEntity>(this PoshDbContext context, TableSync sync, TEntity[] results, CancellationToken cancellationToken = default,
            TimeSpan ts = default)
                where TEntity : class
        {
            // Only the SQLite local cache may be bulk-written; a remote context is rejected before
            // any work.
            if (!context.Database.IsSqlite()) throw new NotLocalDbException();
            var log = Log.ForContext<LocalDb>();
            string EntityName = typeof(TEntity).Name;
            // A default TimeSpan means no duration was measured, so the duration text is left out
            // of the log.
            string duration = !TimeSpan.Equals(ts, TimeSpan.Zero) ? $" in {ts:s\\.fff}" : "";
            log.Information("RemoteDb queried {cnt} {name} reconds {time}", results.Length, EntityName, duration);
            var w = Stopwatch.StartNew();
            if (results.Length > 0)
            {

                try
                {
                    log.Debug("Saving {count} {name} records", results.Length, EntityName);
                    // Records with existing keys are updated, new ones inserted; a failure returns
                    // early so the sync entry stays flagged for refresh.
                    await context.BulkInsertOrUpdateAsync(results, cancellationToken: cancellationToken).ConfigureAwait(false);
                    w.Stop();
                    log.Information("Saving {name}  completed in {time}", EntityName, w.Elapsed.ToString(@"s\.fff"));
                }
                catch (Exception e)
                {
                    log.Error("Failed to save records to {name} to the local cache\r\nReason:{msg}", EntityName, e.GetErrorMessages());
                    return;
                }
            }
            else
            {
                // Remembers an empty remote answer so an empty local read does not force another
                // refresh every time.
                sync.LastRequestReturnedZeroRecords = true;
            }
            try
            {
                // The refresh flag is cleared only after a successful save or an empty result.
                sync.RefreshRequired = false;
                sync.LastUpdatedDate = DateTime.Now;
                await context.SaveChangesAsync();
            }
            catch (Exception e)
            {
                // A failed TableSync save is only logged, so the data save still counts as done
                // for the caller.
                using (LogContext.PushProperty(nameof(TableSync), sync, true)) log.Error(e, "Failed to save TableSync record", sync);
            }
        }
    }
}
