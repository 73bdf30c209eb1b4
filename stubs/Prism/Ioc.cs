// Stand-in for Prism.Ioc (Prism library): the container abstraction that the programs register into and resolve from.
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        /// <summary>
        /// Only unnamed resolution exists here; Prism's IContainerProvider also resolves by
        /// registration name and with override parameters.
        /// </summary>
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes);
        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class ContainerLocator
    {
        public static IContainerExtension Container { get; private set; }

        public static IContainerProvider Current => Container;

        public static void SetContainerExtension(IContainerExtension container) => Container = container;
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<T>(this IContainerRegistry registry, Func<IContainerProvider, object> factoryMethod)
            => registry.Register(typeof(T), factoryMethod);

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
            => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterManySingleton<T>(this IContainerRegistry registry, params Type[] serviceTypes)
            => registry.RegisterManySingleton(typeof(T), serviceTypes);
    }
}
