/*
 * Choices for combining channels into output: their mean, all of them, or their sum, each with
 * Description display text.
 */
using System.ComponentModel;

namespace Zalbezo.CascadeProcessing.Settings.SignalManipulation
{
    public enum CombineScheme
    {
        [Description("Output Mean of the Channels")]
        OutputMeanoftheChannels,
        [Description("Output All Channels")]
        OutputAllChannels,
        [Description("Output Sum Of the Channels")]
        OutputSumOftheChannels
    }
}
