/*
 * Exposes the recording service's channel names to the chart styling toolbar, querying the service
 * again on every property read.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace MelroTor.WPF.Models.ViewManagers.Toolbars
{
    public class ChartStylingViewManager : NFViewManagerBase
    {
        public string[] ChannelNames => this.Services.RecordingService.GetChannelNames();


        public ChartStylingViewManager(NFServices services) : base(services)
        {
        }
    }
}
