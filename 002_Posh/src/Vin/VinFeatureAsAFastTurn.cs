/*
 * Represents one feature code as a fast turn row whose figures come from the set of VIN entries
 * carrying that code. The service adds and removes VINs, UpdateMetrics recounts the visible ones,
 * and the calculator then fills in the mix values from the overall totals. The row counts as
 * visible only while it has sales or inventory.
 */
using FastTurns.Shared;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using System.Collections.Generic;

namespace Posh.Vin
{
    public class VinFeatureAsAFastTurn : FastTurn
    {
        /// <summary>
        /// Averages use integer division on the day totals from the last UpdateMetrics. For
        /// example, 95 sales days over 4 sales give 23, and no sales give 0.
        /// </summary>
        public override short DealerSalesAvgDOL => (short)(DealerSalesTotal > 0 ? salesDOLTotal / DealerSalesTotal : 0);
        public override short DealerInventoryAvgDOL => (short)(DealerInventoryVolume > 0 ? inventoryDOLTotal / DealerInventoryVolume : 0);
        public bool IsVisible => DealerSalesTotal + DealerInventoryTotal > 0;

        /// <summary>
        /// The set uses VIN equality, so adding the same VIN twice keeps one entry, and removing
        /// works with any entry that has that VIN.
        /// </summary>
        private HashSet<VinFastTurnEntry> vinEntries;
        private int salesDOLTotal = 0;
        private int inventoryDOLTotal = 0;

        public VinFeatureAsAFastTurn(string category, string code, VinCustomOrderGuide og)
        {
            vinEntries = new HashSet<VinFastTurnEntry>();
            // Without an order guide, the sort key falls back to zzz_ plus the code, so a Paint
            // code ABC gets the CustomSort 04_zzz_ABC.
            var ogSort = og?.Sort ?? $"zzz_{code}";

            Category = category;
            CategoryCode = code;
            CategoryDescription = og?.Description;
            Attributes = new Attributes("ExcSpecCalc");
            FamilySegment = category;
            CustomSort = GetCategorySort(category) + "_" + ogSort;
            CustomRowColor = og?.HTMLColor;
            Period = "Current";
            DataFormatLevel = "Summary";
            HashKey = "A";
        }

        /// <summary>
        /// Gives the known categories a two-digit rank so rows group in a fixed order. Any other
        /// category uses its own name as the prefix.
        /// </summary>
        private string GetCategorySort(string category)
        {
            string val;
            switch (category)
            {
                case "ModelYear":
                    val = "00";
                    break;
                case "Body":
                    val = "01";
                    break;
                case "Pep":
                    val = "02";
                    break;
                case "Powertrain":
                    val = "03";
                    break;
                case "Paint":
                    val = "04";
                    break;
                case "Trim":
                    val = "05";
                    break;
                case "Packages":
                    val = "06";
                    break;
                case "Options":
                    val = "07";
                    break;
                default:
                    val = category;
                    break;
            }
            return val;
        }

        public void AddVin(VinFastTurnEntry vinDetail)
        {
            vinEntries.Add(vinDetail);
        }

        public void RemoveVin(VinFastTurnEntry vinDetail)
        {
            vinEntries.Remove(vinDetail);
        }

        public static string GetSimplifiedCategory(EntryValue entry)
        {
            // Wheelbase entries are grouped under Options rather than under their own property
            // name.
            if (entry.UniqueId == "Wheelbase")
            {
                return "Options";
            }
            return entry.PropertyName;
        }

        /// <summary>
        /// Rebuilds the counts from zero on each call, using only the visible VIN entries, so
        /// hiding a VIN removes its units and days from this row.
        /// </summary>
        public void UpdateMetrics()
        {
            int proposed = 0;
            int dealerInventory = 0;
            int dealerSales = 0;
            int dealerInventoryInTransit = 0;
            inventoryDOLTotal = 0;
            salesDOLTotal = 0;
            foreach (var vin in vinEntries)
            {
                if (!vin.IsVisible)
                {
                    continue;
                }
                dealerInventory += vin.DealerInventoryVolume;
                inventoryDOLTotal += vin.InventoryDaysOnLot;
                dealerSales += vin.DealerSalesTotal;
                salesDOLTotal += vin.SalesDOLTotal;
                proposed += vin.Proposed;
                dealerInventoryInTransit += vin.DealerInventoryInTransit;
            }
            DealerInventoryVolume = (short)dealerInventory;
            DealerSalesTotal = (short)dealerSales;
            DealerInventoryInTransit = (short)dealerInventoryInTransit;
            Proposed = proposed;
        }

        public void AddOrRemoveEntries(string vin)
        {

        }
    }
}
