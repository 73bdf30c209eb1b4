/*
 * Passes the filtering toolbar's choices straight to the shared data processing service: the basic
 * filter options and the bypass flag. It keeps no state of its own, so the service is the only
 * place these settings live.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.DataProcessing;
using System.Windows;

namespace MelroTor.WPF.Models.ViewManagers.Toolbars
{
    public class FilteringAndMontageToolbarViewManager : NFViewManagerBase
    {
        public FilteringAndMontageToolbarViewManager(NFServices services) : base(services)
        {

        }

        public void SetFilteringOptions(BasicFilteringOptions options)
        {
            Services.DataProcessingService.SetFilteringOptions(options);
        }

        internal void UpdateByPassingOption(bool v)
        {
            Services.DataProcessingService.UpdateByPassingOption(v);
        }
    }
}
