using CommunityToolkit.Mvvm.ComponentModel;

namespace Posh.FastTurns;

/// <summary>
/// The fast-turn views' toggles, and the event that asks them to recalculate after the
/// calculation inputs changed.
/// </summary>
public partial class FastTurnOptions : ObservableObject
{
    [ObservableProperty]
    private bool includeScheduledOrders;

    [ObservableProperty]
    private bool excludeVinRetails;

    [ObservableProperty]
    private bool navigateToBodyPep;

    [ObservableProperty]
    private bool editFastTurns;

    [ObservableProperty]
    private bool showExtraColumns;

    public event EventHandler? FastTurnCalculationsChanged;

    public void RaiseFastTurnCalculationsChanged() => FastTurnCalculationsChanged?.Invoke(this, EventArgs.Empty);
}
