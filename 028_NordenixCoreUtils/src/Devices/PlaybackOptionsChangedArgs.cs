/*
 * Event arguments that tell whether playback is the selected source and give the file's total
 * length.
 */
using System;

namespace Nordenix.CoreUtils.Devices
{
    public class PlaybackOptionsChangedArgs : EventArgs
    {
        public bool IsPlayback { get; set; }
        public int TotalTimeLength { get; set; }
    }
}
