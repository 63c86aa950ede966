/*
 * Chooses a cell style from an item's progress text: PASS, *PASS*, PEND, FAIL and ERR map to cell
 * styles, and any other text gets no style. The progress comes from a PofOrderRow, from an
 * IEntity, or, through reflection, from any object with a Progress property.
 */
using Posh.Core.Entities;
using Posh.Orders;
using Posh.Orders.Resources;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Posh.App.Resources;

public class ProgressCellStyle : StyleSelector
{
	public override Style SelectStyle(object item, DependencyObject container)
	{
		if (container is GridViewCell)
		{
			// Containers that are not data cells get no style.
			string progressValue = GetProgressValue(item);
			return progressValue switch
			{
				"PASS" => CellStyles.AddStyle,
				"*PASS*" => CellStyles.WarningStyle,
				"PEND" => CellStyles.InfoStyle,
				"FAIL" => CellStyles.FailStyle,
				"ERR" => CellStyles.ErrorStyle,
				_ => null
			};
		}
		return null;
	}

	public static string GetProgressValue(object item)
	{
		if (item == null)
		{
			return string.Empty;
		}
		if (item is PofOrderRow row)
		{
			// A rule-state error on the Progress feature overrides the row's own progress and
			// yields ERR.
			if (row.Features.Progress.ValidationInfo.RuleState == ValidationStates.Error)
			{
				return "ERR";
			}
			return row.Progress?.ToString();
		}
		else if (item is IEntity entity)
		{
			return entity.OrderProgress.ToString();
		}
		// Reflection fallback: a missing property gives an empty string, and a null value gives
		// null; neither matches a style.
		var prop = item.GetType().GetProperty("Progress");
		if (prop == null)
		{
			return string.Empty;
		}
		var posOrderProgress = prop.GetValue(item);
		return posOrderProgress?.ToString();
	}
}
