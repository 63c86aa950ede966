/*
 * An INotification exception built from a header and optional message lines, with a fixed icon and
 * a title that defaults to DefaultTitle. The inner-exception constructor also splits that
 * exception's error messages on CRLF and stores the lines in Content under an empty key. A null
 * inner exception leaves Content empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Precision.Common;


namespace Posh.Data
{
    public sealed class PoshException : ApplicationException, INotification
    {
        public const string DefaultTitle = "Oh Golly!";
        public string Header { get; set; }
        public string MoreInfo
        {
            // Puts each " in " source location of the stack trace on its own indented line, and is
            // null until the exception is thrown.
            get => StackTrace?.Replace(" in ", "\r\n\t in ");

            set { }
        }
        public bool HasMoreInfo { get => true; }
        public string Icon { get => "&#xe403;"; }
        public string Title { get; set; } = DefaultTitle;
        public Dictionary<string, List<string>> Content { get; set; } = new Dictionary<string, List<string>>();
        public List<string> Messages { get; set; } = new List<string>();

        public PoshException(string header, params string[] messages)
            : base(header)
        {
            Header = header;
            if (messages.Any())
                this.Messages.AddRange(messages);
        }
        public PoshException(Exception innerException, string header, params string[] messages)
            : this(header, messages)
        {
            if (innerException != null)
                Content.Add("", innerException.GetErrorMessages().Split("\r\n").ToList());
        }
    }
}
