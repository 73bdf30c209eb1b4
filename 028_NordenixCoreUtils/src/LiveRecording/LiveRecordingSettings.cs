using System.Collections.Generic;

namespace Nordenix.CoreUtils.LiveRecording
{
    public class LiveRecordingSettings
    {
        /// <summary>
        /// Used unless a caller sets its own file name; every session folder gets a fresh one.
        /// </summary>
        public const string DefaultXdfFileName = "Lab_Recorder_3.xdf";

        /// <summary>Sampling rate of the incoming signal.</summary>
        public int SamplingRate { get; set; }

        /// <summary>Time to cut the incoming data into chunks of that length. 0.04 s Chunks are 25 chunks per second.</summary>
        public int ChunkIntervalMs { get; set; } = 40;

        /// <summary>Channel labels of the incoming signal.</summary>
        public List<string> ChannelLabels { get; set; }

        /// <summary>Session folder created for this recording.</summary>
        public string SessionFolder { get; set; }

        /// <summary>File name of the xdf recording file.</summary>
        public string XdfFileName { get; set; } = DefaultXdfFileName;

        /// <summary>Write the incoming data into the xdf file.</summary>
        public bool Save { get; set; }

        /// <summary>Name of the lsl stream containing the signal.</summary>
        public string SignalStreamName { get; set; }

        /// <summary>Publish the signal as lsl stream at once, without the file buffer and chunking latency.</summary>
        public bool PublishSignalToLsl { get; set; }

        /// <summary>Additional LSL streams to record directly into the file. Empty list means no additional recording.</summary>
        public List<string> AdditionalLslStreamsToRecord { get; set; } = new List<string>();

        /// <summary>Marker stream names. Empty list means no marker recording.</summary>
        public List<string> MarkerStreamNames { get; set; } = new List<string>();

        /// <summary>Name of the marker lsl stream for the predefined markers. Must be contained in <see cref="MarkerStreamNames"/>.</summary>
        public string PredefinedMarkerStreamName { get; set; }

        public LiveRecordingSettings()
        {
        }
    }
}
