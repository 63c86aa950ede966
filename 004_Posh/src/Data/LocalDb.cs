using EFCore.BulkExtensions;
using Microsoft.EntityFrameworkCore;

namespace Posh.Data;

/// <summary>
/// The context the program queries. On the local SQLite cache its queries go through IfMissing,
/// so rows the cache lacks are fetched from the remote database and kept.
/// </summary>
public class LocalDb : PoshDbContext
{
    /// <summary>
    /// Opens the remote database; null on a remote context.
    /// </summary>
    public IRemoteDbContextAccessor RemoteDbContext { get; set; }

    public LocalDb(DbContextOptions<PoshDbContext> options)
        : base(options)
    { }

    public async Task<IDealerVehicle[]> GetVehiclesAsync() => await DealerVehicles.AsNoTracking().IfMissing(this);

    public async Task<SpecialtyConfig[]> GetSpecialtyConfigsAsync() => await SpecialtyConfigs.AsNoTracking().IfMissing(this);

    public async Task<string[]> GetCustomColorsAsync() => (await CustomColors.AsNoTracking().IfMissing(this)).Select(x => x.ColorCode).ToArray();

    public async Task<FastTurnEntity[]> GetFastTurnsAsync(IDealerVehicle v, string period) =>
        await FastTurns.AsNoTracking().Where(x => x.DealerID == v.DealerID && x.VehicleName == v.VehicleName && x.Period == period).IfMissing(this);

    public async Task<FastTurnProgress?> GetFastTurnProgressAsync(IDealerVehicle v) =>
        (await FastTurnProgress.AsNoTracking().Where(x => x.DealerCode == v.DealerCode && x.VehicleName == v.VehicleName).IfMissing(this)).FirstOrDefault();

    public async Task<FastTurnCalculatorOptionPriority?> GetFastTurnOptionPriorityAsync(IDealerVehicle v) =>
        (await FastTurnCalculatorOptionPriorities.AsNoTracking().Where(x => x.VehicleName == v.VehicleName).IfMissing(this)).FirstOrDefault();

    public async Task<FastTurnCutomTotalsMapping[]> GetFastTurnCustomTotalsMappingsAsync(IDealerVehicle v, string period) =>
        await FastTurnCutomTotalsMappings.AsNoTracking().Where(x => x.DealerID == v.DealerID && x.VehicleName == v.VehicleName && x.Period == period).IfMissing(this);

    public async Task<VINDetailRecord[]> GetVinDetailsAsync(IDealerVehicle v) =>
        await VINDetails.AsNoTracking().Where(x => x.DealerID == v.DealerID && x.Vehicle == v.VehicleName).IfMissing(this);

    /// <summary>
    /// The vehicle's VINs sold to a retail customer that are still in stock or on the way; read
    /// from the cache only, which GetVinDetailsAsync fills.
    /// </summary>
    public async Task<VINDetailRecord[]> GetVinRetailsAsync(IDealerVehicle v) =>
        await VINDetails.AsNoTracking()
                        .Where(x => x.DealerID == v.DealerID && x.Vehicle == v.VehicleName && x.OrderType == "Retail" && x.Status != "Sold")
                        .ToArrayAsync();

    /// <summary>
    /// The report dates of the vehicle's VIN data; an empty ReportDetails when there is no status.
    /// </summary>
    public async Task<ReportDetails> GetVINDetailStatusesAsync(IDealerVehicle v)
    {
        var status = (await VinDetailStatuses.AsNoTracking().Where(x => x.DealerID == v.DealerID && x.VehicleName == v.VehicleName).IfMissing(this))
            .FirstOrDefault();
        if (status is null)
            return new ReportDetails();
        return new ReportDetails { ReportDate = status.ReportDate, CompiledDate = status.CompiledOn?.ToString(), Dealer = status.DealerCode };
    }

    public async Task<VinLotSummary[]> GetVinLotSummariesAsync(int dealerId) =>
        await VinLotSummaries.AsNoTracking().Where(x => x.DealerID == dealerId).IfMissing(this);

    public async Task<PofAnchorColumn[]> GetAnchorColumnsAsync(IDealerVehicle v) =>
        await PofAnchorColumns.AsNoTracking().Where(x => x.VehicleName == v.VehicleName).IfMissing(this);

    public async Task<PofHideOrder[]> GetHideOrdersAsync(IDealerVehicle v) =>
        await PofHideOrders.AsNoTracking().Where(x => x.VehicleName == v.VehicleName).IfMissing(this);

    public async Task<Rule[]> GetRulesAsync(IDealerVehicle v) =>
        await Rules.AsNoTracking().Where(x => x.DealerID == v.DealerID && x.VehicleName == v.VehicleName).IfMissing(this);

    public async Task<Translation[]> GetTranslationsAsync(IDealerVehicle v) =>
        await Translations.AsNoTracking().Where(x => x.VehicleKey == v.VehicleKey).IfMissing(this);

    public async Task<InventoryRefraiming[]> GetInventoryRefraimingsAsync(IDealerVehicle v) =>
        await InventoryRefraimings.AsNoTracking().Where(x => x.VehicleName == v.VehicleName && x.RegionCode == v.RegionCode).IfMissing(this);

    public async Task<PofOrderTemplate[]> GetOrderTemplatesAsync(IDealerVehicle v) =>
        await PofOrderTemplates.AsNoTracking().Where(x => x.DealerID == v.DealerID && x.VehicleName == v.VehicleName).IfMissing(this);

    /// <summary>
    /// Templates are the dealer's own data: they are written to the remote database, then to the
    /// cache.
    /// </summary>
    public async Task SaveOrderTemplateAsync(PofOrderTemplate[] templates)
    {
        using (var remoteDb = RemoteDbContext.Get())
        {
            remoteDb.PofOrderTemplates.UpdateRange(templates);
            await remoteDb.SaveChangesAsync();
        }
        await this.BulkInsertOrUpdateAsync(templates);
    }
}
