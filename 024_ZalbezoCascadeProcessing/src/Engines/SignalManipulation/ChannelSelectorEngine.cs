/*
 * Passes on only the rows (channels) of the first input matrix that are listed in
 * SelectedChannels.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;

namespace Zalbezo.CascadeProcessing.Engines.SignalManipulation
{
    public class ChannelSelectorEngine : ProcessingBlockBase
    {
        public ChannelSelectorEngine(ProcessingBlockSettingsBase settings)
            : base(settings)
        {

        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            // Settings are read on every call, so a changed selection applies from the next chunk.
            return inputdata[0].GetRows(((ChannelSelectorBlockSettings)Settings).SelectedChannels);
        }
    }
}
