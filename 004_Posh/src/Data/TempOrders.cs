namespace Posh.Data
{
    /// <summary>
    /// The unsaved orders of a dealer's vehicle, kept as JSON so they can be recovered.
    /// </summary>
    public class TempOrders
    {
        public string DealerCode { get; set; } = null!;
        public string VehicleKey { get; set; } = null!;
        public string Json { get; set; } = null!;
        public DateTime LastSavedOn { get; set; }
    }
}
