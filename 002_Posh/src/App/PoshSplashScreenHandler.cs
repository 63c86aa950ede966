/*
 * Shows a splash window on its own STA thread with its own dispatcher, independent of the calling
 * thread. A private singleton sits behind static Show, UpdateStatus and Close, and every member
 * shares one static lock and the thread, window and dispatcher fields. Show starts the thread,
 * UpdateStatus marshals text onto the splash dispatcher, and Close schedules Destroy two seconds
 * later. Destroy closes the window, shuts the dispatcher down, waits for the thread and clears the
 * fields so Show can run again.
 */
using System.Diagnostics;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Threading;
using Posh.Core;
using Serilog;
using Serilog.Context;

namespace Posh.App;

public class PoshSplashScreenHandler
{
    /// <summary>
    /// C# locks are re-entrant, so Destroy can take this lock again when called from inside
    /// CloseSplashScreen's lock.
    /// </summary>
    private static readonly object _lock = new object();
    private static readonly PoshSplashScreenHandler handler = new PoshSplashScreenHandler();

    private Thread? _splashThread;
    private PoshSplashScreenWindow? _splashScreen;
    private Dispatcher? _splashDispatcher;
    private readonly ILogger log = Logging.ForContext(nameof(PoshSplashScreenHandler));

    private PoshSplashScreenHandler() { }

    public static void Show() => handler.ShowSplashScreen();

    public static void Close() => handler.CloseSplashScreen();

    public static void UpdateStatus(string message) => handler.UpdateStatusText(message);

    // Private methods
    private void ShowSplashScreen()
    {
        lock (_lock)
        {
            // A second Show while the splash thread is still running does nothing.
            if (_splashThread != null && _splashThread.IsAlive)
                return;

            // Week of year under Monday-start, first-four-day-week rules, padded to two digits:
            // week 7 becomes "week_07"; demo mode replaces it with "demo".
            var weekNumber = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(
                DateTime.Today, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday
            ).ToString("D2");
            var imageUrlPath = $"week_{weekNumber}";

            if (AppSettings.State.IsDemoModeEnabled == true)
                imageUrlPath = "demo";

            var url = new Uri($"https://splash.example/images/posh/{imageUrlPath}.png", UriKind.Absolute);

            _splashThread = new Thread(() =>
            {
                try
                {
                    _splashScreen = new PoshSplashScreenWindow(url);
                    // The window and dispatcher fields are set on the new thread, so UpdateStatus
                    // calls made before this point find them null and are dropped.
                    _splashDispatcher = Dispatcher.CurrentDispatcher;
                    log.Debug("Splash screen thread started.");
                    _splashScreen.Topmost = true;
                    _splashScreen.Show();
                    // Blocks, pumping messages for the window, until Destroy calls InvokeShutdown
                    // on this dispatcher.
                    Dispatcher.Run();
                }
                catch (Exception ex)
                {
                    log.Error("Error in splash screen thread: " + ex.Message);
                    Destroy();
                }
                finally
                {
                    log.Information("Splash screen dispatcher exited.");
                }
            });
            // WPF windows need an STA thread.
            _splashThread.SetApartmentState(ApartmentState.STA);
            _splashThread.Start();
        }
    }

    private void CloseSplashScreen()
    {
        lock (_lock)
        {
            log.Information("Closing splash screen in 2 seconds.");
            try
            {
                // The two-second delay runs as a timer on the splash dispatcher, so the caller is
                // not blocked; any failure here, including no dispatcher yet, leads straight to an
                // immediate Destroy.
                _splashDispatcher.Invoke(() =>
                {
                    DispatcherTimer timer = new() { Interval = TimeSpan.FromSeconds(2) };
                    timer.Tick += (s, e) =>
                    {
                        timer.Stop();
                        Destroy();
                    };
                    timer.Start();
                });
            }
            catch (Exception ex)
            {
                log.Error("Error closing splash screen: " + 
                    ex.Message);
                Destroy();
            }
        }
    }

    private void Destroy()
    {
        lock (_lock)
        {
            try
            {
                // The window is closed on its own thread through Invoke first, then the shutdown
                // lets Dispatcher.Run return so the thread can end.
                if (_splashDispatcher is not null)
                {
                    log.Debug("Closing splash screen...");
                    _splashDispatcher.Invoke(() =>
                    {
                        _splashScreen?.Close();
                        log.Debug("Splash screen closed.");
                    });
                    log.Debug("Shutting down dispatcher...");

                    _splashDispatcher.InvokeShutdown();
                }
                
                log.Debug($"Dispatcher is shutting down: {_splashDispatcher?.HasShutdownStarted}");
                if (_splashThread is not null && _splashThread.IsAlive)
                {
                    log.Debug("Waiting for splash thread to exit...");
                    // Waits at most one second; a thread still alive after that is only logged,
                    // not stopped.
                    if (!_splashThread.Join(1000))
                    {
                        log.Debug("Splash thread did not exit gracefully.");
                    }
                    else
                    {
                        log.Debug("Splash thread exited.");
                    }
                }


                log.Debug($"Dispatcher has shutdown finished: {_splashDispatcher?.HasShutdownFinished}");
            }
            catch (Exception ex)
            {
                log.Debug("Error during splash screen destruction: " + ex.Message);
            }
            finally
            {
                // Clearing the fields even after an error lets a later Show create a fresh thread.
                _splashScreen = null;
                _splashDispatcher = null;
                _splashThread = null;
                log.Debug("Splash screen resources cleaned up.");
            }
        }
    }


    private void UpdateStatusText(string message)
    {
        lock(_lock)
        {
            // Messages are dropped when no splash window exists yet or it has already been
            // destroyed.
            if (_splashDispatcher is null || _splashScreen is null)
                return;

            try
            {
                _splashDispatcher.Invoke(() =>
                {
                    _splashScreen.UpdateStatus(message);
                });
            }
            catch (Exception ex)
            {
                log.Error("Error updating status: " + ex.Message);
            }
        }
    }
}
