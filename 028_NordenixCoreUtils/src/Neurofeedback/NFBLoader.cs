/*
 * Reopens a recorded neurofeedback session. It writes the session's settings to the
 * application-data file, wakes the calculation to get channel labels, and has it load the baseline
 * and session XDF files. It then reads four recordings and the protocol statistics from a binary
 * file in the session folder and deletes that file. The blocking calculation calls run on
 * task-factory tasks so the caller can await them. Multi-session loading and cross-session
 * comparison are passed straight to the calculation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Recording;

namespace Nordenix.CoreUtils.Neurofeedback
{
	public class NFBSessionLoadSettings
	{
		public string OriginalNFXFilePath { get; set; }
		public string SessionFolder { get; set; }
		public int SamplingRate { get; set; }
		public List<string> ChannelNames { get; set; }
		public Nordenix.CoreUtils.Neurofeedback.Protocol.NFBProtocol NFBProtocol { get; set; }
	}

	public class LoadedNFBSession
	{
		public List<string> ChannelLabels { get; set; }

		public RecordingChunk BaselineFilteredRef { get; set; }

		public RecordingChunk BaselineClean { get; set; }
		 
		public RecordingChunk SessionFilteredRef { get; set; }

		public RecordingChunk SessionClean { get; set; }

		public Nordenix.CoreUtils.Neurofeedback.Protocol.NFBProtocol Protocol { get; set; }

		public NFBProtocolStatistics ProtocolStatistics { get; set; }

		/// <summary>
		/// Assumes Protocol and ProtocolStatistics are both set. The protocol summary comes first,
		/// followed by one line per measure.
		/// </summary>
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder();
			sb.AppendLine(Protocol.GetSummary());
			sb.Append(ProtocolStatistics);

			return sb.ToString();
		}
	}

	public class NFBLoader : NFBBase
	{
		private readonly INFBCalculation _nfbCalculation;
		private const string NFBSessionEEGDataBinaryFileName = "NFBSessionEEGData.bin";
		public NFBLoader(INFBCalculation nfbCalculation)
		{
			_nfbCalculation = nfbCalculation;
		}

		public async Task<LoadedNFBSession> Load(NFBSessionLoadSettings sessionLoadSettings)
		{
			var nfbSettingsForAppDataBinary = new NFBCalculatorSettings
			{
				ChannelNames = sessionLoadSettings.ChannelNames,
				SamplingRate = sessionLoadSettings.SamplingRate,
				SessionFolder = sessionLoadSettings.SessionFolder,
				UseExistingBaseline = true,
				BaselineRecordingLengthSec = 1,
				NFBProtocol = sessionLoadSettings.NFBProtocol
			};
			// Saved before any calculation call, replacing any settings file already in the
			// application-data folder.
			nfbSettingsForAppDataBinary.ToAppDataBinaryFile();

			// The labels returned here replace the channel names of all four recordings read
			// below.
			List<string> newChannelLabels = await Task<List<string>>.Factory.StartNew(() => _nfbCalculation.Wakeup());

			string baselineXDFPath = Path.Combine(sessionLoadSettings.SessionFolder, BaselineXDFFileName);
			string sessionXDFPath = Path.Combine(sessionLoadSettings.SessionFolder, SessionXDFFileName);

			// Awaited so the binary file is opened only after the previous session has been
			// loaded.
			await Task.Factory.StartNew(() => _nfbCalculation.LoadPreviousSession(baselineXDFPath, sessionXDFPath, sessionLoadSettings.OriginalNFXFilePath));

			string binFilePath = Path.Combine(sessionLoadSettings.SessionFolder, NFBSessionEEGDataBinaryFileName);
			RecordingChunk baselineFiltRef, baselineClean, sessionFiltRef, sessionClean;
			NFBProtocolStatistics statistics;

			int samplingRate = sessionLoadSettings.SamplingRate;
			// The read order is fixed: baseline filtered-referenced, baseline clean, session
			// filtered-referenced, session clean, then statistics, all at the settings' sampling
			// rate. It must match the order in which the file was written.
			using (var binaryReader = new BinaryReader(File.Open(binFilePath, FileMode.Open)))
			{
				baselineFiltRef = RecordingChunk.FromBinaryReader(binaryReader, samplingRate);
				baselineFiltRef.UpdateChannelNames(newChannelLabels);

				baselineClean = RecordingChunk.FromBinaryReader(binaryReader, samplingRate);
				baselineClean.UpdateChannelNames(newChannelLabels);

				sessionFiltRef = RecordingChunk.FromBinaryReader(binaryReader, samplingRate);
				sessionFiltRef.UpdateChannelNames(newChannelLabels);

				sessionClean = RecordingChunk.FromBinaryReader(binaryReader, samplingRate);
				sessionClean.UpdateChannelNames(newChannelLabels);

				statistics = NFBProtocolStatistics.Deserialize(binaryReader);
			}

			// Deletion errors are ignored, so a file that cannot be deleted still lets the loaded
			// session be returned.
			try
			{
				File.Delete(binFilePath);
			}
			catch (Exception) { }
			

			return new LoadedNFBSession
			{
				ChannelLabels = newChannelLabels,
				BaselineFilteredRef = baselineFiltRef,
				BaselineClean = baselineClean,
				SessionFilteredRef = sessionFiltRef,
				SessionClean = sessionClean,
				Protocol = sessionLoadSettings.NFBProtocol,
				ProtocolStatistics = statistics
			};
		}

		public async Task LoadMultipleSessions(string workingFolder, string[] originalNFXFilePaths)
		{
			await Task.Factory.StartNew(() => _nfbCalculation.LoadMultipleSessions(workingFolder, originalNFXFilePaths));
		}

		public NFBComparisonResult CompareMeasureAcrossSessions(Nordenix.CoreUtils.Neurofeedback.Protocol.NFBProtocol protocol, int iFeedback, int iMeasure)
		{
			return _nfbCalculation.CompareMeasureAcrossSessions(protocol, iFeedback, iMeasure);
		}
	}
}
