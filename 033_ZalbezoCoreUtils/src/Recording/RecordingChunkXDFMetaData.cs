/*
 * Holds what reading an XDF recording yields besides samples: the EEG stream description and
 * timestamps, the string events stream, and a starting time.
 */
using Zalbezo.CoreUtils.Lsl;
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.Recording
{
    public class RecordingChunkXDFMetaData<T> where T : LSLStreamInfoBase
    {
        public LSLStreamInfo EEGStreamInfo { get; set; }

        public List<double> EEGTimeStamps { get; set; }

        public LSLStream<string, T> EventsStream { get; set; }

        public double StartingTime { get; set; }
    }
}
