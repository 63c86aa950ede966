/*
 * Holds a dialog's title, header, icon, loose messages and keyed content lists. Show builds one
 * with the information icon unless another is given, adds the message only when it is non-empty,
 * and then displays it.
 */
using System.Collections.Generic;

namespace Posh;

public class Notification : INotification
{
    public List<string> Messages { get; } = new();
    public Dictionary<string, List<string>> Content { get; init; } = new();
    public string Icon { get; set; } = "&#xe401;";
    public string Header { get; set; }
    public string MoreInfo { get; set; }
    public bool HasMoreInfo => MoreInfo.IsNotNullOrEmpty();
    public string Title { get; set; }

    public static void Show(string title = null, string header = null, string message = null, string icon = null)
    {
        var box = new Notification
        {
            Title = title,
            Header = header,
            Icon = icon ?? NotificationIcons.Information
        };

        if (message.IsNotNullOrEmpty()) box.AddContent(message);

        box.ShowNotificationDialog();
    }

    public void AddContent(string key, params string[] message)
    {
        // A null key is stored as the empty key, and repeated keys add to the same list.
        key ??= "";
        if (!Content.ContainsKey(key)) Content.Add(key, new List<string>());
        Content[key].AddRange(message);
    }

    public void AddContent(string message)
    {
        Messages.Add(message);
    }
}
