/*
 * Creates view managers by reflection and hands each of them one shared BaseViewServices holding
 * the settings service.
 */
using Nordenix.Common.Scenarios.ViewManagers;
using Nordenix.Common.Scenarios.Interfaces;
using Prism.Ioc;
using System;

namespace Nordenix.Common.WPF.Models.DocumentManagers
{
    public class BaseDocumentManager
    {
        private readonly BaseViewServices _viewServices;

        public BaseDocumentManager()
        {
            // The settings service is resolved from Prism's global ContainerLocator, so the
            // container must be initialised before this constructor runs.
            _viewServices = new BaseViewServices()
            {
                SettingsService = ContainerLocator.Current.Resolve<IBaseSettingsService>()
            };
        }

        public virtual BaseViewManager GenerateViewManager(Type viewManagerType)
        {
            // viewManagerType needs a constructor that accepts BaseViewServices. The "as" cast
            // gives null if the created object is not a BaseViewManager.
            var viewManager = Activator.CreateInstance(viewManagerType, _viewServices) as BaseViewManager;

            return viewManager;
        }
    }
}
