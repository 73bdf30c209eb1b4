// Stand-in for Prism's application base (Prism library): the start order that the programs' App classes override.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        private IContainerExtension _containerExtension;
        private IModuleCatalog _moduleCatalog;

        public IContainerProvider Container => _containerExtension;

        /// <summary>
        /// Creates the container, registers the shared services and the program's types, creates the shell,
        /// initializes the modules, then calls OnInitialized, which shows the shell.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _containerExtension = CreateContainerExtension();
            ContainerLocator.SetContainerExtension(_containerExtension);
            _moduleCatalog = new ModuleCatalog();
            _containerExtension.RegisterInstance(typeof(IModuleCatalog), _moduleCatalog);
            _containerExtension.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            _containerExtension.RegisterSingleton(typeof(IRegionManager), typeof(RegionManager));

            RegisterTypes(_containerExtension);
            ConfigureModuleCatalog(_moduleCatalog);

            var shell = CreateShell();
            if (shell != null) MainWindow = shell;

            foreach (var moduleType in _moduleCatalog.Modules)
            {
                var module = (IModule)_containerExtension.Resolve(moduleType);
                module.RegisterTypes(_containerExtension);
                module.OnInitialized(_containerExtension);
            }

            OnInitialized();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }
    }
}
