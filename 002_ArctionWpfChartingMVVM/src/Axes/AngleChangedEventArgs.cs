namespace Arction.Wpf.ChartingMVVM.Axes
{
	/// <summary>
	/// Indicates which Angle axis has been changed
	/// </summary>
    public sealed class AngleChangedEventArgs : ChartEventArgs
    {
	    /// <summary>
	    /// Axis whose angle changed. Angle stays NaN until it is assigned.
	    /// </summary>
	    public AxisRoundBase Axis;

		public double Angle = double.NaN;
    }
}
