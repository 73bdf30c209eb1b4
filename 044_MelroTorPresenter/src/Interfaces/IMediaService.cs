/*
 * Declares settable media playback state: a playing flag with a change event, plus the current
 * interval.
 */
using System;
using Zalbezo.CoreUtils.Helpers;

namespace MelroTor.Presenter.Interfaces
{
    public interface IMediaService
    {
        event EventHandler MediaPlayingChangedEvent;
        bool MediaPlaying { get; set; }
        IntervalDouble CurrentInterval { get; set; }
    }
}
