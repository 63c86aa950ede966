using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Posh.Orders;

/// <summary>
/// Audit entries as the order API sends them, <c>[{"uniqueId":"Paint","auditState":"Error",
/// "message":"…"}]</c>, read as features carrying that audit result and the message as a tooltip.
/// A missing state is an error; a missing list is none.
/// </summary>
public class AuditEntryConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(Feature[]);

    public override bool CanWrite => false;

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return Array.Empty<Feature>();

        return JArray.Load(reader).Select(entry =>
        {
            var uniqueId = entry.Value<string>("uniqueId");
            var message = entry.Value<string>("message");
            var feature = new Feature { UniqueId = uniqueId, PropertyName = uniqueId };
            feature.ValidationInfo.AuditResults = new Outcome
            {
                State = Enum.TryParse<ValidationStates>(entry.Value<string>("auditState"), true, out var state) ? state : ValidationStates.Error,
                Message = message
            };
            if (message.IsNotNullOrEmpty())
                feature.Tooltips.Add(message);
            return feature;
        }).ToArray();
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
}
