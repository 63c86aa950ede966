using System.ComponentModel;
using FastTurns.Shared;

namespace Posh.Data;

/// <summary>
/// A fast-turn row as the program shows and edits it: the engine's row with the units proposed,
/// suggested, scheduled and adjusted on top of the stored figures.
/// </summary>
public interface IFastTurn : IFastTurnBase, INotifyPropertyChanged
{
    new Posh.FastTurns.IFastTurnCalculation Calculator { get; set; }

    int Proposed { get; set; }
    int Suggested { get; set; }
    int Modifyer { get; set; }

    short DealerInventoryAdjustment { get; set; }
    short DealerInventoryScheduled { get; set; }
    short MarketAreaInventoryAdjustment { get; set; }
    short RegionInventoryAdjustment { get; set; }

    /// <summary>
    /// The older names of Variance and OverstockPercentage.
    /// </summary>
    decimal VarToTarget { get; set; }
    decimal MarketArea_Heat { get; set; }

    Attributes Attributes { get; }

    /// <summary>
    /// Names the group whose total the row is part of.
    /// </summary>
    string SegmentTotalDescription { get; }

    void RaisePropertyChanged(string propertyName);

    /// <summary>
    /// Sets the named property; null sets its default. False when there is no such property.
    /// </summary>
    bool TrySetValue(string property, object? value);
}
