// Stand-in for Prism.Unity.Wpf's PrismApplication (Prism is not served by any registry): the
// start of a Prism program over the Unity container of stubs/Prism.Core.
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.Unity
{
    /// <summary>On start-up: sets up the container, lets the program register its types, region
    /// adapters and region behaviours, creates the shell as the main window, then calls
    /// OnInitialized, which shows it.</summary>
    public abstract class PrismApplication : Application
    {
        private IContainerExtension _container;

        public IContainerProvider Container => _container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ContainerLocator.SetContainerExtension(new UnityContainerExtension());
            _container = ContainerLocator.Current;

            _container.RegisterSingleton<RegionAdapterMappings>();
            _container.RegisterSingleton<RegionManager>();
            _container.RegisterSingleton<IRegionManager>(p => p.Resolve<RegionManager>());
            _container.RegisterSingleton<IRegionBehaviorFactory, RegionBehaviorFactory>();
            _container.RegisterSingleton<IDialogService, DialogService>();
            RegisterTypes(_container);

            ConfigureRegionAdapterMappings(_container.Resolve<RegionAdapterMappings>());
            ConfigureDefaultRegionBehaviors(_container.Resolve<IRegionBehaviorFactory>());

            MainWindow = CreateShell();
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        /// <summary>Content controls show their region's active view.</summary>
        protected virtual void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings) =>
            regionAdapterMappings.RegisterMapping<ContentControl, ContentControlRegionAdapter>();

        protected virtual void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors) { }

        protected virtual void OnInitialized() => MainWindow?.Show();
    }
}
