/*
 * Maps rows of the Table_Sync table, with an identity key, and groups them per table in
 * TableSyncRequest. The two NotMapped flags hold in-memory state only.
 */
using Posh.Core;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Posh.Data
{
    [Table("Table_Sync")]
    public class TableSync : ITableSync
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }
        public string TableName { get; set; } = null!;
        public DateTime LastUpdatedDate { get; set; }
        public int? DealerId { get; set; }
        public string? VehicleName { get; set; }

        [NotMapped]
        public bool RefreshRequired { get; set; } = false;

        [NotMapped]
        public bool LastRequestReturnedZeroRecords { get; set; } = false;
    }
    public class TableSyncRequest
    {
        /// <summary>
        /// Gives a request holding one TableSync for the table, with ID 0, LastUpdatedDate at
        /// DateTime.MinValue, and no dealer or vehicle.
        /// </summary>
        public static TableSyncRequest CreateDefault(string tableName)
        {
            var request = new TableSyncRequest();
            request.TableName = tableName;
            request.SyncDetails = new TableSync[] { new TableSync { TableName = tableName } };

            return request;
        }

        public string TableName { get; set; } = string.Empty;
        public TableSync[] SyncDetails { get; set; } = Array.Empty<TableSync>();
    }
}
