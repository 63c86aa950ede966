/*
 * Tests the local SQLite cache. It covers creation by ConfigureDatabase, read-through copying of
 * remote query results recorded in TableSync, and the sync watcher that drops cached rows the
 * remote changed. It also covers clearing chosen cache tables and saving settings. Each test
 * builds a fresh SqliteDatabases pair, and tests that point static settings elsewhere put them
 * back in finally blocks.
 */
using Microsoft.EntityFrameworkCore;
using Posh.Core;
using Posh.Data;
using Posh.Services;
using Prism.Ioc;
using Prism.Unity;

namespace Posh.Tests.Data;

[Collection("LocalDb")]
public class LocalDatabaseTests
{
    /// <summary>
    /// Its DealerCode and VehicleKey match the first stashed row, while the second row differs only
    /// by key, so getting [1] back shows the key is part of the match.
    /// </summary>
    private static readonly DealerVehicle Vehicle = new() { DealerID = 1, DealerCode = "F12345", VehicleKey = "K1", VehicleName = "F-150" };

    private static VinLotSummary Lot(int dealerId, string groupName) => new() { DealerID = dealerId, Category = "Body", GroupName = groupName };

    private static TableSync Sync(int dealerId, DateTime date) => new() { TableName = "VIN_Detail", DealerId = dealerId, LastUpdatedDate = date };

    [Fact]
    public async Task ConfigureDatabase_creates_the_local_file_and_its_tables_which_LocalDb_queries()
    {
        using var dbs = new SqliteDatabases();
        // The path sits in a folder that does not exist yet, so the test also shows that
        // ConfigureDatabase creates the folder.
        AppSettings.State.LocalDbPath = Path.Combine(dbs.Folder, "new folder", PoshDbContext.DbName);
        try
        {
            // ConfigureDatabase reads LocalDbPath, so it must run after the path is set; the
            // factory then opens contexts on that file.
            new UnityContainerExtension().ConfigureDatabase();
            var factory = DbContextProvider.CreateFactory();
            using (var db = factory.GetLocalContext())
            {
                db.StashedOrders.AddRange(
                    new TempOrders { DealerCode = "F12345", VehicleKey = "K1", Json = "[1]" },
                    new TempOrders { DealerCode = "F12345", VehicleKey = "K2", Json = "[2]" });
                await db.SaveChangesAsync();
            }

            Assert.True(File.Exists(AppSettings.State.LocalDbPath));
            using (var db = factory.GetLocalContext())
                Assert.Equal("[1]", await db.GetStashedOrdersAsync(Vehicle));
        }
        finally
        {
            // Clearing the static path keeps later tests off a file in a temporary folder that is
            // deleted on dispose.
            AppSettings.State.LocalDbPath = string.Empty;
        }
    }

    [Fact]
    public async Task A_query_the_cache_lacks_is_copied_from_the_remote_and_recorded_and_then_served_from_the_cache()
    {
        using var dbs = new SqliteDatabases();
        // Dealer 2's lot must not show up in dealer 1's query, so the copy is filtered by dealer.
        dbs.AddToRemote(Lot(1, "F-150"), Lot(1, "F-250"), Lot(2, "F-350"));
        // A row the remote no longer has is dropped by the refresh.
        dbs.AddToLocal(Lot(1, "Gone"));

        using (var db = dbs.GetLocalContext())
            Assert.Equal(new[] { "F-150", "F-250" }, (await db.GetVinLotSummariesAsync(1)).Select(x => x.GroupName).Order());

        using (var db = dbs.GetLocalContext())
        {
            // The cache now holds dealer 1's two remote rows and no longer holds Gone.
            Assert.Equal(new[] { "F-150", "F-250" }, db.VinLotSummaries.Select(x => x.GroupName).OrderBy(x => x));
            var sync = Assert.Single(db.TableSync);
            // One TableSync row records the view name and the dealer id of the query that was
            // copied.
            Assert.Equal(("vwPosh_Vin_Lot_Summary", (int?)1), (sync.TableName, sync.DealerId));
        }

        // Without a refresh flagged, the next query reads the cache and copies nothing.
        dbs.AddToRemote(Lot(1, "Ranger"));
        // Ranger is missing because the TableSync record marks dealer 1's query as already cached.
        using (var db = dbs.GetLocalContext())
            Assert.Equal(new[] { "F-150", "F-250" }, (await db.GetVinLotSummariesAsync(1)).Select(x => x.GroupName).Order());
    }

    [Fact]
    public async Task Remote_rows_with_empty_columns_are_cached_too()
    {
        using var dbs = new SqliteDatabases();
        // A null CategoryCodesString must not stop the row from being copied into the local table.
        dbs.AddToRemote(new SpecialtyConfig { VehicleName = "F-150", SpecialtyName = "Police", Category = "Body", CategoryCodesString = null });

        using (var db = dbs.GetLocalContext())
            await db.GetSpecialtyConfigsAsync();

        using (var db = dbs.GetLocalContext())
            Assert.Equal(1, await db.Database.SqlQueryRaw<int>("SELECT COUNT(*) AS Value FROM Vehicle_Specialty").SingleAsync());
    }

