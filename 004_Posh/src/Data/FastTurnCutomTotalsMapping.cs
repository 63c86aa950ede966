namespace Posh.Data
{
    /// <summary>
    /// Links a custom totals row (parent) to one of the fast-turn rows it sums (child), per dealer,
    /// period and vehicle.
    /// </summary>
    public class FastTurnCutomTotalsMapping
    {
        public int DealerID { get; set; }
        public string Period { get; set; } = null!;
        public string VehicleName { get; set; } = null!;
        public string ParentHashKey { get; set; } = null!;
        public string ChildHashKey { get; set; } = null!;
    }
}
