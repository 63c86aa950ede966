namespace Posh.Data
{
    /// <summary>
    /// The report details of a dealer vehicle's current and previous fast-turn periods, each held
    /// as the JSON of a ReportDetails.
    /// </summary>
    public class FastTurnProgress
    {
        public string DealerCode { get; set; } = null!;
        public string VehicleName { get; set; } = null!;
        public int DealerID { get; set; }
        public string? CurReportInfo { get; set; }
        public string? PreReportInfo { get; set; }
    }
}