    [Fact]
    public async Task The_sync_clears_what_the_remote_changed_and_takes_its_Table_Sync_and_a_run_without_change_does_nothing()
    {
        using var dbs = new SqliteDatabases();
        var day1 = new DateTime(2024, 7, 1);
        var day2 = day1.AddDays(1);
        // Locally both dealers were last synced on day1; the remote moves dealer 1 to day2 and
        // leaves dealer 2 at day1, so only dealer 1's rows are stale.
        dbs.AddToLocal(Lot(1, "F-150"), Lot(2, "F-150"), Sync(1, day1), Sync(2, day1));
        dbs.AddToRemote(Sync(1, day2), Sync(2, day1));
        var container = new UnityContainerExtension();
        container.RegisterSingleton<IDbContextFactory>(() => dbs);
        container.RegisterSingleton<ITableSyncService, DatabaseSyncWatcher>();
        // Resolving through the container hands the watcher this test's databases as its
        // IDbContextFactory.
        using var watcher = container.Resolve<ITableSyncService>();

        await watcher.CheckForTableUpdates();

        using (var db = dbs.GetLocalContext())
        {
            // Dealer 1's lot is cleared and dealer 2's is kept, and the local TableSync rows take
            // the remote's dates.
            Assert.Equal(new[] { 2 }, db.VinLotSummaries.Select(x => x.DealerID));
            Assert.Equal(new[] { (1, day2), (2, day1) }, db.TableSync.OrderBy(x => x.DealerId).AsEnumerable().Select(x => (x.DealerId!.Value, x.LastUpdatedDate)));
        }

        dbs.AddToLocal(Lot(1, "F-250"));
        // On the second run the local and remote dates already match, so the dealer 1 lot added
        // just before survives and the count is two.
        await watcher.CheckForTableUpdates();

        using (var db = dbs.GetLocalContext())
            Assert.Equal(2, db.VinLotSummaries.Count());
    }

    [Fact]
    public async Task Clearing_the_cache_deletes_the_tables_each_choice_names()
    {
        using var dbs = new SqliteDatabases();
        dbs.AddToLocal(Lot(1, "F-150"), Lot(2, "F-150"),
            new FastTurnProgress { DealerCode = "F12345", VehicleName = "F-150", DealerID = 1 },
            new CustomColor { ColorCode = "#FF0000" },
            new DealerVehicle { DealerID = 1, VehicleName = "F-150", VehicleKey = "K1", DealerName = "Old", DealerCode = "F12345", Country = "USA", RegionCode = "R", ModelLineId = "M", DivisionCode = "F" });
        dbs.AddToRemote(new DealerVehicle { DealerID = 3, VehicleName = "Ranger", VehicleKey = "K3", DealerName = "New", DealerCode = "F33333", Country = "USA", RegionCode = "R", ModelLineId = "M", DivisionCode = "F" });

        // Vins clears the VIN lot summaries of every dealer and FastTurns clears the progress
        // rows, leaving custom colors and dealer vehicles as they were.
        using (var db = dbs.GetLocalContext())
            await DeleteLocalDataService.DeleteLocalData(db,
                new TableSyncRequest { TableName = ClearCacheNames.Vins },
                new TableSyncRequest { TableName = ClearCacheNames.FastTurns });

        using (var db = dbs.GetLocalContext())
        {
            Assert.Empty(db.VinLotSummaries);
            Assert.Empty(db.FastTurnProgress);
            Assert.Single(db.CustomColors);
            Assert.Single(db.DealerVehicles);
        }

        // App data is cleared, then the dealer vehicles are loaded again, from the remote.
        using (var db = dbs.GetLocalContext())
            await DeleteLocalDataService.DeleteLocalData(db, new TableSyncRequest { TableName = ClearCacheNames.AppData });

        // AppData also clears custom colors.
        using (var db = dbs.GetLocalContext())
            Assert.Empty(db.CustomColors);
        // The dealer list in state now holds only the remote's New dealer, not the local Old row.
        Assert.Equal(new[] { "New" }, AppSettings.State.Dealers.Select(x => x.DealerName));
    }

    [Fact]
    public void Settings_saved_are_read_back()
    {
        // The current XDG_DATA_HOME and settings object are saved here so the finally block can
        // restore them.
        var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        var settings = AppSettings.Default;
        using var dbs = new SqliteDatabases();
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dbs.Folder);
        try
        {
            // ApplicationDataDirectory follows XDG_DATA_HOME, so the settings file is written
            // inside the temporary folder.
            Assert.StartsWith(dbs.Folder, AppSettings.ApplicationDataDirectory);
            // RemoteDataSource is carried over so the loopback address set up by SqliteDatabases
            // stays in place.
            AppSettings.Default = new AppSettings { RemoteDataSource = settings.RemoteDataSource, Orders_DaysBack = 12, PrecisionUrl = "http://localhost:5000/" };
            AppSettings.Default.FastTurnOptions.ShowRegion = false;
            // The fresh folder has no settings file yet, so this writes the current Default.
            AppSettings.CreateSettingsFileIfMissing();

            // Default is replaced with fresh values before Load, so the assertion can only pass if
            // Load read the saved file back.
            AppSettings.Default = new AppSettings { RemoteDataSource = settings.RemoteDataSource };
            AppSettings.Load();

            Assert.Equal((12, "http://localhost:5000/", false),
                (AppSettings.Default.Orders_DaysBack, AppSettings.Default.PrecisionUrl, AppSettings.Default.FastTurnOptions.ShowRegion));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            AppSettings.Default = settings;
        }
    }
}
