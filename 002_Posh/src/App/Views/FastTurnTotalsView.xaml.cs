using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The custom totals rows of the current fast turns (FastTurnTotalsViewModel).
/// </summary>
public partial class FastTurnTotalsView : RadPane
{
    public FastTurnTotalsView()
    {
        InitializeComponent();
    }
}
