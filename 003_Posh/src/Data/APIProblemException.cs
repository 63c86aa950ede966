/*
 * Exposes an APIProblemDetails as a throwable INotification, with header, icon, title, content and
 * messages read straight through to that details object. Assigning to MoreInfo has no effect, and
 * reading it gives the stack trace with each location on its own line.
 */
using System;
using System.Collections.Generic;
using Posh.Core;
using Precision.Common;

namespace Posh.Data
{
    public sealed class APIProblemException : ApplicationException, INotification
    {
        public APIProblemDetails Details { get; init; }
        public string Header { get => Details.Header; } 
        public string MoreInfo
        {
            get => StackTrace?.Replace(" in ", "\r\n\t in ");

            set { }
        }
        public bool HasMoreInfo { get => true; }
        public string Icon { get => Details.Icon; }
        public string Title { get => Details.Title; }
        public Dictionary<string, List<string>> Content { get => Details.Content; }
        public List<string> Messages { get => Details.Messages; }

        public APIProblemException(APIProblemDetails problems, string message) : base(message)
        {
            Details = problems;
            if (Details.Header.IsNotNullOrEmpty() && message.IsNotNullOrEmpty())
                message += "\r\n";
            // This edits the passed details in place. For example, message "Load" and header "Bad
            // id" give "Load\r\nBad id", and the text is prefixed with "Save Failed: " when Type
            // is "Save Failed".
            Details.Header = message + Details.Header;
            if (problems.Type == "Save Failed")
                Details.Header = "Save Failed: " + Details.Header;
        }
    }
}
