/*
 * Builds Entity Framework options for two databases and hands out contexts over them: a local
 * SQLite file and a remote SQL Server. The remote options come from the constant connection string
 * with its data source replaced by AppSettings.Default.RemoteDataSource. Both kinds of context are
 * LocalDb instances. A local context also carries an accessor that opens remote contexts through
 * the same provider. The options are built once per provider, in the private constructor, so
 * callers get instances only through CreateFactory.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Posh.Core;

namespace Posh.Data
{
    public class DbContextProvider : IDbContextFactory
    {
        /// <summary>
        /// Only the Data Source of this template is replaced in the constructor; the catalog, login
        /// and certificate settings are kept as written.
        /// </summary>
        private const string REMOTE_CONNECTION_STRING = "Data Source=127.0.0.1,3413;Initial Catalog=Precision_App_Config;User ID=posh;Password=<password>;TrustServerCertificate=true;";

        private readonly DbContextOptions<PoshDbContext> _localDbOptions;
        private readonly DbContextOptions<PoshDbContext> _remoteDbOptions;

        /// <summary>
        /// Read again on every access, but the constructor caches the options, so an existing
        /// provider keeps the LocalDbPath it saw when it was built.
        /// </summary>
        public static string SqliteConnectionString => "Data Source=" + AppSettings.State.LocalDbPath + ";";
        private DbContextProvider()
        {
            _localDbOptions             = GetLocalDbContextOptions();
            // SqlConnectionStringBuilder parses the constant, swaps in the configured DataSource
            // and serializes it again. EnableSensitiveDataLogging lets EF Core include parameter
            // values in its logs and exceptions.
            _remoteDbOptions            = new DbContextOptionsBuilder<PoshDbContext>()
                                         .UseSqlServer(new SqlConnectionStringBuilder(REMOTE_CONNECTION_STRING) { DataSource = AppSettings.Default.RemoteDataSource }.ConnectionString)
                                         .EnableSensitiveDataLogging()
                                         .Options;
        }

        public static DbContextProvider CreateFactory() => new DbContextProvider();

        public static DbContextOptions<PoshDbContext> GetLocalDbContextOptions()
        {
            DbContextOptions<PoshDbContext> localDbContextOptions = new DbContextOptionsBuilder<PoshDbContext>()
                                                                   .UseSqlite(SqliteConnectionString).Options;
            return localDbContextOptions;
        }

        /// <summary>
        /// Each local context gets an accessor pointing back at this provider, so code that holds
        /// only the local context can still reach the remote database.
        /// </summary>
        public LocalDb GetLocalContext() => new LocalDb(_localDbOptions) {RemoteDbContext = new RemoteDbContextAccessor(this)};
        public LocalDb GetRemoteContext() => new LocalDb(_remoteDbOptions) {IsRemote     = true};

        public class RemoteDbContextAccessor : IRemoteDbContextAccessor
        {
            /// <summary>
            /// Held weakly so the accessor does not keep the provider alive; once the provider has
            /// been collected, Get throws.
            /// </summary>
            private readonly WeakReference<DbContextProvider>? _providerReference;

            /// <summary>
            /// Builds a new remote context on every call, and the caller must dispose it. It throws
            /// InvalidOperationException when no provider reference exists or its target is gone.
            /// </summary>
            public LocalDb Get()
            {
                if (_providerReference == null)
                    throw new InvalidOperationException("The factory reference is null");

                if (_providerReference.TryGetTarget(out var factory))
                    return factory.GetRemoteContext();
                throw new InvalidOperationException("WeakReference didn't return the DbContextProvider");
            }

            internal RemoteDbContextAccessor(DbContextProvider factory)
            {
                _providerReference = new WeakReference<DbContextProvider>(factory);
            }
        }
    }
}
