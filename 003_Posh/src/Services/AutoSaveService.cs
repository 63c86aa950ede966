/*
 * Runs a hosted background loop that, every 10 seconds, stores the in-memory POF orders as JSON in
 * the local database. It keeps one stashed record for each dealer and vehicle pair. A round is
 * skipped when the active dealer vehicle is the default one, or when no order has Progress "MOD"
 * or "NEW". Cancellation ends the loop. Any other error is logged, and the loop tries again on the
 * next tick.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Posh.Core;
using Posh.Data;
using Posh.Orders;
using Precision.Common;
using Serilog;

namespace Posh.Services;

public class AutoSaveService : BackgroundService
{
    /// <summary>
    /// Assigned only when ExecuteAsync starts, not in the constructor, so StopAsync depends on
    /// ExecuteAsync having run first.
    /// </summary>
    private ILogger log;
    private readonly IDbContextFactory _dbContextFactory;
    private readonly OrdersCollection _ordersCollection;

    public AutoSaveService(IDbContextFactory dbContextFactory, OrdersCollection ordersCollection)
    {
        _dbContextFactory = dbContextFactory;
        _ordersCollection = ordersCollection;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        log = Logging.ForContext("AutoSaveService");
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // The delay comes first, so the first save happens 10 seconds after start.
                // Cancelling during the wait throws TaskCanceledException, which breaks the loop.
                await Task.Delay(TimeSpan.FromSeconds(10), stoppingToken);
                if (AppSettings.State.ActiveDealerVehicle.IsDefault)
                {
                    continue;
                }

                // A single changed or new order causes the whole collection to be saved, not just
                // the changed rows; ToArray takes a snapshot of it.
                if (_ordersCollection.PofOrders.Any(x => x.Progress is "MOD" or "NEW"))
                {
                    await SaveTempOrders(_dbContextFactory, _ordersCollection.PofOrders.ToArray());
                    log.Debug("Autosave completed.");
                }
                else
                    log.Debug("Skipping no orders have changed");
            }
            catch (TaskCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                log.Error("AutoSave failed: {reason}", ex.GetErrorMessages(false));
            }
        }
    }

    public override Task StopAsync(CancellationToken cancellationToken)
    {
        log.Information("AutoSaveService Stopping");
        return base.StopAsync(cancellationToken);
    }

    /// <summary>
    /// Upserts the stash for the dealer vehicle that is active at save time. It loads the matching
    /// TempOrders row or adds a new one, then overwrites Json and LastSavedOn. For example, saving
    /// twice for the same DealerCode and VehicleKey leaves one row holding the later JSON.
    /// </summary>
    public static async Task SaveTempOrders(IDbContextFactory dbContextFactory, PofOrderRow[] orders)
    {
        var dealerVehicle = AppSettings.State.ActiveDealerVehicle;
        using var db      = dbContextFactory.GetLocalContext();
        var tempOrders = await db.StashedOrders.Where(x => x.DealerCode == dealerVehicle.DealerCode && x.VehicleKey == dealerVehicle.VehicleKey)
                                 .FirstOrDefaultAsync();
        if (tempOrders is null)
        {
            tempOrders = new TempOrders() {DealerCode = dealerVehicle.DealerCode, VehicleKey = dealerVehicle.VehicleKey};
            db.StashedOrders.Add(tempOrders);
        }

        tempOrders.Json        = AutoSaveJsonConverter.Serialize(orders.ToArray());
        tempOrders.LastSavedOn = DateTime.Now;
        await db.SaveChangesAsync();
    }
}
