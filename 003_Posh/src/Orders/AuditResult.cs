using Newtonsoft.Json;
using Posh.Core;

namespace Posh.Orders;

/// <summary>
/// The order API's audit of one saved order: its status (a client code after API.Convert), a
/// message, and the audit of each feature.
/// </summary>
public class AuditResult : IGarlavexOrderRefId
{
    public string GarlavexOrderRefId { get; set; }
    public string TmpGarlavexOrderRefId { get; set; }
    public string AuditStatus { get; set; }
    public string Message { get; set; }

    [JsonConverter(typeof(AuditEntryConverter))]
    public Feature[] Entries { get; set; } = Array.Empty<Feature>();

    public override string ToString() => $"{GarlavexOrderRefId}:{AuditStatus}";
}
