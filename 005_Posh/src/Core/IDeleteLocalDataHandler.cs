/*
 * Declares a handler that updates local cached data from table sync requests or clears it by table
 * name.
 */
using Posh.Data;
using System.Collections.Generic;

namespace Posh.Core
{
    public interface IDeleteLocalDataHandler
    {
        void UpdateCache(List<TableSyncRequest> syncRequests);
        void ClearCache(string tableName);
    }
}
