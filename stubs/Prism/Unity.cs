// Stand-in for Prism.Unity (Prism library): the container hands on to the served Unity container.
using System;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension() : this(new UnityContainer()) { }

        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
            Instance.RegisterInstance(typeof(IContainerExtension), null, this, new ContainerControlledLifetimeManager());
            Instance.RegisterInstance(typeof(IContainerProvider), null, this, new ContainerControlledLifetimeManager());
            Instance.RegisterInstance(typeof(IContainerRegistry), null, this, new ContainerControlledLifetimeManager());
        }

        public IUnityContainer Instance { get; }

        public object Resolve(Type type) => Instance.Resolve(type, null);

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);

        public IContainerRegistry Register(Type from, Type to) => Register(from, to, null);

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name, new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            Instance.RegisterFactory(type, null, (c, t, n) => factoryMethod(this), new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterType(from, to, null, new ContainerControlledLifetimeManager());
            return this;
        }

        /// <summary>Every service type resolves to the one instance of <paramref name="type"/>.</summary>
        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
        {
            Instance.RegisterType(type, type, null, new ContainerControlledLifetimeManager());
            foreach (var serviceType in serviceTypes)
                Instance.RegisterFactory(serviceType, null, (c, t, n) => c.Resolve(type, null), new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, null, instance, new ContainerControlledLifetimeManager());
            return this;
        }
    }

    public abstract class PrismApplication : PrismApplicationBase
    {
        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }
}
