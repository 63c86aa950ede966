using System.ComponentModel;
using System.Windows;
using Posh.App.Services;
using Posh.Core;

namespace Posh.App.Views;

/// <summary>
/// The main window: the toolbar regions above the docking of the screens. Its size, position and
/// docking layout come from the settings and go back to them on closing.
/// </summary>
public partial class ShellView : Window
{
    private readonly LayoutStorageService _layouts;

    public ShellView(LayoutStorageService layouts)
    {
        InitializeComponent();
        _layouts = layouts;
        _layouts.Docking = Docking;

        var settings = AppSettings.Default;
        (Left, Top, Width, Height) = (settings.AppLeft, settings.AppTop, settings.AppWidth, settings.AppHeight);
        WindowState = settings.AppMaximized ? WindowState.Maximized : WindowState.Normal;
        Loaded += (_, _) => _layouts.LoadLayout(settings.AppDockLayout);
    }

    /// <summary>
    /// The layout is saved only with AutoSaveLayout; the settings always are.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        var settings = AppSettings.Default;
        (settings.AppLeft, settings.AppTop, settings.AppWidth, settings.AppHeight) = (RestoreBounds.Left, RestoreBounds.Top, RestoreBounds.Width, RestoreBounds.Height);
        settings.AppMaximized = WindowState == WindowState.Maximized;
        settings.WindowState = WindowState.ToString();
        if (settings.AutoSaveLayout)
            _layouts.SaveLayoutAs(null);
        settings.Save();
        base.OnClosing(e);
    }
}
