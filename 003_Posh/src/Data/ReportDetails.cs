/*
 * Holds the metadata of one report snapshot, deserialized from JSON by the fast-turn extension,
 * and judges whether it is stale.
 */
using Precision.Common;

namespace Posh.Data;

public class ReportDetails
{
	private DateTime? reportDate;
	public DateTime? ReportDate { get => reportDate;
		init
		{ 
			reportDate = value;
			// Sets ReportDateString to the short date in the current culture; a null date leaves
			// the string untouched.
			if (value.HasValue) { ReportDateString = value?.ToShortDateString(); }
		}
	}

	public string ReportDateString { get; set; }
	public string? Dealer { get; init; } = null;
	public string CompiledDate { get; init; }
	public string? ReportName { get; init; } = null;
	public DateTime SchedulingStartDate { get; private set; } = DateTime.MaxValue;

	public bool HasData => Dealer.IsNotNullOrEmpty();

	public string IsOutOfDateString => IsOutOfDate ? "Stale" : "Fresh";
	public bool IsOutOfDate
	{
		get
		{
			// With SchedulingStartDate still at its default the age rule applies: eight days old
			// is stale, exactly seven is fresh, and no date counts as stale.
			if (SchedulingStartDate == DateTime.MaxValue)
			{ return ReportDate == null || DateTime.Today.Subtract(ReportDate.Value) > TimeSpan.FromDays(7); }
			return DateTime.Today >= SchedulingStartDate;
		}
	}
}
