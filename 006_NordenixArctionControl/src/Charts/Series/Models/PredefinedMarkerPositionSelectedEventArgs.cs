using Nordenix.Common.CascadeProcessing;
using System;

namespace Nordenix.Arction.Control.Charts.Series.Models
{
    /// <summary>
    /// Event data for a predefined marker position selection.
    /// Carries the marker definition along with the relative and absolute time offsets.
    /// </summary>
    public class PredefinedMarkerPositionSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Properties are not validated; SecondsAgo and PositionSeconds are set independently.
        /// </summary>
        public PredefinedLiveMarkerDefinition Definition { get; set; }
        public double SecondsAgo { get; set; }
        public double PositionSeconds { get; set; }
    }
}
