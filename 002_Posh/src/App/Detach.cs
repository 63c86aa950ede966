/*
 * Detaches every attached behavior from each given element, so their event subscriptions can be
 * removed in one call.
 */
using System.Windows;

using Microsoft.Xaml.Behaviors;

namespace Posh.App;

public static class Detach {
    public static void AllBehaviors(params DependencyObject[] objects) {
        foreach (var d in objects) {
            foreach (Behavior behavior in Interaction.GetBehaviors(d)) {
                behavior.Detach();
            }
        }
    }
}
