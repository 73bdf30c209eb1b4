/*
 * Bundle of services handed to BaseViewManager, holding only the settings service.
 */
using Nordenix.Common.Scenarios.Interfaces;
using Prism.Ioc;

namespace Nordenix.Common.Scenarios.ViewManagers
{
    public class BaseViewServices
    {
        public IBaseSettingsService SettingsService { get; set; }
    }
}
