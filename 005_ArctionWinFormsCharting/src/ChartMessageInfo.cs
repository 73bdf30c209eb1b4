using System;
using Arction.WinForms.Charting;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Information composing the actual error, failure, warning or notification chart message. <para/>
	/// </summary>
	public struct ChartMessageInfo
	{
		/// <summary>
		/// Gets or sets the severity of the chart message.
		/// </summary>
		public MessageSeverity MessageSeverity;

		/// <summary>
		/// Gets or sets the type of the chart message.
		/// </summary>
		public MessageType MessageType;

		/// <summary>
		/// Gets or sets the details of the message.
		/// </summary>
		public string Details;

		/// <summary>
		/// Gets or sets the timestamp of the message.
		/// </summary>
		public DateTime TimeStamp;

		/// <summary>
		/// Gets or sets the <see cref="LightningChart"/> instance from which the message was triggered from.
		/// </summary>
		public LightningChart Chart;

		/// <summary>
		/// Gets or sets the source of the message like the chart object. <para/>
		/// </summary>
		public object Source;

		/// <summary>
		/// Gets or sets the description of the message.
		/// </summary>
		public string Description;

		/// <summary>
		/// Gets or sets the stack trace of error if MessageType is Error.
		/// </summary>
		public string StackTrace;

		/// <summary>
		/// Gets or sets the inner exception thrown if MessageType is Error and thrown exception is an internal error.
		/// </summary>
		public Exception InternalError;

		/// <summary>
		/// Gets the string representation of the <see cref="ChartMessageInfo"/>. 
		/// </summary>
		public override string ToString()
		{
			// The text is built by a shared formatter from this struct's values, with a leading
			// line break so it follows the previous section on a new line.
			return ChartTools.wxpmp(Environment.NewLine + eexkz.snhnm(56929), this);
		}
	}
}
