/*
 * Carries the description of a stream that LSLEEGInlet has just resolved, sent with its
 * StreamResolved event.
 */
using System;

namespace Zalbezo.CoreUtils.Lsl
{
    public class StreamResolvedEventArgs : EventArgs
    {
        public LSLStreamInfo StreamInfo { get; set; }
    }
}
