using System.Linq;
using System.Windows;
using System.Windows.Input;
using Posh.App.ViewModels;
using Posh.FastTurns;
using Posh.FastTurns.Services;
using Posh.Messages;
using Telerik.Windows.Controls;

namespace Posh.App.Views;

/// <summary>
/// The fast turns of a period (FastTurnViewModel): the drill-down steps above the grid, a click on
/// one goes back to it. A click on a category cell of the grid drills down to its selected rows, or
/// with Ctrl filters the other grids to them; a click on an option filters the other grids to it.
/// </summary>
public partial class FastTurnView : RadPane
{
    public FastTurnView()
    {
        InitializeComponent();
    }

    private void OnGridClick(object sender, MouseButtonEventArgs e)
    {
        var (row, column) = FastTurnGrid.GetRowColumnFromMousePosition(e);
        if (row < 0 || column < 0 || DataContext is not FastTurnViewModel viewModel)
        {
            return;
        }

        var rows = FastTurnGrid.SelectedCells.Select(x => x.RowIndex).Prepend(row).Distinct().ToArray();
        if (!viewModel.SendIfAWorkflowStep(column, rows))
        {
            viewModel.SendFilterIfOptions(column, rows);
        }
    }

    private void OnStepClick(object sender, RoutedEventArgs e) =>
        new WorkflowChangedMessage(WorkflowChangedAction.GoTo, (WorkflowStep)((FrameworkElement)sender).DataContext).Send();
}
