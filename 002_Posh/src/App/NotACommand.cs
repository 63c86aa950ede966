using System.Windows.Input;

namespace Posh.App;

/// <summary>
/// This class is used to prevent commands from being performed
/// </summary>
public static class NotACommand
{
    /// <summary>
    /// A command with no bindings, so nothing handles it and an element bound to it performs no
    /// action.
    /// </summary>
    public static RoutedUICommand Empty { get; } = new RoutedUICommand();
}
