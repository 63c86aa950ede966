/*
 * Holds one wholesale control: a type code, a target count, and an observable selection count
 * whose changes also raise change notification for ExceededTargetCount.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Posh.Orders
{
    public partial class WholesaleOtdControls : ObservableObject
    {
        public const string MUST_USE = "MM";
        public const string DO_NOT_EXCEED = "DNE";

        public string Description { get; set; } = string.Empty;
        public string ControlType { get; set; } = DO_NOT_EXCEED;
        public int TargetCount { get; set; }
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ExceededTargetCount))]
        private int selectionCount;
        public string[] Entities { get; set; } = Array.Empty<string>();


        /// <summary>
        /// MM demands an exact count and DNE an upper bound: with target 3, selecting 2 exceeds
        /// under MM but not under DNE, and any other type never exceeds.
        /// </summary>
        public bool ExceededTargetCount => ControlType switch
        {
            MUST_USE => SelectionCount != TargetCount,
            DO_NOT_EXCEED => SelectionCount > TargetCount,
            _ => false
        };

        public string ControlTypeDisplay => ControlType switch
        {
            MUST_USE => "MU",
            DO_NOT_EXCEED => DO_NOT_EXCEED,
            _ => ControlType ?? ""
        };
    }
}
