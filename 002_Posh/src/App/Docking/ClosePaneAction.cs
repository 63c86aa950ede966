/*
 * Handles a RadDocking pane state-change event by destroying the first affected pane's
 * IDestructible view model and removing that pane from the Prism region attached to the event
 * source.
 */
using Microsoft.Xaml.Behaviors;
using Prism.Navigation;
using Prism.Regions;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Posh.App.Docking;

public class ClosePaneAction : TriggerAction<RadDocking>
{
    protected override void Invoke(object parameter)
    {
        if (parameter is StateChangeEventArgs args)
        {
            // Only the first pane in the event is processed; any other panes in the same event
            // stay in the region.
            var pane = args.Panes.FirstOrDefault();
            if (pane == null)
                return;

            var region = RegionManager.GetObservableRegion(args.Source as DependencyObject).Value;
            if (region == null)
                return;

            if (pane.DataContext is IDestructible destructible)
                destructible.Destroy();

            region.Remove(pane);
        }
    }

}
