/*
 * Supplies one shared calculator that clears a fast turn's mix and variance figures rather than
 * computing them.
 */
using System;

namespace Posh.FastTurns
{
    internal class NoopCalculator : PoshFastTurnCalculator, global::FastTurns.Shared.IFastTurnCalculation
    {
        public static NoopCalculator Instance { get; } = new NoopCalculator();
        /// <summary>
        /// Attaches the shared instance to the fast turn and clears its figures right away, so they
        /// are zero before any later recalculation.
        /// </summary>
        public static void Set(Data.IFastTurn ft)
        {
            ft.Calculator = Instance;
            Instance.Calculate(ft);
        }

        public override void PerformCalculations()
		{
            base.PerformCalculations();
		}
        /// <summary>
        /// Runs only the base calculations, the same as PerformCalculations does.
        /// </summary>
        public override void UpdateTotalsAndCalculate()
        {
            base.PerformCalculations();
        }
        protected override void Calculate(Data.IFastTurn ft)
        {
            ft.DealerInventoryMix = Decimal.Zero;
            ft.DealerSalesMix = Decimal.Zero;
            ft.TargetMix = Decimal.Zero;

            ft.MarketAreaInventoryMix = Decimal.Zero;
            ft.MarketAreaSalesMix = Decimal.Zero;

            ft.RegionInventoryMix = Decimal.Zero;
            ft.RegionSalesMix = Decimal.Zero;

            ft.Variance = Decimal.Zero;
            ft.TargetMix = Decimal.Zero;
        }
    }
}
