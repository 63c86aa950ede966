using Posh.Core;
using Posh.Data;

namespace Posh.App.Services;

/// <summary>
/// Loads the dealers, their vehicles and the vehicles' specialty configurations from the local
/// cache (which copies them from the remote database when it lacks them) into AppSettings.State,
/// where the dealer and vehicle toolbar takes them from.
/// </summary>
public class DealerManager
{
    private readonly IDbContextFactory _dbContextFactory;

    public DealerManager(IDbContextFactory dbContextFactory) => _dbContextFactory = dbContextFactory;

    public async Task LoadDealerVehiclesAsync()
    {
        using var db = _dbContextFactory.GetLocalContext();
        AppSettings.State.SetDealerVehicles(await db.GetVehiclesAsync(), await db.GetSpecialtyConfigsAsync());
    }
}
