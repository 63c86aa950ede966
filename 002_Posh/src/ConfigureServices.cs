/*
 * Builds the app's dependency container and starts it in a fixed order: service registrations,
 * then navigation and dialog names, then region placement, then startup. Several objects are
 * created by hand so that the container and other services share the exact same instance: the
 * orders collection, the database context factory and the auto-save service. Transient
 * registrations give each orders pane its own shell view model and each consumer a fresh HTTP
 * client built on an IPv4-only socket handler. StartServices needs a container that has already
 * been built from these registrations, because it resolves and starts them.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Extensions.Logging;
using Posh.App.Services;
using Posh.App.ViewModels;
using Posh.App.Views;
using Posh.Core;
using Posh.Data;
using Posh.FastTurns;
using Posh.FastTurns.Resources;
using Posh.Orders;
using Posh.Services;
using Posh.Vin;
using Precision.Common.Slack;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Net = System.Net;
using NetSockets = System.Net.Sockets;

namespace Posh;

/// <summary>
/// Extension methods meant to be chained from the Prism application's registration and
/// initialization hooks; the first two return the registry and the last two return the provider.
/// </summary>
public static class ConfigureServices
{
    /// <summary>
    /// Singletons are built once on first resolve; Register gives a new instance per resolve;
    /// RegisterInstance hands out the object passed in.
    /// </summary>
    public static IContainerRegistry RegisterServices(this IContainerRegistry containerRegistry)
    {
        // Register Services
        containerRegistry.RegisterSingleton(typeof(ShellViewModel));

        containerRegistry.RegisterSingleton<LoggingService>();
        // Any consumer that asks for this collection type receives this one list, so changes made
        // by one are seen by all.
        containerRegistry.RegisterInstance(new ObservableCollection<SimpleDealer>());
        containerRegistry.RegisterInstance(new ObservableCollection<IDealerVehicle>());
        containerRegistry.RegisterSingleton<DealerManager>();
        containerRegistry.RegisterSingleton<SelectionService>();

        containerRegistry.RegisterSingleton<LayoutStorageService>();

        containerRegistry.RegisterSingleton<EntryKeyFinder>();
        // Forwards the interface to the concrete singleton, so both resolve to one shared instance
        // instead of two.
        containerRegistry.RegisterSingleton<IEntryKeyFinder>(p => p.Resolve<EntryKeyFinder>());

        containerRegistry.RegisterSingleton<OrderService>();

        // One per orders pane (OrdersView), each showing the order screen it was opened with.
        containerRegistry.Register<PofShellViewModel>();
        containerRegistry.Register<PrecisionHttpClient>();
        // Every resolve makes a new HttpClient with its own handler from GetIpV4SocketsHandler, so
        // connections are not pooled across clients.
        containerRegistry.Register<HttpClient>(x => new HttpClient(GetIpV4SocketsHandler()));
        

        containerRegistry.RegisterSingleton<OrdersDataCache>();
        // Exposes the cache's own processor rather than constructing a second one; resolving it
        // forces the cache singleton to be created first.
        containerRegistry.RegisterSingleton<EntityProcessor>(x => x.Resolve<OrdersDataCache>().EntityProcessor);
        containerRegistry.RegisterSingleton<OrderStore>();
        containerRegistry.RegisterSingleton<RefreshOrdersService>();

        // Created here rather than by the container so the same object can be passed directly to
        // AutoSaveService below.
        var orderCollection = new OrdersCollection();
        containerRegistry.RegisterInstance(orderCollection);
        containerRegistry.RegisterSingleton<IEntityEvaluationConverter<IRule>, RuleToExpectationConverter>();
        containerRegistry.RegisterSingleton<FastTurnOptions>();
        containerRegistry.RegisterSingleton<FastTurnLoaderService>();
        containerRegistry.RegisterSingleton<CustomBrushesFactory>();
        // A factory method supplies the instance; the container calls it once and caches the
        // result.
        containerRegistry.RegisterSingleton<VinLoaderService>(VinLoaderService.CreateInstance);

        containerRegistry.Register<SlackHttpClient>(containerProvider =>
        {
            // Each resolve builds a new client aimed at the Slack Web API, with the authorization
            // header and a new message cache attached.
            var httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri("https://slack.com/api/");
            httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer <SLACK_BOT_TOKEN>");
            var slackCachedMessage = new SlackCachedMessage();
            return new SlackHttpClient(httpClient, containerProvider.Resolve<ILoggerFactory>().CreateLogger<SlackHttpClient>(), slackCachedMessage);
        });

        // Register EF-Core Database Context
        containerRegistry.ConfigureDatabase();

        // One factory is created up front and shared by the container registration and
        // AutoSaveService.
        var dbContextFactory = DbContextProvider.CreateFactory();

        containerRegistry.RegisterSingleton<IDbContextFactory>(() => dbContextFactory);
        containerRegistry.RegisterSingleton<ITableSyncService, DatabaseSyncWatcher>();
        containerRegistry.RegisterSingleton<NetworkStatusWatcher>();

        // Built by hand with the shared factory and collection, so it saves the same orders that
        // the container hands to the rest of the app.
        var autoSaveService = new AutoSaveService(
            dbContextFactory,
            orderCollection);
        
        containerRegistry.RegisterInstance(autoSaveService);
        
        return containerRegistry;
    }

    /// <summary>
    /// The string keys are the names that navigation requests must use; several differ from the
    /// type names, e.g. OrderNumbersView is reached as "OrderNumberView" and OmittedListViewVirtual
    /// as "OmittedListView".
    /// </summary>
    public static IContainerRegistry RegisterViewNavigation(this IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterForNavigation<ShellView>();
        containerRegistry.RegisterForNavigation<FastTurnView, FastTurnViewModel>("FastTurnView");
        containerRegistry.RegisterForNavigation<FastTurnTotalsView, FastTurnTotalsViewModel>("FastTurnTotalsView");
        containerRegistry.RegisterForNavigation<FastTurnCalculationsView, InputsViewModel>("FastTurnCalculationsView");
        
        // Views that are placed directly instead of navigated to are mapped to their view models
        // here so auto-wiring can find them.
        ViewModelLocationProvider.Register<OrderProgressWidget, OrderProgressWidgetViewModel>();
        
        containerRegistry.RegisterForNavigation<PofListView, POFListViewModel>("Orders_PofListView");
        containerRegistry.RegisterForNavigation<WholesaleView, WholesaleViewModel>("Orders_Wholesale");
        containerRegistry.RegisterForNavigation<EvPofView, EvPofViewModel>("Orders_Ev_Pof");
        containerRegistry.RegisterForNavigation<OrdersView, PofShellViewModel>("OrdersView");
        containerRegistry.RegisterForNavigation<EvStockView, EvStockViewModel>("EvStockView");

        containerRegistry.RegisterForNavigation<AllOrdersView, AllOrdersViewModel>("AllOrdersView");
        containerRegistry.RegisterForNavigation<OrderNumbersView, OrderNumbersViewModel>("OrderNumberView");

        containerRegistry.RegisterForNavigation<OmittedListViewVirtual, OmittedListViewModel>("OmittedListView");
        containerRegistry.RegisterForNavigation<InventoryReframingView, InventoryReframingViewModel>("InventoryReframingView");

        containerRegistry.RegisterForNavigation<OrderGuideView, OrderGuideViewModel>("OrderGuideView");
        containerRegistry.RegisterForNavigation<RulesListView, RulesListViewModel>("RulesListView");
        containerRegistry.RegisterForNavigation<OrderTemplatesView, OrderTemplatesViewModel>("OrderTemplatesView");
        containerRegistry.RegisterDialog<PickEntityDialog, PickEntityDialogViewModel>("PickEntityDialog");
        containerRegistry.RegisterDialog<SavePromptDialog, SavePromptDialogViewModel>("SavePromptDialog");
        containerRegistry.RegisterForNavigation<VinListView, VinListViewModel>("VinListView");
        containerRegistry.RegisterForNavigation<VinSummaryView, VinSummaryViewModel>("VinSummaryView");
        containerRegistry.RegisterForNavigation<VinLotSummaryView, VinLotSummaryViewModel>("VinLotSummaryView");
        containerRegistry.RegisterForNavigation<LogView, LogViewModel>("LogView");
        
        // With no name given, Prism registers the dialog under its view type name.
        containerRegistry.RegisterDialog<ClearCache, ClearCacheViewModel>();
        containerRegistry.RegisterDialog<AppSettingsDialog, AppSettingsDialogViewModel>("AppSettingsDialog");
        containerRegistry.RegisterDialog<NotificationDialog, NotificationDialogViewModel>("ToolsNotification");
        containerRegistry.RegisterDialog<ManageLayoutsDialog, ManageLayoutsDialogViewModel>();

        ViewModelLocationProvider.Register<MainMenuToolbar, MainMenuViewModel>();
        ViewModelLocationProvider.Register<DealerVehicleToolbar, DealerVehicleToolbarViewModel>();
        ViewModelLocationProvider.Register<NetworkStatusControl, NetworkStatusViewModel>();
        

        return containerRegistry;
    }

    /// <summary>
    /// Views registered this way are created and added when the named region appears, so the shell
    /// must define these region names.
    /// </summary>
    public static IContainerProvider RegisterViewsWithRegion(this IContainerProvider containerProvider)
    {
        var regionManager = containerProvider.Resolve<RegionManager>();

        regionManager.RegisterViewWithRegion("MainNavigationRegion", typeof(GlobalToolbar))
            .RegisterViewWithRegion<OrderProgressWidget>("MainNavigationRegion-Right")
            .RegisterViewWithRegion<DealerVehicleToolbar>("MainNavigationRegion")
            .RegisterViewWithRegion<MainMenuToolbar>("MainNavigationRegion")
            .RegisterViewWithRegion<NetworkStatusControl>("MainNavigationRegion-Right");
        
        return containerProvider;
    }

    public static IContainerProvider StartServices(this IContainerProvider containerProvider, Application app)
    {
        // Global exception handling is hooked first so that failures in the later startup steps
        // are caught.
        app.ConfigureGlobalExceptionHandling();
        containerProvider.LoadIDialogService();
        
        StartupExtensions.StartAutoUpdater();
        
        StartupExtensions.RegisterGlobalUISettings();

        // Resolving here forces these singletons to be constructed during startup instead of on
        // first use.
        containerProvider.Resolve<OrderService>();
        // The order store loads the vehicle's columns and rules on the toolbar's LoadData.
        containerProvider.Resolve<OrderStore>();
        containerProvider.Resolve<VinLoaderService>();

        // Starts database table monitoring once the container is fully built.
        containerProvider.Resolve<ITableSyncService>()
            .StartMonitoring();
        
        // The returned task is not awaited, so startup continues while saving runs; the app's
        // stopping token cancels it.
        containerProvider
            .Resolve<AutoSaveService>()
            .StartAsync(app.StoppingToken);

        return containerProvider;
    }

    /// <summary>
    /// Builds a handler that resolves hosts to IPv4 addresses only and connects with its own
    /// socket.
    /// </summary>
    public static Net.Http.SocketsHttpHandler GetIpV4SocketsHandler()
    {
        return new Net.Http.SocketsHttpHandler
        {
            // The order API client asks for compressed answers (PrecisionHttpClient).
            AutomaticDecompression = Net.DecompressionMethods.All,
            ConnectCallback = async (context, cancellationToken) =>
            {
                // Use DNS to look up the IP addresses of the target host:
                // - IPv4 only -> AddressFamily.InterNetwork
                // - IPv6 only -> AddressFamily.InterNetworkV6
                // - both IPv4 and IPv6 -> AddressFamily.Unspecified
                var ipHostEntry = await Net.Dns.GetHostEntryAsync(context.DnsEndPoint.Host, NetSockets.AddressFamily.InterNetwork, cancellationToken);

                // NoDelay turns off Nagle batching so small request writes are sent immediately.
                var socket = new NetSockets.Socket(NetSockets.SocketType.Stream, NetSockets.ProtocolType.Tcp) { NoDelay = true };
                try
                {
                    // Tries the resolved addresses in turn until one connects; ownsSocket makes
                    // disposing the stream close the socket.
                    await socket.ConnectAsync(ipHostEntry.AddressList, context.DnsEndPoint.Port, cancellationToken);
                    return new NetSockets.NetworkStream(socket, ownsSocket: true);
                }
                catch (Exception ex)
                {
                    // The DNS lookup sits outside the try, so its failures propagate without this
                    // log; connect failures are logged, the socket is released, and the error is
                    // rethrown to the HTTP caller.
                    Serilog.Log.Error(ex, "Failed to connect to {Host}:{Port}", context.DnsEndPoint.Host, context.DnsEndPoint.Port);
                    socket.Dispose();
                    throw;
                }
            }
        };
    }
}
