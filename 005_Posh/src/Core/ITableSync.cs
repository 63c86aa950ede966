/*
 * Declares table names used for cache clearing, the shape of a per-table sync record (table name,
 * last update, optional dealer and vehicle), and a disposable service that checks for table
 * updates and starts or stops monitoring.
 */
using System;
using System.Threading.Tasks;

namespace Posh.Core
{
    public static class ClearCacheNames
    {
        public const string Orders = "Orders";
        public const string FastTurns = "FastTurn_Detail";
        public const string Vins = "VIN_Detail";
        public const string AppData = "AppData";
    }

    public interface ITableSync
    {
        int ID { get; }
        string TableName { get; }
        DateTime LastUpdatedDate { get; }
        int? DealerId { get; }
        string? VehicleName { get; }
    }

    public interface ITableSyncService : IDisposable
    {
        Task CheckForTableUpdates();
        void StartMonitoring();
        void StopMonitoring();
    }
}
