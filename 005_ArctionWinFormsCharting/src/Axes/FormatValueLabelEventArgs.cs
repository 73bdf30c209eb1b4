namespace Arction.WinForms.Charting.Axes
{
    using Arction.WinForms.Charting.Annotations;

    /// <summary>
    /// FormatValueLabel event arguments.
    /// </summary>
    public class FormatValueLabelEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Axis.
        /// </summary>
        public AxisBase Axis;
        /// <summary>
        /// Values.
        /// </summary>
        public double Value;

        /// <summary>
        /// Constructor block for ::FormatValueLabelEventArgs
        /// </summary>
        public FormatValueLabelEventArgs()
        {
            // Null and NaN mean that no axis or value has been supplied yet.
            Axis = null;
            Value = double.NaN;
        }
    }
}
