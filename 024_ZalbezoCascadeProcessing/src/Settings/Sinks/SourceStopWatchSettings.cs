using Zalbezo.CascadeProcessing.Engines.Sinks;
using Zalbezo.CascadeProcessing.Contracts;

namespace Zalbezo.CascadeProcessing.Settings.Sinks
{
    /// <summary>
    /// A StopWatch block compatible with a sample based source. 
    /// The output of the source stopwatch edge calculates the time based in the number of samples of the source block and the source block sampling rate.
    /// </summary>
    public class SourceStopWatchSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "A stopwatch block that tracks how much time has passed since the start of the session.\n" +
            "This stopwatch counts the sampling rate and the generated number of samples of a source block to calculate the elapsed time.\n" +
            "Connect this block to a source to track the time referenced to that source.\n" +
            "The output of this block is the elapsed time in seconds.";
        
        /// <exclude />
        public override bool HasIndicator => true;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => false;

        /// <summary>
        /// Stop watch display option (hour and split seconds are optional).
        /// </summary>
        [System.ComponentModel.Description("Stop watch display option (hour and split seconds are optional)")]
        public StopWatchDisplayOption StopWatchDisplayOption { get; set; }

        /// <exclude />
        public override ProcessingBlockLabels OutputLabels => new ProcessingBlockLabels
            { RowLabels = new[] { Tag + " Time" } };

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new SourceStopWatchEngine(this);

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // Any display option is accepted.
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            // Shows minutes and seconds unless another option is chosen.
            StopWatchDisplayOption = StopWatchDisplayOption.MinuteSecond;
        }
    }
}
