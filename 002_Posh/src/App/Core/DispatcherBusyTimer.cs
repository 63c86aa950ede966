using System.Diagnostics;
using System.Windows.Threading;

namespace Posh.App.Core;

/// <summary>
/// While enabled, asks the UI thread every second for a turn and logs how long it took to get one,
/// so the log shows when the UI was busy.
/// </summary>
public class DispatcherBusyTimer
{
    private readonly ILogger log = Logging.ForContext(nameof(DispatcherBusyTimer));
    private readonly Dispatcher _dispatcher;
    private readonly Timer _timer;
    private bool _enabled;

    public DispatcherBusyTimer(Dispatcher dispatcher)
    {
        _dispatcher = dispatcher;
        _timer = new Timer(_ => Measure());
    }

    public bool Enabled
    {
        get => _enabled;
        set
        {
            _enabled = value;
            _timer.Change(value ? TimeSpan.Zero : Timeout.InfiniteTimeSpan, TimeSpan.FromSeconds(1));
        }
    }

    private void Measure()
    {
        var watch = Stopwatch.StartNew();
        _dispatcher.BeginInvoke(() => log.Information("The UI thread answered after {Elapsed}ms", watch.ElapsedMilliseconds));
    }
}
