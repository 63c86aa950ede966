/*
 * Loads VIN-related data for a dealer vehicle, creating one local database context per call. A
 * static semaphore shared by every instance serializes the two loads that run VIN detail queries.
 * Each waits at most ten seconds, and on timeout it shows a notification and returns an empty
 * result. Besides direct calls, the constructor subscribes the instance to VinRetailRequest
 * messages and replies with the LoadVinRetails task; Destroy removes that subscription. A default
 * vehicle yields an empty result in every vehicle-based load.
 */
using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.EntityFrameworkCore;
using Posh.Core;
using Posh.Core.Entities;
using Posh.Data;
using Posh.Messages;
using Posh.Shared;
using Precision.Common;
using Prism.Ioc;
using Prism.Navigation;

namespace Posh.Vin;

public class VinLoaderService : IDestructible
{
    private readonly IDbContextFactory _factory;
    private readonly Serilog.ILogger log = Logging.ForContext(nameof(VinLoaderService));

    /// <summary>
    /// Static, so the one-at-a-time limit holds across all instances; LoadVinDetails and the check
    /// inside LoadVinRetails both take it.
    /// </summary>
    private static SemaphoreSlim semaphore = new(1, 1);

    public VinLoaderService(IDbContextFactory factory)
    {
        _factory = factory;

        // The reply is the unawaited task, so the requester awaits the retail load itself. The
        // messenger holds this instance weakly.
        WeakReferenceMessenger.Default.Register<VinLoaderService, VinRetailRequest>(this, (r, m) =>
        {
            m.Reply(r.LoadVinRetails(m));
        });
    }

    public async Task<VINDetail[]> LoadVinDetails(IDealerVehicle v)
    {
        var w = Stopwatch.StartNew();
        using var db = _factory.GetLocalContext();

        if (v.IsDefault)
        {
            log.Warning("Returning empty array because Vehicle is null");

            return Array.Empty<VINDetail>();
        }

        // We will enforce one vehicle load at a single time. 
        // This seems to be very safe code to prevent silent thread errors
        log.Verbose("Waiting for semaphore lock");

        // On timeout the method returns before the try block, so Release only runs after a
        // successful wait and the count never goes above one.
        if (await semaphore.WaitAsync(TimeSpan.FromSeconds(10)))
        {
            log.Verbose("Acquired semaphore after {time}ms", w.ElapsedMilliseconds);
        }
        else
        {
            log.Warning("Semaphore wait exceed timeout ", w.ElapsedMilliseconds);

            Notification.Show("Opps", "I was unable to load the Vin Details",
                "Please click 'Load Data' again.", "&#xe401;");

            return Array.Empty<VINDetail>();
        }

        try
        {
            var records = await db.GetVinDetailsAsync(v);

            // Each Powertrain is passed through TrimAfterPipe before the records are wrapped in
            // VINDetail.
            records.ForEach(x => x.Powertrain = x.Powertrain.TrimAfterPipe());

            var vinDetails = records.Select(x => new VINDetail(x)).ToArray();

            if (vinDetails.Any())
            {
                // Rows of the earliest model year are shaded with ALT_LINE; with years 2023 and
                // 2024, only the 2023 rows get the background. The Any check keeps Min from
                // throwing on an empty array.
                var minModelYear = vinDetails.Min(x => x.ModelYear);

                vinDetails.Where(x => x.ModelYear == minModelYear)
                    .ToArray()
                    .ForEach(x => x.BackgroundColor = VinBrushes.ALT_LINE)
                    .Consume();
            }

            return vinDetails;
        }
        finally
        {
            log.Verbose("Released semaphore");

            semaphore.Release();
        }
    }

    public async Task<VinCustomOrderGuide[]> LoadVinCustomOrderGuides(IDealerVehicle v)
    {
        using var db = _factory.GetLocalContext();

        if (v.IsDefault)
        {
            return Array.Empty<VinCustomOrderGuide>();
        }

        // The query filters on VehicleName only and reads without change tracking; IfMissing
        // completes it against the same context.
        var query = db.VinCustomOrderGuides.Where(x => x.VehicleName == v.VehicleName)
                .AsNoTracking()
                .AsQueryable()
            ;

        return await query.IfMissing(db);
    }

