/*
 * Loads, recovers, saves and deletes orders through an HTTP client and a local database, and
 * answers order requests sent over the app's messenger. Loading gathers orders from each source
 * flagged on the request, in a fixed order. Saving serializes cleaned rows, merges the server's
 * results back into them and hands pending rows to the refresh service. When the network is
 * offline, saving stashes rows locally instead, and recovery reads stashed orders back.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Posh.App.Core;
using Posh.Core;
using Posh.Core.Entities;
using Posh.Data;
using Posh.Services;
using Posh.Shared;
using Serilog;

namespace Posh.Orders;

public class OrderService
{
	private readonly PrecisionHttpClient _httpClient;
	private readonly ILogger log;
	private readonly IDbContextFactory _dbFactory;
	private readonly IEntryKeyFinder _keyFinder;
	
	public RefreshOrdersService RefreshService { get; init; }
	
	public OrderService(PrecisionHttpClient httpClient, RefreshOrdersService refreshService, IDbContextFactory dbFactory, IEntryKeyFinder keyFinder)
	{
		_keyFinder = keyFinder;
		_dbFactory = dbFactory;
		RefreshService = refreshService;
		_httpClient = httpClient;
		log = Logging.ForContext("OrderService");
		// A strong-reference registration keeps this service reachable by the messenger until it
		// is unregistered; the reply is the task from LoadOrdersAsInterface, not its awaited
		// result.
		StrongReferenceMessenger.Default.Register<OrderService, RequestHttpOrdersMessage>(this,
			(recipient, m) => m.Reply(recipient.LoadOrdersAsInterface(m)));
	}


	public async Task<IEntityValues[]> LoadOrdersAsInterface(RequestHttpOrdersMessage message,
		CancellationToken cancellationToken = default)
	{

		var orders = await LoadOrders(message, cancellationToken);

		var pofOrders = orders.Select(x => new PofOrderRow(x)).ToArray();
		return orders.Cast<IEntityValues>().ToArray();
	}

	public async Task<EntityValues[]> LoadOrders(RequestHttpOrdersMessage message,
		CancellationToken cancellationToken = default)
	{
		var response = new List<EntityValues>();

		if (message.Source.HasFlag(OrderSources.AnalystOrders))
		{
			await _httpClient.LoadAnalystOrders(message, cancellationToken).AddRangeAsync(response);
		}

		if (message.Source.HasFlag(OrderSources.WbdoOrders))
		{
			var orders = await _httpClient.LoadWboOrders(message.Vehicle, message.Scope, message.DaysBack, cancellationToken);
				
			// WBDO orders are added only when no already loaded order matches, so analyst orders
			// win over duplicates from this source.
			var missing = orders.Where(x =>
				    !response.TryFindMatch(x, out _))
                .ToArray();

			response.AddRange(missing);
		}


		// Unlike the WBDO step, these orders are appended without checking for matches.
		if (message.Source.HasFlag(OrderSources.EV))
		{
			await _httpClient.LoadEvOrders(message, cancellationToken).AddRangeAsync(response);
		}

		if (message.Source.HasFlag(OrderSources.LocalDb))
		{
			await RecoverOrdersAsync(message.Vehicle).AddRangeAsync(response);
		}
        
		return response.ToArray();
	}

	public async Task<EntityValues[]> RecoverOrdersAsync(IDealerVehicle vehicle)
	{
		// A default vehicle has no stash to read, so this returns empty without opening the
		// database or showing a notice.
		if (vehicle.IsDefault) return Array.Empty<EntityValues>();
        
		using var db = _dbFactory.GetLocalContext();
		var json = await db.GetStashedOrdersAsync(vehicle);
		if (json.IsNotNullOrEmpty())
			return ApiToEntityJsonConverter.Deserialize(json, _keyFinder);

		Notification.Show("Silly Rabbit", "There are no recoverable response for this vehicle", null, "&#xe401;");
		return Array.Empty<EntityValues>();
	}

	
	public async Task SaveOrders(PofOrderRow[] entities)
	{
		// Offline, rows are marked STORED and kept locally; nothing is sent to the server or
		// monitored.
		if (AppSettings.State.NetworkState.IsNetworkOffline)
		{
			log.Warning("Network is offline, stashing response");
			entities.ForEach(x => x.Progress = "STORED");
			await AutoSaveService.SaveTempOrders(_dbFactory, entities);
			Notification.Show("Orders Saved", "Your response were stashed.");
			return;
		}

		if (entities.Any())
		{
			log.Information("Saving {cnt} Orders to BelvoVex.io", entities.Count());
			entities.ForEach(x => CleanOrderBeforeSaving(x));
           
			var settings = new JsonSerializerSettings();

			settings.Converters.Add(new SaveOrderJsonConverter());

			var jsonRequest = JsonConvert.SerializeObject(entities,
				settings);

			var results = await _httpClient.SaveOrders(jsonRequest);
			foreach (var entity in entities)
			{
				// Server results are matched back to rows by Matches; rows without a match keep
				// their local values.
				var result = results.FirstOrDefault(x => x.Matches(entity));
				if (result != null)
					entity.Update(result);
			}

			// Only rows the server left in PEND progress are handed to the refresh service for
			// monitoring.
			var ordersToMonitor = entities.Where(x => x.Progress == "PEND").ToArray();
			RefreshService.MonitorOrders(ordersToMonitor);
		}
		else
			log.Warning("No response to save");
	}

	private void CleanOrderBeforeSaving(PofOrderRow entity)
	{
		entity.Message = null;
		foreach (var feature in entity.Features.OfType<Feature>())
		{
			// Features whose audit state is Missing are sent with no value, and each feature's
			// origin and change state are reset so the saved row starts clean.
			if (feature.ValidationInfo.AuditResults.State == ValidationStates.Missing)
				feature.CurrentValue = null;

			feature.ChangeOrigin = ChangeOrigins.CleanOrder;
			feature.ClearChangeState();
		}
	}

	public async Task DeleteAnalystOrders(IEnumerable<PofOrderRow> entities)
	{
		await _httpClient.DeleteAnalystOrders(entities.Select(x => x.GarlavexOrderRefId));
	}

	public async Task NotifyOfExtraIncoming(IDealerVehicle vehicle)
	{
		var orders = await _httpClient.LoadOtdExtraIncomingOrders(vehicle);
		var pofOrders = orders.Select(x => new PofOrderRow(x)).Select(x=>new EntryValueCollection(x, EntryState.Updated)).ToArray();

		Posh.Messages.NotifyFastTurnOrdersChangedMessage.Send(pofOrders, "DealerInventoryScheduled");
		Posh.Messages.NotifyVinOrdersChangedMessage.Send(pofOrders, EntryState.Updated);
	}
}
