using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Posh.Services;
using Serilog;
using Serilog.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Storage;

namespace Posh.Data
{

    public static class TableSyncExtensions
    {
        /// <summary>
        /// Shared by all contexts; writes go through a lock on this list, while reads in
        /// GetCachedTableSync run outside it.
        /// </summary>
        public static List<TableSync> TableSyncCache = new List<TableSync>();

        /// <summary>
        /// Retrieves an existing Record from the local db or creates a new one from the query.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="localDb"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        public static TableSync GetCachedTableSyncEntryUsingQuery<TEntity>(this PoshDbContext localDb, IQueryable<TEntity> query)
            where TEntity : class
        {

            if (!localDb.Database.IsSqlite()) throw new NotLocalDbException();
            var (vehicleName, dealerId) = query.ExtractInfoFromQuery();
            var tableName = localDb.GetTableName<TEntity>();
            return ((LocalDb)localDb).GetCachedTableSync(tableName, dealerId, vehicleName);

        }
        public static TableSync GetCachedTableSync(this LocalDb localDb, string tableName, int? dealerId, string vehicleName)
        {
            if (!localDb.Database.IsSqlite()) throw new NotLocalDbException();
            // Entries whose dealer or vehicle is null also match, so a table-wide entry can serve
            // a specific dealer or vehicle.
            IEnumerable<TableSync> table = TableSyncCache.Where(x => x.TableName == tableName);
            if (dealerId.HasValue)
            {
                table = table.Where(x => x.DealerId == dealerId || x.DealerId == null);
            }
            if (vehicleName != null)
            {
                table = table.Where(x => x.VehicleName == vehicleName || x.VehicleName == null);
            }
            TableSync? sync = table.FirstOrDefault();
            if (sync == null)
            {
                // A new entry starts with RefreshRequired set, so its first query always goes to
                // the remote when online.
                sync = new TableSync { TableName = tableName, DealerId = dealerId, VehicleName = vehicleName, RefreshRequired = true };
                lock (TableSyncCache)
                {
                    TableSyncCache.Add(sync);
                    // The entry is added to this context so the next SaveChangesAsync writes it.
                    localDb.Add(sync); 
                }
            }
            else if(!localDb.TableSync.Local.Contains(sync))
                localDb.Attach(sync);

            return sync;

        }
        /// <summary>
        /// Must use the specific TEntity instead of BaseEntityObject because TEntity is used in the extension method IQueryable.IfMissing,
        /// Specifying the DbSet<BaseEntityObject> doesnt result in the correct table being used.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="context"></param>
        /// <returns></returns>
        public static string GetTableName<TEntity>(this PoshDbContext context)
        {
            var mapping = context.Model.FindEntityType(typeof(TEntity));
            // Example: an entity mapped to table "Dealers" returns "Dealers"; FindEntityType gives
            // null for an unmapped type.
            var tableName = mapping.GetTableName();
            return tableName;
        }

        /// <summary>
        /// Accepts an IEnumerable consisting of an element that exist in the underlying table, but was never queried.
        /// The underlying table is flagged for refreshing its data the next time it is ever queried. For example, if the Table "AggreageDataSummary" exist, but was never queried; <br />
        /// it will be queried for data when requested.
        /// </summary>
        /// <param name="remoteEntries"></param>
        /// <returns></returns>
        public static TableSync[] FlagRefreshRequired(this TableSync[] remoteEntries)
        {
            lock (TableSyncCache)
            {
                // the key to a record is its name and dealerId but dealerId can be null... the empty one should exist.
                foreach (var r in remoteEntries.Where(x => !x.DealerId.HasValue))
                {

                    // Table-wide remote entries flag every local entry of that table whose last
                    // update is older.
                    var locals = TableSyncCache
                        .Where(x => r.TableName == x.TableName)
                        .ToArray();
                    foreach (var l in locals)
                        if (l.LastUpdatedDate < r.LastUpdatedDate)
                            l.RefreshRequired = true;


                }

                // Matches local and remote entries on table, dealer and vehicle together.
                var missingExistingdDealerNamedEntries =
                    TableSyncCache.Join(remoteEntries, local => new
                    {
                        local.TableName,
                        local.DealerId,
                        local.VehicleName
                    }, remote => new
                    {
                        remote.TableName,
                        remote.DealerId,
                        remote.VehicleName
                    }, (local, remote) => new { local, remote })
                        .Where(c => c.remote == null)
                        .Select(c => c.local)
                        .ToArray();

                foreach (var n in missingExistingdDealerNamedEntries)
                    n.RefreshRequired = true;

                // Returns every cached entry still flagged, including ones flagged earlier.
                return TableSyncCache.Where(x => x.RefreshRequired).ToArray();

            }
        }
    }
}
