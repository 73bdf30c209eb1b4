/*
 * Holds a device's protocol type, reference mode, sampling rate and channel names as settable
 * properties.
 */
using System;

namespace Zalbezo.Common.DataTypes.Devices.Ralvidor
{
	public class RalvidorDeviceSpecification
	{
		public Ralvidor64ProtocolType Protocol { get; set; }
		public ReferenceMode ReferenceMode { get; set; }
		public Double SamplingRate { get; set; }
		public String[] ChannelNames { get; set; }
	}
}
