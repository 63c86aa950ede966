// Stand-in for Prism.Wpf's regions (Prism is not served by any registry): named regions on host
// controls, their adapters and behaviours, views registered with a region, and navigation that
// resolves a view by its registered name, adds it to the region and activates it.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions.Behaviors;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Common
{
    public class ObservableObject<T> : System.ComponentModel.INotifyPropertyChanged
    {
        private T _value;

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new(nameof(Value)));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; set; }
        IViewsCollection Views { get; }
        IViewsCollection ActiveViews { get; }
        void Add(object view);
        void Remove(object view);
        void Activate(object view);
    }

    /// <summary>A region in which any number of views are active at once.</summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection _views = new();
        private readonly ViewsCollection _activeViews = new();

        public string Name { get; set; }

        public IViewsCollection Views => _views;

        public IViewsCollection ActiveViews => _activeViews;

        /// <summary>
        /// A view already in the region is added a second time here, whereas Prism throws an
        /// InvalidOperationException when a view that is already in the region is added again.
        /// </summary>
        public void Add(object view) => _views.Items.Add(view);

        public void Remove(object view)
        {
            _activeViews.Items.Remove(view);
            _views.Items.Remove(view);
        }

        public void Activate(object view)
        {
            if (!_activeViews.Contains(view)) _activeViews.Items.Add(view);
        }

        private sealed class ViewsCollection : ReadOnlyObservableCollection<object>, IViewsCollection
        {
            public ViewsCollection() : base(new ObservableCollection<object>()) { }

            public new IList<object> Items => base.Items;
        }
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>Makes a region for a host control, adapts the control to it and attaches the default
    /// region behaviours.</summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory) => RegionBehaviorFactory = regionBehaviorFactory;

        public IRegionBehaviorFactory RegionBehaviorFactory { get; }

        public IRegion Initialize(object regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            RegionManager.GetObservableRegion((DependencyObject)regionTarget).Value = region;
            Adapt(region, (T)regionTarget);
            foreach (var key in RegionBehaviorFactory)
            {
                var behavior = RegionBehaviorFactory.CreateFromKey(key);
                if (behavior is IHostAwareRegionBehavior hostAware) hostAware.HostControl = (DependencyObject)regionTarget;
                behavior.Region = region;
                behavior.Attach();
            }
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>Shows the last activated view of the region as the control's content.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

        protected override void Adapt(IRegion region, ContentControl regionTarget) =>
            region.ActiveViews.CollectionChanged += (_, _) => regionTarget.Content = region.ActiveViews.LastOrDefault();

        /// <summary>
        /// This creates a plain Region, in which every activated view stays active, so earlier
        /// views remain in ActiveViews and get OnNavigatedFrom on every later navigation. Prism's
        /// adapter creates a SingleActiveRegion, which deactivates the previous view.
        /// </summary>
        protected override IRegion CreateRegion() => new Region();
    }

    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter) => _mappings[controlType] = adapter;

        public void RegisterMapping<TControl, TAdapter>() where TAdapter : IRegionAdapter =>
            RegisterMapping(typeof(TControl), ContainerLocator.Current.Resolve<TAdapter>());

        /// <summary>The adapter of the control's type or of its nearest base type that has one.</summary>
        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
                if (_mappings.TryGetValue(type, out var adapter)) return adapter;
            throw new KeyNotFoundException($"No region adapter for {controlType}");
        }
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }
        void Attach();
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        public void Attach() => OnAttach();

        protected abstract void OnAttach();
    }

    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);
        IRegionBehavior CreateFromKey(string key);
    }

    /// <summary>The behaviours attached to every region, by key, built through the container.</summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Dictionary<string, Type> _behaviors = new();
        private readonly IContainerProvider _container;

        public RegionBehaviorFactory(IContainerProvider container) => _container = container;

        /// <summary>
        /// The type is not checked against IRegionBehavior, so a wrong type fails only at the cast
        /// in CreateFromKey. Prism throws an ArgumentException when such a type is added.
        /// </summary>
        public void AddIfMissing(string behaviorKey, Type behaviorType) => _behaviors.TryAdd(behaviorKey, behaviorType);

        public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)_container.Resolve(_behaviors[key]);

        public IEnumerator<string> GetEnumerator() => _behaviors.Keys.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IRegionManager
    {
        IDictionary<string, IRegion> Regions { get; }
        void RequestNavigate(string regionName, string source);
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public static class IRegionManagerExtensions
    {
        public static IRegionManager RegisterViewWithRegion<T>(this IRegionManager regionManager, string regionName) =>
            regionManager.RegisterViewWithRegion(regionName, typeof(T));
    }

    /// <summary>Keeps the regions the RegionName attached property creates and the views registered
    /// with them; navigates a region to a view by name.</summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly DependencyProperty ObservableRegionProperty =
            DependencyProperty.RegisterAttached("ObservableRegion", typeof(ObservableObject<IRegion>), typeof(RegionManager));

        private readonly Dictionary<string, List<Type>> _registeredViews = new();

        public IDictionary<string, IRegion> Regions { get; } = new Dictionary<string, IRegion>();

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        /// <summary>The region a host control holds (Value stays null until one is made for it).</summary>
        public static ObservableObject<IRegion> GetObservableRegion(DependencyObject view)
        {
            if (view.GetValue(ObservableRegionProperty) is not ObservableObject<IRegion> region)
            {
                region = new ObservableObject<IRegion>();
                view.SetValue(ObservableRegionProperty, region);
            }
            return region;
        }

        private static void OnRegionNameChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not string name) return;
            var container = ContainerLocator.Current;
            var region = container.Resolve<RegionAdapterMappings>().GetMapping(host.GetType()).Initialize(host, name);
            container.Resolve<RegionManager>().AddRegion(region);
        }

        private void AddRegion(IRegion region)
        {
            // A second region with the same name silently replaces the first here, whereas Prism's
            // region collection throws when a name is registered twice.
            Regions[region.Name] = region;
            if (_registeredViews.TryGetValue(region.Name, out var viewTypes))
                foreach (var viewType in viewTypes) AddView(region, viewType);
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!_registeredViews.TryGetValue(regionName, out var viewTypes)) _registeredViews[regionName] = viewTypes = new();
            viewTypes.Add(viewType);
            if (Regions.TryGetValue(regionName, out var region)) AddView(region, viewType);
            return this;
        }

        private static void AddView(IRegion region, Type viewType)
        {
            var view = ContainerLocator.Current.Resolve(viewType);
            ViewModelLocator.AutoWire(view);
            region.Add(view);
            // Every view registered with a region is activated, so a content control ends up
            // showing the last one registered. Prism's content control adapter activates an added
            // view only while the region has no active view.
            region.Activate(view);
        }

        /// <summary>Navigates to "Name" or "Name?key=value&amp;…": reuses a view of that name in the region
        /// that agrees to be the target, else resolves the view registered under the name; then
        /// activates it and tells the views (or their view models) through INavigationAware.</summary>
        public void RequestNavigate(string regionName, string source)
        {
            if (!Regions.TryGetValue(regionName, out var region)) return;
            var context = new NavigationContext(source);
            var viewType = (ContainerLocator.Current as IContainerInfo)?.GetRegistrationType(context.ViewName);

            foreach (var active in region.ActiveViews.ToArray())
                NavigationAware(active)?.OnNavigatedFrom(context);

            var view = region.Views.FirstOrDefault(v =>
                (v.GetType() == viewType || v.GetType().Name == context.ViewName)
                && (NavigationAware(v)?.IsNavigationTarget(context) ?? true));
            if (view == null)
            {
                view = ContainerLocator.Current.Resolve(typeof(object), context.ViewName);
                ViewModelLocator.AutoWire(view);
                region.Add(view);
            }
            region.Activate(view);
            NavigationAware(view)?.OnNavigatedTo(context);
        }

        /// <summary>
        /// Only one of view and view model is told: the view when it implements INavigationAware,
        /// otherwise its DataContext. Prism calls both when both implement it.
        /// </summary>
        private static INavigationAware NavigationAware(object view) =>
            view as INavigationAware ?? (view as FrameworkElement)?.DataContext as INavigationAware;
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>
    /// Nothing here reads KeepAlive or PersistInHistory, so views are never removed when
    /// deactivated and no journal is kept. Prism removes a view whose KeepAlive is false once it is
    /// deactivated.
    /// </summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    public interface IJournalAware
    {
        bool PersistInHistory();
    }

    public class NavigationContext
    {
        public NavigationContext(string source)
        {
            var parts = source.Split('?', 2);
            ViewName = parts[0];
            Parameters = new NavigationParameters(parts.Length > 1 ? parts[1] : "");
        }

        public string ViewName { get; }

        public NavigationParameters Parameters { get; }
    }

    /// <summary>The parameters of a navigation query ("a=1&amp;b=2"); a missing key gives null.</summary>
    public class NavigationParameters : Dictionary<string, object>
    {
        public NavigationParameters(string query)
        {
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var keyValue = pair.Split('=', 2);
                // A repeated key keeps only its last value here, whereas Prism's parameters keep
                // every pair and return them all through GetValues.
                this[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : "";
            }
        }

        public new object this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}

namespace Prism.Regions.Behaviors
{
    public interface IHostAwareRegionBehavior : IRegionBehavior
    {
        DependencyObject HostControl { get; set; }
    }
}
