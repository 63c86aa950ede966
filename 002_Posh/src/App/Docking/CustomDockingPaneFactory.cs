/*
 * Customises how RadDocking creates, adds and removes panes, and how it creates floating tool
 * windows. Pane creation falls back to a plain RadPane when the base factory yields none, and
 * removal lets an IDestructible view model clean up before the base removal. Adding a pane first
 * tries the saved user layout and uses the default placement only when that returns false.
 */
using Prism.Navigation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace Posh.App.Docking;

public class CustomDockingPanesFactory : DockingPanesFactory
{
    protected override RadPane GetPaneFromItem(RadDocking docking, object item)
    {
        return base.GetPaneFromItem(docking, item) ?? new RadPane();
    }

    protected override void  RemovePane(RadPane pane)
    {
        if (pane.DataContext is IDestructible destructible)
            destructible.Destroy();

        base.RemovePane(pane);
    }

    protected override void AddPane(RadDocking radDocking, RadPane pane)
    {
        if (DockingLayoutHistoryBehavior.AddPaneToGroupFromUserLayout(pane, radDocking))
            return;

        base.AddPane(radDocking, pane);
    }
}

public class CustomGeneratedItemsFactory : DefaultGeneratedItemsFactory
{
    public override ToolWindow CreateToolWindow()
    {
        var customToolWindow = new CustomToolWindow();
        Telerik.Windows.Controls.Navigation.RadWindowInteropHelper.SetShowInTaskbar(customToolWindow, true);
        return customToolWindow;
    }
}
