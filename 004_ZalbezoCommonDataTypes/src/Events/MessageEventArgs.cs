/*
 * Defines two event argument types: one with a message fixed at construction, and one with a
 * progress percent and an optional message, both settable later.
 */
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Events
{
    using System;

    /// <summary>
    /// Event Args for messages passed among the Zalbezo System
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// The message
        /// </summary>
		public String Message { get; private set; }

	    public MessageEventArgs( String message )
	    {
		    Message = message;
	    }
    }

	public class ZalbezoProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Percent is not range-checked; any int is kept as given.
		/// </summary>
		public int Percent { get; set; }
		public String Message { get; set; }

		/// <summary>
		/// Leaves Percent at 0 and Message null.
		/// </summary>
		public ZalbezoProgressEventArgs()
		{
			
		}

		
		public ZalbezoProgressEventArgs( int percent )
		{
			Percent = percent;
		}

		public ZalbezoProgressEventArgs( int percent, String message )
		{
			Percent = percent;
			Message = message;
		}
	}
}
