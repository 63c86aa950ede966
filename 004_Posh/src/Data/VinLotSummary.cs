/*
 * Holds one category's stock counts for a dealer ID, along with mix percentages and their
 * whole-percent display strings.
 */
using System.ComponentModel.DataAnnotations;

namespace Posh.Data
{
  public class VinLotSummary
  {
    public int DealerID { get; set; } = default!;
    [Required] public string Category { get; set; } = string.Empty;
    public string GroupName { get; set; } = string.Empty;
    public int InStock { get; set; } = default!;
    public int Scheduled { get; set; } = default!;
    public int InTransit { get; set; } = default!;
    public int Total { get; set; } = default!;
    public decimal MixPercentage { get; set; } = default!;
    public decimal StockMixPercentage { get; set; } = default!;
    /// <summary>
    /// The percentages are kept on a 0–100 scale, and dividing by 100 cancels the P0 format's own
    /// multiply, so 42.6 renders as about 43 %.
    /// </summary>
    public string TotalMixString => $"{MixPercentage/100:P0}";
    public string StockMixString => $"{StockMixPercentage/100:P0}";
  }
}
