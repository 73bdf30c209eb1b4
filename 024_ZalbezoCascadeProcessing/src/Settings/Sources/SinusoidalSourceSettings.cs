/*
 * Describes a source block with no input ports that generates a sine signal from the sampling
 * rate, frequency, amplitude, phase and channel count set here. It creates the source engine with
 * a timer from the services. OutputLabels names one row per channel, and SetDefaults gives a
 * single channel at frequency 10 and sampling rate 250.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sources;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.Sources
{
    public class SinusoidalSourceSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Generates a pure sinus signal with given parameters.";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 0;
        
        /// <exclude />
        public override bool HasOutput => true;

        public int SamplingRate { get; set; }
        
        public double Frequency { get; set; }
        
        public double Amplitude { get; set; }
        
        public double Phase { get; set; }
        
        public int ChannelCount { get; set; }

        /// <exclude />
        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                var labels = new string[ChannelCount];
                // Labels count from zero, so a ChannelCount of 3 gives Ch0, Ch1 and Ch2.
                for (var channelIndex = 0; channelIndex < ChannelCount; channelIndex++)
                    labels[channelIndex] = "Ch" + channelIndex;
                return new ProcessingBlockLabels { RowTitle = "Channels", RowLabels = labels, DataFormat = BlockOutputDataFormat.EachRowIsAChannel };
            }
        }

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new SinusoidalSource(this, services.CreateTimer(), null);


        /// <exclude />
        public override bool Validate(out string msg)
        {
            // The message is cleared first so that the final success path also leaves it set.
            msg = "";
            // The amplitude and frequency checks compare with less than zero, so an amplitude or
            // frequency of exactly 0 passes.
            if (Amplitude < 0)
            {
                msg = "Amplitude can not be less than zero.";
                return false;
            }

            if (Frequency < 0 )
            {
                msg = "Frequency can not be less than zero.";
                return false;
            }

            // ChannelCount must be at least 1. A negative count would also make the label array in
            // OutputLabels throw when it is allocated.
            if (ChannelCount <= 0)
            {
                msg = "There must be at least one channel.";
                return false;
            }
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            SamplingRate = 250;
            Frequency = 10;
            Amplitude = 1;
            Phase = 0;
            ChannelCount = 1;
        }
    }
}
