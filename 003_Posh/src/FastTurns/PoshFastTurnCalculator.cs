using System;
using System.Linq;
using FastTurns.Shared;
using Precision.Common;
using Posh.Data;

namespace Posh.FastTurns
{
    public abstract class PoshFastTurnCalculator : FastTurnCalculator<IFastTurn>, IPoshFastTurnCalculation
    {
        public event EventHandler CalculationsCompleted;

        protected override void OnCalculationCompleted()
        {
            CalculationsCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The inputs come from the inputs the user edits, for the level and priority of the row.
        /// </summary>
        public override void SetInputs(IFastTurn fastTurn) => Inputs = InputsCollection.GetInputs(fastTurn);

        public void RecalculateUsing(IFastTurn[] fastTurns)
        {
            // Detach the rows of the previous active set before the new set is attached. Only rows
            // with a FamilySegmentTotalIndex of -1 are switched.
            ActiveFastTurns.Where(x => x.FamilySegmentTotalIndex == -1).ForEach(x => NoopCalculator.Set(x));

            fastTurns.Where(x => x.FamilySegmentTotalIndex == -1).ForEach(x => x.Calculator = this);

            //If they unselect all, just use the origininal set
            if (fastTurns.None())
                fastTurns = OriginalFastTurns;

            ActiveFastTurns = fastTurns;
            SetInputs(ActiveFastTurns[0]);

            UpdateTotalsAndCalculate();

            //Any that are not in this list should be blank
            var castOff = OriginalFastTurns.Except(ActiveFastTurns);
            // Rows left out of the active set are zeroed so they show no figures from an earlier
            // pass.
            foreach (var fastTurn in castOff)
            {
                fastTurn.DealerInventoryMix = 0.0m;
                fastTurn.Variance = 0.0m;
                fastTurn.MarketAreaInventoryMix = 0.0m;
                fastTurn.MarketAreaSalesMix = 0.0m;
                fastTurn.RegionInventoryMix = 0.0m;
                fastTurn.RegionSalesMix = 0.0m;
                fastTurn.TargetMix = 0.0m;
            }

            PerformCalculations();
        }
    }
}
