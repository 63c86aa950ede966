/*
 * Keeps the rows for unscheduled orders in a VinDataProvider in step with order data; rows marked
 * IsAnEntity stand for orders. ProcessUnscheduledOrders requests POF orders in bulk, while
 * OnOrdersChanged handles change messages, which arrive only while IncludeOrders is on. New orders
 * become rows, matched orders are updated in place, and deleted orders are removed. Turning
 * IncludeOrders off removes every such row.
 */
using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;
using Posh.App.Core;
using Posh.Core;
using Posh.Data;
using Posh.Messages;
using Posh.Shared;

namespace Posh.Vin;

internal class VinUnscheduledOrderBroker
{
    private readonly VinDataProvider _vinDataProvider;
    private readonly VinConverter    _vinConverter  = new();
    private readonly Serilog.ILogger log            = Logging.ForContext(nameof(VinUnscheduledOrderBroker));

    private bool _includeOrders;

    public bool IncludeOrders
    {
        get => _includeOrders;
        set
        {
            _includeOrders = value;

            // Unregistering first means setting true twice still leaves one registration, since
            // WeakReferenceMessenger throws when a recipient registers twice for the same message.
            WeakReferenceMessenger.Default.Unregister<NotifyVinOrdersChangedMessage>(this);

            if (value)
            {
                WeakReferenceMessenger.Default
                    .Register<VinUnscheduledOrderBroker, NotifyVinOrdersChangedMessage>(this,
                        (x, m) => { x.OnOrdersChanged(m); });
            }
            else
            {
                RemoveUnscheduledOrders();
            }
        }
    }

    public VinUnscheduledOrderBroker(VinDataProvider vinDataProvider)
    {
        _vinDataProvider = vinDataProvider;
    }

    public async Task ProcessUnscheduledOrders()
    {
        if (!IncludeOrders)
        {
            RemoveUnscheduledOrders();
            return;
        }

        var watch = Stopwatch.StartNew();
        log.Information("Requesting POF Orders");

        var orders = await RequestPofOrdersMessage.SendAsync();
        if (!orders.Any())
            return;

        // Only entries in the Added state are applied, while the log reports the full count of
        // orders received.
        AddOrUpdateUnscheduledOrders(orders.GetChanges(EntryState.Added));

        log.Information("Added {count} POF Orders in {time}ms", orders.Length, watch.ElapsedMilliseconds);
    }

    public void OnOrdersChanged(NotifyVinOrdersChangedMessage message)
    {
        if (!IncludeOrders)
            return;

        if (message.State.HasFlag(EntryState.Deleted))
        {
            // On a delete message, every order must implement IGarlavexOrderRefId, or the Cast throws.
            var entities = message.Orders.Cast<IGarlavexOrderRefId>().ToArray();
            RemoveUnscheduledOrders(entities);
        }
        else
        {
            AddOrUpdateUnscheduledOrders(message.Orders);
        }
    }

    public void RemoveUnscheduledOrders(IGarlavexOrderRefId[] entities = null)
    {
        // A null or empty entities array removes every entity row; otherwise only rows matching
        // one of the given entities are removed.
        var items = _vinDataProvider.AllRows.Where(x => x.IsAnEntity);

        if (entities?.Any() == true)
        {
            items = items.Where(x => entities.TryFindMatch(x, out _));
        }

        // ToArray copies the rows first, so removal does not change the collection being
        // enumerated.
        foreach (var row in items.ToArray())
        {
            _vinDataProvider.RemoveItem(row);
        }
    }

    public void AddOrUpdateUnscheduledOrders(IReadOnlyList<EntryValueCollection> orders)
    {
        var v = AppSettings.State.ActiveDealerVehicle;
        // The snapshot is taken before the loop, so an order only matches rows that existed when
        // the call began.
        var items = _vinDataProvider.AllRows.Where(x => x.IsAnEntity).ToArray();

        // Column maps come from all rows, entity or not, before any order is converted.
        _vinConverter.WithColumnMaps(_vinDataProvider.AllRows.ToArray());

        foreach (var order in orders)
        {
            if (!items.TryFindMatch(order, out var vin))
            {
                vin = new VINDetail(v) { IsAnEntity = true, OrderType = "POF" };
                _vinConverter.UpdateVin(vin, order);
                _vinDataProvider.AddItem(vin);
            }
            else
            {
                _vinConverter.UpdateVin(vin, order);
            }
        }

        // After all orders are handled, the summary is rebuilt and an UpdateVinSummary carrying
        // these orders is sent.
        _vinDataProvider.SendRebuildSummaryMessage(false);
        WeakReferenceMessenger.Default.Send(new UpdateVinSummary(orders));
    }
}
