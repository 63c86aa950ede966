namespace FastTurns.Shared
{

    /// <summary>
    /// Used for setting custom attributes
    /// </summary>
    public static class FastTurnAttributeKeys
    {
        /// <summary>
        /// The foreground attribute key.
        /// </summary>
        public const string Foreground = "Foreground";
        /// <summary>
        /// The report attribute key.
        /// </summary>
        public const string IR = "IR";
        /// <summary>
        /// The read only attribute key.
        /// </summary>
        public const string ReadOnly = "ReadOnly";
        /// <summary>
        /// The isFake attribute key
        /// </summary>
        public const string IsFake = "IsFake";
        /// <summary>
        /// The muted attribute key
        /// </summary>
        public const string Muted = "MUTED";
        /// <summary>
        /// The target mix formula
        /// </summary>
        public const string TargetMixFormula = "TgtMixFx";
        /// <summary>
        /// The inferred (used to define is input VIN rows should populate UI Muted)
        /// </summary>
        public const string Inferred = "Inferred";
        /// <summary>
        /// The indicating current month has partial data for PVS
        /// report (only partial day data exists)
        /// </summary>
        public const string Combined_Pvs = "COMBINED_PVS";
        /// <summary>
        /// The indicating current month has partial data for CURRENT month
        /// report (both full day and partial day data exists)
        /// </summary>
        public const string Combined_Cur = "COMBINED_CUR";
        /// <summary>
        /// The exclude from special calculations
        /// </summary>
        public const string ExcludeFromSpecialCalculations = "ExcSpecCalc";
        /// <summary>
        /// The attributekey used to provide info for crossreferencing fasttrades with turns
        /// </summary>
        public const string StandardizeCode = "StandardizeCode";
        /// <summary>
        /// The failed reason
        /// </summary>
        public const string Failed = "Failed";
        /// <summary>
        /// The input Sales & Turns reason
        /// </summary>
        public const string IYST_NoCode = "IYST_NoCode";
        /// <summary>
        /// The old category
        /// </summary>
        public const string ChangedCategory = "OldCategory";
        /// <summary>
        /// The is custom total
        /// </summary>
        public const string IsCustomTotal = "IsCustomTotal";
    }
}
