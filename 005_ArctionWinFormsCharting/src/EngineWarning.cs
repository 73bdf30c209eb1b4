/*
 * Holds one warning reported by the rendering engine as a value struct, and converts the engine's
 * own warning struct into it.
 */
using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Warnings available for LightningChart .NET and the underlying graphics engine.
	/// </summary>
	public struct EngineWarning
	{
		public MessageSeverity MessageSeverity;
		public Arction.RenderingDefinitions.EngineMessageType MessageType;
		public string Description;
		public string Details;
		public DateTime TimeStamp;


		/// <summary>
		/// The cast is explicit, so callers must write it. It builds a new value from the source's
		/// message type, description, details and time stamp.
		/// </summary>
		public static explicit operator EngineWarning(Arction.RenderingDefinitions.EngineWarning src)
		{
			return new EngineWarning
			{
				MessageType = src.MessageType,
				Description = src.Description,
				Details = src.Details,
				TimeStamp = src.TimeStamp
			};
		}
	}

}
