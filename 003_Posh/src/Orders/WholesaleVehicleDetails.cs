/*
 * Groups a vehicle's wholesale allocations, commitments, controls and extra incoming orders with
 * their download times; allocations are read from the JSON property named allocation.
 */
using Newtonsoft.Json;

namespace Posh.Orders;
public class WholesaleVehicleDetails
{
    [JsonProperty("allocation")]
    public WholesaleOtdAllocation[] Allocations { get; set; }
    public WholesaleOtdCommitment[] Commitments { get; set; }
    public WholesaleOtdControls[] Controls { get; set; }
    public EntityValues[] ExtraIncoming { get; set; }

    public DateTime? CommitmentsDownloadedOn { get; set; }
    public DateTime? AllocationDownloadedOn { get; set; }
}
