using System.Linq;

namespace Arction.Wpf.ChartingMVVM.Views.ViewRound
{
    /// <summary>
    /// Event arguments for feedback, when series title (box) is moved by device.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series to which moved title box belongs to.
        /// </summary>
        public DraggableObject Series;
    }

    // Before events.

    /// <summary>
    /// Base arguments for events, which occur BEFORE changing property.
    /// </summary>
    public class BeforePropChangeEventArgs<T> : ChartEventArgs
    {
        /// <summary>
        /// Cancel property value change from occurring.
        /// </summary>
        public bool Cancel = false;

        /// <summary>
        /// Current value.
        /// </summary>
        public T OldValue;
        /// <summary>
        /// New value.
        /// </summary>
        public T NewValue;

        /// <summary>
        /// The constructor is internal, so only derived event types in this assembly can be created
        /// directly.
        /// </summary>
        internal BeforePropChangeEventArgs()
        {
        }
    }
    /// <summary>
    /// Defines event arguments for panning events, which happen BEFORE view is panned.
    /// </summary>
    public class BeforePanningRoundEventArgs : BeforePropChangeEventArgs<PointUnitCircle>
    {
        /// <summary>
        /// Setting Cancel keeps the pan from happening; NewValue holds the requested center.
        /// </summary>
        public BeforePanningRoundEventArgs()
        {
        }
    }
    /// <summary>
    /// Defines event arguments for zooming events, which happen BEFORE view is zoomed.
    /// </summary>
    public class BeforeZoomingRoundEventArgs : BeforePropChangeEventArgs<float>
    {
        /// <summary>
        /// Setting Cancel keeps the zoom from happening; OldValue and NewValue hold the zoom as
        /// float.
        /// </summary>
        public BeforeZoomingRoundEventArgs()
        {
        }
    }



    // After events.

    /// <summary>
    /// Base arguments for events, which occur AFTER property change.
    /// </summary>
    public class AfterPropChangeEventArgs<T> : ChartEventArgs
    {
        /// <summary>
        /// Cancel rendering this frame.
        /// </summary>
        public bool CancelRendering = false;

        /// <summary>
        /// Previous value.
        /// </summary>
        public T OldValue;
        /// <summary>
        /// New value.
        /// </summary>
        public T NewValue;

        /// <summary>
        /// The change has already been made here; CancelRendering only skips drawing the current
        /// frame and does not undo the change.
        /// </summary>
        internal AfterPropChangeEventArgs()
        {
        }
    }
    /// <summary>
    /// Defines event arguments for zooming events, which happen AFTER view is zoomed.
    /// </summary>
    public class ZoomedRoundEventArgs : AfterPropChangeEventArgs<float>
    {
        public ZoomedRoundEventArgs()
        {
        }
    }
    /// <summary>
    /// Defines event arguments for panning events, which happen AFTER view is panned.
    /// </summary>
    public class PannedRoundEventArgs : AfterPropChangeEventArgs<PointUnitCircle>
    {
        public PannedRoundEventArgs()
        {
        }
    }
}
