namespace FastTurns.Shared
{
    /// <summary>
    /// Represents calculation input values.
    /// </summary>
    public class FastTurnInputSettings
    {
        /// <summary>
        /// Gets or sets the high priority option.
        /// </summary>
        /// <value>
        /// The high priority option.
        /// </value>
        public OptionSettings HighPriorityOptions { get; set; } = new OptionSettings
        {
            DemandScore_QuantityBasis = 50,
            DemandScore_DealerSalesMaxContribution = .4m,
            DemandScore_MarketSalesMaxContributionToMSAlternative = .9m,
            DemandScore_StockUnitFactor = .10m,
            SupplyAdjustment_QuantityBasis = 50,
            SupplyAdjustment_MaxMarketFactorForOverstockPercent = .9m,
            SupplyAdjustment_ScalingFactor = .4m,
            SupplyAdjustment_RegionSalesQuantityBasis = 100,
            TurnRateAdjustment_TurnRateQuantityBasis = 35,
            TurnRateAdjustment_MaxDealerFactor = .7m,
            TurnRateAdjustment_MinRegionFactor = .1m,
            TurnRateAdjustment_ScalingFactor = .60m,
            TurnRateAdjustment_RegionSalesQuantityBasis = 100,
        };
        /// <summary>
        /// Gets or sets the medium priority option.
        /// </summary>
        /// <value>
        /// The medium priority option.
        /// </value>
        public OptionSettings MediumPriorityOptions { get; set; } = new OptionSettings
        {
            DemandScore_QuantityBasis = 50,
            DemandScore_DealerSalesMaxContribution = .2m,
            DemandScore_MarketSalesMaxContributionToMSAlternative = .9m,
            DemandScore_StockUnitFactor = .10m,
            SupplyAdjustment_QuantityBasis = 50,
            SupplyAdjustment_MaxMarketFactorForOverstockPercent = .9m,
            SupplyAdjustment_ScalingFactor = .25m,
            SupplyAdjustment_RegionSalesQuantityBasis = 100,
            TurnRateAdjustment_TurnRateQuantityBasis = 35,
            TurnRateAdjustment_MaxDealerFactor = .7m,
            TurnRateAdjustment_MinRegionFactor = .1m,
            TurnRateAdjustment_ScalingFactor = .37m,
            TurnRateAdjustment_RegionSalesQuantityBasis = 100
        };
        /// <summary>
        /// Gets or sets the low priority options.
        /// </summary>
        /// <value>
        /// The low priority options.
        /// </value>
        public OptionSettings LowPriorityOptions { get; set; } = new OptionSettings
        {
            DemandScore_QuantityBasis = 50,
            DemandScore_DealerSalesMaxContribution = .2m,
            DemandScore_MarketSalesMaxContributionToMSAlternative = .9m,
            DemandScore_StockUnitFactor = .10m,
            SupplyAdjustment_QuantityBasis = 50,
            SupplyAdjustment_MaxMarketFactorForOverstockPercent = .9m,
            SupplyAdjustment_ScalingFactor = 0.0m,
            SupplyAdjustment_RegionSalesQuantityBasis = 100,
            TurnRateAdjustment_TurnRateQuantityBasis = 35,
            TurnRateAdjustment_MaxDealerFactor = .7m,
            TurnRateAdjustment_MinRegionFactor = .1m,
            TurnRateAdjustment_ScalingFactor = 0.0m,
            TurnRateAdjustment_RegionSalesQuantityBasis = 100
        };
        /// <summary>
        /// Calculation settings applied to option rows.
        /// </summary>
       public class OptionSettings
        {
            /// <summary>
            /// Every OptionSettings value is set by GetCalculatorInputs for rows whose SubCategory
            /// is "Options". The three defaults differ only in
            /// DemandScore_DealerSalesMaxContribution and the two ScalingFactor values. Low
            /// priority sets both scaling factors to 0.
            /// </summary>
            public int DemandScore_QuantityBasis { get; set; }
            public decimal DemandScore_DealerSalesMaxContribution { get; set; }
            public decimal DemandScore_MarketSalesMaxContributionToMSAlternative { get; set; }
            public decimal DemandScore_StockUnitFactor { get; set; }
            public int SupplyAdjustment_QuantityBasis { get; set; }
            public decimal SupplyAdjustment_MaxMarketFactorForOverstockPercent { get; set; }
            public int SupplyAdjustment_RegionSalesQuantityBasis { get; set; }
            public decimal SupplyAdjustment_ScalingFactor { get; set; }
            public int TurnRateAdjustment_TurnRateQuantityBasis { get; set; }
            public decimal TurnRateAdjustment_MaxDealerFactor { get; set; }
            public decimal TurnRateAdjustment_MinRegionFactor { get; set; }
            public decimal TurnRateAdjustment_ScalingFactor { get; set; }
            public int TurnRateAdjustment_RegionSalesQuantityBasis { get; set; }
        }
        /// <summary>
        /// The demand score quantity basis calculation summary value
        /// </summary>
        public int DemandScore_QuantityBasis_Summary { get; set; } = 100;
        /// <summary>
        /// The demand score quantity basis calculation paint value
        /// </summary>
        public int DemandScore_QuantityBasis_Paint { get; set; } = 100;
        /// <summary>
        /// The demand score quantity basis calculation detail value
        /// </summary>
        public int DemandScore_QuantityBasis_Detail { get; set; } = 100;
        /// <summary>
        /// The demand score dealer sales max contribution value
        /// </summary>
        public decimal DemandScore_DealerSalesMaxContribution { get; set; } = .6m;
        /// <summary>
        /// The demand score market sales max contribution to ms alternative value
        /// </summary>
        public decimal DemandScore_MarketSalesMaxContributionToMSAlternative { get; set; } = .9m;
        /// <summary>
        /// The demand score stock unit factor value
        /// </summary>
        public decimal DemandScore_StockUnitFactor { get; set; } = 1m;
        /// <summary>
        /// The supply adjustment quantity basis value
        /// </summary>
        public int SupplyAdjustment_QuantityBasis { get; set; } = 10;
        /// <summary>
        /// The supply adjustment maximum market factor for overstock percent value
        /// </summary>
        public decimal SupplyAdjustment_MaxMarketFactorForOverstockPercent { get; set; } = .9m;
        /// <summary>
        /// The supply adjustment region sales quantity basis calculation summary value
        /// </summary>
        public int SupplyAdjustment_RegionSalesQuantityBasis_Summary { get; set; } = 100;
        /// <summary>
        /// The supply adjustment region sales quantity basis calculation detail value
        /// </summary>
        public int SupplyAdjustment_RegionSalesQuantityBasis_Detail { get; set; } = 100;
        /// <summary>
        /// The supply adjustment scaling factor calculation body value
        /// </summary>
        public decimal SupplyAdjustment_ScalingFactor_Body { get; set; } = .5m;
        /// <summary>
        /// The supply adjustment scaling factor calculation pep value
        /// </summary>
        public decimal SupplyAdjustment_ScalingFactor_Pep { get; set; } = .5m;
        /// <summary>
        /// The supply adjustment scaling factor calculation powertrain value
        /// </summary>
        public decimal SupplyAdjustment_ScalingFactor_Powertrain { get; set; } = .5m;
        /// <summary>
        /// The supply adjustment scaling factor calculation paint value
        /// </summary>
        public decimal SupplyAdjustment_ScalingFactor_Paint { get; set; } = .35m;
        /// <summary>
        /// The supply adjustment scaling factor calculation trim value
        /// </summary>
        public decimal SupplyAdjustment_ScalingFactor_Trim { get; set; } = .35m;
        /// <summary>
        /// The turn rate adjustment quantity basis turn rate value
        /// </summary>
        public int TurnRateAdjustment_QuantityBasisTurnRate { get; set; } = 35;
        /// <summary>
        /// The turn rate adjustment maximum dealer factor value
        /// </summary>
        public decimal TurnRateAdjustment_MaxDealerFactor { get; set; } = .7m;
        /// <summary>
        /// The turn rate adjustment minimum region factor value
        /// </summary>
        public decimal TurnRateAdjustment_MinRegionFactor { get; set; } = .1m;
        /// <summary>
        /// The turn rate adjustment region sales quantity basis calculation summary value
        /// </summary>
        public int TurnRateAdjustment_RegionSalesQuantityBasis_Summary { get; set; } = 100;
        /// <summary>
        /// The turn rate adjustment region sales quantity basis calculation detail value
        /// </summary>
        public int TurnRateAdjustment_RegionSalesQuantityBasis_Detail { get; set; } = 100;
        /// <summary>
        /// The turn rate adjustment scaling factor calculation body value
        /// </summary>
        public decimal TurnRateAdjustment_ScalingFactor_Body { get; set; } = .75m;
        /// <summary>
        /// The turn rate adjustment scaling factor calculation pep value
        /// </summary>
        public decimal TurnRateAdjustment_ScalingFactor_Pep { get; set; } = .75m;
        /// <summary>
        /// The turn rate adjustment scaling factor calculation powertrain value
        /// </summary>
        public decimal TurnRateAdjustment_ScalingFactor_Powertrain { get; set; } = .75m;
        /// <summary>
        /// The turn rate adjustment scaling factor calculation paint value
        /// </summary>
        public decimal TurnRateAdjustment_ScalingFactor_Paint { get; set; } = .50m;
        /// <summary>
        /// The turn rate adjustment scaling factor calculation trim value
        /// </summary>
        public decimal TurnRateAdjustment_ScalingFactor_Trim { get; set; } = .50m;
        /// <summary>
        /// Determines whether the application or service is configured for Zalberix. When set, summary rows
        /// ignore region numbers.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is Zalberix; otherwise, <c>false</c>.
        /// </value>
        public static bool IsZalberix { get; set; } = false;
        /// <summary> 
        /// Gets or sets the high priority option codes. Used to set Special High Priority Options
        /// </summary>
        /// <value>
        /// The high priority option codes.
        /// </value>
        public static HashSet<string> HighPriorityOptionCodes { get; set; } = new HashSet<string>();
        /// <summary>
        /// Gets or sets the medium priority option codes. Used to set Special Medium Priority Options
        /// </summary>
        /// <value>
        /// The medium priority option codes.
        /// </value>
        public static HashSet<string> MediumPriorityOptionCodes { get; set; } = new HashSet<string>();

