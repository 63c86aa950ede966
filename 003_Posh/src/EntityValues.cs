/*
 * Holds an order's values as two string dictionaries, Fields and Options, together with a
 * reference id, timestamps and audit failure features. GetValue reads Fields first and falls back
 * to Options, while the retail and default-order checks read only Fields.
 */
using Newtonsoft.Json;
using Posh.Core;
using Posh.Data;
using Posh.Orders;
using Posh.Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Posh;

public class EntityValues : IGarlavexOrderRefId, IEntityValues
{
    public string GarlavexOrderRefId { get; set; } = null;
    public string TmpGarlavexOrderRefId { get; set; }
    public DateTime UpdatedOn { get; set; }
    public DateTime? UpdatedTs { get; set; }

    /// <summary>
    /// CreatedOn and ApiSource carry NotMapped, so schema mapping leaves them out of the stored
    /// entity.
    /// </summary>
    [NotMapped]
    public DateTime? CreatedOn { get; set; }

    [NotMapped]
    public OrderSources ApiSource { get; set; }

    /// <summary>
    /// True only when Fields holds OrderTypeName with exactly "Retail"; the string comparison is
    /// case-sensitive.
    /// </summary>
    public bool IsARetail => Fields.TryGetValue("OrderTypeName", out var v) && v == "Retail";

    public Dictionary<string, string> Fields { get; set; } = new();
    public Dictionary<string, string> Options { get; set; } = new();

    [JsonConverter(typeof(AuditEntryConverter))]
    public Feature[] AuditFailureMessages { get; set; } = Array.Empty<Feature>();

    public string GetValue(string key)
        => Fields.GetValueOrNull(key) ?? Options.GetValueOrNull(key);

    public bool IsADefaultOrder(bool isCanadaStore)
        => Posh.Orders.Order.IsDefault(Fields.GetValueOrNull("Priority"), isCanadaStore);

    [Obsolete("WebAPI now takes care of this")]
    public EntityValues SetDefault(IDealerVehicle v)
    {
        // Runs only for an OTD vehicle whose Priority field marks a default order; it removes the
        // Paint, Trim and Pep fields, clears every option and returns the same instance so calls
        // can be chained.
        if (v.IsOTD && IsADefaultOrder(v.IsCanadianStore))
        {
            this.Fields.PopValue("Paint");
            this.Fields.PopValue("Trim");
            this.Fields.PopValue("Pep");
            if (!v.IsOTD)
            {
                this.Fields.PopValue("Body");
                this.Fields.PopValue("Wheelbase");
                this.Fields.PopValue("Powertrain");
                this.Fields.PopValue("Entity");
            }
            this.Options.Clear();
        }

        return this;
    }
}
