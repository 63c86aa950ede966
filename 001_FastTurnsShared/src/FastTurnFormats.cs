namespace FastTurns.Shared
{
    /// <summary>
    /// FastTurn data format level used to identify if report used Summary, Detail or if FastTurn is Report Totals
    /// </summary>
    public static class FastTurnFormats
    {
        /// <summary>
        /// The summary format.
        /// </summary>
        public const string Summary = "Summary";
        /// <summary>
        /// The detail format.
        /// </summary>
        public const string Detail = "Detail";
        /// <summary>
        /// The report totals format.
        /// </summary>
        public const string Totals = "Totals";
    }
}
