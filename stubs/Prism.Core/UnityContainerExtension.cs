// Stand-in for Prism.Unity's container extension: Prism's registry and provider over the
// served Unity 5.11 container.
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity;

public class UnityContainerExtension : IContainerExtension, IContainerInfo
{
    public UnityContainerExtension() : this(new UnityContainer()) { }

    public UnityContainerExtension(IUnityContainer container)
    {
        Instance = container;
        Instance.RegisterInstance<IContainerProvider>(this);
        Instance.RegisterInstance<IContainerRegistry>(this);
        Instance.RegisterInstance<IContainerExtension>(this);
    }

    public IUnityContainer Instance { get; }

    /// <summary>
    /// A failed resolution surfaces here as Unity's own exception, whereas Prism.Unity wraps it in
    /// a ContainerResolutionException.
    /// </summary>
    public object Resolve(Type type) => Instance.Resolve(type);

    public object Resolve(Type type, string name) => Instance.Resolve(type, name);

    public IContainerRegistry Register(Type from, Type to)
    {
        Instance.RegisterType(from, to);
        return this;
    }

    public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factory)
    {
        Instance.RegisterFactory(type, _ => factory(this));
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to)
    {
        Instance.RegisterSingleton(from, to);
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factory)
    {
        Instance.RegisterFactory(type, _ => factory(this), new ContainerControlledLifetimeManager());
        return this;
    }

    public IContainerRegistry RegisterInstance(Type type, object instance)
    {
        Instance.RegisterInstance(type, instance);
        return this;
    }

    /// <summary>Views are resolved by their navigation name as plain objects.</summary>
    public IContainerRegistry RegisterForNavigation(Type view, string name)
    {
        Instance.RegisterType(typeof(object), view, name);
        return this;
    }

    public Type GetRegistrationType(string key) =>
        Instance.Registrations.FirstOrDefault(r => r.Name == key && r.RegisteredType == typeof(object))?.MappedToType;
}
