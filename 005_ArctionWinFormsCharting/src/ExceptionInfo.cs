using Arction.WinForms.Charting;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// A structure that holds different kinds of exception information.
	/// </summary>
	public struct ExceptionInfo
	{
		/// <summary>
		/// Indicates whether the data gathering was successful.
		/// </summary>
		public bool DataGatheringSuccessful;

		/// <summary>
		/// Gets the chart information in which the exception occured.
		/// </summary>
		public ChartMessageInfo ChartMessageInfo;

		/// <summary>
		/// Gets the system information.
		/// </summary>
		public SystemInfo SystemInfo;

		/// <summary>
		/// Gets the chart control information.
		/// </summary>
		public ChartInfo ChartInfo;

		/// <summary>
		/// Gets the string representation of the <see cref="ExceptionInfo"/>. 
		/// </summary>
		public override string ToString()
		{
			// Sections are appended in a fixed order: message, then system, then chart.
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(ChartMessageInfo.ToString());
			stringBuilder.Append(SystemInfo.ToString());
			stringBuilder.Append(ChartInfo.ToString());
			return stringBuilder.ToString();
		}
	}
}
