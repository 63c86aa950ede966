/*
 * Turns one VIN into a single count in one bucket: proposed, stock, sold or in transit. Each entry
 * is identified by its VIN alone, so entries can be compared, hashed and matched against VIN
 * strings with ordinal equality.
 */
using Posh.Data;
using System;

namespace Posh.Vin {
    public class VinFastTurnEntry : IEquatable<VinFastTurnEntry>, IEquatable<string> {
        public readonly string Vin;
        public readonly string Status;
        public readonly short DealerSalesTotal;
        public readonly short DealerInventoryVolume;
        public readonly short Proposed;
        public readonly int SalesDOLTotal;
        public readonly int InventoryDaysOnLot;
        public readonly short DealerInventoryInTransit;
        public bool IsVisible { get; set; } = true;

        public VinFastTurnEntry(VINDetail vinDetail) {
            Vin = vinDetail.VIN;
            Status = vinDetail.Status;

            // The order of checks matters. A POF order counts as proposed even when its status is
            // Stock or Sold, and any status not listed here leaves every count at zero.
            if (Status == "Proposed" || vinDetail.OrderType == "POF") {
                Proposed += 1;
            } else if (Status == "Stock") {
                DealerInventoryVolume += 1;
                // Days on lot are kept only for stock and sold units, and a missing value counts
                // as 0.
                InventoryDaysOnLot += vinDetail.DaysOnLotNumber ?? 0;
            } else if (Status == "Sold") {
                DealerSalesTotal += 1;
                SalesDOLTotal += vinDetail.DaysOnLotNumber ?? 0;
            } else if (Status switch { "Scheduled" or "Produced" or "Shipped" => true, _ => false }) {
                DealerInventoryInTransit += 1;
            }
        }

        /// <summary>
        /// Builds an entry with only a VIN and zero counts. It still equals any full entry with the
        /// same VIN.
        /// </summary>
        public VinFastTurnEntry(string vin) {
            Vin = vin;
        }

        public override int GetHashCode() {
            return Vin != null ? StringComparer.Ordinal.GetHashCode(this.Vin) : 0;
        }

        public override bool Equals(object? obj) {
            return obj is VinFastTurnEntry vinDetail && this.Equals(vinDetail);
        }

        public bool Equals(VinFastTurnEntry other) {
            return string.Equals(this.Vin, other.Vin, StringComparison.Ordinal);
        }

        public bool Equals(string? vin) {
            return string.Equals(this.Vin, vin, StringComparison.Ordinal);
        }
    }
}
