/*
 * Builds an error notification from an exception: the stack trace, broken onto new lines at each "
 * in ", becomes MoreInfo, and the distinct messages of the exception and every inner exception go
 * under an empty content key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Posh;

public sealed class ExceptionNotification : Notification
{
    public ExceptionNotification()
    {
        Icon = "&#xe11d;";
        Title = "Unexpected Error";
    }

    public ExceptionNotification(Exception ex, string message) : this()
    {
        Title = "Oh Golly!";
        Header = message;

        MoreInfo = ex.ExtractStackTrace().Replace(" in ", "\r\n\t in ");

        HashSet<string> info = new();
        while (ex != null)
        {
            info.Add(ex.Message);
            ex = ex.InnerException;
        }

        Content.Add("", info.ToList());
    }
}
