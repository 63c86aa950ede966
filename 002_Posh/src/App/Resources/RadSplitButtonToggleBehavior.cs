using System.Linq;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Telerik.Windows.Controls;

namespace Posh.App.Resources;

/// <summary>
/// Makes a menu item of the split button its default: the button shows the item's header and runs
/// its command, and the item is the only one checked in its menu.
/// </summary>
public class RadSplitButtonToggleBehavior : Behavior<RadSplitButton>
{
    public void ToggleButton(RadMenuItem button)
    {
        if (button.Parent is ItemsControl menu)
        {
            foreach (var item in menu.Items.OfType<RadMenuItem>())
                item.IsChecked = item == button;
        }

        AssociatedObject.Content = button.Header;
        AssociatedObject.Command = button.Command;
        AssociatedObject.CommandParameter = button.CommandParameter;
    }
}
