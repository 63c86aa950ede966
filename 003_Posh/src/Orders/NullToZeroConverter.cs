/*
 * Json.NET converter for int properties only; CanWrite is false, so writing falls back to default
 * serialization and WriteJson is not reached.
 */
using Newtonsoft.Json;

namespace Posh.Orders;

/// <summary>
/// Reads a null count as 0.
/// </summary>
public class NullToZeroConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(int);

    public override bool CanWrite => false;

    /// <summary>
    /// Any other token goes through Convert.ToInt32, e.g. an integer token read as long 5 gives 5.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        => reader.TokenType == JsonToken.Null ? 0 : Convert.ToInt32(reader.Value);

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
}
