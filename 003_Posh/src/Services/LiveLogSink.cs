using System.IO;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace Posh.Services;

/// <summary>
/// The log as the log view shows it: the last lines written, and each line as it is written.
/// </summary>
public class LiveLogSink : ILogEventSink
{
    private const int MaxLines = 1000;
    private readonly Queue<string> _lines = new();
    private readonly MessageTemplateTextFormatter _formatter = new("{Timestamp:HH:mm:ss} [{Level:u3}] {SourceContext} {Message:lj}{NewLine}{Exception}");

    public static LiveLogSink Instance { get; } = new();

    /// <summary>
    /// Raised on the thread that logged.
    /// </summary>
    public event Action<string> LineWritten;

    public string[] Lines
    {
        get { lock (_lines) return _lines.ToArray(); }
    }

    public void Emit(LogEvent logEvent)
    {
        using var writer = new StringWriter();
        _formatter.Format(logEvent, writer);
        var line = writer.ToString().TrimEnd();
        lock (_lines)
        {
            _lines.Enqueue(line);
            if (_lines.Count > MaxLines) _lines.Dequeue();
        }
        LineWritten?.Invoke(line);
    }
}
