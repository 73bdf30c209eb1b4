/*
 * Default provider that builds a single WPF message box service when it is constructed.
 */
using Zalbezo.CoreUtils.Services.Interfaces;

namespace SelbeLor.Services
{
    public class ServiceProvider : IServiceProvider
    {
        public IMessageBoxService MessageBoxService => messageBoxService;
        private IMessageBoxService messageBoxService = new Zalbezo.Common.WPF.Services.ZalbezoWpfMessageBoxService();
    }
}
