namespace Posh.FastTurns.Services;

/// <summary>
/// The units of a row that orders change, by the names FastTurnCache.UpdateFastTurnProperty takes.
/// </summary>
public interface IFastTurnMutableItem
{
    short DealerInventoryVolume { get; set; }
    short DealerInventoryInTransit { get; set; }
    short DealerInventoryScheduled { get; set; }
    short DealerInventoryAdjustment { get; set; }
    int Proposed { get; set; }
}
