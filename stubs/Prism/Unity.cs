// Stand-in for Prism.Unity (Prism library): the container hands on to the served Unity container.
using System;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public UnityContainerExtension()
        {
            _container.RegisterInstance(typeof(IContainerExtension), null, this, new ContainerControlledLifetimeManager());
            _container.RegisterInstance(typeof(IContainerProvider), null, this, new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Failures surface as Unity's own exceptions; Prism.Unity wraps them in
        /// ContainerResolutionException.
        /// </summary>
        public object Resolve(Type type) => _container.Resolve(type, null);

        public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            _container.RegisterFactory(type, null, (c, t, n) => factoryMethod(this), new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            _container.RegisterType(from, to, null, new ContainerControlledLifetimeManager());
            return this;
        }

        /// <summary>Every service type resolves to the one instance of <paramref name="type"/>.</summary>
        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
        {
            _container.RegisterType(type, type, null, new ContainerControlledLifetimeManager());
            // With no service types, only the type itself is registered; Prism.Unity then
            // registers every interface the type implements.
            foreach (var serviceType in serviceTypes)
                _container.RegisterFactory(serviceType, null, (c, t, n) => c.Resolve(type, null), new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            _container.RegisterInstance(type, null, instance, new ContainerControlledLifetimeManager());
            return this;
        }
    }

    public abstract class PrismApplication : PrismApplicationBase
    {
        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }
}
