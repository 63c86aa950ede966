/*
 * Declares the keys, dealer and vehicle facts, and order descriptors of an order entity.
 * IEntityKeys extends IGarlavexOrderRefId and re-declares its reference ids with setters.
 */
using System;

namespace Posh.Core
{
    public interface IEntityKeys : IGarlavexOrderRefId
    {
        string DeleteGarlavexOrderRefId { get; set; }
        /// <summary>
        /// Re-declared with a setter, as GarlavexOrderRefId is. One public implementing property
        /// with a setter satisfies both declarations.
        /// </summary>
        string TmpGarlavexOrderRefId { get; set; }
        /// <summary>
        /// Adds a setter to the read-only GarlavexOrderRefId from IGarlavexOrderRefId.
        /// </summary>
        string GarlavexOrderRefId { get; set;}
        string VehicleKey { get; }
        string VehicleName { get; }
        bool IsFromWbdo { get; }
        bool IsCanadianStore { get; }
        bool IsOTD { get; }
        int DealerID { get; }
        string DealerCode { get; }
        string CreatedBy { get; set; }
        string OrderTypeName { get; set; }
        string TypeCode { get; set; }
        string OrderSource { get; set; }
        string Status { get; set; }
        string DealerName { get; }
    }
    /// <summary>
    /// Exposes only the getters of the two reference ids.
    /// </summary>
    public interface IGarlavexOrderRefId
    {
        string GarlavexOrderRefId { get; }
        string TmpGarlavexOrderRefId { get; }
    }
}
