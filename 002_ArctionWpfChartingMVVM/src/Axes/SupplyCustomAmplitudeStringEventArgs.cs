namespace Arction.Wpf.ChartingMVVM.Axes
{
	/// <summary>
	/// Event data for formatting an amplitude label. The handler reads Value and writes
	/// ValueAsString.
	/// </summary>
	public class SupplyCustomAmplitudeStringEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Real axis value
		/// </summary>
		public double Value;

		/// <summary>
		/// User can specify string value for the axis ticks and values.
		/// </summary>
		public string ValueAsString;

		/// <summary>
		/// NaN marks that no value is set yet. The empty string is what is left when the handler
		/// supplies no text.
		/// </summary>
		public SupplyCustomAmplitudeStringEventArgs()
		{
			Value = double.NaN;
			ValueAsString = "";
		}
	}
}
