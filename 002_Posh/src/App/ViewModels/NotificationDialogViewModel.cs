/*
 * Backs a Prism dialog that shows an INotification passed in the dialog parameters and lets the
 * user report it to a Slack channel. SendMessageToSlack builds a message from the notification's
 * title, header, content and messages, plus the current user and the active dealer vehicle. It
 * posts that message, then uploads a text file holding the MoreInfo text and the tail of the
 * newest log file. SlackText tracks the button caption through the send. Closing maps the command
 * parameter to a dialog result and raises RequestClose for Prism.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Posh.Core;
using Posh.Shared;
using Precision.Common;
using Precision.Common.Slack;
using Prism.Commands;
using Prism.Services.Dialogs;
using Serilog;

namespace Posh.App.ViewModels;

public partial class NotificationDialogViewModel : ObservableObject, IDialogAware
{
    private readonly SlackHttpClient _slackHttpClient;

    public NotificationDialogViewModel(SlackHttpClient slackHttpClient)
    {
        _slackHttpClient = slackHttpClient;
    }

    [ObservableProperty]
    private INotification context;

    private DelegateCommand<string> _closeDialogCommand;

    public DelegateCommand<string> CloseDialogCommand
    {
        // Created on first access and reused afterwards.
        get { return _closeDialogCommand ?? (_closeDialogCommand = new DelegateCommand<string>(CloseDialog)); }
    }

    public string Title => Context.Title;

    [ObservableProperty]
    private string slackText = "Send to Slack";

    [RelayCommand]
    public async Task SendMessageToSlack()
    {
        // The caption moves to Sending, then to Sent on success; on failure it returns to the
        // initial text so the user can try again.
        SlackText = "Sending";
        var dv = AppSettings.State.ActiveDealerVehicle;
        try
        {
            // The last 150 lines of the newest log, or an empty string when no log file matches.
            var logText = await ReadTextAsync(GetLastLogFilePath(), 150);
            var details = "";
            // Each entry becomes a bold key, left out when the key is empty, followed by its
            // values joined with newline-tab so they indent under it. For example, key "Order"
            // with values "A" and "B" gives *Order*\n\tA\n\tB.
            foreach (var detail in Context.Content)
            {
                if (detail.Key.IsNotNullOrEmpty()) details += $"*{detail.Key}*\n\t";
                details += detail.Value.StringJoin("\n\t");
            }

            var message = _slackHttpClient.NewMessage("#posh")
                .AddMarkdown($"{Context.Title}\n{Context.Header}")
                .AddDivider()
                .AddMarkdown($"SentBy: `{Environment.UserName}`")
                .AddMarkdown($"{dv?.DealerName}({dv?.DealerCode}) {dv?.VehicleKey}")
                .AddDivider()
                .AddMarkdown(details);

            // Blank messages are dropped, and the divider and message block are added only when
            // any remain.
            var messages = Context.Messages.Where(x => x.IsNotNullOrEmpty()).ToArray();
            if (messages.Any())
            {
                message.AddDivider().AddMarkdown(messages.StringJoin("\n"));
            }

            var json = JsonConvert.SerializeObject(message.Layout);
            // Send message to Slack
            await message.Send();
            // The long diagnostic text goes out as a file attachment rather than as inline
            // markdown.
            var txt =
                $"\r\n=======================  More Info    =======================\r\n{Context.MoreInfo}\r\n=============================================================\r\n\r\n=======================  Log Snipit    ======================\r\n{logText}\r\n";
            await message.SendAsFile(txt, "More_Details");
            SlackText = "Sent";
        }
        catch (Exception e)
        {
            Log.Error("Failed to send message to slack\r\n{ErrorMessages}", e.GetErrorMessages());
            MessageBox.Show("Well that sucks. I couldn't send this to slack");
            SlackText = "Send to Slack";
        }
    }

    protected virtual void CloseDialog(string parameter)
    {
        var result = ButtonResult.None;

        // The match ignores case: "True" gives OK, "FALSE" gives Cancel, and null or any other
        // text gives None.
        if (parameter?.ToLower() == "true") result = ButtonResult.OK;
        else if (parameter?.ToLower() == "false") result = ButtonResult.Cancel;

        RaiseRequestClose(new DialogResult(result));
    }

    public event Action<IDialogResult> RequestClose;

    public virtual void RaiseRequestClose(IDialogResult dialogResult)
    {
        RequestClose?.Invoke(dialogResult);
    }

    public virtual bool CanCloseDialog()
    {
        return true;
    }

    public virtual void OnDialogClosed()
    {
    }

    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters.ContainsKey("Context"))
        {
            Context = parameters.GetValue<INotification>("Context");
        }
    }

    private string GetIcon(MessageBoxImage image)
    {
        return image switch
        {
            MessageBoxImage.Stop => "&#xe11d;",
            MessageBoxImage.Warning => "&#xe403;",
            MessageBoxImage.Information => "&#xe401;",
            MessageBoxImage.Question => "&#xe402;",
            _ => null
        };
    }

    private static string GetLastLogFilePath()
    {
        var directory = Path.GetDirectoryName(AppSettings.LogFile);
        // Wraps the log file name in a wildcard so rolled variants match; a log file "app.log"
        // gives the pattern "app*.log".
        var searchFile = Path.GetFileNameWithoutExtension(AppSettings.LogFile) + "*" + Path.GetExtension(AppSettings.LogFile);
        // Names are sorted in descending order and the first is taken; the result is null when
        // nothing matches.
        return Directory.GetFiles(directory, searchFile, SearchOption.TopDirectoryOnly).OrderByDescending(x => x)
           .FirstOrDefault();
    }

    private static async Task<string> ReadTextAsync(string path, int lineCount)
    {
        var content = new StringBuilder();
        try
        {
            if (path is null) return string.Empty;
            var buffer = new byte[1024];
            var newlinesCount = 0;
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            long position = stream.Length;
            // Walks backwards from the end in chunks of up to 1024 bytes and prepends each byte as
            // a char, so the result keeps file order. With lineCount 2 and a file ending
            // "a\nb\nc\n", the third newline from the end stops reading and the result is
            // "b\nc\n".
            while (position > 0 && newlinesCount <= lineCount)
            {
                // The last chunk, at the start of the file, may be shorter than the buffer.
                int bytesToRead = (int)Math.Min(buffer.Length, position);
                stream.Seek(position - bytesToRead, SeekOrigin.Begin);
                int bytesRead = await stream.ReadAsync(buffer, 0, bytesToRead);
                position -= bytesToRead;

                for (int i = bytesRead - 1; i >= 0; i--)
                {
                    char ch = (char)buffer[i];
                    // Reading stops at the newline before the last lineCount lines; the others
                    // are kept with the text.
                    if (ch == '\n' && ++newlinesCount > lineCount) break;

                    content.Insert(0, ch);
                }
            }
        }
        catch (Exception e)
        {
            // The failure text is appended after whatever was already read.
            content.Append($"Failed to read text from {path}");
            content.Append(e.GetErrorMessages());
        }

        return content.ToString();
    }
}
