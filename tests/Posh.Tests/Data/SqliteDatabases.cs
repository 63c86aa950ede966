using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Posh.Core;
using Posh.Data;
using Posh.Services;

namespace Posh.Tests.Data;

/// <summary>
/// A temporary local cache and a stand-in for the remote database: two SQLite files with the
/// program's schema, the remote one with the view Table_Sync_Current. It hands out contexts as
/// DbContextProvider does and makes NetworkStatusWatcher see the remote end online (a loopback
/// listener). The table sync cache and the network state are static, so tests that use this
/// class belong to the "LocalDb" collection.
/// </summary>
public sealed class SqliteDatabases : IDbContextFactory, IRemoteDbContextAccessor, IDisposable
{
    private static readonly TcpListener remoteEnd = new(IPAddress.Loopback, 0);

    private readonly DbContextOptions<PoshDbContext> localOptions;
    private readonly DbContextOptions<PoshDbContext> remoteOptions;

    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "posh-tests-" + Guid.NewGuid().ToString("N"));

    static SqliteDatabases()
    {
        remoteEnd.Start();
        _ = Task.Run(async () =>
        {
            while (true) (await remoteEnd.AcceptTcpClientAsync()).Dispose();
        });
        AppSettings.Default.RemoteDataSource = "127.0.0.1," + ((IPEndPoint)remoteEnd.LocalEndpoint).Port;
        NetworkStatusWatcher.Check();
    }

    public SqliteDatabases()
    {
        Directory.CreateDirectory(Folder);
        localOptions = Options(PoshDbContext.DbName);
        remoteOptions = Options("remote.db");
        using (var local = new PoshDbContext(localOptions))
            local.Database.EnsureCreated();
        using (var remote = new PoshDbContext(remoteOptions))
        {
            remote.Database.EnsureCreated();
            remote.Database.ExecuteSqlRaw("CREATE VIEW Table_Sync_Current AS SELECT MAX(LastUpdatedDate) AS LastUpdatedDate FROM Table_Sync");
        }
        TableSyncExtensions.TableSyncCache.Clear();
    }

    public LocalDb GetLocalContext() => new(localOptions) { RemoteDbContext = this };

    public LocalDb GetRemoteContext() => new(remoteOptions) { IsRemote = true };

    LocalDb IRemoteDbContextAccessor.Get() => GetRemoteContext();

    public void AddToLocal(params object[] rows) => Add(GetLocalContext(), rows);

    public void AddToRemote(params object[] rows) => Add(GetRemoteContext(), rows);

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(Folder, true);
    }

    private DbContextOptions<PoshDbContext> Options(string fileName) =>
        new DbContextOptionsBuilder<PoshDbContext>().UseSqlite("Data Source=" + Path.Combine(Folder, fileName)).Options;

    private static void Add(LocalDb db, object[] rows)
    {
        using (db)
        {
            db.AddRange(rows);
            db.SaveChanges();
        }
    }
}

[CollectionDefinition("LocalDb")]
public class LocalDbCollection
{
}