        /// <summary>
        /// Gets the calculator inputs that are specific to the row/option.
        /// </summary>
        /// <param name="fastTurn">The fast turn.</param>
        public static FastTurnInputs GetCalculatorInputs(IFastTurnBase fastTurn)
        {
            // The comparison is ordinal and case-sensitive, so only the exact text "Options" takes
            // the priority path. Every other row, including null SubCategory, gets inputs built
            // from the row itself.
            if (fastTurn.SubCategory == "Options")
            {
                // Assign Options Settings by Priority
                if (MediumPriorityOptionCodes.Contains(fastTurn.SubCategoryCode ?? string.Empty))
                {
                    // Medium is checked before high, so a code listed in both sets gets the medium
                    // settings. The settings object comes from the static Values instance, not
                    // from this instance. Replacing Values or its option properties changes what
                    // later calls return.
                    return new FastTurnInputs(FastTurnInputSettings.Values.MediumPriorityOptions);
                }
                else if (HighPriorityOptionCodes.Contains(fastTurn.SubCategoryCode ?? string.Empty))
                {
                    // This is reached only when the code is not in MediumPriorityOptionCodes.
                    return new FastTurnInputs(FastTurnInputSettings.Values.HighPriorityOptions);
                }
                else
                {
                    // Option rows with a null SubCategoryCode are looked up as an empty string,
                    // not null. Unless a set contains "", they fall through to low priority.
                    return new FastTurnInputs(FastTurnInputSettings.Values.LowPriorityOptions);
                }
            }
            else
            {
                // Non-option rows never take the priority settings. Their inputs are built from
                // the row itself.
                var setting = new FastTurnInputs(fastTurn);
                // Both conditions must hold. Detail and Totals rows keep region numbers even when
                // IsZalberix is true.
                if (fastTurn.DataFormatLevel == FastTurnFormats.Summary && FastTurnInputSettings.IsZalberix)
                {
                    // The flag is set after construction, so it overrides whatever the constructor
                    // assigned.
                    setting.IgnoreRegionNumbers = true;
                }
                // Every call returns a newly created FastTurnInputs.
                return setting;
            }
        }

