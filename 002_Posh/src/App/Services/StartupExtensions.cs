using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Posh.App.Core;
using Posh.Core;
using Posh.Messages;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace Posh.App.Services;

/// <summary>
/// The start-up steps StartServices runs once the shell is built.
/// </summary>
public static class StartupExtensions
{
    private static readonly ILogger log = Logging.ForContext(nameof(StartupExtensions));

    /// <summary>
    /// The recipient of the application-wide messages registered here; it lives as long as the
    /// program.
    /// </summary>
    private static readonly object recipient = new();

    /// <summary>
    /// A failure nothing caught is logged and shown in the notification dialog; one on the UI
    /// thread is marked handled, so the program goes on.
    /// </summary>
    public static void ConfigureGlobalExceptionHandling(this System.Windows.Application app)
    {
        app.DispatcherUnhandledException += (_, e) =>
        {
            log.Error(e.Exception, "Unhandled exception");
            e.Exception.ShowNotificationDialog();
            e.Handled = true;
        };
        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            log.Error(e.Exception, "Unobserved task exception");
            e.SetObserved();
            e.Exception.Flatten().InnerException?.ShowNotificationDialog();
        };
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            log.Fatal(e.ExceptionObject as Exception, "Unhandled exception, the program ends");
    }

    /// <summary>
    /// Hands the dialog service to the view models and opens the notification dialog
    /// ("ToolsNotification") for every notification sent, on the UI thread.
    /// </summary>
    public static void LoadIDialogService(this IContainerProvider containerProvider)
    {
        InsultGenerator.DialogService = containerProvider.Resolve<IDialogService>();
        StrongReferenceMessenger.Default.Register<INotification>(recipient, (_, notification) =>
        {
            void Show() => InsultGenerator.DialogService.ShowDialog("ToolsNotification", new DialogParameters { { "Context", notification } }, _ => { });

            // A sender off the UI thread does not wait for the dialog to close.
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            if (dispatcher.CheckAccess()) Show();
            else dispatcher.BeginInvoke(Show);
        });
    }

    /// <summary>
    /// Checks the update host (the setting UpdateUrl) for a newer version now, quietly, and again
    /// on every CheckForUpdates request, whose answer is whether one was found.
    /// </summary>
    public static void StartAutoUpdater()
    {
        StrongReferenceMessenger.Default.Register<CheckForUpdates>(recipient, (_, request) => request.Reply(CheckForUpdatesAsync(true)));
        _ = CheckForUpdatesAsync(false);
    }

    /// <summary>
    /// A newer version is announced and its download opened in the browser. Asked for, the check
    /// also says when this version is the latest or when the host cannot be reached.
    /// </summary>
    private static async Task<bool> CheckForUpdatesAsync(bool asked)
    {
        try
        {
            using var http = new HttpClient { BaseAddress = new Uri(AppSettings.Default.UpdateUrl) };
            var latest = JsonConvert.DeserializeObject<UpdateInfo>(await http.GetStringAsync("latest"));
            var current = Version.Parse(AppSettings.GetAppVersion().FileVersion);
            if (Version.Parse(latest.Version) > current)
            {
                InsultGenerator.ShowDialog($"Posh {latest.Version} is out (you have {current}). Its download opens in your browser.", "Update", NotificationIcons.Information);
                Process.Start(new ProcessStartInfo(latest.Url) { UseShellExecute = true });
                return true;
            }

            if (asked)
                InsultGenerator.ShowDialog($"Posh {current} is the latest version.", "Update", NotificationIcons.Information);
        }
        catch (Exception e)
        {
            log.Warning(e, "Update check failed");
            if (asked)
                e.ShowErrorDialog("Could not check for updates");
        }

        return false;
    }

    private sealed class UpdateInfo
    {
        public string Version { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// Applies the theme of the settings, and sends a GlobalShortcutMessage for each key pressed
    /// with Ctrl and each extra mouse button released in any of the program's windows.
    /// </summary>
    public static void RegisterGlobalUISettings()
    {
        AppSettings.Default.LoadTheme();
        EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown));
        EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseUpEvent, new MouseButtonEventHandler(OnPreviewMouseUp));
    }

    private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            SendShortcut(e.Key == Key.System ? e.SystemKey : e.Key, MouseButton.Left);
    }

    private static void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton is MouseButton.XButton1 or MouseButton.XButton2)
            SendShortcut(Key.None, e.ChangedButton);
    }

    private static void SendShortcut(Key key, MouseButton mouseButton) =>
        WeakReferenceMessenger.Default.Send(new GlobalShortcutMessage
        {
            Key = key,
            MouseButton = mouseButton,
            IsCtrlDown = Keyboard.Modifiers.HasFlag(ModifierKeys.Control),
            IsShiftDown = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift),
            IsAltDown = Keyboard.Modifiers.HasFlag(ModifierKeys.Alt)
        });
}
