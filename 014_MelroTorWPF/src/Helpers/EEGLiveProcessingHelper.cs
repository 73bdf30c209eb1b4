/*
 * Collects the live processing that the currently opened document components need, combining their
 * requests into one value.
 */
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.Interfaces;
using System.Linq;

namespace MelroTor.WPF.Helpers
{
    public static class EEGLiveProcessingHelper
    {
        /// <summary>
        /// Combines the flags of every consumer with OR. For example, one document asking for A and
        /// another asking for B give A | B. With no consumers the result stays None.
        /// </summary>
        public static EEGLiveProcessing GetRequiredLiveProcessing()
        {
            var processing = EEGLiveProcessing.None;
            foreach (var item in DocumentComponentHelper.GetOpenedIDocumentComponentDocuments().OfType<object>())
            {
                var host = item as ILiveComponentHost;
                // For a live-component host, the hosted LiveComponent is asked instead of the host
                // itself.
                var consumer = (host != null ? host.LiveComponent : item) as IEEGLiveProcessingConsumer;
                if (consumer != null)
                    processing |= consumer.RequiredLiveProcessing;
            }
            return processing;
        }
    }
}
