using System.ComponentModel.DataAnnotations.Schema;

namespace Posh.Data
{
    /// <summary>
    /// A column of a vehicle's order form that gathers a set of option codes, in the standard set
    /// or the dealer's own set.
    /// </summary>
    public class PofAnchorColumn : IPofAnchorColumn
    {
        public int ID { get; set; }
        public bool IsStandard { get; set; }
        public string UniqueId { get; set; } = null!;
        public string VehicleName { get; set; } = null!;
        public int Index { get; set; }
        public string? Header { get; set; }

        /// <summary>
        /// The codes as stored, a comma list such as "A1,B2".
        /// </summary>
        [Column(nameof(OptionCodes))]
        public string? OptionCodesString { get; set; }

        [NotMapped]
        public IEnumerable<string> OptionCodes => OptionCodesString?.Split(',').Select(x => x.Trim()) ?? Enumerable.Empty<string>();
    }
}