    public async Task<ReportDetails> LoadVinStatus(IDealerVehicle v)
    {
        var w = Stopwatch.StartNew();

        using var db = _factory.GetLocalContext();

        if (v.IsDefault)
            return new ReportDetails();

        var result = await db.GetVINDetailStatusesAsync(v);

        return result;
    }

    public async Task<VinLotSummary[]> LoadVinLotSummary(int dealerID)
    {
        var w = Stopwatch.StartNew();

        using var db = _factory.GetLocalContext();

        // Zero and negative dealer IDs are both treated as missing.
        if (dealerID <= 0)
        {
            log.Warning("Returning empty array because there is no dealerID");
            return Array.Empty<VinLotSummary>();
        }

        var result = await db.GetVinLotSummariesAsync(dealerID);
        return result;
    }

    public async Task<EntryValue[][]> LoadVinRetails(VinRetailRequest request)
    {
        var w = Stopwatch.StartNew();

        var v = request.Vehicle;

        EntryValue[][] vinRetails = Array.Empty<EntryValue[]>();

        if (v.IsDefault)
        {
            log.Warning("Returning empty array because Vehicle is null");

            return vinRetails;
        }

        using var db = _factory.GetLocalContext();

        // Under the shared semaphore, checks whether the context holds any VINDetails for this
        // dealer and vehicle, and if there are none, runs GetVinDetailsAsync first and discards
        // its result. Returns false only when the semaphore wait times out.
        async Task<bool> CheckVinRetails(LocalDb db, IDealerVehicle vehicle)
        {
            var result = await semaphore.WaitAsync(TimeSpan.FromSeconds(10));
            if (result)
            {
                log.Verbose("Acquired semaphore after {time}ms", w.ElapsedMilliseconds);
            }
            else
            {
                log.Warning("Semaphore wait exceed timeout ", w.ElapsedMilliseconds);
                return false;
            }

            try
            {
                var vehicleName = request.Vehicle.VehicleName;
                var dealerId = request.Vehicle.DealerID;

                // We are using the same semaphore here because we are two querys on the same context that is not thread safe.
                // This is clearly not the best way to lock queries. But it seems to work.
                if (!await db.VINDetails.AnyAsync(x => dealerId == x.DealerID && vehicleName == x.Vehicle))
                {
                    await db.GetVinDetailsAsync(request.Vehicle);
                }
            }
            finally
            {
                log.Verbose("Released semaphore");
                semaphore.Release();
            }

            return true;
        }

        if (await CheckVinRetails(db, request.Vehicle))
        {
            var records = await db.GetVinRetailsAsync(request.Vehicle);

            var vinDetails = records.Select(x => new VINDetail(x)).ToArray();

            // ExcludeRetails marks every produced entry Deleted instead of Default.
            vinRetails = VinConverter.ToEntries(vinDetails,
                request.ExcludeRetails ? EntryState.Deleted : EntryState.Default).ToArray();
        }
        else
        {
            Notification.Show("Opps", "I was unable to load Vin Retails",
                "Please click 'Load Data' again.", "&#xe401;");
        }

        return vinRetails;
    }


    public async Task<VINDetail[]> LoadVinlessDetails(IDealerVehicle v, VinConverter converter)
    {
        var orders = await RequestExtraIncomingMessage.SendAsync(v);

        if (orders == null)
            return Array.Empty<VINDetail>();

        return orders.Select(x =>
        {
            // Each order becomes a VINDetail built from the vehicle, flagged IsAnEntity, and then
            // filled in by the converter.
            var vin = new VINDetail(v)
            {
                IsAnEntity = true,
            };

            return converter.UpdateVin(vin, x);
        }).ToArray();
    }

    /// <summary>
    /// Requesting resolve from Prism
    /// </summary>
    /// <param name="containerProvider"></param>
    /// <returns></returns>
    public static VinLoaderService CreateInstance(IContainerProvider containerProvider)
    {
        var factory = containerProvider.Resolve<IDbContextFactory>();
        var service = new VinLoaderService(factory);

        return service;
    }

    /// <summary>
    /// Ends the VinRetailRequest subscription made in the constructor.
    /// </summary>
    public void Destroy()
    {
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
