/*
 * Finds which synced tables have changed remotely and deletes the matching local rows. It does
 * this by comparing the Table_Sync rows in the remote and local databases. After deleting, it
 * replaces the local Table_Sync contents with the remote copy. HasSyncChanges is a lighter check
 * that compares the newest date in Table_Sync_Current against the LastSync watermark. Deletion is
 * chosen by table name: some names clear fixed sets of entity types, and the rest are matched to
 * an EF entity by table name. Their WHERE clauses are built from DealerId and VehicleName.
 */
using EFCore.BulkExtensions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Posh.Core;
using Posh.Data;
using Precision.Common;
using Prism.Ioc;
using Serilog;

namespace Posh.Services;

public class DeleteLocalDataService
{
    private readonly IDbContextFactory _dbContextFactory;
    private readonly IContainerProvider _containerProvider;
    private readonly ILogger log = Log.ForContext<DeleteLocalDataService>();

    /// <summary>
    /// Starts at MinValue, so the first successful HasSyncChanges call reports changes. Only
    /// HasSyncChanges moves it forward.
    /// </summary>
    public DateTime LastSync = DateTime.MinValue;
    /// <summary>
    /// These tables are left out of the local read. GetRemoteSyncData filters the same names with
    /// its own array.
    /// </summary>
    private static readonly string[] ignoreTableSyncNames = { "FastTurn_Replacement_IYST", "FastTurn_Compiler" };

    public DeleteLocalDataService(IDbContextFactory dbContextFactory, IContainerProvider containerProvider)
    {
        _dbContextFactory       = dbContextFactory;
        _containerProvider      = containerProvider;
    }

    public async Task SynchronizeRemoteChanges(CancellationToken stoppingToken)
    {
        // Read outside the try block, so failures from the remote database reach the caller. Only
        // a SqliteException from the local work is caught here.
        var remoteData = await GetRemoteSyncData(stoppingToken);

        try
        {
            using var localDb    = _dbContextFactory.GetLocalContext();
            var localData = await localDb.TableSync.AsNoTracking()
                                              .Where(x => !ignoreTableSyncNames.Contains(x.TableName))
                                              .ToArrayAsync(stoppingToken);
            // Grouping by table name gives one request per table, carrying all of that table's
            // changed entries.
            TableSyncRequest[] changes   = FindChanges(localData, remoteData).GroupBy(x => x.TableName)
                                                                             .Select(x => new TableSyncRequest()
                                                                              {
                                                                                  TableName   = x.Key,
                                                                                  SyncDetails = x.ToArray()
                                                                              })
                                                                             .ToArray();
            // Local rows are deleted before Table_Sync is overwritten. DeleteEntityData logs SQL
            // errors instead of throwing, so the overwrite still runs after a failed delete.
            if (changes?.Any() ?? false)
            {
                await DeleteLocalData(localDb, changes);
                UpdateSyncTable(remoteData);
            }
        }
        catch (SqliteException)
        {
        }
    }

    private async Task<TableSync[]> GetRemoteSyncData(CancellationToken stoppingToken)
    {
        string[] ignore     = new[] { "FastTurn_Replacement_IYST", "FastTurn_Compiler" };
        using LocalDb remoteDb = _dbContextFactory.GetRemoteContext();
        var remoteChanges = await remoteDb.TableSync.AsNoTracking().Where(x => !ignore.Contains(x.TableName))
                                          .ToArrayAsync(stoppingToken);
        return remoteChanges;
    }

    /// <summary>
    /// Empties the local Table_Sync and bulk-inserts the remote rows, using its own context.
    /// </summary>
    private void UpdateSyncTable(TableSync[] remoteData)
    {
        using var localDb = _dbContextFactory.GetLocalContext();
        localDb.Database.ExecuteSqlRaw("DELETE FROM Table_Sync");
        localDb.BulkInsert(remoteData);
    }

