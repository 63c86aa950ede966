/*
 * Marks a menu item as the default of a split button by passing it to the first
 * RadSplitButtonToggleBehavior attached; First throws if none is attached.
 */
using System.Linq;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using Telerik.Windows.Controls;

namespace Posh.App.Resources
{
    public static class ToggleButtonExtensions
    {
        public static void SetAsDefault(this RadSplitButton splitButton, RadMenuItem button)
        {
            Interaction.GetBehaviors(splitButton)
                .OfType<RadSplitButtonToggleBehavior>()
                .First()
                .ToggleButton(button);
        }
    }

}
