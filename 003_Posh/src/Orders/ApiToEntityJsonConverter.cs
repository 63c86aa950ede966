using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Posh.Core;

namespace Posh.Orders;

/// <summary>
/// Reads the order API's orders: a JSON array of flat orders, each with its ids and dates, its
/// fields by name (any case), its option codes in "options" and its audit failures in
/// "auditFailureMessages" (AuditEntryConverter). Option codes become values of their anchor
/// columns through the key finder.
/// </summary>
public static class ApiToEntityJsonConverter
{
    private static readonly JsonSerializer auditSerializer = JsonSerializer.Create(new() { Converters = { new AuditEntryConverter() } });

    public static EntityValues[] Deserialize(string json, IEntryKeyFinder keyFinder)
        => JsonConvert.DeserializeObject<Dictionary<string, JToken>[]>(json)
                      .Select(x => ToEntity(new Dictionary<string, JToken>(x, StringComparer.OrdinalIgnoreCase), keyFinder))
                      .ToArray();

    private static EntityValues ToEntity(Dictionary<string, JToken> order, IEntryKeyFinder keyFinder)
    {
        var entity = new EntityValues
        {
            GarlavexOrderRefId = order.PopValue<string>(nameof(EntityValues.GarlavexOrderRefId)),
            TmpGarlavexOrderRefId = order.PopValue<string>(nameof(EntityValues.TmpGarlavexOrderRefId)),
            UpdatedOn = order.PopValue<DateTime?>(nameof(EntityValues.UpdatedOn)) ?? default,
            UpdatedTs = order.PopValue<DateTime?>(nameof(EntityValues.UpdatedTs)),
            CreatedOn = order.PopValue<DateTime?>(nameof(EntityValues.CreatedOn)),
            AuditFailureMessages = order.PopValue<JToken>(nameof(EntityValues.AuditFailureMessages))?.ToObject<Feature[]>(auditSerializer) ?? Array.Empty<Feature>()
        };

        foreach (var code in order.PopValue<JToken>(nameof(EntityValues.Options))?.Values<string>() ?? Enumerable.Empty<string>())
            entity.Options[keyFinder.GetUniqueIdFromOption(code)] = code;

        entity.Fields = order.Where(x => x.Value.Type != JTokenType.Null)
                             .ToDictionary(x => x.Key, x => x.Value.ToString(), StringComparer.OrdinalIgnoreCase);
        return entity;
    }
}
