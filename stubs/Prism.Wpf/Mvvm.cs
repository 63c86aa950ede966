// Stand-in for Prism.Wpf's ViewModelLocator and the view and dialog registrations of
// Prism.Ioc (Prism is not served by any registry).
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm
{
    /// <summary>AutoWireViewModel="True" sets the view's DataContext to its view model, found by
    /// ViewModelLocationProvider and built by the container.</summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is true) Wire((FrameworkElement)d);
        }

        /// <summary>Wires a view that the container made, unless it already has a DataContext or
        /// opts out with AutoWireViewModel="False".</summary>
        public static void AutoWire(object view)
        {
            if (view is FrameworkElement element && element.DataContext == null && GetAutoWireViewModel(element) != false)
                Wire(element);
        }

        private static void Wire(FrameworkElement view)
        {
            var viewModelType = ViewModelLocationProvider.GetViewModelType(view.GetType());
            if (viewModelType != null) view.DataContext = ContainerLocator.Current.Resolve(viewModelType);
        }
    }
}

namespace Prism.Ioc
{
    using Prism.Mvvm;

    public static class NavigationRegistrationExtensions
    {
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry) =>
            registry.RegisterForNavigation(typeof(TView), typeof(TView).Name);

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            return registry.RegisterForNavigation(typeof(TView), name);
        }

        /// <summary>A dialog is found by its name, the view's type name when none is given.</summary>
        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name = null) =>
            registry.RegisterForNavigation<TView, TViewModel>(name ?? typeof(TView).Name);
    }
}
