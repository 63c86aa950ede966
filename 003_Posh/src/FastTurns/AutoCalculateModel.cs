namespace Posh.FastTurns;

/// <summary>
/// The sum, average and count of the selected cells of a fast-turn grid, and which of them show.
/// </summary>
public class AutoCalculateModel
{
    public double Sum { get; set; }
    public double Average { get; set; }
    public int Count { get; set; }
    public bool IsSumVisible { get; set; }
    public bool IsAverageVisible { get; set; }
    public bool IsCountVisible { get; set; }
}
