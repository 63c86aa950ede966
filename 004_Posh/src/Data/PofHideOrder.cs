namespace Posh.Data
{
    /// <summary>
    /// An option code whose orders are left out of a vehicle's order form.
    /// </summary>
    public class PofHideOrder
    {
        public string VehicleName { get; set; } = null!;
        public string ConcepCode { get; set; } = null!;
    }
}
