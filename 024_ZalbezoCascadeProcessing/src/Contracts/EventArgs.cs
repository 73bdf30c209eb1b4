using Zalbezo.CoreUtils.Lsl;
using System;
using System.Collections.Generic;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public class SourceEndedEventArgs : EventArgs
    {
        /// <summary>
        /// States if the reproduction of the data source mean there is going to be a restart after
        /// </summary>
        public bool Restarting { get; set; }
    }

    public class MessageFromSourceEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class InletResolvedEventArgs : EventArgs
    {
        public double SamplingRate { get; set; }

        public int ChannelCount { get; set; }

        /// <summary>
        /// When false, SamplingRate and ChannelCount should not be relied on.
        /// </summary>
        public bool Success { get; set; }
    }

    public class PauseTimeEventArgs: EventArgs
    {
        /// <summary>
        /// The time is given in the unit the source uses.
        /// </summary>
        public double PauseTime { get; set; }

    }


    public class SavePathEventArgs : EventArgs
    {
        public string SaveFullPath { get; set; }
    }

    public class StreamInfoEventArgs : EventArgs
    {
        public List<LSLStreamInfo> StreamInfos { get; set; }

    }
}
