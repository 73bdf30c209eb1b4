/*
 * Pairs two Channels1020 values as Channel1 and Channel2.
 */
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Eeg
{
	public class CorrelationSpectralVariableArrayElement
	{
		public Channels1020 Channel1 { get; set; }
		public Channels1020 Channel2 { get; set; }
	}
}
