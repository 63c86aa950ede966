/*
 * Holds one status row per dealer and vehicle name, as keyed in PoshDbContext, with a date-only
 * report date and a full compile timestamp.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Posh.Data
{
    public class VINDetailStatus
    {
        public int DealerID { get; set; }
        [StringLength(10)]
        public string DealerCode { get; set; }
        [Required, StringLength(50)]
        public string VehicleName { get; set; }
        [Column(TypeName = "date")]
        public DateTime? ReportDate { get; set; }
        public DateTime? CompiledOn { get; set; }
    }
}
