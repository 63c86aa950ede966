/*
 * Builds and refreshes the VIN summary grid. TrackVins registers each new VIN once and links it to
 * one feature row per non-empty entry value, creating a row the first time a value is seen.
 * VisibleVinRowsChanged then marks which VINs are visible, recalculates, shows or hides columns
 * and rebuilds the row collection. UpdateFastTurns moves VINs between existing rows after edits.
 * Clear resets the calculator, rows, entries and tracked VINs together.
 */
using Posh.App.Core;
using Posh.Data;
using Posh.FastTurns;
using Precision.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Posh.Vin
{
    class VinSummaryService
    {
        public FastTurnDataProvider DataProvider { get; private init; }

        public VinCalculator VinCalculator { get; private set; }
        public VinCustomOrderGuide[] OrderGuides { get; internal set; }

        private readonly VinSummaryColumnCollection columnCollection = new();
        /// <summary>
        /// Feature rows are keyed by entry value only, so the same code under two categories shares
        /// one row.
        /// </summary>
        private Dictionary<string, VinFeatureAsAFastTurn> allFastTurns = new();
        private readonly BulkObservableCollection<IFastTurn> fastTurnCollection = new();
        /// <summary>
        /// Holds the VINs already turned into entries, so repeated visible-row updates never count
        /// a VIN twice.
        /// </summary>
        private HashSet<string> trackedVins = new HashSet<string>();
        private readonly List<VinFastTurnEntry> vinEntries = new List<VinFastTurnEntry>();

        public VinSummaryService()
        {
            _ = new BulkObservableCollection<IFastTurn>();
            DataProvider = new FastTurnDataProvider(fastTurnCollection);
            columnCollection.ResizeColumnsDispatcher =
                new ResizeColumnsDispatcher(this.DataProvider, columnCollection);
            DataProvider.ColumnCollection = columnCollection;
            VinCalculator = new VinCalculator();
        }

        public void TrackVins(IReadOnlyList<VINDetail> vinRows)
        {
            foreach (var vin in vinRows)
            {
                if (!trackedVins.Contains(vin.VIN))
                {
                    var vinEntry = new VinFastTurnEntry(vin);
                    VinCalculator.AddVinEntry(vinEntry);
                    vinEntries.Add(vinEntry);
                    trackedVins.Add(vin.VIN);

                    var converter = VinConverter.ToEntries(vin, EntryState.Added);
                    // Status, BodyPep and Entity values are left out, so they never become feature
                    // rows.
                    var converterEntries = converter.Where(x =>
                        x.UniqueId is not ("Status" or "BodyPep" or "Entity")).SplitEntryValues();
                    var allEntries = converterEntries.Where(x => x.Value.IsNotNullOrEmpty()).ToArray();
                    for (int i = 0; i < allEntries.Length; i++)
                    {
                        var entry = allEntries[i];
                        if (!allFastTurns.TryGetValue(entry.Value, out var ftVin))
                        {
                            var simpleCat = VinFeatureAsAFastTurn.GetSimplifiedCategory(entry);
                            // OrderGuides must be set before the first call that creates a row. A
                            // code with no matching guide still gets a row, with null guide
                            // details.
                            var og = OrderGuides.FirstOrDefault(x => x.ConcepCode == entry.Value);
                            ftVin = new VinFeatureAsAFastTurn(simpleCat, entry.Value, og);
                            allFastTurns.Add(entry.Value, ftVin);
                            VinCalculator.AddFastTurn(ftVin);
                        }
                        ftVin.AddVin(vinEntry);
                    }
                }
            }
        }

        public void VisibleVinRowsChanged(IReadOnlyList<VINDetail> visibleRows)
        {
            // An empty visible list returns early, leaving the previous visibility and rows as
            // they were.
            if (visibleRows.None())
            {
                return;
            }

            TrackVins(visibleRows);

            HashSet<string> visibleRowsHash = new HashSet<string>(visibleRows.Select(x => x.VIN));
            foreach (var entry in vinEntries)
            {
                entry.IsVisible = visibleRowsHash.Contains(entry.Vin);
            }
            VinCalculator.UpdateTotalsAndCalculate();
            // Sales columns appear only when the visible VINs include at least one sale, and the
            // Proposed column only when at least one VIN is proposed.
            var showDealerSales = VinCalculator.SumOfDealerSalesTotal > 0;
            columnCollection.ShowHideColumns(showDealerSales, new[] { "VinDealerSalesBorder", "DealerSalesTotal", "DealerSalesMix", "DealerSalesAvgDOL" });
            columnCollection.ShowHideColumns(VinCalculator.SumOfProposed > 0, new[] { "Proposed" });

            var rows = allFastTurns.Values
                .Where(x => x.IsVisible)
                .OrderBy(x => x.CustomSort)
                .CreateBorderRecords()
                .ToArray();

            // The collection is replaced in one clear and one bulk add from the sorted visible
            // rows.
            fastTurnCollection.Clear();
            fastTurnCollection.AddRange(rows);
        }

        public void UpdateFastTurns(IReadOnlyList<EntryValueCollection> updatedVins)
        {
            foreach (var vinEntry in updatedVins)
            {
                // Finds the tracked entry whose VIN equals GarlavexOrderRefId. VINs that are not
                // yet tracked are skipped.
                var vinCalc = vinEntries.FirstOrDefault(x => x.Equals(vinEntry.GarlavexOrderRefId));
                if (vinCalc != null)
                {
                    foreach (var entryValue in vinEntry.EntryValues)
                    {
                        if (entryValue.ChangeState == EntryState.Deleted)
                        {
                            if (allFastTurns.TryGetValue(entryValue.Value, out var existing))
                            {
                                existing.RemoveVin(vinCalc);
                            }
                        }
                        else if (entryValue.ChangeState == EntryState.Added)
                        {
                            // Added values only join rows that already exist; a new code does not
                            // create a row here.
                            if (allFastTurns.TryGetValue(entryValue.Value, out var fav))
                            {
                                fav.AddVin(vinCalc);
                            }
                        }
                    }
                }
            }

            // Totals and mixes are recalculated here, but the displayed row collection is rebuilt
            // only by VisibleVinRowsChanged.
            VinCalculator.UpdateTotalsAndCalculate();
        }

        public void Clear()
        {
            // A new calculator drops the old one's entries and rows, which would otherwise still
            // be counted.
            VinCalculator = new VinCalculator();
            allFastTurns.Clear();
            DataProvider.Clear();
            vinEntries.Clear();
            trackedVins.Clear();
        }
    }
}
