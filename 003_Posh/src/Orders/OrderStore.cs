using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Data;
using Posh.Messages;
using Posh.Shared;

namespace Posh.Orders;

/// <summary>
/// The active dealer vehicle's order data, each kind loaded once per vehicle (or again on a hard
/// load): anchor columns, hidden-order codes, rules, translations and inventory reframing from the
/// local database; the last order numbers and the extra incoming orders from the order API. On a
/// LoadDataMessage (token "LoadVitalData") it loads the anchor columns into the key finder and
/// gives the expectations of the vehicle's rules and order templates to OrdersDataCache; it also
/// answers RequestExpectationMessage with them.
/// </summary>
public class OrderStore : DataCacheProvider, IRecipient<LoadDataMessage>
{
    private readonly ILogger log = Logging.ForContext(nameof(OrderStore));
    private readonly IDbContextFactory _dbFactory;
    private readonly PrecisionHttpClient _httpClient;
    private readonly OrdersDataCache _dataCache;
    private readonly IEntityEvaluationConverter<IRule> _ruleConverter;
    private Expectation[] expectations = Array.Empty<Expectation>();

    public OrderStore(IDbContextFactory dbFactory, PrecisionHttpClient httpClient, OrdersDataCache dataCache, IEntityEvaluationConverter<IRule> ruleConverter)
    {
        _dbFactory = dbFactory;
        _httpClient = httpClient;
        _dataCache = dataCache;
        _ruleConverter = ruleConverter;
        StrongReferenceMessenger.Default.Register<LoadDataMessage, string>(this, "LoadVitalData");
        WeakReferenceMessenger.Default.Register<OrderStore, RequestExpectationMessage>(this, (r, m) => m.Reply(r.expectations));
    }

    public IDealerVehicle CurrentVehicle { get; private set; } = DealerVehicle.Default;

    /// <summary>
    /// The expectations of the vehicle's rules (not its templates).
    /// </summary>
    public Expectation[] RuleExpectations { get; private set; } = Array.Empty<Expectation>();

    public async void Receive(LoadDataMessage message)
    {
        try
        {
            await LoadAsync(message.Value);
        }
        catch (Exception e)
        {
            log.Error(e, "Loading the order data of {vehicle} failed", message.Value?.VehicleName);
            e.ShowNotificationDialog("I could not load the order rules and columns");
        }
    }

    public async Task LoadAsync(IDealerVehicle vehicle)
    {
        CurrentVehicle = vehicle;
        ClearCache();
        await GetAnchorColumns();
        RuleExpectations = (await GetRulesAsync(false)).SelectMany(_ruleConverter.ConvertFrom).ToArray();
        using (var db = _dbFactory.GetLocalContext())
        {
            var templates = await db.GetOrderTemplatesAsync(vehicle);
            expectations = [.. RuleExpectations, .. TemplateToExpectationConverter.ConvertOrderTemplates(_dataCache.KeyFinder, templates)];
        }
        _dataCache.EntityEvaluator.Clear();
        _dataCache.EntityProcessor.Clear();
        _dataCache.AddExpectations(expectations);
        log.Information("{count} expectations loaded for {vehicle}", expectations.Length, vehicle.VehicleName);
    }

    /// <summary>
    /// The key finder maps option codes to these columns once they are loaded.
    /// </summary>
    public Task<IPofAnchorColumn[]> GetAnchorColumns() => LoadLocal<IPofAnchorColumn[]>(false, async db =>
    {
        var anchors = await db.GetAnchorColumnsAsync(CurrentVehicle);
        _dataCache.KeyFinder.Load(anchors);
        return anchors;
    });

    public Task<HashSet<string>> GetHideOrdersWithCode()
        => LoadLocal(false, async db => (await db.GetHideOrdersAsync(CurrentVehicle)).Select(x => x.ConcepCode).ToHashSet());

    public Task<IEnumerable<Rule>> GetRulesAsync(bool hardLoad)
        => LoadLocal<IEnumerable<Rule>>(hardLoad, async db => await db.GetRulesAsync(CurrentVehicle));

    public Task<Translation[]> GetTranslationsAsync(bool hardLoad)
        => LoadLocal(hardLoad, db => db.GetTranslationsAsync(CurrentVehicle));

    public Task<IEnumerable<InventoryRefraiming>> GetInventoryRefraiming(bool hardLoad)
        => LoadLocal<IEnumerable<InventoryRefraiming>>(hardLoad, async db => await db.GetInventoryRefraimingsAsync(CurrentVehicle));

    /// <summary>
    /// The next order number of each of the dealer's series.
    /// </summary>
    public Task<LastOrderNumber[]> GetLastOrderNumbers(bool hardLoad = false)
        => Load(hardLoad, token => _httpClient.LoadOrderNumbers(CurrentVehicle.DealerID, token));

    public Task<EntryValueCollection[]> GetExtraIncomingAsync() => Load(false, async token =>
        (await _httpClient.LoadOtdExtraIncomingOrders(CurrentVehicle, token))
            .Select(x => new EntryValueCollection(new PofOrderRow(x), EntryState.Updated))
            .ToArray());

    private Task<T> Load<T>(bool hardLoad, Func<CancellationToken, Task<T>> load, [CallerMemberName] string from = null)
    {
        if (hardLoad)
            RemoveCachedTask(from);
        return GetDataAsync(load, from);
    }

    private Task<T> LoadLocal<T>(bool hardLoad, Func<LocalDb, Task<T>> query, [CallerMemberName] string from = null)
        => Load(hardLoad, async _ =>
        {
            using var db = _dbFactory.GetLocalContext();
            return await query(db);
        }, from);
}
