/*
 * Models a dealer's vehicle line with its specialty variants, plus a dealer summary and an
 * InventoryRefraiming row. DealerVehicle.Default is a shared instance recognised by reference, and
 * IsNullOrDefault lets callers treat null and that instance alike. AddSpecialtyConfigurations
 * builds SpecialtyConfigurations with a created default entry first and selects that entry.
 * SpecialtyVehicleName then names each entry. SimpleDealer compares by DealerID alone.
 */
using Posh.Core;
using Precision.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Posh.Data
{
    /// <summary>
    /// A dealer's vehicle line as the program passes it around; DealerVehicle is the stored one.
    /// </summary>
    public interface IDealerVehicle
    {
        bool IsDefault { get; }
        bool IsOTD { get; }
        int DealerID { get; }
        int Year { get; }
        bool IsCanadianStore { get; }
        bool IsIR { get; }
        string VehicleKey { get; }
        string VehicleName { get; }
        string DealerName { get; }
        string DealerCode { get; }
        string RegionCode { get; }
        string DivisionCode { get; }
        SpecialtyConfig SelectedSpecialty { get; set; }
        bool IsSame(IDealerVehicle vehicle);
    }

    public static class DealerVehicleExtensions
    {
        public static bool IsNullOrDefault(this IDealerVehicle? vehicle) => vehicle is null || vehicle.IsDefault;
    }

    public class DealerVehicle : IDealerVehicle
    {
        public const string CANADA = "CANADA";
        
        /// <summary>
        /// Shared sentinel instance with only VehicleName set, so its other strings are null
        /// despite the NotNull annotations.
        /// </summary>
        public static readonly DealerVehicle Default = new DealerVehicle { VehicleName = string.Empty};

        /// <summary>
        /// This is a reference comparison, since the class doesn't overload ==. A separate instance
        /// with identical values is not default.
        /// </summary>
        public bool IsDefault => this == Default;

        public bool IsOTD { get; set; }

        public int DealerID { get; set; }
        public int Year { get; set; }

        public bool IsCanadianStore
        {
            // Exact, case-sensitive match: "CANADA" counts, while "Canada" or a null Country
            // doesn't.
            get => CANADA.Equals(Country);
        }

        public bool HasEntity { get; set; }

        public bool IsIR { get; set; }

        public bool IsSame(IDealerVehicle vehicle)
        {
            // Matches on vehicle key and dealer ID only. The vehicle argument must not be null.
            return vehicle.VehicleKey == this.VehicleKey && vehicle.DealerID == this.DealerID;
        }

        /// <summary>
        /// Replaces any earlier list and resets SelectedSpecialty to a new default entry on each
        /// call. The configs argument must not be null.
        /// </summary>
        public void AddSpecialtyConfigurations(SpecialtyConfig[] configs)
        {
            SpecialtyConfig defaultConfig = new SpecialtyConfig { IsDefault = true, VehicleName = this.VehicleName ,SpecialtyName = "Default", Category = "Default" };
            SelectedSpecialty = defaultConfig;
            // Keeps only configs whose VehicleName equals this one exactly. The filtered copy
            // leaves the caller's array unchanged.
            var filteredList = configs.Where(x => x.VehicleName == this.VehicleName).ToList();
            // After this call the default entry sits at index 0 and is the same object as
            // SelectedSpecialty.
            filteredList.Insert(0, defaultConfig);
            this.SpecialtyConfigurations = filteredList.ToArray();

            this.SpecialtyConfigurations.Where(x => x.CategoryCodesString != null)
                .ForEach(x => 
                    x.CategoryCodes = x.CategoryCodesString
                        .Split(',').Select(d => d.Trim()).ToArray()
                ); 
        }

        /// <summary>
        /// The NotNull return annotation plus null! only silence nullable warnings; the value stays
        /// null until it is assigned.
        /// </summary>
        public string VehicleKey { [return: NotNull] get; set; } = null!;

        [System.ComponentModel.DataAnnotations.Schema.Column("Name")]
        public string VehicleName { get; set; } = null!;

        public string DealerName { [return: NotNull] get; set; } = null!;

        public string DealerCode { [return: NotNull] get; set; } = null!;

        public string Country { [return: NotNull] get; set; } = null!;

        public string RegionCode { [return: NotNull] get; set; } = null!;

        public string ModelLineId { [return: NotNull] get; set; } = null!;

        public string DivisionCode { [return: NotNull] get; set; } = null!;

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public SpecialtyConfig[] SpecialtyConfigurations { get; set; } = Array.Empty<SpecialtyConfig>();

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public SpecialtyConfig SelectedSpecialty { get; set; } = null!;
    }

    public class SpecialtyConfig
    {
        /// <summary>
        /// Applies to IsDefault below. AddSpecialtyConfigurations sets it true on the entry it
        /// creates.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]

        public bool IsDefault { get; set; } = false;

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool IsSelected { get; set; }
        /// <summary>
        /// The default entry yields VehicleName, and others join the two names with a pipe. For
        /// example, VehicleName "Name" and SpecialtyName "Spec" give "Name|Spec", which
        /// TrimAfterPipe turns back into "Name".
        /// </summary>
        public string SpecialtyVehicleName
        {
            get
            {
                if (IsDefault)
                    return VehicleName;
                else return this.VehicleName + '|' + this.SpecialtyName;
            }
        }

        /// <summary>
        /// Holds the raw comma-separated codes from the database column named CategoryCodes. The
        /// CategoryCodes array itself is not mapped.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column(nameof(SpecialtyConfig.CategoryCodes))]
        public string CategoryCodesString { get; set; }

        public string VehicleName { get; set; } = null!;

        public string SpecialtyName { get; set; } = null!;

        public string Category { get; set; } = null!;
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string[] CategoryCodes { get; set; } = Array.Empty<string>();
    }

    public class InventoryRefraiming
    {
        public string VehicleName { get; set; } = null!;
        public string RegionCode { get; set; } = null!;
        public string ShortCode { get; set; } = null!;
        public string Series { get; set; } = null!;
        public string Body { get; set; } = null!;
        public string Pep { get; set; } = null!;
        public string Value { get; set; }

        public string ColumnName { get; set; }
        public int ColumnPriority { get; set; }
    }

    public class SimpleDealer
    {
        [StringLength(50)]
        public string DealerName { get; set; } = null!;

        public string DisplayName
        {
            // For example, DealerName "North" with codes A1 and B2 displays as "North (A1, B2)".
            get => this.DealerName + " (" + this.DealerCodes.StringJoin(", ") + ")";
        }

        public int DealerID { get; set; }

        public string[] DealerCodes { get; set; } = null!;

        public override string ToString()
        {
            return DealerName;
        }
        /// <summary>
        /// Equality uses DealerID alone, so two instances with one ID but different names or codes
        /// are equal. GetHashCode returns that ID to stay consistent in sets and dictionaries.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SimpleDealer d)
            {
                return DealerID == d.DealerID;
            }
            return false;
        }
        public override int GetHashCode() => DealerID;
    }
}
