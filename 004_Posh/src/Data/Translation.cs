namespace Posh.Data
{
    /// <summary>
    /// A code of a vehicle's order guide.
    /// </summary>
    public class Translation
    {
        public string VehicleKey { get; set; } = null!;
        public string WersCode { get; set; } = null!;
    }
}
