/*
 * Declares a notification's display text, icon, optional more-info text, grouped Content lists and
 * flat Messages.
 */
using System.Collections.Generic;

namespace Posh
{
    public interface INotification
    {
        string Header { get; }
        string MoreInfo { get;}
        bool HasMoreInfo { get; }
        string Icon { get; }
        string Title { get; }

        Dictionary<string, List<string>> Content { get; }
        List<string> Messages { get; }
    }
}
