/*
 * Holds one lazily created, process-wide instance that gives out the current IServiceProvider. It
 * starts with a default ServiceProvider, and callers can swap it at any time through
 * SetNewServiceProvider.
 */
using System;

namespace SelbeLor.Services
{
    public class CoreServicesProvider
    {
        #region Lazy creation of singleton
        private static Lazy<CoreServicesProvider> instance = new Lazy<CoreServicesProvider>(() =>
        {
            return new CoreServicesProvider();
        });
        #endregion
        private CoreServicesProvider() { }

        private IServiceProvider serviceProvider = new ServiceProvider();

        /// <summary>
        /// Replaces the shared provider. Only reads of Provider made after this call see the new
        /// one.
        /// </summary>
        public void SetNewServiceProvider(IServiceProvider provider)
        {
            serviceProvider = provider;
        }

        public IServiceProvider Provider => serviceProvider;

        public static CoreServicesProvider Instance => instance.Value;
    }
}
