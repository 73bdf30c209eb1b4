/*
 * Lazily fetches the stimulation protocol list from the AI HTTP workflow and caches it for the
 * whole process. A semaphore with one slot lets only one caller fetch, and the cache is checked
 * both before and after taking it.
 */
using Nordenix.Common.Cloud.Models;
using Nordenix.Common.WPF.Interfaces;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.Services
{
    public static class StimProtocolListProvider
    {
        private static readonly System.Threading.SemaphoreSlim _lock = new(1, 1);
        private static List<StimProtocolEntry>? _cache;

        public static async Task<List<StimProtocolEntry>> GetAllAsync()
        {
            // The fast path skips the lock once the cache is filled.
            if (_cache != null)
                return _cache;

            await _lock.WaitAsync();
            try
            {
                // Another caller may have filled the cache while this one waited.
                if (_cache != null)
                    return _cache;

                var workflow = ContainerLocator.Current.Resolve<IAIHttpWorkflow>();
                var url      = System.Configuration.ConfigurationManager.AppSettings["AIBundledFunctionAppUrl"];
                var result   = await workflow.GetStimProtocolList(url);

                // A failure throws and leaves the cache null, so the next call tries again.
                if (!result.IsSuccessful || result.Data == null)
                    throw new Exception("Could not retrieve the stimulation protocol list.", result.Exception);

                // Every caller receives this same list instance.
                _cache = result.Data;

                return _cache;
            }
            finally
            {
                _lock.Release();
            }
        }

    }
}
