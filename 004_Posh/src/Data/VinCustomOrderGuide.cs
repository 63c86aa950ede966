/*
 * Holds one row of the custom order guide table, keyed in PoshDbContext by VehicleName and
 * ConcepCode, with every value read as text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Posh.Data
{
    public class VinCustomOrderGuide
    {
        public string VehicleName { get; set; }
        public string ConcepCode { get; set; }
        public string Description { get; set; }
        public string Sort { get; set; }
        public string HTMLColor { get; set; }
    }
}
