// Stand-in for Prism.Modularity (Prism library): modules that the application registers and initializes.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }

    public interface IModuleCatalog
    {
        IEnumerable<Type> Modules { get; }
        IModuleCatalog AddModule<T>() where T : IModule;
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public IEnumerable<Type> Modules => _modules;

        public IModuleCatalog AddModule<T>() where T : IModule
        {
            // A type added twice stays listed twice; Prism's catalog rejects duplicate module
            // names.
            _modules.Add(typeof(T));
            return this;
        }
    }
}
