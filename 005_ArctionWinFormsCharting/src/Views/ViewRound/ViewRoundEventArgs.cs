using Arction.WinForms.Charting.Views.ViewRound;

// ReSharper disable once CheckNamespace
namespace Arction.WinForms.Charting.Views.ViewRound 
{
    /// <summary>
    /// Series is a public field set by the legend box before raising; it is whatever object the
    /// caller passed, including null.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Gets series.
        /// </summary>
        public DraggableObject Series;
    }

    /// <summary>
    /// Arguments for BeforePropChange events.
    /// </summary>
    public class BeforePropChangeEventArgs<T> : ChartEventArgs
    {
        /// <summary>
        /// Gets or sets whether the change should be canceled.
        /// </summary>
        public bool Cancel;

        /// <summary>
        /// Gets old value.
        /// </summary>
        public T OldValue;
        /// <summary>
        /// Gets new value.
        /// </summary>
        public T NewValue;
        /// <summary>
        /// The internal constructor means only the library creates these arguments. Handlers set
        /// Cancel to veto the change.
        /// </summary>
        internal BeforePropChangeEventArgs()
        {
        }
    }

    /// <summary>
    /// Arguments for BeforePanningRound event.
    /// </summary>
    public class BeforePanningRoundEventArgs : BeforePropChangeEventArgs<PointUnitCircle>
    {
    }

    /// <summary>
    /// Arguments for BeforeZoomingRound event.
    /// </summary>
    public class BeforeZoomingRoundEventArgs : BeforePropChangeEventArgs<float>
    {
    }

    /// <summary>
    /// Arguments for AfterPropChange events.
    /// </summary>
    public class AfterPropChangeEventArgs<T> : ChartEventArgs
    {
        /// <summary>
        /// Gets or sets whether chart redraw should be canceled.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// Gets old value.
        /// </summary>
        public T OldValue;
        /// <summary>
        /// Gets new value.
        /// </summary>
        public T NewValue;
        /// <summary>
        /// Handlers can set CancelRendering to skip the redraw that would follow this completed
        /// change.
        /// </summary>
        internal AfterPropChangeEventArgs()
        {
        }
    }

    /// <summary>
    /// Arguments for Zoomed event.
    /// </summary>
    public class ZoomedRoundEventArgs : AfterPropChangeEventArgs<float>
    {
    }

    /// <summary>
    /// Arguments for Panned event.
    /// </summary>
    public class PannedRoundEventArgs : AfterPropChangeEventArgs<PointUnitCircle>
    {
    }
}
