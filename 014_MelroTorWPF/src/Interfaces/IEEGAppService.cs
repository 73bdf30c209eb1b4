/*
 * Extends the app service contract with a setter and getter for the list of channel view types.
 */
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.WPF.Interfaces;

namespace MelroTor.WPF.Interfaces
{
    public interface IEEGAppService : IAppService
    {
        void SetChannelViewTypes(List<ChannelViewType> channelViewTypes);

        List<ChannelViewType> GetChannelViewTypes();
    }
}
