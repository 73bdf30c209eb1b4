/*
 * Turns a neurofeedback recording into the files a session loader reads.
 * FeedbackOpenDocumentFromFile opens the .nfx through the inherited document methods and rejects
 * recordings that are not neurofeedback or have no "Session" marker. It then exports the samples
 * before that marker as the baseline and the rest as the session, both to XDF files in the working
 * folder, and if asked loads them through NFBLoader and publishes the result through
 * LoadedNFBSession. Saving goes through DocumentAdapter, while loading and comparing several
 * sessions are passed straight to the loader.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Results;
using System;
using System.IO;
using MelroTor.Data;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using NordeNix.Common.ML2Wrapper;
using Prism.Ioc;

namespace Nordenix.Common.WPF.Services
{
    public class FeedbackDocumentServiceBase : DocumentService, IFeedbackDocumentServiceBase
    {
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// Set only by a successful open with loadData true.
        /// </summary>
        private LoadedNFBSession _loadedNFBSession;
        private NFBLoader _nfbLoader;

        public event EventHandler<LoadedNFBSession> NFBSessionLoadedEvent;
        public LoadedNFBSession LoadedNFBSession
        {
            get => _loadedNFBSession;
            private set
            {
                // The event fires on every assignment, even when the same session is assigned
                // again.
                _loadedNFBSession = value;
                NFBSessionLoadedEvent?.Invoke(this, value);
            }
        }
        public double FeedbackSamplingRate => DocumentAdapter.FeedbackSamplingRate;

        public FeedbackDocumentServiceBase(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;
            // If getting the MATLAB library throws InvalidProgramException, construction still
            // succeeds but _nfbLoader stays null.
            try
            {
                var matlab = NordenixMatlabService.GetNFBLib();
                _nfbLoader = new NFBLoader(matlab);
            }
            catch (InvalidProgramException)
            {
            }
        }

        /// <summary>
        /// Opens a feedback session file (.nfx) and splits it into baseline and session segments.
        /// </summary>
        /// <param name="filePath">Original .nfx file path</param>
        /// <param name="workingFolder">Temporary folder for baseline and session export files</param>
        /// <param name="baselineName">Baseline export file name</param>
        /// <param name="sessionName">Session export file name</param>
        public async Task<Result> FeedbackOpenDocumentFromFile(string filePath, string workingFolder, string baselineName, string sessionName, bool loadData)
        {
            Result result = new();

            NordenixLogHelper.AddUserAction("Open File: " + filePath);


            // A non-empty nfxText is shown as a warning, and opening continues.
            OpenDocumentFromFile(filePath, true, out string nfxText);
            if (!string.IsNullOrEmpty(nfxText))
            {
                _messageBoxService.ShowWarning(nfxText);
            }

            // Checked before any export, so rejected recordings produce no files.
            if (GetRecordingInformation().ConditionType != EvaluatedCondition.Neurofeedback)
            {
                result.Exception = new Exception("The selected file is not a Neurofeedback session.");
                return result;
            }

            // A negative HRChannelIndex leaves the HR channel out of the raw-view channel names.
            bool hr = HRChannelIndex > -1;
            MontageOutputSetting settingsChannels = new MontageOutputSetting()
            {
                IncludeHR = hr,
                OutputView = ChannelViewType.ViewRaw,
            };

            Dictionary<int, string> chanNames = GetChannelNames(settingsChannels);
            int sessionMarkerIndex = GetMarkerIndex("Session");
            // The first marker whose label is "Session" splits the recording; a file without one
            // is rejected with the same message as a non-neurofeedback file.
            NFMarker2 sessionMarker = GetAnnotations().NFMarkers.Where(m => m.LabelIndex == sessionMarkerIndex).FirstOrDefault();
            if (sessionMarker is null)
            {
                result.Exception = new Exception("The selected file is not a Neurofeedback session.");
                return result;
            }

            string baselineFile = Path.Combine(workingFolder, baselineName);
            string sessionFile = Path.Combine(workingFolder, sessionName);

            // The baseline ends one sample before the marker start and the session starts at it,
            // e.g. a marker at 5000 gives samples 0–4999 and 5000 onward.
            NFXExportSettings exportSettingsBaseline = new NFXExportSettings()
            {
                IndexMin = 0,
                IndexMax = sessionMarker.Start - 1,
                FilePath = baselineFile,
            };
            Result exportResult = RawExportToXDF(exportSettingsBaseline);
            if (exportResult.IsSuccessful == false)
            {
                if (exportResult.Exception == null)
                {
                    // A failed export with no exception of its own gets a generic message, so the
                    // caller always has an Exception to show.
                    exportResult.Exception = new Exception("Failed to export baseline data. Please check the file and try again.");
                }

                return exportResult;
            }

            NFXExportSettings exportSettingsSession = new NFXExportSettings()
            {
                IndexMin = sessionMarker.Start,
                IndexMax = GetTotalNumberOfSamples(),
                FilePath = sessionFile,
            };

            // Runs only after the baseline export succeeded, so a baseline failure means no
            // session file is written.
            exportResult = RawExportToXDF(exportSettingsSession);
            if (exportResult.IsSuccessful == false)
            {
                if (exportResult.Exception == null)
                {
                    exportResult.Exception = new Exception("Failed to export session data. Please check the file and try again.");
                }

                return exportResult;
            }

            // The loader gets the raw-view channel names, including HR when present, together with
            // the document's SamplingRate.
            List<string> wantedChannels = chanNames.Select(cn => cn.Value).ToList();
            NFBSessionLoadSettings nfbSettings = new()
            {
                ChannelNames = wantedChannels,
                SamplingRate = SamplingRate,
                SessionFolder = workingFolder,
                NFBProtocol = GetNFBProtocol(),
                OriginalNFXFilePath = filePath,
            };
            // With loadData false the files are still exported, but nothing is loaded and
            // NFBSessionLoadedEvent does not fire.
            if (loadData)
                LoadedNFBSession = await _nfbLoader.Load(nfbSettings);
            NordenixLogHelper.AddUserAction("Open File Successful");

            // Every failure path has already returned with Exception set, so only success reaches
            // here.
            result.IsSuccessful = true;
            return result;
        }

        /// <summary>
        /// Saves a neurofeedback session to a file.
        /// </summary>
        /// <param name="filePath">File to save the session to.</param>
        /// <param name="nfbProtocol">NFB protocol to save in the file.</param>
        /// <param name="workingFolder">Folder containing session data.</param>
        /// <returns>True, if it succeeds. Otherwise, false.</returns>
        public bool SaveFeedbackFile(string filePath, NFBProtocol nfbProtocol, string workingFolder)
        {
            NordenixLogHelper.AddUserAction("Save File");

            // Success is logged only when DocumentAdapter reports the file as saved, and its
            // boolean is returned unchanged.
            bool saved = DocumentAdapter.SaveFeedbackFile(nfbProtocol, filePath, workingFolder);
            if (saved)
            {
                NordenixLogHelper.AddUserAction("Save File Succesful");
            }

            return saved;
        }

        /// <summary>
        /// Loads multiple neurofeedback sessions for comparison
        /// </summary>
        /// <param name="workingFolder">Folder containing session data.</param>
        public async Task LoadMultipleSessions(string workingFolder, string[] originalNFXFilePaths)
        {
            // Passed straight to the loader, as is the comparison below; both need the loader the
            // constructor created.
            await _nfbLoader.LoadMultipleSessions(workingFolder, originalNFXFilePaths);
        }

        public NFBComparisonResult CompareMeasureAcrossSessions(NFBProtocol protocol, int iFeedback, int iMeasure)
        {
            return _nfbLoader.CompareMeasureAcrossSessions(protocol, iFeedback, iMeasure);
        }
    }
}
