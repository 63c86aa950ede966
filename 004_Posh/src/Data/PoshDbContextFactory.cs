/*
 * Lets Entity Framework Core design-time tools create a PoshDbContext, configured for the SQLite
 * provider with the file in its connection string.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Posh.Data
{
    public class PoshDbContextFactory : IDesignTimeDbContextFactory<PoshDbContext>
    {
        public PoshDbContext CreateDbContext(string[] args)
        {
            return new PoshDbContext(new DbContextOptionsBuilder<PoshDbContext>().UseSqlite("Data Source=dummy.db;").Options);
        }
    }
}
