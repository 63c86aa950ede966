// Stand-in for Prism.Core's Prism.Ioc (Prism is not served by any registry): the container
// abstraction Posh registers and resolves through, with the members Posh calls.
namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);
}

public interface IContainerRegistry
{
    IContainerRegistry Register(Type from, Type to);
    IContainerRegistry Register(Type type, Func<IContainerProvider, object> factory);
    IContainerRegistry RegisterSingleton(Type from, Type to);
    IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factory);
    IContainerRegistry RegisterInstance(Type type, object instance);
    IContainerRegistry RegisterForNavigation(Type view, string name);
}

public interface IContainerExtension : IContainerProvider, IContainerRegistry
{
    object Resolve(Type type, string name);
}

/// <summary>Tells which type is registered under a name (the view of a navigation name).</summary>
public interface IContainerInfo
{
    Type GetRegistrationType(string key);
}

public static class ContainerLocator
{
    public static IContainerExtension Current { get; private set; }

    public static void SetContainerExtension(IContainerExtension container) => Current = container;
}

public static class ContainerExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

    public static IContainerRegistry Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));

    public static IContainerRegistry Register<T>(this IContainerRegistry registry, Func<IContainerProvider, object> factory) =>
        registry.Register(typeof(T), factory);

    public static IContainerRegistry RegisterSingleton(this IContainerRegistry registry, Type type) => registry.RegisterSingleton(type, type);

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
        registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry, Func<IContainerProvider, object> factory) =>
        registry.RegisterSingleton(typeof(T), factory);

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry, Func<object> factory) =>
        registry.RegisterSingleton(typeof(T), _ => factory());

    public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) => registry.RegisterInstance(typeof(T), instance);
}
