/*
 * Maps wheelbase data onto the Options category and rolls child fast-turn rows up into a totals
 * row. Two extension methods rename wheelbase entries to Options and recognise Options rows whose
 * description marks a wheelbase. FastTurnAggregator listens to the children's calculators. Each
 * time one finishes, it sums the children's figures into the totals row and asks the totals row's
 * calculator to recompute.
 */
using Posh.Core;
using Posh.Data;

using Precision.Common;

namespace Posh.FastTurns;

internal static class WheelbaseConverter
{
	internal static IReadOnlyList<EntryValue> ChangeWheelbaseCategoryToOptions(this IReadOnlyList<EntryValue> values)
	{
		List<EntryValue> updatedValues = new List<EntryValue>();
		foreach (EntryValue entryValue in values)
		{
			if (entryValue.PropertyName == "Wheelbase")
			{
				// The two-argument constructor makes both the property name and the unique id
				// "Options", so the entry's earlier unique id is dropped. The value and change
				// state carry over, and the order of entries is kept.
				updatedValues.Add(new EntryValue("Options", entryValue.Value, entryValue.ChangeState));
			}
			else
				updatedValues.Add(entryValue);
		}
		return updatedValues;
	}

	internal static bool IsWheelbase(this IFastTurn ft)
		=> ft.SubCategory == "Options" && ft.SubCategoryDescription != null &&
				  (ft.SubCategoryDescription.Contains("WB") || ft.SubCategoryDescription.Contains("Wheelbase"));
}

public class FastTurnAggregator
{
	private readonly IFastTurn _totalsFastTurn;
	private readonly HashSet<IFastTurnCalculation> _calculators;

	private readonly IFastTurn[] _children;

	public FastTurnAggregator(IFastTurn totalsFastTurn, IFastTurn[] children)
	{
		_totalsFastTurn = totalsFastTurn;
		// The set keeps each calculator once, so a calculator shared by several children triggers
		// one recalculation per event. Children without a calculator are still summed but never
		// trigger one.
		_calculators = children.Where(x => x.Calculator is not null)
			.Select(x => x.Calculator).ToHashSet();
		_children = children;
		this._calculators.ForEach(x => x.CalculationsCompleted += Child_CalculationsCompleted);
	}

	private void Child_CalculationsCompleted(object sender, EventArgs e)
	{
		PerformCalculations();
	}

	public void PerformCalculations()
	{
		// Each sum is an int cast to short, so a total outside the short range does not keep its
		// value. Proposed stays an int.
		_totalsFastTurn.DealerSalesTotal = (short)_children.Sum(x => x.DealerSalesTotal);
		_totalsFastTurn.Modifyer = _children.Sum(x => x.Modifyer);
		_totalsFastTurn.DealerSalesAdjustment = (short)_children.Sum(x => x.DealerSalesAdjustment);
		_totalsFastTurn.DealerInventoryAdjustment = (short)_children.Sum(x => x.DealerInventoryAdjustment);
		_totalsFastTurn.DealerInventoryVolume = (short)_children.Sum(x => x.DealerInventoryVolume);
		_totalsFastTurn.DealerInventoryScheduled = (short)_children.Sum(x => x.DealerInventoryScheduled);
		_totalsFastTurn.DealerInventoryInTransit = (short)_children.Sum(x => x.DealerInventoryInTransit);
		_totalsFastTurn.MarketAreaSalesAdjustment = (short)_children.Sum(x => x.MarketAreaSalesAdjustment);
		_totalsFastTurn.MarketAreaInventoryAdjustment = (short)_children.Sum(x => x.MarketAreaInventoryAdjustment);
		_totalsFastTurn.RegionSalesAdjustment = (short)_children.Sum(x => x.RegionSalesAdjustment);
		_totalsFastTurn.RegionInventoryAdjustment = (short)_children.Sum(x => x.RegionInventoryAdjustment);
		int proposed = _children.Sum(x => x.Proposed);
		_totalsFastTurn.Proposed = proposed;
		// Runs last, so the totals row calculates from the fresh sums. Totals change only on a
		// child's event or an explicit call, not at construction.
		_totalsFastTurn.Calculator.UpdateTotalsAndCalculate();
	}

	public void Dispose()
	{
		// After this the totals row no longer follows its children.
		this._calculators.ForEach(x => x.CalculationsCompleted -= Child_CalculationsCompleted);
	}
}
