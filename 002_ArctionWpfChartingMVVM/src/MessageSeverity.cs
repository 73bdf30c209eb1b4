/*
 * Severity levels ranked by explicit numbers that rise in steps of ten from Debug at 10 to
 * Critical at 60. A larger value always means a more severe level, so levels can be compared
 * numerically.
 */
using System.Linq;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Severity levels for ChartMessage
	/// </summary>
	[System.ComponentModel.Description("Severity levels for ChartMessage")]
	public enum MessageSeverity
	{
		/// <summary>
		/// Zero sits below every real level, so as a floor no message falls under it.
		/// </summary>
		[System.ComponentModel.Description("NoMinimumLevel is only used in setting ChartMessageMinimumLevel to allow all messages to be sent to the user. Should not be used in ChartMessage events as this will cause a warning.")]
		NoMinimumLevel = 0,

		[System.ComponentModel.Description("Debug message. The user is usually not interested in this.")]
		Debug = 10,

		[System.ComponentModel.Description("Information, not an error. Should not require any actions from the user. Some incorrect usage of LightningChart has happened. ")]
		Information = 20,

		[System.ComponentModel.Description("Warning, not an error. User action might be required.")]
		Warning = 30,

		[System.ComponentModel.Description("An error happened that should have been recovered. User action might be required. User must listen to ChartMessage events or the message will be thrown as an exception.")]
		RecoverableError = 40,

		[System.ComponentModel.Description("An error happened in the application that the chart couldn't recover from. User must listen to ChartMessage events or the message will be thrown as an exception.")]
		UnrecoverableError = 50,

		/// <summary>
		/// The highest value; a new level fits between two existing ones by taking an unused number
		/// inside a gap of ten.
		/// </summary>
		[System.ComponentModel.Description("Critical error, will result in an exception in all cases.")]
		Critical = 60
	}
}
