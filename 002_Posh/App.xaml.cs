using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using Posh.App;
using Posh.App.Docking;
using Posh.App.Services;
using Posh.App.Views;
using Posh.Core;
using Posh.FastTurns.Resources;
using Posh.Orders.Resources;
using Posh.Services;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Serilog.Extensions.Logging;
using Telerik.Windows.Controls;

namespace Posh;

/// <summary>
/// The program: shows the splash, reads the settings, starts the log, registers the services and
/// views, opens the shell, starts the background services and loads the dealers and vehicles.
/// </summary>
public partial class Application : PrismApplication
{
    private readonly CancellationTokenSource _stopping = new();

    /// <summary>
    /// The level switch the log follows; the container hands out this one.
    /// </summary>
    private readonly LoggingService _loggingService = new();

    /// <summary>
    /// Cancelled on exit; it stops the background services.
    /// </summary>
    public CancellationToken StoppingToken => _stopping.Token;

    protected override void OnStartup(StartupEventArgs e)
    {
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.ControlledBy(_loggingService.LoggingLevelSwitch)
            .WriteTo.File(AppSettings.LogFile, rollingInterval: RollingInterval.Day, shared: true)
            .WriteTo.Sink(LiveLogSink.Instance)
            .CreateLogger();
        PoshSplashScreenHandler.Show();
        PoshSplashScreenHandler.UpdateStatus("Reading the settings");
        AppSettings.Load();
        AppSettings.CreateSettingsFileIfMissing();
        PoshSplashScreenHandler.UpdateStatus("Starting");
        base.OnStartup(e);
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterServices().RegisterViewNavigation();
        containerRegistry.RegisterInstance(_loggingService);
        containerRegistry.RegisterInstance<ILoggerFactory>(new SerilogLoggerFactory());
    }

    protected override void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
    {
        base.ConfigureRegionAdapterMappings(regionAdapterMappings);
        regionAdapterMappings.RegisterMapping<RadDocking, DockingRegionAdapter>();
        regionAdapterMappings.RegisterMapping<ToolBar, ToolBarRegionAdapter>();
    }

    protected override void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors)
    {
        base.ConfigureDefaultRegionBehaviors(regionBehaviors);
        regionBehaviors.AddIfMissing(DockingCustomElementLoadingBehavior.BehaviorKey, typeof(DockingCustomElementLoadingBehavior));
        regionBehaviors.AddIfMissing(DockingLayoutHistoryBehavior.BehaviorKey, typeof(DockingLayoutHistoryBehavior));
        regionBehaviors.AddIfMissing(DockingNavigatorSyncBehavior.BehaviorKey, typeof(DockingNavigatorSyncBehavior));
    }

    protected override Window CreateShell() => Container.Resolve<ShellView>();

    /// <summary>
    /// The shell shows once the services run; the palette and the dealers load after, and the
    /// toolbar picks the dealers up as they come.
    /// </summary>
    protected override async void OnInitialized()
    {
        Container.RegisterViewsWithRegion().StartServices(this);
        CellStyles.Load();
        base.OnInitialized();
        PoshSplashScreenHandler.Close();

        await Container.Resolve<CustomBrushesFactory>().CreatePalette();
        await Container.Resolve<DealerManager>().LoadDealerVehiclesAsync();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _stopping.Cancel();
        Log.CloseAndFlush();
        base.OnExit(e);
    }
}
