/*
 * Runs an EEG group study over a folder the user picks and then opens the result folder in Windows
 * Explorer. The chosen folder is stored in SourceFolder, and UpdateCanRunBase is called so that
 * UpdateCanRun can enable running. RunStudy checks the path and shows a warning dialog before
 * doing any work. It then awaits _runGroupStudyAsync, which runs the blocking wrapper call on a
 * worker task and sends progress back through the UI dispatcher. Afterwards RunStudy handles one
 * of three outcomes: an exception, a null result, or success. The output path is the NFGroupStudy
 * subfolder of SourceFolder, both when the study writes to it and when Explorer opens it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Nordenix.Common.WPF.Helpers;
using System.Windows.Forms;
using Zalbezo.Common.WinServices;
using Prism.Commands;
using Syncfusion.Data.Extensions;

namespace Nordenix.Common.WPF.ViewModels.Reports
{
    public class EEGGroupStudyViewModel : StudyViewModelBase
    {
        #region Constructors
        public EEGGroupStudyViewModel()
        {
            SelectSourceFolderCommand = new DelegateCommand(SelectSourceFolder);
            OpenOutputLocationCommand = new DelegateCommand(OpenOutputLocation);
            // Until a run succeeds, the tooltip explains why the output button has nothing to
            // open; RunStudy replaces it on success.
            OpenOutputLocationTooltip = "Group Study not generated yet.";
        }
        #endregion

        #region Properties

        public DelegateCommand SelectSourceFolderCommand { get; set; }
        public DelegateCommand OpenOutputLocationCommand { get; set; }
        public string SourceFolder { get; set; }

        /// <summary>
        /// Set to true only on the success path of RunStudy.
        /// </summary>
        public bool StudyReady { get; set; }

        public string OpenOutputLocationTooltip { get; set; }

        #endregion

        #region Methods

        private void OpenOutputLocation()
        {
            try
            {
                // The "/select," switch makes Explorer open the parent folder with NFGroupStudy
                // highlighted. For example, SourceFolder C:\Data gives
                // /select,"C:\Data\NFGroupStudy". A null SourceFolder makes Path.Combine throw,
                // and the catch below reports that too.
                System.Diagnostics.Process.Start("Explorer.exe", "/select,\"" + Path.Combine(SourceFolder, "NFGroupStudy") + "\"");
            }
            catch (Exception)
            {
                MessageBoxService.ShowError("I could not open the output location. Please open it manually.");
            }
        }

        private void SelectSourceFolder()
        {
            using var folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = "Select folder containing clean set files";

            // Cancelling the dialog leaves SourceFolder and the run state unchanged.
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var path = folderBrowserDialog.SelectedPath;
            // A path with non-ASCII characters is refused with the validator's message, and the
            // previous SourceFolder is kept.
            if (Zalbezo.CoreUtils.Validators.PathValidator.ContainsNonAsciiCharacters(path))
            {
                MessageBoxService.ShowError(path + Environment.NewLine + Zalbezo.CoreUtils.Validators.PathValidator.ContainsNonAsciiCharactersMessageSinglePath);
                return;
            }

            SourceFolder = path;

            RaisePropertyChanged(nameof(SourceFolder));

            // Re-evaluates UpdateCanRun now that SourceFolder has a value.
            UpdateCanRunBase();
        }

        protected override async void RunStudy()
        {
            // Cannot produce reports from network paths
            if (Zalbezo.CoreUtils.Helpers.FilePathHelper.IsNetworkPath(SourceFolder))
            {
                MessageBoxService.ShowInformation(
                    "Running analysis on a network folder is a bad idea.",
                    "Please select a local folder");
                return;
            }

            // If user says "cancel" do not continue.
            var displayWarningResult = await FDAWarningHelper.DisplayWarning();
            // A false result means the user declined the warning, so nothing has been started and
            // no state needs to be reset.
            if (displayWarningResult == false)
            {
                return;
            }

            // From here on, every exit path clears InProgress, raises its change and calls
            // UpdateCanRunBase, so the run command becomes available again.
            SetInProgress(true);
            UpdateProgress("Trying to start EEGLAB Group Study...");

            string outputData = null;
            try
            {
                outputData = await _runGroupStudyAsync();
            }
            catch (Exception ex)
            {
                // After a failure outputData stays null, so the method returns here to keep
                // this progress message.
                UpdateProgress("Error in Matlab: " + ex.Message);
                InProgress = false;
                RaisePropertyChanged(nameof(InProgress));
                 UpdateCanRunBase();

                
                //log it 
                var logLocation = Path.Combine(SourceFolder, "Analysis_Log.txt");
                // The analysis log in SourceFolder is attached to the diagnostics entry only if
                // the file exists; otherwise a null list is passed.
                System.Collections.Generic.List<string> logList = null;
                if (File.Exists(logLocation))
                {
                    logList = new System.Collections.Generic.List<string>() { logLocation };
                }
                await Common.Scenarios.Helpers.NordenixLogHelper.LogForDiagnosticsAsync(ex, "Exception during EEG Group Study Analysis", false, logList, true);
                return;
            }

            // Cancelled in MATLAB
            if (outputData == null)
            {
                UpdateProgress("Cancelled in MATLAB.");
                InProgress = false;
                RaisePropertyChanged(nameof(InProgress));
                UpdateCanRunBase();
                return;
            }

            // Finish the study
            UpdateProgress("Group Study Complete.");

            // Success is the only path that enables opening the output location and changes the
            // tooltip.
            StudyReady = true;
            RaisePropertyChanged(nameof(StudyReady));

            OpenOutputLocationTooltip = "Push to open report location in windows explorer.";
            RaisePropertyChanged(nameof(OpenOutputLocationTooltip));

            InProgress = false;
            RaisePropertyChanged(nameof(InProgress));
            UpdateCanRunBase();
        }

        private async Task<string> _runGroupStudyAsync()
        {
            // RunProcess blocks, so it runs inside Task.Factory.StartNew to keep the UI thread
            // responsive while RunStudy awaits it.
            return await Task.Factory.StartNew(() =>
            {
                var nordenixGroupStudy = new NordeNix.Common.ML2Wrapper.NordenixGroupStudy(new NordeNix.Common.ML2Wrapper.NFMatlabAnalysisInformationBase()
                {
                    WorkingFolder = Path.Combine(SourceFolder, "NFGroupStudy")
                },
                   new MultimediaTimer()
                   );

                var analysisInputData = new NordeNix.Common.ML2Wrapper.NordenixGroupStudyInputData
                {
                    SourceFolder = SourceFolder,
                    AnalysisType = NordeNix.Common.ML2Wrapper.NFStudyAnalysisType.EEG
                };

                nordenixGroupStudy.ProgressEventHandler += (_, args) =>
                {
                    // Progress events arrive on the worker thread, so UpdateProgress is marshalled
                    // to the UI thread with a synchronous Invoke. For example, Percent 40 and
                    // Message "Filtering" display as "%40 Filtering".
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        UpdateProgress("%" + args.Percent + " " + args.Message);
                    });
                };
                // The returned string is passed straight back to RunStudy, which treats null as a
                // cancel made inside MATLAB.
                var data = nordenixGroupStudy.RunProcess(null, analysisInputData);
                return data;
            });
        }

        protected override bool UpdateCanRun()
        {
            // Running needs a chosen folder and no study already in progress.
            return !string.IsNullOrEmpty(SourceFolder) && !InProgress;
        }
        #endregion
    }
}
