/*
 * Event payload telling whether a block has switched to paused.
 */
using System;

namespace Zalbezo.CascadeProcessing
{
    public class PlayPauseEventArgs : EventArgs
    {
        public bool Paused{ get; set; }
    }
}
