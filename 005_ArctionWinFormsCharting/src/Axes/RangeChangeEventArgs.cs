namespace Arction.WinForms.Charting.Axes
{
    using Arction.WinForms.Charting.Annotations;

    /// <summary>
    /// Axis.RangeChange event arguments.
    /// </summary>
    public abstract class RangeChangedBaseEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Cancels range change.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// New range's maximum value.
        /// </summary>
        public double NewMax;

        /// <summary>
        /// New range's minimum value.
        /// </summary>
        public double NewMin;

        /// <summary>
        /// Constructor block for ::RangeChangedBaseEventArgs
        /// </summary>
        public RangeChangedBaseEventArgs()
        {
            // Handlers set this to true to suppress rendering for this change.
            CancelRendering = false;
            // NaN until the raiser fills in the new range, so an unset range can be detected.
            NewMax = double.NaN;
            NewMin = double.NaN;
        }
    }

    /// <summary>
    /// Axis.RangeChange event arguments.
    /// </summary>
    public class RangeChangedEventArgs : RangeChangedBaseEventArgs
    {
        /// <summary>
        /// Axis.
        /// </summary>
        public AxisBase Axis;

        /// <summary>
        /// Constructor block for ::RangeChangedEventArgs
        /// </summary>
        public RangeChangedEventArgs()
        {
            Axis = null;
        }
    }

    /// <summary>
    /// Axis.RangeChange event arguments.
    /// </summary>
    public class RangeChangedPolarEventArgs : RangeChangedBaseEventArgs
    {
        /// <summary>
        /// Axis.
        /// </summary>
        public AxisPolarBase Axis;

        /// <summary>
        /// Constructor block for ::RangeChangedPolarEventArgs
        /// </summary>
        public RangeChangedPolarEventArgs()
        {
            Axis = null;
        }
    }

    /// <summary>
    /// Axis.RangeChange event arguments.
    /// </summary>
    public class RangeChangedSmithEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Cancels rendering of the range change.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// Axis.
        /// </summary>
        public AxisSmithBase Axis;

        /// <summary>
        /// New reference value.
        /// </summary>
        public double NewReferenceValue;

        /// <summary>
        /// Constructor block for ::RangeChangedSmithEventArgs
        /// </summary>
        internal RangeChangedSmithEventArgs(AxisSmithBase axis, double refValue)
        {
            // Only the library can create these; handlers receive them already filled in.
            this.Axis = axis;
            NewReferenceValue = refValue;
        }
    }
}
