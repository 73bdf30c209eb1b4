namespace Arction.WinForms.Charting.Axes
{
    using Arction.WinForms.Charting.Annotations;
    /// <summary>
    /// SupplyCustomAmplitudeString event arguments.
    /// </summary>
    public class SupplyCustomAmplitudeStringEventArgs : ChartEventArgs
    {
        public double Value;

        /// <summary>
        /// Initially empty. A handler can fill it in to supply the label text for Value.
        /// </summary>
        public string ValueAsString;

        /// <summary>
        /// Constructor block for ::SupplyCustomAmplitudeStringEventArgs
        /// </summary>
        public SupplyCustomAmplitudeStringEventArgs()
        {
            Value = double.NaN;
            ValueAsString = "";
        }
    }

    /// <summary>
    /// AngleChanged event arguments.
    /// </summary>
    public sealed class AngleChangedEventArgs : ChartEventArgs
    {
        public AxisRoundBase Axis;
        /// <summary>
        /// NaN until the raiser sets the new angle.
        /// </summary>
        public double Angle = double.NaN;

        /// <summary>
        /// Constructor block for ::AngleChangedEventArgs
        /// </summary>
        public AngleChangedEventArgs()
        {
        }
    }

    /// <summary>
    /// SupplyCustomAngleString event arguments.
    /// </summary>
    public class SupplyCustomAngleStringEventArgs : ChartEventArgs
    {
        public double Angle;

        public string AngleAsString;

        /// <summary>
        /// NaN means that no label rotation has been supplied.
        /// </summary>
        public double LabelAngle;

        /// <summary>
        /// Constructor block for ::SupplyCustomAngleStringEventArgs
        /// </summary>
        public SupplyCustomAngleStringEventArgs()
        {
            Angle = double.NaN;
            AngleAsString = "";
            LabelAngle = double.NaN;
        }
    }
}
