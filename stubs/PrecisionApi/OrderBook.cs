// Part of the order API stand-in (Program.cs): what it has been sent, and its answers.
// - Orders are kept as sent (flat JSON: ids, dates, header and order fields, "options" codes). A
//   saved order with a temporary id ("-…") gets the next id, and keeps the one it was sent with as
//   TmpGarlavexOrderRefId; it is pending (Progress PEND) until its audit.
// - An audit asked for a pending order completes it: FAILED when Body or Entity is missing (an
//   audit entry for each), else PASSED. Statuses go out in the API's words (PENDING, PASSED,
//   FAILED), the orders' Progress in the form's codes. An order that passed is in WBDO.
// - A save is refused (400, problem details, errors by order number) when an order number is
//   used twice, in the request or by another order of the dealer.
// - EV orders are those of OrderType "EV", extra incoming ones those of OrderType "EXTRA".
// - The last order numbers are, per vehicle of the dealer, the number of the newest order.
// - Commitments: one for each entity the vehicle's orders use or that was saved, with the counts
//   last saved for it (the saved count is what WBDO holds); allocations are not known here (null).
using System.Text.Json.Nodes;

namespace PrecisionApi;

public sealed class OrderBook
{
    private static readonly string[] Scopes = ["Unscheduled", "Scheduled", "Locked", "Ownership"];
    private static readonly string[] Required = ["Body", "Entity"];
    private static readonly Dictionary<string, string> ProgressOf = new() { ["PENDING"] = "PEND", ["PASSED"] = "PASS", ["FAILED"] = "FAIL" };

    private readonly object gate = new();
    private readonly Dictionary<string, JsonObject> orders = new();
    private readonly Dictionary<string, JsonObject> audits = new();
    private readonly Dictionary<(string, string), Dictionary<string, JsonObject>> commitments = new();
    private readonly Dictionary<(string, string), DateTime> commitmentsSavedOn = new();
    private int lastId = 100000;

    public static string Text(JsonObject order, string name) => order[name]?.ToString() is { Length: > 0 } value ? value : null;

    public static bool IsInWbdo(JsonObject order) => Text(order, "Progress") == "PASS";

    public static bool IsExtraIncoming(JsonObject order) => Text(order, "OrderType") == "EXTRA";

    public JsonArray Find(OrderRequest r, Func<JsonObject, bool> which)
    {
        lock (gate)
            return Copy(orders.Values.Where(o => Matches(o, r) && which(o)));
    }

    public IResult Save(JsonArray sent)
    {
        lock (gate)
        {
            var saved = sent.Select(x => x.AsObject()).ToArray();
            var errors = saved.Where(o => Text(o, "OrderNumber") is not null)
                .GroupBy(o => Text(o, "OrderNumber"))
                .Where(g => g.Count() > 1 || orders.Values.Any(o => Text(o, "OrderNumber") == g.Key && Text(o, "DealerCode") == Text(g.First(), "DealerCode")
                                                                   && Text(o, "GarlavexOrderRefId") != Text(g.First(), "GarlavexOrderRefId")))
                .ToDictionary(g => g.Key, g => new[] { $"Order number {g.Key} is already used." });
            if (errors.Count > 0)
                return Results.Problem(title: "Orders not saved", detail: "Each order needs an order number of its own.", statusCode: 400, type: "Save Failed",
                    extensions: new Dictionary<string, object> { ["errors"] = errors });

            foreach (var order in saved)
            {
                var id = Text(order, "GarlavexOrderRefId");
                if (id is null || id.StartsWith('-'))
                {
                    order["TmpGarlavexOrderRefId"] = id;
                    order["GarlavexOrderRefId"] = id = (++lastId).ToString();
                }
                else if (orders.TryGetValue(id, out var stored))
                {
                    order["TmpGarlavexOrderRefId"] = stored["TmpGarlavexOrderRefId"]?.DeepClone();
                    order["CreatedOn"] = stored["CreatedOn"].DeepClone();
                }
                order["CreatedOn"] ??= DateTime.Now;
                order["UpdatedOn"] = DateTime.Now;
                order["Progress"] = "PEND";
                order["orderStatus"] ??= "Unscheduled";
                order.Remove("AuditFailureMessages");
                orders[id] = order;
                audits.Remove(id);
            }
            return Results.Json(Copy(saved));
        }
    }

    public JsonArray Audit(string[] ids)
    {
        lock (gate)
            return new JsonArray(ids.Where(orders.ContainsKey).Select(id => (JsonNode)(audits.TryGetValue(id, out var audit) ? audit : Complete(id)).DeepClone()).ToArray());
    }

    public JsonArray Refresh(string[] ids)
    {
        lock (gate)
            return Copy(ids.Where(orders.ContainsKey).Select(id => orders[id]));
    }

    public IResult Delete(string[] ids)
    {
        lock (gate)
            foreach (var id in ids)
                orders.Remove(id);
        return Results.Ok();
    }

    public JsonArray OrderNumbers(int dealerId)
    {
        lock (gate)
            return new JsonArray(orders.Values
                .Where(o => Text(o, "DealerID") == dealerId.ToString() && Text(o, "OrderNumber") is not null)
                .GroupBy(o => Text(o, "VehicleName"))
                .Select(g => g.OrderByDescending(o => o["CreatedOn"].GetValue<DateTime>()).First())
                .Select(o => (JsonNode)new JsonObject { ["vehicleName"] = Text(o, "VehicleName"), ["orderNumber"] = Text(o, "OrderNumber"), ["orderCreatedOn"] = o["CreatedOn"].DeepClone() })
                .ToArray());
    }

