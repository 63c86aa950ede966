/*
 * Defines message types for the app's messaging. One carries modifier flags with a key or mouse
 * button, and two have no members.
 */
using System.Windows.Input;

namespace Posh.Messages;

public class GlobalShortcutMessage {
    public bool IsCtrlDown { get; init; }
    public bool IsShiftDown { get; init; }
    public bool IsAltDown { get; init; }
    /// <summary>
    /// Key stays None when the shortcut comes from a mouse button; the setter is not init-only, so
    /// it can change after creation.
    /// </summary>
    public Key Key { get; set; } = Key.None;
    public MouseButton MouseButton { get; set; }

    /// <summary>
    /// Has no members, so only its type tells it apart.
    /// </summary>
    public class Noop {
    }
}

public class SortOrdersMessage {
}
