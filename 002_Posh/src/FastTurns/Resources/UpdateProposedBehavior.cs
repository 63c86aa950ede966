/*
 * A grid behavior that turns a double-click on the Proposed or DealerInventoryInTransit column
 * into a proposed-adjustment message. The message carries the row's item, a decrement flag and the
 * bound KeyFinder. ProposedCoordinator sends it, and the time taken is logged.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

using Posh.Data;
using Posh.FastTurns.Utilities;

using Serilog;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.VirtualGrid;

namespace Posh.FastTurns.Resources;

public class UpdateProposedBehavior : Behavior<RadVirtualGrid> {
    /// <summary>
    /// Dependency property, so KeyFinder can be set by a XAML binding on the behavior.
    /// </summary>
    public static readonly DependencyProperty KeyFinderProperty =
        DependencyProperty.Register(nameof(KeyFinder),
                                    typeof(IEntryKeyFinder),
                                    typeof(UpdateProposedBehavior));

    private MouseButtonEventHandler? onCellDoubleClickEvent;

    private readonly ILogger log;

    public UpdateProposedBehavior() {
        log = Logging.ForContext(nameof(UpdateProposedBehavior));
    }

    public IEntryKeyFinder KeyFinder {
        get { return (IEntryKeyFinder)GetValue(KeyFinderProperty); }
        set { SetValue(KeyFinderProperty, value); }
    }

    protected override void OnAttached() {
        base.OnAttached();
        onCellDoubleClickEvent = new MouseButtonEventHandler(OnCellDoubleClick);
        // Registered with handledEventsToo, and this handler does not check Handled, so it runs
        // even after another behavior has handled the click.
        AssociatedObject.AddHandler(RadVirtualGrid.PreviewMouseDoubleClickEvent, onCellDoubleClickEvent, true);
    }

    private void OnCellDoubleClick(object sender, MouseButtonEventArgs args) {
        Stopwatch sw = Stopwatch.StartNew();

        VirtualGridCellInfo cell = AssociatedObject.FindCellOverMouse(args);

        var provider = AssociatedObject.DataProvider as FastTurnDataProvider;
        IFastTurn? fastTurn = default;
        IndexedColumn? column = default;
        // Short-circuit evaluation, so fastTurn and column are assigned only when the preceding
        // checks pass, and they are used only if the whole chain is true.
        bool updatedProposed = cell.ColumnIndex > -1
                               && provider.TryGetItemAt(cell.RowIndex, out fastTurn)
                               && provider.ColumnCollection.TryGetColumn(cell.ColumnIndex, out column)
                               && column.PropertyName
                                   is nameof(IFastTurn.Proposed)
                                   or nameof(IFastTurn.DealerInventoryInTransit);

        if (updatedProposed) {
            // Only a left double-click on Proposed decrements. Any other button on Proposed, and
            // any click on DealerInventoryInTransit, sends decrement false.
            bool decrement = column!.PropertyName == nameof(IFastTurn.Proposed)
                             && args.ChangedButton == MouseButton.Left;

            ProposedCoordinator.SendProposedAdjustmentMessage(fastTurn, decrement, KeyFinder);
            args.Handled = true;

            sw.Stop();
            log.Debug("UpdateProposedBehavior.Update Proposed took {ElapsedMilliseconds}ms", sw.ElapsedMilliseconds);
        }
    }

    protected override void OnDetaching() {
        AssociatedObject.RemoveHandler(RadVirtualGrid.PreviewMouseDoubleClickEvent, onCellDoubleClickEvent);
        base.OnDetaching();
    }
}
