/*
 * Describes one vehicle row from the VIN detail table: order and status data, equipment columns
 * and several lifecycle dates. Attributes set column names, string lengths and date-only storage.
 * PoshDbContext keys the row by DealerID and VIN. Equals and GetHashCode compare instances by
 * DealerCode and VIN instead.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Posh.Data
{
    /// <summary>
    /// PoshDbContext also sets this table name, and its fluent configuration takes precedence over
    /// the attribute.
    /// </summary>
    [Table("vwPosh_Vin_Detail")]
    public class VINDetailRecord
    {
        public int DealerID { get; set; }
        [StringLength(1)]
        public string Available { get; set; }
        /// <summary>
        /// The column type date keeps only the calendar day, so any time of day is dropped when
        /// stored.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime CreatedDateTime { get; set; }
        [Required, StringLength(50)]
        public string Vehicle { get; set; }
        public int ModelYear { get; set; }
        [StringLength(10)]
        public string DealerCode { get; set; }
        [StringLength(50)]
        public string VIN { get; set; }
        [StringLength(50)]
        public string OrderType { get; set; }
        [StringLength(50)]
        public string OrderNumber { get; set; }
        [StringLength(50)] 
        public string Status { get; set; }
        [StringLength(50)]
        public string DaysOnLot { get; set; }
        /// <summary>
        /// Parsed on each read. For example, "12" gives 12 and null gives null, while non-numeric
        /// text makes int.Parse throw a FormatException.
        /// </summary>
        public int? DaysOnLotNumber => DaysOnLot == null ? null : (int?)int.Parse(DaysOnLot);

        /// <summary>
        /// The property name differs from its column. It maps to CatalogCode, just as Pep maps to
        /// EquipmentGroup and Paint maps to Paint2.
        /// </summary>
        [StringLength(50)]
        [Column("CatalogCode")]
        public string Entity { get; set; }

        [StringLength(50)]
        public string Body { get; set; }
        [StringLength(50)]
        [Column("EquipmentGroup")]
        public string Pep { get; set; }
        [StringLength(50)]
        public string Powertrain { get; set; }
        [StringLength(50)]
        [Column("Paint2")]
        public string Paint { get; set; }
        [StringLength(50)]
        public string Trim { get; set; }
        [StringLength(50)]
        public string Wheelbase { get; set; }
        [StringLength(50)]
        public string Tow { get; set; }
        [StringLength(50)]
        public string Wheels { get; set; }
        [StringLength(50)]
        public string Axle { get; set; }
        [StringLength(50)]
        public string Tires { get; set; }
        [StringLength(50)]
        public string Emission { get; set; }
        public int? DaysAgoSold { get; set; }
        public int? AllocationWeek { get; set; }
        [Column(TypeName = "date")]
        public DateTime? ScheduledDate { get; set; }
        [Column(TypeName = "date")]
        public DateTime? ProductionDate { get; set; }
        [Column(TypeName = "date")]
        public DateTime? ShipDate { get; set; }
        [Column(TypeName = "date")]
        public DateTime? ArrivalDate { get; set; }
        [Column(TypeName = "date")]
        public DateTime? SoldDate { get; set; }
        [StringLength(10)]
        public string PriorDealer { get; set; }
        [StringLength(50)]
        public string Trade { get; set; }
        [StringLength(50)]
        public string OrderSource { get; set; }
        [StringLength(50)]
        public string Roof { get; set; }
        [StringLength(50)]
        public string Navigation { get; set; }
        [StringLength(50)]
        public string Option1 { get; set; }
        [StringLength(50)]
        public string Option2 { get; set; }
        [StringLength(50)]
        public string Option3 { get; set; }
        [StringLength(50)]
        public string Package1 { get; set; }
        [StringLength(50)]
        public string Package2 { get; set; }
        [StringLength(50)]
        public string Package3 { get; set; }
        [StringLength(800)]
        public string Extra { get; set; }
        /// <summary>
        /// Two records are equal when both DealerCode and VIN match. DealerID is not compared, and
        /// non-record objects and null are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var vin = obj as VINDetailRecord;
            if (vin != null)
            {
                // Returns early when the argument is this very instance.
                if (obj == (object)this)
                    return true;
                else
                    if (vin.DealerCode == DealerCode && vin.VIN == VIN)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Joins the same two fields that Equals compares, with a separator. For example,
        /// DealerCode "A1" and VIN "X" give "A1+X", so equal records always hash alike. Null
        /// strings join as empty text.
        /// </summary>
        public override int GetHashCode()
        {
            return (DealerCode + "+" + VIN).GetHashCode();
        }
    }
}
