/*
 * Sets one fast turn's VarToTarget and market heat to weighted sums of other fast turns' values,
 * as listed in its "IR" attribute. The constructor parses that attribute into option codes with
 * weights, links each code to the family calculator's active fast turn with the same sub-category
 * code, then calculates. It recalculates each time the family calculator finishes, and then raises
 * its own completion.
 */
namespace Posh.FastTurns;

using System;
using System.Linq;
using Posh.Data;

internal class ReframingCalculator : FastTurnCalculator
{
	private readonly IFastTurn _irFastTurn;
	private readonly ReframingOptionValue[] _values = Array.Empty<ReframingOptionValue>();

	public ReframingCalculator(IFastTurn irFastTurn, OptionsCalculator familyCalculator)
	{
		Initalize(irFastTurn);
		_irFastTurn = irFastTurn;
		familyCalculator.CalculationsCompleted += StandardCalculator_CalculationsCompleted;

		if (_irFastTurn.Attributes.TryGetValue("IR", out var ir))
		{
			// Entries are comma-separated code*weight pairs: "A*0.5,B*2" gives weights 0.5 and 2,
			// and empty entries are dropped.
			_values = ir.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => new ReframingOptionValue(x)).ToArray();
		}

		foreach (var v in _values)
		{
			// A code with no matching active fast turn keeps a null FastTurn and adds nothing to
			// the sums.
			var ft = familyCalculator.ActiveFastTurns.FirstOrDefault(y => v.OptionCode == y.SubCategoryCode);
			v.FastTurn = ft;
		}

		PerformCalculations();
	}

	public override void UpdateTotalsAndCalculate() => PerformCalculations();

	private void StandardCalculator_CalculationsCompleted(object? sender, EventArgs e) => PerformCalculations();

	protected override void Calculate(IFastTurn fastTurn) => throw new NotImplementedException("ReframingCalculator doesn't Use Calculate");

	public override void PerformCalculations()
	{
		// Summing nullable decimals skips null terms, so with A at 10 and B at 3 this gives 5 + 6
		// = 11.
		decimal? sum = _values.Sum(x => x.GetWeightedVarToTarget());
		if (sum is null)
		{
			_irFastTurn.VarToTarget = decimal.Zero;
		}
		else
		{
			_irFastTurn.VarToTarget = sum.Value;
		}

		decimal? mhsum = _values.Sum(x => x.GetWeightedMarketHeat());
		if (sum is null)
		{
			_irFastTurn.MarketArea_Heat = decimal.Zero;
		}
		else
		{
			_irFastTurn.MarketArea_Heat = mhsum.Value;
		}

		_irFastTurn.TargetMix = decimal.Zero;
		_irFastTurn.RaisePropertyChanged(nameof(IFastTurn.VarToTarget));

		OnCalculationCompleted();
	}

	internal class ReframingOptionValue
	{
		public decimal Weight { get; init; }

		public string OptionCode { get; init; }

		public IFastTurn? FastTurn { get; set; }

		public ReframingOptionValue(string weightCode)
		{
			var values = weightCode.Split('*');
			this.OptionCode = values[0];
			// Throws if an entry has no '*' or its weight is not a number.
			this.Weight = Convert.ToDecimal(values[1]);
		}

		public decimal? GetWeightedVarToTarget()
		{
			if (this.FastTurn == null || this.FastTurn.VarToTarget == null)
			{
				return null;
			}

			return this.FastTurn.VarToTarget * this.Weight;
		}

		public decimal? GetWeightedMarketHeat()
		{
			if (this.FastTurn == null || FastTurn.MarketArea_Heat == null)
			{
				return null;
			}

			return this.FastTurn.MarketArea_Heat * this.Weight;
		}
	}
}