        /// <summary>
        /// Sets the option inputs.
        /// </summary>
        /// <param name="highPriorityOptions">The high priority options.</param>
        /// <param name="mediumPriorityOptions">The medium priority options.</param>
        public static void SetOptionInputs(string highPriorityOptions, string mediumPriorityOptions)
        {
            // A null or empty argument leaves the current set unchanged rather than clearing it.
            // Once codes are loaded, this method cannot empty them.
            if (!string.IsNullOrEmpty(mediumPriorityOptions))
            {
                // Entries are split on commas only and are not trimmed. "A, B" yields "A" and "
                // B", and " B" will not match a code "B". Repeated codes collapse into one entry.
                MediumPriorityOptionCodes = mediumPriorityOptions.Split(',').ToHashSet();
            }
            // The high set is handled separately from the medium set. Passing only one argument
            // updates only that priority.
            if (!string.IsNullOrEmpty(highPriorityOptions))
            {
                // The property gets a new HashSet instead of the old one being modified. Code
                // holding the previous set keeps the old contents.
                HighPriorityOptionCodes = highPriorityOptions.Split(',').ToHashSet();
            }
        }

        /// <summary>
        /// Values used to set input values from user interface.
        /// </summary>
        /// <value>
        /// The values.
        /// </value>
        public static FastTurnInputSettings Values { get; set; } = new FastTurnInputSettings();
    }
}
