using System;
using System.Collections.Generic;


namespace Zalbezo.Common.DataTypes.Events
{
	/// <summary>
	/// Event Args class for changes to channel visibility in a waveform view
	/// </summary>
	public class ChannelVisibilityEventArgs
	{
		/// <summary>
		/// ChannelName and Visible describe a single change, while ChannelVisibilities can carry
		/// the state of many channels at once.
		/// </summary>
		public String ChannelName { get; set; }
		public Boolean Visible { get; set; }
		public Dictionary<String, Boolean> ChannelVisibilities { get; set; }
	}
}
