/*
 * Drives the dashboard, which shows the current patient and one summary per task type (audio,
 * visual, mixed) and starts actions for each task. The data itself lives in IDataService. This
 * class mirrors it into bindable properties and raises change notifications when the session data
 * changes, a licence is activated or the data source changes, all handled on the UI thread.
 * Commands take the task type as a string: "Audio", "Visual", or anything else, which means Mixed.
 * They either publish a NavigateToTaskEvent route, run the EEGLAB analysis on a background task
 * behind a progress popup, or open the video dialog and store the result. OnLoadedCommand makes
 * sure the database exists before patient data and summaries are first read.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Controls.Popups;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.Validators;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.Models.Enums;
using Nordenix.CoreUtils.NFFile;
using MelroTor.Persistence.Interfaces;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.ViewModels.PatientWindow;
using SelbeLor.Controllers;
using SelbeLor.Interfaces;
using SelbeLor.Models;
using SelbeLor.Services;
using SelbeLor.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using SelbeLor.Helper;

namespace SelbeLor.ViewModels;

public class DashboardViewModel : BindableBase, INavigationAware
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IDataService _dataService;
    private readonly IAppService _appService;
    private readonly IMessageBoxService _messageBoxService;
    /// <summary>
    /// A new source is made for each analysis run, and it is cancelled from the popup's
    /// cancellation event.
    /// </summary>
    private CancellationTokenSource _ct;
    /// <summary>
    /// The popup for the analysis in progress; ProgressReceived writes to it, so it must exist
    /// before that handler is subscribed.
    /// </summary>
    private CircularProgressBarPopup _eegLabAnalysisProgress = null;

    public TaskSummaryViewModel AudioTaskSummary { get; set; }

    public TaskSummaryViewModel VisualTaskSummary { get; set; }

    public TaskSummaryViewModel MixedTaskSummary { get; set; }

    /// <summary>
    /// These read-through properties query the data service on every get. Since the values change
    /// inside the service, this class raises PropertyChanged for them itself.
    /// </summary>
    public bool IsTaskRunEnabled => _dataService.CanRunTask;

    public bool IsAudioTaskCarriedOut => _dataService.IsAudioTaskCarriedOut;

    public bool IsVisualTaskCarriedOut => _dataService.IsVisualTaskCarriedOut;

    public bool IsMixedTaskCarriedOut => _dataService.IsMixedTaskCarriedOut;

    public bool CanExportAudioTask => _dataService.CanExportAudioTask;

    public bool CanExportVisualTask => _dataService.CanExportVisualTask;

    public bool CanExportMixedTask => _dataService.CanExportMixedTask;

    /// <summary>
    /// Changing the video depends on the same flags as exporting.
    /// </summary>
    public bool CanChangeVideoPathAudioTask => _dataService.CanExportAudioTask;

    public bool CanChangeVideoPathVisualTask => _dataService.CanExportVisualTask;

    public bool CanChangeVideoPathMixedTask => _dataService.CanExportMixedTask;

    public bool IsDateOfBirthValid => _dataService.IsDOBValid();

    private string _getVideoTooltip(bool enabled)
    {
        return enabled ? "Change Video" : "You can not change video, a task carried out before licence activation";
    }
    public string ChangeAudioVideoTooltip => _getVideoTooltip(CanChangeVideoPathAudioTask);

    public string ChangeVisualVideoTooltip => _getVideoTooltip(CanChangeVideoPathVisualTask);

    public string ChangeMixedVideoTooltip => _getVideoTooltip(CanChangeVideoPathMixedTask);

    /// <summary>
    /// The checks run in order: not carried out, then no licence, then the per-task export flag. An
    /// empty string means export is allowed. For example, a task that was carried out, with the
    /// licence active but canExportTask false, gets the third message.
    /// </summary>
    private string _getExportTooltip(bool isTaskCarriedOut, bool canExportTask)
    {
        if(!isTaskCarriedOut)
        {
            return "Not carried out yet";
        }

        if(!_dataService.IsLicenseActivated)
        {
            return "You need to acquire licence to export";
        }

        if (!canExportTask)
        {
            return "You can not export a task carried out before licence activation";
        }

        return "";
    }

    public string ExportAudioTaskTooltip => _getExportTooltip(IsAudioTaskCarriedOut, CanExportAudioTask);

    public string ExportVisualTaskTooltip => _getExportTooltip(IsVisualTaskCarriedOut, CanExportVisualTask);

    public string ExportMixedTaskTooltip => _getExportTooltip(IsMixedTaskCarriedOut, CanExportMixedTask);

    public DelegateCommand OnLoadedCommand { get; }

    public DelegateCommand<string> SaveSubjectCommand { get; }

    public DelegateCommand<string> ExecuteEEGLABAnalysisCommand { get; }
    public DelegateCommand<string> ExecuteReactionTimesCommand { get; }
    public DelegateCommand<string> ExecuteERPGraphCommand { get; }

    public DelegateCommand<string> StartTaskCommand { get; }

    public DelegateCommand<string> ChangeVideoCommand { get; }

    public PatientInformationWithActionsViewModel PatientInformationWithActionsControlVM { get; }

    /// <summary>
    /// The getter returns null while the child view model is null. The setter only passes the
    /// patient to the child and raises notifications; it does not write to the data service.
    /// </summary>
    public PatientDto PatientInformation
    {
        get { return PatientInformationWithActionsControlVM?.PatientInformation; }
        set
        {
            if (PatientInformationWithActionsControlVM == null)
            {
                return;
            }

            PatientInformationWithActionsControlVM.SetPatient(value);

            RaisePropertyChanged(nameof(PatientInformationWithActionsControlVM));
            RaisePropertyChanged(nameof(IsTaskRunEnabled));
        }
    }

    public DashboardViewModel(IDatabaseInitializer databaseInitializer, ICommonSettingsService settingsService, IEventAggregator eventAggregator, IDataService dataService, IAppService appService)
    {
        _eventAggregator = eventAggregator;
        _dataService = dataService;
        _appService = appService;

        // Edits made in the child control come back through UpdatePatientDtoEvent, which stores
        // them in the data service.
        PatientInformationWithActionsControlVM = new PatientInformationWithActionsViewModel(appService);
        PatientInformationWithActionsControlVM.PatientChangedEvent += UpdatePatientDtoEvent;

        _messageBoxService = CoreServicesProvider.Instance.Provider.MessageBoxService;

        // A true payload means a new or loaded session, so the patient is read again. A false
        // payload, published after a video change, only rebuilds the summaries.
        _eventAggregator.GetEvent<SessionDataChangedEvent>().Subscribe((isNewOrLoaded) =>
        {
            if (isNewOrLoaded)
            {
                _getPatientInformation();
            }

            GetTaskSummaries();
        }, ThreadOption.UIThread);

        // Licence state feeds the export and video flags and their tooltips, so each of them is
        // raised again.
        _eventAggregator.GetEvent<LicenceActivatedEvent>().Subscribe(() =>
        {
            RaisePropertyChanged(nameof(CanChangeVideoPathAudioTask));
            RaisePropertyChanged(nameof(CanChangeVideoPathVisualTask));
            RaisePropertyChanged(nameof(CanChangeVideoPathMixedTask));
            RaisePropertyChanged(nameof(ChangeAudioVideoTooltip));
            RaisePropertyChanged(nameof(ChangeVisualVideoTooltip));
            RaisePropertyChanged(nameof(ChangeMixedVideoTooltip));

            RaisePropertyChanged(nameof(CanExportAudioTask));
            RaisePropertyChanged(nameof(CanExportVisualTask));
            RaisePropertyChanged(nameof(CanExportMixedTask));
            RaisePropertyChanged(nameof(ExportAudioTaskTooltip));
            RaisePropertyChanged(nameof(ExportVisualTaskTooltip));
            RaisePropertyChanged(nameof(ExportMixedTaskTooltip));
        }, ThreadOption.UIThread);

        _eventAggregator.GetEvent<SelectedDataSourceChangedEvent>().Subscribe(() =>
        {
            RaisePropertyChanged(nameof(IsTaskRunEnabled));
        }, ThreadOption.UIThread);

        ExecuteEEGLABAnalysisCommand = new DelegateCommand<string>(async (taskType) => await ExecuteAnalysis(taskType));
        ExecuteReactionTimesCommand = new DelegateCommand<string>(_navigateToAnalysisPage);
        ExecuteERPGraphCommand = new DelegateCommand<string>(_navigateToERPGraphPage);
        StartTaskCommand = new DelegateCommand<string>(NavigateToTaskPage);
        ChangeVideoCommand = new DelegateCommand<string>(_changeVideoCommandHandler);

        // The database is awaited first because the patient and summary reads below depend on it.
        OnLoadedCommand = new DelegateCommand(async () =>
        {
            await databaseInitializer.EnsureDatabaseCreated(settingsService.WorkspacePath);
            _getPatientInformation();
            GetTaskSummaries();
        });
    }

    /// <summary>
    /// Writes to the data service only when the shown patient differs from the stored one, so an
    /// unchanged patient causes no SetPatient call.
    /// </summary>
    private void UpdatePatientDtoEvent(object sender, PatientDto e)
    {
        if (!PatientInformation.IsSame(_dataService.GetPatientInformation()))
        {
            SetPatientInformation(PatientInformation);
        }
    }

    /// <summary>
    /// Maps the stored patient to a DTO, turning Gender and Handedness into enums. When nothing is
    /// stored it returns a placeholder instead of null: "Unknown" texts, a fixed birth date, Id 0
    /// and unset enum values.
    /// </summary>
    private PatientDto _getPatientDto()
    {
        var patientInformation = _dataService.GetPatientInformation();
        if (patientInformation != null)
        {
            var mappedPatientInformation = new PatientDto
            {
                BirthDate = patientInformation.DateOfBirth,
                Ethnicity = patientInformation.Ethnicity,
                FirstName = patientInformation.FirstName,
                Gender = patientInformation.Gender.ToEnum<GenderType>(),
                Handedness = patientInformation.Handedness.ToEnum<HandednessType>(),
                LastName = patientInformation.LastName,
                Id = patientInformation.PatientId,
                TreatmentPlan = patientInformation.TreatmentPlan
            };
            return mappedPatientInformation;
        }

        return new PatientDto
        {
            BirthDate = new DateTime(2000, 1, 1),
            Ethnicity = "Unknown",
            FirstName = "Unknown",
            Gender = GenderType.NotSpecified,
            Handedness = HandednessType.NotSelected,
            LastName = "Unknown",
            Id = 0,
            TreatmentPlan = "Unknown"
        };
    }

    private void _getPatientInformation()
    {
        var patientInformation = _getPatientDto();

        // An equal patient returns early, so the DTO is not replaced and the buttons are not
        // refreshed.
        if (PatientInformation != null && PatientInformation.IsSame(patientInformation))
        {
            //DO NOT DELETE - MAPPING ONLY CHANGES
            return;
        }

        // The setter passes the DTO to the child view model before its buttons are updated.
        PatientInformation = patientInformation;
        PatientInformationWithActionsControlVM.UpdatePatientButtons();
        RaisePropertyChanged(nameof(PatientInformationWithActionsControlVM));
        RaisePropertyChanged(nameof(PatientInformation));
    }

    /// <summary>
    /// Builds new summary view models on every call, so changes made to the old instances are
    /// discarded. Every computed property that depends on the task state is then raised.
    /// </summary>
    private void GetTaskSummaries()
    {
        AudioTaskSummary = new TaskSummaryViewModel(_dataService.GetTaskSummary(ERPTaskType.Audio));
        VisualTaskSummary = new TaskSummaryViewModel(_dataService.GetTaskSummary(ERPTaskType.Visual));
        MixedTaskSummary = new TaskSummaryViewModel(_dataService.GetTaskSummary(ERPTaskType.Mixed));

        RaisePropertyChanged(nameof(IsAudioTaskCarriedOut));
        RaisePropertyChanged(nameof(IsVisualTaskCarriedOut));
        RaisePropertyChanged(nameof(IsMixedTaskCarriedOut));

        RaisePropertyChanged(nameof(CanExportAudioTask));
        RaisePropertyChanged(nameof(CanExportVisualTask));
        RaisePropertyChanged(nameof(CanExportMixedTask));
        RaisePropertyChanged(nameof(ExportAudioTaskTooltip));
        RaisePropertyChanged(nameof(ExportVisualTaskTooltip));
        RaisePropertyChanged(nameof(ExportMixedTaskTooltip));

        RaisePropertyChanged(nameof(AudioTaskSummary));
        RaisePropertyChanged(nameof(VisualTaskSummary));
        RaisePropertyChanged(nameof(MixedTaskSummary));

        RaisePropertyChanged(nameof(CanChangeVideoPathAudioTask));
        RaisePropertyChanged(nameof(CanChangeVideoPathVisualTask));
        RaisePropertyChanged(nameof(CanChangeVideoPathMixedTask));
        RaisePropertyChanged(nameof(ChangeAudioVideoTooltip));
        RaisePropertyChanged(nameof(ChangeVisualVideoTooltip));
        RaisePropertyChanged(nameof(ChangeMixedVideoTooltip));
    }

    /// <summary>
    /// Storing a patient can change whether tasks may run and whether the birth date is valid, so
    /// both are raised.
    /// </summary>
    private void SetPatientInformation(PatientDto patientDto)
    {
        _dataService.SetPatient(patientDto);
        RaisePropertyChanged(nameof(IsTaskRunEnabled));
        RaisePropertyChanged(nameof(IsDateOfBirthValid));
    }

    /// <summary>
    /// When the EEG source is playback, the user must confirm, and No aborts before any navigation.
    /// </summary>
    private void NavigateToTaskPage(string taskType)
    {
        var deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
        if (deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback)
        {
            var res = _messageBoxService.ShowYesNo("EEG Data Source is set as playback.\nNote that, playback is for educational and demonstration purposes only.\nIt won't generate meaningful ERPs.\nDo you want to continue?",
                                                    "Do you want to continue?", CustomDialogIcons.Warning);
            if (res == CustomDialogResults.No)
            {
                return;
            }
        }
        // Any value other than "Audio" or "Visual", null included, routes to the mixed task.
        string route;
        if (taskType == "Audio")
        {
            route = NavigationController.NavigateToAudioTask;
        }
        else if (taskType == "Visual")
        {
            route = NavigationController.NavigateToVisualTask;
        }
        else
        {
            route = NavigationController.NavigateToMixedTask;
        }
        _eventAggregator.GetEvent<NavigateToTaskEvent>()
              .Publish(route);
    }

    /// <summary>
    /// Uses the same string-to-route mapping as NavigateToTaskPage, and the result is published on
    /// the same event.
    /// </summary>
    private void _navigateToERPGraphPage(string taskType)
    {
        string route;
        if (taskType == "Audio")
        {
            route = NavigationController.NavigateToAudioTaskERPGraph;
        }
        else if (taskType == "Visual")
        {
            route = NavigationController.NavigateToVisualTaskERPGraph;
        }
        else
        {
            route = NavigationController.NavigateToMixedTaskERPGraph;
        }
        _eventAggregator.GetEvent<NavigateToTaskEvent>()
              .Publish(route);
    }

    /// <summary>
    /// Same mapping again, this time to the analysis routes.
    /// </summary>
    private void _navigateToAnalysisPage(string taskType)
    {
        string route;
        if (taskType == "Audio")
        {
            route = NavigationController.NavigateToAudioTaskAnalysis;
        }
        else if (taskType == "Visual")
        {
            route = NavigationController.NavigateToVisualTaskAnalysis;
        }
        else
        {
            route = NavigationController.NavigateToMixedTaskAnalysis;
        }
        _eventAggregator.GetEvent<NavigateToTaskEvent>()
              .Publish(route);
    }

    /// <summary>
    /// Any value that doesn't match, null included, becomes Mixed, so this method never yields
    /// another type.
    /// </summary>
    private ERPTaskType TextToTaskType(string taskType)
    {
        if (taskType == "Audio")
        {
            return ERPTaskType.Audio;
        }
        else if (taskType == "Visual")
        {
            return ERPTaskType.Visual;
        }
        else
        {
            return ERPTaskType.Mixed;
        }
    }

    /// <summary>
    /// Cancels only when the popup reports Cancel as true. The null check covers a call before any
    /// run has made a token source.
    /// </summary>
    private void CancellationRequested(object? sender, CancelEventArgs args)
    {
        if (args.Cancel)
        {
            _ct?.Cancel();
        }
    }

    /// <summary>
    /// Forwards the data service's progress message and percentage to the current popup.
    /// </summary>
    private void ProgressReceived(object? sender, Zalbezo.Common.DataTypes.Events.ZalbezoProgressEventArgs args)
    {
        _eegLabAnalysisProgress.SetMessage(args.Message);
        _eegLabAnalysisProgress.SetProgress(args.Percent);
    }

    /// <summary>
    /// Flow: the warning must be accepted, a save path is picked, and it must pass two checks,
    /// ASCII-only and no dot in the base name. The analysis then runs on a background task while
    /// the popup is shown, and afterwards the handlers are removed and the outcome is reported.
    /// </summary>
    private async Task ExecuteAnalysis(string taskType)
    {
        var doExecute = await FDAWarningHelper.DisplayWarning();
        if (!doExecute) return;

        var type = TextToTaskType(taskType);

        SaveFileDialog saveFileDialog = new SaveFileDialog
        {
            Title = "Select FileName for xdf File (EEGLAB Analysis files will be saved in the same folder)",
            DefaultExt = "xdf",
            Filter = "XDF files (*.xdf)|*.xdf"
        };

        if (saveFileDialog.ShowDialog().GetValueOrDefault())
        {
            var fileName = saveFileDialog.FileName;
            if (PathValidator.ContainsNonAsciiCharacters(fileName))
            {
                _messageBoxService.ShowError($"{fileName}" + System.Environment.NewLine + PathValidator.ContainsNonAsciiCharactersMessageSinglePath, null);
                return;
            }
            // For example, "run.1.xdf" has the base name "run.1", which contains a dot, so it is
            // rejected; "run1.xdf" passes.
            if (System.IO.Path.GetFileNameWithoutExtension(fileName).Contains('.'))
            {
                _messageBoxService.ShowError("Please do not use dot (.) in the file name", $"{System.IO.Path.GetFileName(fileName)} is an Invalid File Name.");
                return;
            }

            _eegLabAnalysisProgress = new CircularProgressBarPopup("Progress", "Running EEGLAB Analysis...", true, 1.5);
            _ct = new CancellationTokenSource();
            // Both handlers are attached before the task starts, so no progress or cancel request
            // arrives unhandled.
            _eegLabAnalysisProgress.CancellationRequestedEvent += CancellationRequested;
            _dataService.ProgressEventHandler += ProgressReceived;

            // Written on the background thread and read once the popup call below returns.
            Exception anyException = null;

            // The task is not awaited. The finally block stops the popup whether the analysis
            // succeeds, throws or is cancelled.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    _dataService.RunEEGLabAnalysis(fileName, type, _ct);
                }
                catch (Exception ex)
                {
                    anyException = ex;
                }
                finally
                {
                    _eegLabAnalysisProgress.StopProgress();
                }
            });

            App.BindPopupToMainWindow(_eegLabAnalysisProgress);
            // The code below reads anyException and the token straight after this call, so it
            // depends on the call returning only once the popup has stopped.
            _eegLabAnalysisProgress.ShowProgress(true);

            _eegLabAnalysisProgress.CancellationRequestedEvent -= CancellationRequested;
            _dataService.ProgressEventHandler -= ProgressReceived;

            if (anyException != null)
            {
                _messageBoxService.ShowError(anyException.Message, "Analysis Failed");
            }
            else
            {
                // An exception takes precedence. Without one, a cancelled token gives the
                // cancelled message and anything else the completion message.
                string message = (_ct.IsCancellationRequested) ? "Analysis Cancelled." :
                    "Analysis Complete.\nData epoched to the Go Stimulus is still open in EEGLAB.\nIf you want, you can do additional analysis on EEGLAB.\nOtherwise, you can close EEGLAB window.\nSee output folder for the results.\nCheck out the ERP_Analysis_Log.txt for details.";
                _messageBoxService.ShowInformation(message);
            }
        }
    }

    /// <summary>
    /// TextToTaskType only yields the three handled types, so the null check catches a summary that
    /// hasn't been loaded yet.
    /// </summary>
    private void _changeVideoCommandHandler(string taskType)
    {
        TaskSummaryViewModel taskSummaryVM = null;
        var type = TextToTaskType(taskType);
        switch (type)
        {
            case ERPTaskType.Audio:
                taskSummaryVM = AudioTaskSummary;
                break;
            case ERPTaskType.Visual:
                taskSummaryVM = VisualTaskSummary;
                break;
            case ERPTaskType.Mixed:
                taskSummaryVM = MixedTaskSummary;
                break;
        }
        if (taskSummaryVM == null)
        {
            return;
        }

        var sessionFilePath = _dataService.GetSessionFilePath();
        (string fileName, double offset) newFilePath;
        // With no session file, the dialog starts from an empty path and a zero offset. Otherwise
        // it starts from the stored video and offset.
        if (string.IsNullOrEmpty(sessionFilePath))
        {
            newFilePath = _openFileDialogWithDefaults("Select Video File", "Video Files|*.mp4;*.avi;*.mov", string.Empty, 0);
        }
        else
        {
            var initialDirectory = string.Empty;
            if (!string.IsNullOrEmpty(taskSummaryVM.VideoPath))
            {
                // The stored video path is resolved against the folder that holds the session
                // file.
                initialDirectory = FilePathHelper.GetAbsolutePath(System.IO.Directory.GetParent(sessionFilePath).FullName, taskSummaryVM.VideoPath);
            }
            newFilePath = _openFileDialogWithDefaults("Select Video File", "Video Files|*.mp4;*.avi;*.mov", initialDirectory, taskSummaryVM.VideoOffset);
        }

        var filePath = newFilePath.fileName;
        var offset = newFilePath.offset;

        // An empty path means the dialog closed without OK, so nothing is stored.
        if (string.IsNullOrEmpty(filePath)) return;

        _dataService.SetVideoPath(type, filePath, offset);
        // Publishing false tells subscribers to refresh the summaries without reloading the
        // patient. The switch below then sets the new path and offset on the current summary
        // instance.
        _eventAggregator.GetEvent<SessionDataChangedEvent>().Publish(false);
        switch (type)
        {
            case ERPTaskType.Audio:
                AudioTaskSummary.VideoPath = filePath;
                AudioTaskSummary.VideoOffset = offset;
                RaisePropertyChanged(nameof(AudioTaskSummary));
                break;
            case ERPTaskType.Visual:
                VisualTaskSummary.VideoPath = filePath;
                VisualTaskSummary.VideoOffset = offset;
                RaisePropertyChanged(nameof(VisualTaskSummary));
                break;
            case ERPTaskType.Mixed:
                MixedTaskSummary.VideoPath = filePath;
                MixedTaskSummary.VideoOffset = offset;
                RaisePropertyChanged(nameof(MixedTaskSummary));
                break;
        }
    }

    /// <summary>
    /// Shows ChangeVideoWindow modally. The VideoSelectedEvent handler captures the path and offset
    /// and closes the window. The title and filter arguments are not passed to the window.
    /// </summary>
    private (string resultPath, double resultOffset) _openFileDialogWithDefaults(string title, string filter, string currentVideoPath, double offset)
    {
        var result = string.Empty;
        var vm = new ChangeVideoWindowViewModel(currentVideoPath, offset);
        var changeVideoWindow = new ChangeVideoWindow
        {
            DataContext = vm
        };

        double eventArgOffset = 0;

        vm.VideoSelectedEvent += (object sender, Tuple<string, double> eventArgs) =>
        {
            result = eventArgs.Item1;
            eventArgOffset = eventArgs.Item2;
            changeVideoWindow.Close();
        };

        _appService.BindPopupToMainWindow(changeVideoWindow);

        changeVideoWindow.ShowDialog();

        // If the window was closed without OK, the handler never ran, so the result is an empty
        // path with offset 0, and the incoming offset is overwritten.
        offset = eventArgOffset;
        return (resultPath: result, resultOffset: offset);
    }

    /// <summary>
    /// When Source names the recover page and FilePath is present, the session is loaded from that
    /// file, its subject info is marked New, and the file is deleted. When there is no Source key,
    /// the window title is set to the session name plus ".erp". Any other Source does nothing.
    /// </summary>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // When we have navigation context
        if (navigationContext.Parameters != null && navigationContext.Parameters.ContainsKey("Source"))
        {
            if (navigationContext.Parameters["Source"].Equals(NavigationController.NavigateToRecoverTemporaryRecordingPage) && navigationContext.Parameters.ContainsKey("FilePath"))
            {
                var recordingFilePath = navigationContext.Parameters["FilePath"].ToString();
                _dataService.LoadSessionFromFile(recordingFilePath);
                _dataService.SetSessionDataSubjectInfoStatus(ERPSaveStatus.New);
                // Deletion comes after loading, so a load that throws leaves the recovery file in
                // place.
                System.IO.File.Delete(recordingFilePath);
            }
        }
        // When we don't have navigation context
        else
        {
            ApplicationHelper.SetTitle(_dataService.GetSessionName() + ".erp");
        }
    }

    /// <summary>
    /// Returning true makes navigation reuse this same instance each time.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext) { }
}
