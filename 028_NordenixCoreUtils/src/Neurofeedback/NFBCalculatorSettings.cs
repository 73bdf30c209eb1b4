/*
 * Adds session folder, sampling rate and channel names to the base settings. It can take the base
 * fields from another settings object, and it writes its own fields plus the protocol to a fixed
 * file in the user's application-data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.Neurofeedback
{
	public class NFBCalculatorSettings : NFBSettings
	{
		public string SessionFolder { get; set; }

		public int SamplingRate { get; set; }

		public List<string> ChannelNames { get; set; }

		public void UpDateFromNFBSettings(NFBSettings settings)
		{
			// Copies only the three base-class fields; the folder, sampling rate and channel names
			// keep their current values.
			UseExistingBaseline = settings.UseExistingBaseline;
			BaselineRecordingLengthSec = settings.BaselineRecordingLengthSec;
			NFBProtocol = settings.NFBProtocol;
		}

		public void ToAppDataBinaryFile()
		{
			string appdataFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"NFNeurofeedbackSettings.bin");

			// FileMode.Create replaces any earlier file, so only the settings from the last call
			// remain.
			using (var fs = new FileStream(appdataFileName, FileMode.Create))
			{
				using (var writer = new BinaryWriter(fs))
				{
					// A constant four-byte integer is written first, ahead of every field.
					writer.Write(6285);
					BinaryFileHelper.WriteASCIIString(writer, SessionFolder);
					BinaryFileHelper.WriteASCIIListOfStrings(writer, ChannelNames);
					// The int rate is widened and stored as an eight-byte double, not as an int.
					writer.Write((double)SamplingRate);
					NFBProtocol.Serialize(writer);
				}
			}
		}
	}
}
