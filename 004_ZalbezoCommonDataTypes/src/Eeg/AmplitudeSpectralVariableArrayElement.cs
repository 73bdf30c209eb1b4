using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Eeg
{
	/// <summary>
	/// Results for a single point in an array of Amplitude Spectral Variables
	/// </summary>
	public class AmplitudeSpectralVariableArrayElement
	{
		/// <summary>
		/// One element pairs a band with a 10-20 channel.
		/// </summary>
		public EEGBand Band { get; set; }
		public Channels1020 Channel { get; set; }
	}
}
