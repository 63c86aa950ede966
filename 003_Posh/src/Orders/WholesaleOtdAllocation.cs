/*
 * Plain holder for a wholesale vehicle's name, RegAllocVlCode and optional allocation.
 */
namespace Posh.Orders;

public class WholesaleOtdAllocation
{
    public string WholesaleVehicleName { get; set; } = string.Empty;
    public string RegAllocVlCode { get; set; } = string.Empty;
    public short? Allocation { get; set; }
}