    public JsonObject WholesaleDetails(string dealerCode, string vehicleName)
    {
        lock (gate)
        {
            var list = Commitments(dealerCode, vehicleName);
            var allocations = list.Select(c => (Vehicle: Text(c.AsObject(), "wholesaleVehicleName"), Code: Text(c.AsObject(), "regAllocVlCode"))).Distinct()
                .Select(x => (JsonNode)new JsonObject { ["wholesaleVehicleName"] = x.Vehicle, ["regAllocVlCode"] = x.Code, ["allocation"] = null });
            var incoming = orders.Values.Where(o => Text(o, "DealerCode") == dealerCode && Text(o, "VehicleName") == vehicleName && IsExtraIncoming(o)).Select(AsEntityValues);
            return new JsonObject
            {
                ["allocation"] = new JsonArray(allocations.ToArray()),
                ["commitments"] = list,
                ["controls"] = new JsonArray(),
                ["extraIncoming"] = new JsonArray(incoming.ToArray()),
                ["commitmentsDownloadedOn"] = commitmentsSavedOn.TryGetValue((dealerCode, vehicleName), out var on) ? on : null,
                ["allocationDownloadedOn"] = null
            };
        }
    }

    public IResult SaveCommitments(string dealerCode, string vehicleName, string user, CommitmentSave[] sent)
    {
        lock (gate)
        {
            var saved = commitments.TryGetValue((dealerCode, vehicleName), out var c) ? c : commitments[(dealerCode, vehicleName)] = new();
            foreach (var s in sent)
                saved[s.Entity] = Commitment(s.Entity, s.EntityID, vehicleName, s.RegAllocVlCode, s.CommitmentCount, s.DemandCount, user);
            commitmentsSavedOn[(dealerCode, vehicleName)] = DateTime.Now;
        }
        return Results.Ok();
    }

    public JsonArray Commitments(string dealerCode, string vehicleName)
    {
        lock (gate)
        {
            var saved = commitments.GetValueOrDefault((dealerCode, vehicleName)) ?? new();
            var used = orders.Values.Where(o => Text(o, "DealerCode") == dealerCode && Text(o, "VehicleName") == vehicleName)
                .Select(o => Text(o, "Entity")).Where(e => e is not null && !saved.ContainsKey(e)).Distinct()
                .Select(e => Commitment(e, e, vehicleName, "", 0, null, null));
            return Copy(saved.Values.Concat(used));
        }
    }

    private static JsonObject Commitment(string entity, string entityId, string vehicleName, string regAllocVlCode, int count, int? demand, string savedBy) => new()
    {
        ["entity"] = entity, ["entityID"] = entityId, ["description"] = entity, ["wholesaleVehicleName"] = vehicleName,
        ["regAllocVlCode"] = regAllocVlCode, ["wbdoCommitmentCount"] = count, ["analystCommitmentCount"] = count, ["demandCount"] = demand, ["savedBy"] = savedBy
    };

    private JsonObject Complete(string id)
    {
        var order = orders[id];
        var missing = Required.Where(f => Text(order, f) is null).ToArray();
        var status = missing.Length > 0 ? "FAILED" : "PASSED";
        var message = missing.Length > 0 ? "Missing " + string.Join(", ", missing) : "In WBDO";
        var entries = missing.Select(f => (JsonNode)new JsonObject { ["uniqueId"] = f, ["auditState"] = "Error", ["message"] = f + " is required" }).ToArray();
        order["Progress"] = ProgressOf[status];
        order["Message"] = message;
        order["AuditFailureMessages"] = new JsonArray(entries.Select(x => x.DeepClone()).ToArray());
        return audits[id] = new JsonObject
        {
            ["garlavexOrderRefId"] = id, ["tmpGarlavexOrderRefId"] = Text(order, "TmpGarlavexOrderRefId"),
            ["auditStatus"] = status, ["message"] = message, ["entries"] = new JsonArray(entries)
        };
    }

    /// <summary>An order as the wholesale details carry it: its fields, and its options by code.</summary>
    private static JsonNode AsEntityValues(JsonObject order) => new JsonObject
    {
        ["garlavexOrderRefId"] = Text(order, "GarlavexOrderRefId"),
        ["tmpGarlavexOrderRefId"] = Text(order, "TmpGarlavexOrderRefId"),
        ["fields"] = new JsonObject(order.Where(x => x.Value is JsonValue).Select(x => KeyValuePair.Create(x.Key, (JsonNode)x.Value.ToString()))),
        ["options"] = new JsonObject(((order["Options"] as JsonArray) ?? []).Select(x => KeyValuePair.Create(x.ToString(), (JsonNode)x.ToString())))
    };

    private static bool Matches(JsonObject order, OrderRequest r)
        => (r.DealerCode is null || Text(order, "DealerCode") == r.DealerCode)
           && (r.VehicleName is null || Text(order, "VehicleName") == r.VehicleName)
           && (r.CreatedBy is null || Text(order, "CreatedBy") == r.CreatedBy)
           && (r.DaysBack < 0 || order["UpdatedOn"].GetValue<DateTime>() >= DateTime.Now.AddDays(-r.DaysBack))
           && (r.Scopes == 0 || (r.Scopes & ScopeOf(order)) != 0);

    private static int ScopeOf(JsonObject order)
    {
        var status = Text(order, "orderStatus") ?? Scopes[0];
        var index = Array.FindIndex(Scopes, s => status.StartsWith(s, StringComparison.OrdinalIgnoreCase));
        return 1 << Math.Max(index, 0);
    }

    private static JsonArray Copy(IEnumerable<JsonNode> nodes) => new(nodes.Select(x => x.DeepClone()).ToArray());
}
