/*
 * Base class for view managers. It takes the settings service from a services bundle at
 * construction, and its virtual Dispose does nothing so subclasses can override it.
 */
using Nordenix.Common.Scenarios.Interfaces;
using Prism.Ioc;
using System;

namespace Nordenix.Common.Scenarios.ViewManagers
{
    public class BaseViewManager : IDisposable
    {
        protected readonly IBaseSettingsService SettingsService;

        public BaseViewManager(BaseViewServices viewServices)
        {
            SettingsService = viewServices.SettingsService;
        }

        public virtual void Dispose()
        {
        }
    }
}