    /// <summary>
    /// For each remote entry, the local candidates are the rows with the same TableName. The
    /// DealerId filter applies only when the remote entry has a DealerId, and the VehicleName
    /// filter only when it has a VehicleName. Candidates older than the remote date are returned as
    /// the local rows. If nothing matches, the remote entry itself is returned as new. For example,
    /// remote (VIN_Detail, 5, T2) against local (VIN_Detail, 5, T1) with T1 &lt; T2 yields the
    /// local row, and equal dates yield nothing. Local rows missing from the remote set are never
    /// reported.
    /// </summary>
    internal static TableSync[] FindChanges(TableSync[] local, TableSync[] remote)
    {
        List<TableSync> changes                                                       = new List<TableSync>();
        foreach (var remoteEntry in remote)
        {
            IEnumerable<TableSync> entries = local.Where(x => x.TableName == remoteEntry.TableName);
            if (remoteEntry.DealerId.HasValue) entries = entries.Where(x => x.DealerId == remoteEntry.DealerId);
            if (remoteEntry.VehicleName != null) entries    = entries.Where(x => x.VehicleName == remoteEntry.VehicleName);

            var entryItems = entries.ToArray();
            if (entryItems.Any())
            {
                var dateChanges = entryItems.Where(x => x.LastUpdatedDate < remoteEntry.LastUpdatedDate);
                if (dateChanges.Any())
                    changes.AddRange(dateChanges);
            }
            else
                changes.Add(remoteEntry);
        }

        return changes.ToArray();
    }

