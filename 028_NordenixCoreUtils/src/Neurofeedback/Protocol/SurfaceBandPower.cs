/*
 * Declares the surface band-power measure: it reports its type and returns help text describing
 * how the measure is used and computed.
 */
using System;
using System.Text;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
	[Serializable]
	public class SurfaceBandPower : BandPowerMeasure
	{
		public override MeasureType Type => MeasureType.SurfaceBandPower;

		public override string GetMeasureInfo()
		{
			var sb = new StringBuilder();
			sb.AppendLine("Surface Band Power Measure covers a wide range of protocol options where you want to encourage or inhibit one or more bands across one or more sites.");
			sb.AppendLine("Set the frequency range, Uptrain/Down-train selection, and the sites you want to use");
			sb.AppendLine("There are also shortcut buttons available to make quick selections. For example, if you push the SMR shortcut button, it will set the F-Min and F-Max to 12 and 15 Hz and select 'Uptrain'.");
			sb.AppendLine("You can also use the other shortcuts, like Delta down, or Beta Up etc.");
			sb.AppendLine("Technical Specification:");
			// The two-second window matches SessionBufLength in NFBControllerLight, and 1 / 2 s
			// gives the stated 0.5 Hz bin spacing. NFBControllerLight computes this measure as the
			// mean power over the selected channels and bins.
			sb.AppendLine("Every ~50ms, the latest 2 second data is passed through a fast Fourier Transform with tapering and the Spectral Power is calculated with 0.5 Hz precision. The spectral power is then averaged across the selected channels and the selected frequency range to calculate the measure.");
			return sb.ToString();
		}
	}
}
