namespace Posh.Data
{
    /// <summary>
    /// A vehicle's option codes of medium and high priority, each a comma list.
    /// </summary>
    public class FastTurnCalculatorOptionPriority
    {
        public string VehicleName { get; set; } = null!;
        public string? MediumPriorityOptions { get; set; }
        public string? HighPriorityOptions { get; set; }
    }
}
