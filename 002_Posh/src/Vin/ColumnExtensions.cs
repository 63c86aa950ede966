/*
 * Finds a column in a VinColumn array by exact, case-sensitive PropertyName match and reports its
 * position, using -1 when no column matches.
 */
using System;
using System.Linq;

namespace Posh.Vin
{
    public static class ColumnExtensions
    {
        public static int GetColumnIndex(this VinColumn[] columns, string columnName)
        {
            var col = columns.FirstOrDefault(x => x.PropertyName == columnName);
            if(col == null) { return -1; }
            return Array.IndexOf(columns, col);
        }

        public static bool TryGetColumn(this VinColumn[] columns, string columnName, out VinColumn? column, out int index)
        {
            // When nothing matches, index stays -1 and column is null, so callers get consistent
            // out values whatever they check.
            index = -1;
            column = columns.FirstOrDefault(x => x.PropertyName == columnName);
            if(column != null) 
            { 
                index = Array.IndexOf(columns, column);
                return true;
            }
            return false;
        }
    }
}
