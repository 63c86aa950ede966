namespace Posh.Data
{
    /// <summary>
    /// A dealer's order template for a vehicle: the values it sets on an order, Options as a comma
    /// list, and the colour its row is shown in.
    /// </summary>
    public class PofOrderTemplate
    {
        public string TemplateName { get; set; } = null!;
        public string VehicleName { get; set; } = null!;
        public int DealerID { get; set; }
        public string? Description { get; set; }
        public string? Body { get; set; }
        public string? Wheelbase { get; set; }
        public string? Pep { get; set; }
        public string? Powertrain { get; set; }
        public string? Trim { get; set; }
        public string? Options { get; set; }
        public string? BackgroundColor { get; set; }
    }
}
