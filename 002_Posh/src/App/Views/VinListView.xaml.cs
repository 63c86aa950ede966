using System.Windows.Input;
using System.Windows.Media;
using Posh.Vin;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.VirtualGrid;

namespace Posh.App.Views;

/// <summary>
/// The VINs of the vehicle (VinListViewModel).
/// </summary>
public partial class VinListView : RadPane
{
    public VinListView()
    {
        InitializeComponent();
    }

    private VinDataProvider DataProvider => (VinDataProvider)Grid.DataProvider;

    /// <summary>
    /// T and B filter the body column to a set of F-series bodies, or clear it when it holds that
    /// set already.
    /// </summary>
    private void OnGridKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key is Key.T or Key.B)
            DataProvider.ToggleFSeriesBody(e.Key);
    }

    /// <summary>
    /// Order rows and rows of the oldest model year have their own background; other cells take
    /// their column's, days on lot a shade that reddens as they grow.
    /// </summary>
    private void OnCellDecorationsNeeded(object sender, CellDecorationEventArgs e)
    {
        var vin = DataProvider.VisibleRows[e.RowIndex];
        var column = VinDataProvider.ColumnOrder[e.ColumnIndex];
        e.Background = (vin.IsAnEntity ? VinBrushes.UNSCHEDULED_ORDER_LINE : vin.BackgroundColor as Brush)
            ?? (column.PropertyName == nameof(vin.DaysOnLotNumber) ? VinBrushes.GetDolBrush(vin.DaysOnLotNumber?.ToString()) : null)
            ?? column.Background;
    }
}
