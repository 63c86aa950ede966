using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Posh.Orders;

/// <summary>
/// Writes an order row in the order API's shape (what ApiToEntityJsonConverter reads): its ids,
/// dates and header, each named feature that has a value, and the option codes.
/// </summary>
public class SaveOrderJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(PofOrderRow);

    public override bool CanRead => false;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var order = (PofOrderRow)value;
        var json = new JObject
        {
            [nameof(order.GarlavexOrderRefId)] = order.GarlavexOrderRefId,
            [nameof(order.TmpGarlavexOrderRefId)] = order.TmpGarlavexOrderRefId,
            [nameof(order.UpdatedOn)] = order.UpdatedOn,
            [nameof(order.UpdatedTs)] = order.UpdatedTs,
            [nameof(order.CreatedOn)] = order.CreatedOn,
            [nameof(order.DealerID)] = order.DealerID,
            [nameof(order.DealerCode)] = order.DealerCode,
            [nameof(order.DealerName)] = order.DealerName,
            [nameof(order.VehicleKey)] = order.VehicleKey,
            [nameof(order.VehicleName)] = order.VehicleName,
            [nameof(order.ModelYear)] = order.ModelYear,
            [nameof(order.CreatedBy)] = order.CreatedBy,
            [nameof(order.OrderTypeName)] = order.OrderTypeName,
            [nameof(order.OrderType)] = order.OrderType,
            [nameof(order.OrderSource)] = order.OrderSource,
            ["orderStatus"] = order.Status,
            [nameof(order.PreviewStatus)] = order.PreviewStatus,
            [nameof(order.Message)] = order.Message
        };
        foreach (var feature in order.Features.Where(x => x.PropertyName != "Options" && x.CurrentValue.IsNotNullOrEmpty()))
            json[feature.PropertyName] = feature.CurrentValue;
        json[nameof(order.Options)] = new JArray(order.Options.Select(x => x.CurrentValue).Where(x => x.IsNotNullOrEmpty()));
        json.WriteTo(writer);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => throw new NotSupportedException();
}

/// <summary>
/// The orders stashed in the local database, in the order API's shape, so recovering them reads
/// them back as loaded orders (OrderService.RecoverOrdersAsync).
/// </summary>
public static class AutoSaveJsonConverter
{
    public static string Serialize(PofOrderRow[] orders) => JsonConvert.SerializeObject(orders, new SaveOrderJsonConverter());
}
