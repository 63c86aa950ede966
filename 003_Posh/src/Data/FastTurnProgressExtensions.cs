/*
 * Turns the JSON report snapshots stored on a fast-turn progress record into one ReportDetails for
 * the requested period, "Current", "Previous" or "Combined", and returns an empty ReportDetails
 * when none applies.
 */
using Newtonsoft.Json;

using Precision.Common;

namespace Posh.Data;

public static class FastTurnProgressExtensions
{
	public static ReportDetails GetFastTurnReportInfo(this FastTurnProgress? progress, string period)
	{
		var info = new ReportDetails();
		if (progress != null)
		{
			if (period is "Current" && progress.CurReportInfo.IsNotNullOrEmpty()) info = JsonConvert.DeserializeObject<ReportDetails>(progress.CurReportInfo);
			else if (period is "Previous" && progress.PreReportInfo.IsNotNullOrEmpty()) info = JsonConvert.DeserializeObject<ReportDetails>(progress.PreReportInfo);
			else if (period is "Combined")
			{
				if (progress.CurReportInfo.IsNotNullOrEmpty())
				{
					var cur = JsonConvert.DeserializeObject<ReportDetails>(progress.CurReportInfo);
					if (cur != null)
					{
						info = cur;
						info.ReportDateString = "Cur:" + cur.ReportDateString;
					}
				}

				if (progress.PreReportInfo.IsNotNullOrEmpty())
				{
					var pre = JsonConvert.DeserializeObject<ReportDetails>(progress.PreReportInfo) ?? new ReportDetails();
					// For Combined the date string becomes "Cur:<current date>\r\nPre: <previous
					// date>", and the stale previous report is kept over the current one.
					var curDate = info?.ReportDateString;
					// A stale previous report takes precedence over the current one; the dates of
					// both are shown.
					if (pre.IsOutOfDate || info == null) info = pre;
					// Runs whichever object is kept; with no current report curDate is null, so
					// the string starts with the line break.
					info.ReportDateString = curDate + "\r\nPre: " + pre.ReportDateString;
				}
			}
		}
		return info ?? new ReportDetails();
	}
}
