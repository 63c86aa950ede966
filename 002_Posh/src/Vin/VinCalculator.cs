/*
 * Keeps the VIN-based fast turn totals. It holds every tracked VIN entry and every feature row,
 * sums the visible entries into dealer totals, and then has each feature row refresh its own
 * counts and work out its share of those totals. PerformCalculations reads the sums as
 * UpdateTotalsAndCalculate last left them, so calling it alone uses earlier totals.
 */
using FastTurns.Shared;
using Posh.Data;
using Posh.FastTurns;
using Serilog;
using System.Collections.Generic;
using FastTurnInputs = FastTurns.Shared.FastTurnInputs;

namespace Posh.Vin
{
    public class VinCalculator : PoshFastTurnCalculator
    {
        private List<VinFeatureAsAFastTurn> _allFastTurns = new List<VinFeatureAsAFastTurn>();
        private List<VinFastTurnEntry> vinEntries = new List<VinFastTurnEntry>();

        public VinCalculator()
        {
            Inputs = new FastTurnInputs();
        }

        public new int SumOfDealerInventoryTotal
        {
            get => base.SumOfDealerInventoryTotal;
            set => base.SumOfDealerInventoryTotal = value;
        }

        public new int SumOfDealerInventorySock
        {
            get => base.SumOfDealerInventorySock;
            set => base.SumOfDealerInventorySock = value;
        }

        public int SumOfProposed
        {
            get => base.SumOfProposed;
            set => base.SumOfProposed = value;
        }

        public new decimal SumOfDealerSalesTotal
        {
            get => base.SumOfDealerSalesTotal;
            set => base.SumOfDealerSalesTotal = value;
        }

        public void AddVinEntry(VinFastTurnEntry entry)
        {
            vinEntries.Add(entry);
        }

        public void AddFastTurn(IFastTurn ft)
        {
            ft.Calculator = this;
            // Only VinFeatureAsAFastTurn instances are accepted; any other IFastTurn fails this
            // cast.
            _allFastTurns.Add((VinFeatureAsAFastTurn)ft);
        }

        public override void UpdateTotalsAndCalculate()
        {
            SumOfDealerInventoryTotal = 0;
            SumOfDealerInventorySock = 0;
            SumOfDealerSalesTotal = 0;
            SumOfProposed = 0;
            foreach (var vin in vinEntries)
            {
                if (!vin.IsVisible)
                {
                    continue;
                }
                // The inventory total counts in-transit, stock and proposed units together, so a
                // stock VIN adds 1 here and so does a proposed VIN.
                SumOfDealerInventoryTotal += vin.DealerInventoryInTransit +
                                             vin.DealerInventoryVolume + vin.Proposed;
                SumOfDealerInventorySock += vin.DealerInventoryVolume;
                SumOfDealerSalesTotal += vin.DealerSalesTotal;
                SumOfProposed += vin.Proposed;
            }
            PerformCalculations();
        }

        public override void PerformCalculations()
        {
            Log.Information("***Updating Metrics**");
            foreach (VinFeatureAsAFastTurn ft in _allFastTurns)
            {
                ft.UpdateMetrics();
                // Each mix is the row's share of the visible totals, and it is 0 when that total
                // is zero. For example, 3 sales out of 12 gives 0.25.
                ft.DealerSalesMix = SumOfDealerSalesTotal == 0
                    ? 0
                    : ft.DealerSalesTotal / SumOfDealerSalesTotal;
                ft.DealerInventoryMix = SumOfDealerInventoryTotal == 0
                    ? 0
                    : (decimal)ft.DealerInventoryTotal / (decimal)SumOfDealerInventoryTotal;
            }
            OnCalculationCompleted();
        }
    }
}
