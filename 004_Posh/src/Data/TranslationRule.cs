namespace Posh.Data
{
    /// <summary>
    /// A rule of the translation of orders into the order system, per vehicle.
    /// </summary>
    public class TranslationRule
    {
        public int RulesRuleID { get; set; }
        public string VehicleName { get; set; } = null!;
    }
}
