using System.Linq;

namespace Arction.WinForms.Charting.Series3D
{
	/// <summary>
	/// Contains information for the event that allows you to supply a custom string for a 3D surface value in surface trace windows XYZ values.
	/// </summary>
	/// <remarks>To supply a custom value string, change the value of the <see cref="ValueAsString" /> property and assign the object back to the argument.</remarks>
	public class SupplyCustomValueStringEventArgs : ChartEventArgs
	{
		/// <summary>
		/// The <see cref="SeriesBase3D" /> where the event will be raised from.
		/// </summary>
		public SeriesBase3D Series;

		/// <summary>
		/// The z-value of a point that will be supplied.
		/// </summary>
		public double Value = double.NaN;

		/// <summary>
		/// A string representation for the <see cref="Value" />. Change this string to supply a custom value.
		/// </summary>
		public string ValueAsString = null;
	}
}
