/*
 * Holds shared playback state: whether media is playing, and the current interval, which starts at
 * 0 to 0. Every assignment to MediaPlaying raises MediaPlayingChangedEvent with null arguments,
 * even when the value does not change.
 */
using Zalbezo.CoreUtils.Helpers;
using MelroTor.Presenter.Interfaces;
using MelroTor.Presenter.Models;
using System;

namespace Nordenix.Common.WPF.Services;

public class MediaService : IMediaService
{
    private bool _mediaPlaying;

    public event EventHandler MediaPlayingChangedEvent;

    public MediaService()
    {
        CurrentInterval = new IntervalDouble(0, 0);
    }

    public bool MediaPlaying
    {
        get => _mediaPlaying;
        set
        {
            _mediaPlaying = value;
            MediaPlayingChangedEvent?.Invoke(this, null);
        }
    }

    public IntervalDouble CurrentInterval { get; set; }
}
