/*
 * Checks that DealerManager's start load copies dealer vehicles and specialty configs from the
 * remote SQLite file into the local cache and fills the shared AppSettings.State lists. The class
 * joins the LocalDb collection so it does not run alongside other tests that use the same static
 * state.
 */
using Posh.App.Services;
using Posh.Core;
using Posh.Data;
using Posh.Tests.Data;

namespace Posh.Tests.App;

[Collection("LocalDb")]
public class DealerManagerTests
{
    /// <summary>
    /// Builds a vehicle row whose DealerCode is "F" plus the id and whose VehicleKey is the id plus
    /// the name, so dealer 1 with F-150 gets code F1 and key 1F-150.
    /// </summary>
    private static DealerVehicle Vehicle(int dealerId, string dealerName, string vehicleName) => new()
    {
        DealerID = dealerId, DealerName = dealerName, DealerCode = "F" + dealerId, DivisionCode = "F",
        VehicleName = vehicleName, VehicleKey = dealerId + vehicleName, Country = "USA", RegionCode = "R", ModelLineId = "M"
    };

    [Fact]
    public async Task The_start_load_fills_the_dealers_vehicles_and_specialties_from_the_remote_through_the_cache()
    {
        using var dbs = new SqliteDatabases();
        dbs.AddToRemote(Vehicle(2, "Zeta Ford", "F-150"), Vehicle(1, "Alpha Ford", "F-150"), Vehicle(1, "Alpha Ford", "Ranger"),
            new SpecialtyConfig { VehicleName = "F-150", SpecialtyName = "Police", Category = "Body" });

        await new DealerManager(dbs).LoadDealerVehiclesAsync();

        // Dealers come back sorted by name even though Zeta was added first, and Alpha's two
        // vehicles make one dealer entry.
        Assert.Equal(new[] { "Alpha Ford", "Zeta Ford" }, AppSettings.State.Dealers.Select(x => x.DealerName));
        // The expected code FF1 is the division code F followed by the row's DealerCode F1.
        Assert.Equal(new[] { "FF1" }, AppSettings.State.Dealers[0].DealerCodes);
        Assert.Equal(3, AppSettings.State.AllVehicles.Count);
        Assert.Equal("Police", Assert.Single(AppSettings.State.AllSpecialties).SpecialtyName);
        using var db = dbs.GetLocalContext();
        // All three vehicle rows, both of Alpha's included, also land in the local file.
        Assert.Equal(3, db.DealerVehicles.Count());
    }
}