    public async Task<bool> HasSyncChanges(CancellationToken stoppingToken)
    {
        try
        {
            using var db             = _dbContextFactory.GetRemoteContext();
            // The raw SQL selects only LastUpdatedDate from Table_Sync_Current, read through the
            // TableSync set. MaxAsync keeps the latest of those dates.
            var serverLastUpdate = await db.TableSync.FromSqlRaw("SELECT LastUpdatedDate FROM Table_Sync_Current")
                                           .AsNoTracking().MaxAsync(x => x.LastUpdatedDate, stoppingToken);
            if (serverLastUpdate > LastSync)
            {
                log.Information("Server has newer data than local db");
                LastSync = serverLastUpdate;
                return true;
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and the method returns false, so LastSync stays unchanged.
            log.Error(ex, "Failed to check for sync changes");
        }

        return false;
    }

    public static async Task DeleteLocalData(LocalDb localDb, params TableSyncRequest[] requests)
    {
        // Shared across loop passes; each branch that uses it assigns it first or passes null
        // instead.
        string? whereClause = null;
        foreach (var r in requests)
        {
            if (r.TableName == "AppData")
            {
                // AppData clears dealer vehicles together with the POF configuration entities. The
                // dealer vehicle list in AppSettings.State is then reloaded from the local
                // database.
                DeleteEntityData(localDb, null, typeof(DealerVehicle), typeof(PofAnchorColumn), typeof(Rule), typeof(InventoryRefraiming), typeof(Translation), typeof(TranslationRule), typeof(PofHideOrder), typeof(CustomColor));
                var _vehicles = await localDb.GetVehiclesAsync();
                var _specialties = await localDb.GetSpecialtyConfigsAsync();
                AppSettings.State.SetDealerVehicles(_vehicles, _specialties);
            }
            else if (r.TableName == "POF_Config")
            {
                DeleteEntityData(localDb, null, typeof(PofAnchorColumn), typeof(Rule), typeof(InventoryRefraiming), typeof(Translation), typeof(TranslationRule), typeof(PofHideOrder));
            }
            else if (r.TableName == "FastTurn_Detail")
            {
                if (r.SyncDetails.Any())
                {
                    foreach (var g in r.SyncDetails.GroupBy(x => x.DealerId))
                    {
                        // For example, dealer 7 with vehicles A and B gives: DealerID = '7' AND
                        // ((VehicleName = 'A' OR VehicleName LIKE 'A|%') OR (VehicleName = 'B' OR
                        // VehicleName LIKE 'B|%')). The LIKE also matches names that continue
                        // after a pipe. A null name interpolates as empty text.
                        var vehicleNamesLike = g.Select(x => $"(VehicleName = '{EscapeSql(x.VehicleName)}' OR VehicleName LIKE '{EscapeSql(x.VehicleName)}|%')").StringJoin(" OR ");
                        whereClause = $"DealerID = '{g.Key}' AND ({vehicleNamesLike})";
                        DeleteEntityData(localDb, whereClause, typeof(FastTurnEntity), typeof(FastTurnProgress), typeof(FastTurnCutomTotalsMapping));
                    }
                }
                else
                    DeleteEntityData(localDb, null, typeof(FastTurnEntity), typeof(FastTurnProgress), typeof(FastTurnCutomTotalsMapping));
            }
            else if (r.TableName == "vwDealerVehicles")
            {
                DeleteEntityData(localDb, null, typeof(DealerVehicle));
                var _vehicles = await localDb.GetVehiclesAsync();
                var _specialties = await localDb.GetSpecialtyConfigsAsync();
                AppSettings.State.SetDealerVehicles(_vehicles, _specialties);
            }
            else if (r.TableName == "VIN_Detail")
            {
                // Only entries with a DealerId count; when none has one, every dealer's rows go.
                whereClause = r.SyncDetails.Where(x => x.DealerId != null).Select(x => x.DealerId.ToString()).StringJoin(",");
                // For example, DealerIds 3 and 8 give DealerID IN (3,8).
                DeleteEntityData(localDb, whereClause.IsNullOrEmpty() ? null : "DealerID IN (" + whereClause + ")", typeof(VINDetailRecord), typeof(VINDetailStatus), typeof(VinLotSummary));
            }
            else
            {
                // Returns the CLR type of the first entity mapped to that table name. When
                // CreateWhereClause yields null, that whole table is cleared.
                var entity = GetTableName(localDb, r.TableName);
                if (entity is null)
                    Logging.ForContext("DeleteLocalDataService").Warning("Tables ({names}) don't have a mapped entity", r.TableName);
                else
                    DeleteEntityData(localDb, CreateWhereClause(r), entity);
            }
        }
    }

    /// <summary>
    /// Adds WHERE unless the text already contains that word in any case. Types with no mapped
    /// table are logged and skipped. The same clause is applied to every remaining table in a
    /// single batched ExecuteSqlRaw call, so each of those tables must have the referenced columns.
    /// Failures are logged, not rethrown.
    /// </summary>
    private static void DeleteEntityData(LocalDb localDb, string? whereClause, params Type[] types)
    {
        if (whereClause.IsNotNullOrEmpty() && !whereClause.Contains("WHERE", StringComparison.OrdinalIgnoreCase))
            whereClause = "WHERE " + whereClause;
        var results = types.Select(x => (entity: x.Name, table: localDb.Model.FindEntityType(x)?.GetTableName())).ToArray();

        var map = results.Where(x => x.table == null).Select(x => x.entity).StringJoin(",");
        if (map.IsNotNullOrEmpty())
            Logging.ForContext("DeleteLocalDataService").Warning("Entities ({names}) don't have mapped table.", map);

        var sql           = results.Where(x => x.table.IsNotNullOrEmpty())
                                   .Select(x => x.table)
                                   .Select(x => $"DELETE FROM [{x}] {whereClause}")
                                   .StringJoin(";\r\n");
        Logging.ForContext("DeleteLocalDataService").Verbose("{sql}", sql);
        try
        {
            var count = localDb.Database.ExecuteSqlRaw(sql);
            Logging.ForContext("DeleteLocalDataService").Information("Cleared {c} rows from Local Data: {names}", count, results);
        }
        catch (Exception ex)
        {
            Logging.ForContext("DeleteLocalDataService").Error(ex, "Failed to delete local table data using sql statement:\r\n {sql}", sql);
        }
    }


    private static Type? GetTableName(LocalDb localDb, string tableName) => localDb.Model.GetEntityTypes()
                                                                                    .Where(x => x.GetTableName() == tableName)
                                                                                    .FirstOrDefault()?.ClrType;

    /// <summary>
    /// Doubles single quotes so a value stays inside its SQL literal; null stays null.
    /// </summary>
    private static string? EscapeSql(string? value) => value?.Replace("'", "''");

    /// <summary>
    /// Each detail becomes one bracketed clause, and the clauses are joined with OR. A DealerId of
    /// 0 counts as missing. For example, {4, "X"} and {0, null} give "(DealerID = 4 AND VehicleName
    /// = 'X')", because the second detail produces an empty clause and is dropped. When every
    /// clause is empty, the method returns null.
    /// </summary>
    private static string? CreateWhereClause(TableSyncRequest request)
    {
        List<string> sql = new List<string>();
        foreach (var c in request.SyncDetails)
        {
            string clause = string.Empty;
            if (c.DealerId is not null && c.DealerId != 0)
                clause += $"DealerID = {c.DealerId}";
            if (c.VehicleName.IsNotNullOrEmpty())
            {
                if (clause.IsNotNullOrEmpty())
                    clause += " AND ";
                clause += "VehicleName = '" + EscapeSql(c.VehicleName) + "'";
            }

            if (clause.IsNotNullOrEmpty()) sql.Add("(" + clause + ")");
        }

        if (sql.Any())
        {
            return sql.StringJoin(" OR ");
        }

        return null;
    }
}
