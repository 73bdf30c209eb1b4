/*
 * Settings for a source block that plays a recorded file. ProcessFilePath loads FilePath into a
 * RecordingChunk chosen by extension (EDF, XDF, otherwise ASCII text) and records the file type,
 * sampling rate and channel count. The loaded recording feeds OutputLabels, which lists channel
 * names as rows, and FromSettings, which wraps it in a recording player using Loop and
 * PlayBackSpeed. ProcessFilePath must run after FilePath is set and before Validate or
 * FromSettings, since both rely on Recording.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sources;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Recording.EDFLib;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;

namespace Zalbezo.CascadeProcessing.Settings.Sources
{
	public class FilePlayerSourceBlockSettings : ProcessingBlockSettingsBase
	{
		/// <summary>
		/// Null until ProcessFilePath succeeds, and reset to null on a missing extension or any
		/// load error; Validate fails while it is null.
		/// </summary>
		protected RecordingChunk Recording;

		public override string Description =>
			@"Play a pre-recorded file in real time. File format can be EDF, XDF or TXT file.
XDF File Details:
Reads the first EEG stream in the file.
TXT File Details:
If the file extension is not .edf or .xdf, the files is assumed to be a TXT File.
The first row of the TXT file may or may not contain channel names.
Each remaining row is considered to be a new sample.
Number of columns is the number of channels.
Channel Data values can be separated by comma, space or tab characters.
";

		public override bool HasIndicator => false;

		public override int MaxPortCount => 0;

		public override bool HasOutput => true;

		[XmlIgnore] public RecordingFileType FileType { get; set; }

		[XmlIgnore] public int ChannelCount { get; set; }

		[Description("The full path for the EEG source file.")]
		public string FilePath { get; set; }

		public virtual void ProcessFilePath()
		{
			if (FilePath == null) return;

			// The extension is lowercased and tested with Contains, so ".EDF" and ".edf" both
			// choose the EDF reader. A path without an extension clears Recording and returns
			// without error.
			var ext = Path.GetExtension(FilePath).ToLower();
			if (ext.IsNullOrEmpty())
			{
				Recording = null;
				return;
			}

			try
			{
				if (ext.Contains("edf"))
				{
					Recording = RecordingChunk.FromEDFFile(FilePath, out var info, out var annotations);
					FileType = RecordingFileType.EDF;
					// EDF files whose channels differ in sample rate are rejected; only a single
					// common rate is accepted.
					if (!Recording.IsCommonRate)
					{
						throw new Exception(
							"Selected file has channels with different sample rates.\nOnly common sample rate EDF files can be played.");
					}
				}
				else if (ext.Contains("xdf"))
				{
					Recording = RecordingChunk.FromXDFFile(FilePath, out var eegInfo);
					FileType = RecordingFileType.XDF;
				}
				else
				{
					// ASCII files take their rate from _ASCIISampleRate, so that value has to be
					// set before this call, as SetDefaults does.
					Recording = RecordingChunk.FromASCIIFile(FilePath, _ASCIISampleRate);
					if (Recording == null)
					{
						throw new Exception("FilePlayerSource: " + FilePath + ", parse error.");
					}

					FileType = RecordingFileType.ASCII;
				}

				SamplingRate = Recording.CommonSamplingRate;
				ChannelCount = Recording.Channels.Count;
			}
			catch (FileNotFoundException)
			{
				Recording = null;
				throw new Exception("FilePlayerSource: " + FilePath + " not found.");
			}
			catch (Exception e)
			{
				Recording = null;
				throw new Exception("FilePlayerSource: " + e.Message);
			}
		}

		private int _ASCIISampleRate;

		[Description("The sampling rate of the data in Hz.\n")]
		public int ASCIISampleRate
		{
			get { return _ASCIISampleRate; }
			// The value is always stored, but it replaces SamplingRate and the loaded recording's
			// rate only when the current file is ASCII. For EDF or XDF files, the file's own rate
			// stays.
			set
			{
				_ASCIISampleRate = value;
				if (FileType != RecordingFileType.ASCII) return;
				SamplingRate = value;
				if (Recording != null)
					Recording.CommonSamplingRate = value;
			}
		}

		/// <summary>
		/// For ASCII file this is the user supplied sampling rate.
		/// For EDF file it is read from the file.
		/// </summary>
		[XmlIgnore]
		public double SamplingRate { get; private set; }

		public bool OverrideChanLabels { get; set; }

		public List<string> ChanLabels { get; set; }

		public bool Loop { get; set; }

		public double PlayBackSpeed { get; set; }

		/// <summary>
		/// The player is built from whatever Recording holds when this is called.
		/// </summary>
		public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
		{
			var player = services.CreateRecordingPlayer(Recording, new RecordingPlayerSettings()
			{
				Loop = Loop,
				PlayBackSpeed = PlayBackSpeed,
			});
			return new EEGRecorderSourceBlock(this, player);
		}

		public override bool Validate(out string msg)
		{
			if (FilePath.IsNullOrEmpty() || Recording == null)
			{
				msg = "A proper filepath is required";
				return false;
			}

			if (FileType == RecordingFileType.ASCII && ASCIISampleRate <= 0)
			{
				msg = "Sampling Rate must be set for ASCII files.";
				return false;
			}

			msg = "";
			return true;
		}

		/// <summary>
		/// ASCIISampleRate is set before ProcessFilePath so the value is in place for that call.
		/// The default path is Data/Sample.edf beside the executing assembly and is loaded at once,
		/// so this throws if that file is absent.
		/// </summary>
		public override void SetDefaults()
		{
			Loop = true;
			OverrideChanLabels = false;
			ASCIISampleRate = 256;
			FilePath = Path.Combine(
				Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				"Data", "Sample.edf");
			ProcessFilePath();
		}

		/// <summary>
		/// Unlike the base class, this ignores input labels. Rows are the recording's channel
		/// names, or ChanLabels when OverrideChanLabels is set and ChanLabels is not null. No
		/// column labels are set, so AnyColumn is false.
		/// </summary>
		public override ProcessingBlockLabels OutputLabels
		{
			get
			{
				if (Recording?.Channels == null)
					return null;

				return new ProcessingBlockLabels()
				{
					RowTitle = "Channels",
					RowLabels = OverrideChanLabels && ChanLabels != null ? ChanLabels.ToArray() : ChannelLabelsOfRecording.ToArray(),
					DataFormat = Common.DataTypes.Enums.BlockOutputDataFormat.EachRowIsAChannel
				};
			}
		}

		/// <summary>
		/// Null when no recording is loaded.
		/// </summary>
		public List<string> ChannelLabelsOfRecording =>
			Recording?.Channels?.Select(channel => channel.Name).ToList();
	}
}
