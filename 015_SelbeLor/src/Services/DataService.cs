/*
 * Holds one current ERP session and gates what can be created, loaded, saved, run and exported for
 * it. Each gate reads the session's subject status and its audio, visual and mixed run statuses,
 * together with the birth date, the device service and the live licence state. SetPatient,
 * SaveTaskRun and SetVideoPath move those statuses forward, and a save turns unsaved runs back
 * into CarriedOutLoaded. Creating, loading, saving, task runs and patient edits publish
 * SessionDataChangedEvent; new, load and save also reset the window title from the session file
 * name. Reading, writing, moving and exporting files is handed to an ERPDataController built in
 * the constructor.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;

using SelbeLor.Controllers;
using Nordenix.Common.License;
using Nordenix.CoreUtils.DataProcessing;
using Prism.Events;
using SelbeLor.Models;
using SelbeLor.Helper;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.CoreUtils.Models.Enums;
using SelbeLor.Interfaces;
using NordeNix.Common.ML2Wrapper;
using Zalbezo.Common.WinServices;
using Zalbezo.Common.DataTypes.Events;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.Devices;

namespace SelbeLor.Services
{
    /// <summary>
    /// One instance owns the live SessionData, and every gate reads that field on each call, so
    /// swapping in a new or loaded session changes all Can* results at once.
    /// </summary>
    public class DataService : IDataService
    {
        /// <summary>
        /// Replaced as a whole on new or load. The constructor fills it, and a load that returns
        /// null leaves the old one in place.
        /// </summary>
        private SessionData _sessionData;
        private readonly ILicenseService _licenseService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Built here rather than injected; every file read, write, XDF move and export below goes
        /// through it.
        /// </summary>
        private readonly ERPDataController _dataController;
        private readonly ICommonSettingsService _settingsService;
        private readonly IDeviceService _deviceService;
        private readonly IMessageBoxService _messageBoxService;

        public DataService(IEventAggregator eventAggregator, 
            ILicenseService licenceService, 
            ICommonSettingsService settingsService,
            IDeviceService deviceService,
            IMessageBoxService messageBoxService)
        {
            _eventAggregator = eventAggregator;
            _licenseService = licenceService;
            _settingsService = settingsService;
            _deviceService = deviceService;
            _messageBoxService = messageBoxService;
            _dataController = new ERPDataController();
            // Must run after _eventAggregator is assigned, because creating a session publishes
            // through it and sets the title.
            CreateNewSessionData();
        }

        /// <summary>
        /// Re-raises analyzer progress during RunEEGLabAnalysis, with this service as the sender.
        /// </summary>
        public event EventHandler<ZalbezoProgressEventArgs> ProgressEventHandler;

        /// <summary>
        /// Accepts 1 January 1900 up to the current moment, inclusive; a birth date of 31 December
        /// 1899, or one in the future, makes CanRunTask, CanSave and CanSaveAs all false.
        /// </summary>
        public bool IsDOBValid()
        {
            return _sessionData.PatientInformation.DateOfBirth >= new DateTime(1900, 1, 1) && 
                _sessionData.PatientInformation.DateOfBirth <= DateTime.Now;
        }

        public bool CanRunTask
        {
            get
            {
                // Needs patient data entered (status not New), a valid birth date and a chosen EEG
                // source with a device available. The licence is not checked here, so a run can
                // happen unlicensed and SaveTaskRun then marks it CarriedOutWithoutLicence.
                return _sessionData.SubjectInfoStatus != ERPSaveStatus.New
                        && IsDOBValid()
                        && _deviceService.SelectedEEGSource != EEGDeviceSelectionType.NoSelection
                        && _deviceService.SelectedEEGSourceAnyDeviceAvailable;
            }
        }

        /// <summary>
        /// True when patient data changed or was newly entered, or when any task holds an unsaved
        /// or overwritten run, and then only with a valid birth date and an active licence.
        /// Example: a loaded, unchanged session whose tasks are all CarriedOutLoaded gives false;
        /// rerunning the audio task makes it Overwritten, and CanSave turns true.
        /// </summary>
        public bool CanSave
        {
            get
            {
                // A New session has no patient yet, so no task state can make it savable.
                if (_sessionData.SubjectInfoStatus == ERPSaveStatus.New)
                {
                    return false;
                }

                var canSave = _sessionData.SubjectInfoStatus == ERPSaveStatus.LoadedUpdated
                        || _sessionData.SubjectInfoStatus == ERPSaveStatus.SavedAsTemporary;

                canSave = canSave
                        || _sessionData.VisualTaskStatus == TaskRunStatus.Overwritten
                        || _sessionData.VisualTaskStatus == TaskRunStatus.CarriedOutNotSaved;

                canSave = canSave 
                        || _sessionData.AudioTaskStatus == TaskRunStatus.Overwritten
                        || _sessionData.AudioTaskStatus == TaskRunStatus.CarriedOutNotSaved;

                canSave = canSave
                        || _sessionData.MixedTaskStatus == TaskRunStatus.Overwritten
                        || _sessionData.MixedTaskStatus == TaskRunStatus.CarriedOutNotSaved;

                canSave = canSave && IsDOBValid();

                return canSave && IsLicenseActivated;
            }
        }

        public bool CanSaveAs
        {
            get
            {
                // Unlike CanSave, SavedAsTemporary alone does not allow Save As; only LoadedUpdated, or
                // LoadedNotUpdated with at least one task holding unsaved data, does.
                if (_sessionData.SubjectInfoStatus == ERPSaveStatus.New)
                {
                    return false;
                }

                //// Check session data status
                var canSave = _sessionData.SubjectInfoStatus == ERPSaveStatus.LoadedUpdated;

                //// Check if Task has been executed
                canSave = canSave || _sessionData.SubjectInfoStatus == ERPSaveStatus.LoadedNotUpdated
                                  && (_sessionData.AudioTaskStatus == TaskRunStatus.Overwritten
                                      || _sessionData.AudioTaskStatus == TaskRunStatus.CarriedOutNotSaved);

                //// Check if Task has been executed
                canSave = canSave || _sessionData.SubjectInfoStatus == ERPSaveStatus.LoadedNotUpdated
                                  && (_sessionData.VisualTaskStatus == TaskRunStatus.Overwritten
                                      || _sessionData.VisualTaskStatus == TaskRunStatus.CarriedOutNotSaved);

                //// Check if Task has been executed
                canSave = canSave || _sessionData.SubjectInfoStatus == ERPSaveStatus.LoadedNotUpdated
                                  && (_sessionData.MixedTaskStatus == TaskRunStatus.Overwritten
                                      || _sessionData.MixedTaskStatus == TaskRunStatus.CarriedOutNotSaved);

                // The birth-date and licence conditions apply last, the same as in CanSave.
                canSave = canSave && IsDOBValid();

                return canSave && IsLicenseActivated;
            }
        }

        /// <summary>
        /// Counts any run, whether loaded, unsaved, overwritten or unlicensed; only NotCarriedOut
        /// gives false.
        /// </summary>
        public bool IsAudioTaskCarriedOut
        {
            get { return _sessionData.AudioTaskStatus != TaskRunStatus.NotCarriedOut; }
        }

        public bool IsVisualTaskCarriedOut
        {
            get { return _sessionData.VisualTaskStatus != TaskRunStatus.NotCarriedOut; }
        }

        public bool IsMixedTaskCarriedOut
        {
            get { return _sessionData.MixedTaskStatus != TaskRunStatus.NotCarriedOut; }
        }

        public bool CanExportAudioTask
        {
            get 
            { 
                if (!IsLicenseActivated)
                    return false;

                // CarriedOutWithoutLicence marks a task run without an active licence; such runs are never
                // exportable, and the licence is checked again here at export time.
                return _sessionData.AudioTaskStatus != TaskRunStatus.NotCarriedOut &&
                       _sessionData.AudioTaskStatus != TaskRunStatus.CarriedOutWithoutLicence;
            }
        }   

        /// <summary>
        /// Same rule as the audio export gate, applied to the visual run status.
        /// </summary>
        public bool CanExportVisualTask
        {
            get
            {
                if (!IsLicenseActivated)
                    return false;

                return _sessionData.VisualTaskStatus != TaskRunStatus.NotCarriedOut &&
                       _sessionData.VisualTaskStatus != TaskRunStatus.CarriedOutWithoutLicence;
            }
        }

        /// <summary>
        /// Same rule as the audio export gate, applied to the mixed run status.
        /// </summary>
        public bool CanExportMixedTask
        {
            get
            {
                if (!IsLicenseActivated)
                    return false;

                return _sessionData.MixedTaskStatus != TaskRunStatus.NotCarriedOut &&
                       _sessionData.MixedTaskStatus != TaskRunStatus.CarriedOutWithoutLicence;
            }
        }

        /// <summary>
        /// Read from the license service on every call, so activating a licence mid-session changes
        /// every gate that uses it straight away.
        /// </summary>
        public bool IsLicenseActivated
        {
            get { return _licenseService.IsLicenseActivated; }
        }

        /// <summary>
        /// True only after patient data was entered on a session not yet saved to a file; a fresh
        /// New session reads false until SetPatient runs.
        /// </summary>
        public bool IsNew 
        { 
            get { return _sessionData.SubjectInfoStatus == ERPSaveStatus.SavedAsTemporary; } 
        }

        /// <summary>
        /// Drops the whole current session, including unsaved runs, without asking. The title comes
        /// from GetSessionName, which gives Untitled.erp while there is no file path.
        /// </summary>
        public void CreateNewSessionData()
        {
            _sessionData = new SessionData();
            _sessionData.SubjectInfoStatus = ERPSaveStatus.New;
            // True is published here and after a load; edits, task runs and saves publish false.
            _eventAggregator.GetEvent<SessionDataChangedEvent>().Publish(true);
            ApplicationHelper.SetTitle( GetSessionName() + ".erp");           
        }

        /// <summary>
        /// Declared async void, so the caller resumes at the first await; the session swap, title
        /// and event follow once OpenERPData completes.
        /// </summary>
        public async void LoadSessionFromFile(string filePath)
        {
            var openedSessionData = await _dataController.OpenERPData(filePath);

            // A null result keeps the current session, title and statuses, and publishes nothing.
            if (openedSessionData == null)
                return;
            _sessionData = openedSessionData;
            _sessionData.SessionFilePath = filePath;
            // A freshly loaded session counts as unmodified; each run status is then normalised
            // from whether its summary exists.
            _sessionData.SubjectInfoStatus = ERPSaveStatus.LoadedNotUpdated;
            _sessionData.VisualTaskStatus = _getTaskStatusLoading(_sessionData.VisualTaskSummary == null, _sessionData.VisualTaskStatus); 
            _sessionData.AudioTaskStatus = _getTaskStatusLoading(_sessionData.AudioTaskSummary == null, _sessionData.AudioTaskStatus);
            _sessionData.MixedTaskStatus = _getTaskStatusLoading(_sessionData.MixedTaskSummary == null, _sessionData.MixedTaskStatus);
            ApplicationHelper.SetTitle(GetSessionName() + ".erp");
            _eventAggregator.GetEvent<SessionDataChangedEvent>().Publish(true);
        }

        /// <summary>
        /// A task without a summary in the file is treated as never run; a task that has a summary
        /// but reads NotCarriedOut is shown as CarriedOutLoaded.
        /// </summary>
        private TaskRunStatus _getTaskStatusLoading(bool isTaskSummaryNull, TaskRunStatus currentStatus)
        {
            if (isTaskSummaryNull)
                return TaskRunStatus.NotCarriedOut;
            if (currentStatus == TaskRunStatus.NotCarriedOut)
                return TaskRunStatus.CarriedOutLoaded;
            // Any other stored status, such as Overwritten, is kept as read from the file.
            return currentStatus;
        }

        /// <summary>
        /// Writes a filtered copy, then marks the live session as saved at filePath. The copy does
        /// not carry SubjectInfoStatus or SessionFilePath; with isSaveAs false there is no video
        /// prompt and no path rewrite.
        /// </summary>
        public void SaveSessionToFile(bool isSaveAs, string filePath)
        {
            // The copy is what gets written: CarriedOutWithoutLicence runs lose their summaries so they never reach
            // the file, while the live session keeps them. Patient data and summaries are the same
            // object references, so the video path rewrite below also changes the live summaries.
            var sessionDataCopy = new SessionData
            {
                PatientInformation = _sessionData.PatientInformation,
                AudioTaskSummary = _sessionData.AudioTaskStatus == TaskRunStatus.CarriedOutWithoutLicence ? null : _sessionData.AudioTaskSummary,
                VisualTaskSummary = _sessionData.VisualTaskStatus == TaskRunStatus.CarriedOutWithoutLicence ? null : _sessionData.VisualTaskSummary,
                MixedTaskSummary = _sessionData.MixedTaskStatus == TaskRunStatus.CarriedOutWithoutLicence ? null : _sessionData.MixedTaskSummary,
                AudioTaskStatus = _sessionData.AudioTaskStatus,
                VisualTaskStatus = _sessionData.VisualTaskStatus,
                MixedTaskStatus = _sessionData.MixedTaskStatus,
            };

            var shouldCopyVideosToNewLocation = false;
            // Taken before SessionFilePath is replaced further down, so the helpers below compare
            // and resolve against the folder the session came from.
            string originalFilePath = GetSessionFilePath();

            // Example: an original path C:\a\s.erp and a target C:\b\s.erp have different parents,
            // so the user is asked, and only a Yes returns true.
            bool _shouldCopyVideosToNewLocation(string filePath, string originalFilePath)
            {
                if (originalFilePath == null)
                    return false;

                // Only asks about copying videos when the target lies in a different folder from
                // the current file; the same folder, or a never-saved session, gets no copy.
                var isSameFolder = string.Equals(Directory.GetParent(originalFilePath).FullName, Directory.GetParent(filePath).FullName);
                if (isSameFolder)
                    return false;

                var result = _messageBoxService.ShowYesNo("Do you want to copy the video(s) to the new location?",
                    Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Question);
                return result == Zalbezo.Common.DataTypes.Enums.CustomDialogResults.Yes;
            }

            // Hands the old session folder and the stored VideoPath to
            // FilePathHelper.GetAbsolutePath and writes the result back; a missing summary or an
            // empty path is skipped.
            void _setVideoPath(TaskSummary taskSummary)
            {
                if (taskSummary == null) return;
                if (String.IsNullOrEmpty(taskSummary.VideoPath)) return;

                taskSummary.VideoPath = FilePathHelper.GetAbsolutePath(
                    Directory.GetParent(originalFilePath).FullName,
                    taskSummary.VideoPath
                );
            }

            // Only Save As can copy videos; a plain Save never prompts.
            if (isSaveAs)
            {
                shouldCopyVideosToNewLocation = _shouldCopyVideosToNewLocation(filePath, originalFilePath);
            }

            // need to conver the video path to the absolute path to make sure they instersect correctly
            // before set to the file system
            if (shouldCopyVideosToNewLocation)
            {
                _setVideoPath(sessionDataCopy.AudioTaskSummary);
                _setVideoPath(sessionDataCopy.VisualTaskSummary);
                _setVideoPath(sessionDataCopy.MixedTaskSummary);
            }

            // If SaveERPData throws, the path, statuses, title and event below are skipped and the
            // session keeps its previous state.
            _dataController.SaveERPData(shouldCopyVideosToNewLocation, filePath, sessionDataCopy);
            _sessionData.SessionFilePath = filePath;
            // The session now points at the new file and counts as unmodified, so once the runs
            // are reset below CanSave reads false until the next change.
            _sessionData.SubjectInfoStatus = ERPSaveStatus.LoadedNotUpdated;
            // Unsaved task runs become CarriedOutLoaded; CarriedOutWithoutLicence and already-saved states are
            // left unchanged.
            if (_sessionData.AudioTaskStatus == TaskRunStatus.CarriedOutNotSaved ||
                _sessionData.AudioTaskStatus == TaskRunStatus.Overwritten)
            {
                _sessionData.AudioTaskStatus = TaskRunStatus.CarriedOutLoaded;
            }
            if (_sessionData.VisualTaskStatus == TaskRunStatus.CarriedOutNotSaved ||
               _sessionData.VisualTaskStatus == TaskRunStatus.Overwritten)
            {
                _sessionData.VisualTaskStatus = TaskRunStatus.CarriedOutLoaded;
            }
            if (_sessionData.MixedTaskStatus == TaskRunStatus.CarriedOutNotSaved ||
              _sessionData.MixedTaskStatus == TaskRunStatus.Overwritten)
            {
                _sessionData.MixedTaskStatus = TaskRunStatus.CarriedOutLoaded;
            }
            // The title follows the new file, so saving to D:\x\Visit2.erp gives Visit2.erp.
            ApplicationHelper.SetTitle(GetSessionName() + ".erp");
            _eventAggregator.GetEvent<SessionDataChangedEvent>().Publish(false);
        }

        public void ExportXDF(string filePath, ERPTaskType taskType)
        {
            // The export gate is checked here again, so a call made without first checking the
            // matching Can* property still cannot export; a closed gate throws a plain Exception
            // carrying the user-facing message.
            if ((taskType == ERPTaskType.Audio && CanExportAudioTask) ||
                (taskType == ERPTaskType.Visual && CanExportVisualTask) ||
                (taskType == ERPTaskType.Mixed && CanExportMixedTask))
            {
                _dataController.ExportXDF(filePath, taskType);
            }
            else
            {
                throw new Exception("You can not export. Please contact support service");
            }
        }

        /// <summary>
        /// Forwards analyzer progress, with this service instead of the analyzer as the sender.
        /// </summary>
        private void PublishProgress(object sender, ZalbezoProgressEventArgs args)
        {
            ProgressEventHandler?.Invoke(this, args);
        }

        /// <summary>
        /// Exports the task's XDF to filePath first, then runs the analyzer on that same file,
        /// behind the same export gate as ExportXDF.
        /// </summary>
        public void RunEEGLabAnalysis(string filePath, ERPTaskType taskType, CancellationTokenSource cts)
        {
            if ((taskType == ERPTaskType.Audio && CanExportAudioTask) ||
                (taskType == ERPTaskType.Visual && CanExportVisualTask) ||
                (taskType == ERPTaskType.Mixed && CanExportMixedTask))
            {
                _dataController.ExportXDF(filePath, taskType);
                // The working folder sits beside the file and takes its name without extension:
                // C:\d\run.xdf gives C:\d\run.
                string outputDirPath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));  
                NFMatlabAnalysisInformation analysisInfomationFile = new NFMatlabAnalysisInformation
                {
                    WorkingFolder = outputDirPath
                };
                var analyzer = new NordenixMatlabAnalyzer(analysisInfomationFile, new MultimediaTimer());
                // Unsubscribed in finally, so a run that throws does not leave the analyzer
                // holding a reference to this service.
                analyzer.ProgressEventHandler += PublishProgress;
                try
                {
                    // Fixed 1 to 70 Hz cutoffs; LORETA is the only switch taken from settings,
                    // while ERP is always on and SIFT always off.
                    NFMatlabAnalysisInputData settings = new NFMatlabAnalysisInputData
                    {
                        InputFile = filePath,
                        LowCutoffFrequency = 1.0,
                        HighCutoffFrequency = 70.0,
                        ExecuteLORETAAnalysis = _settingsService.ShallExecuteLoreta,
                        ExecuteSIFTAnalysis = false,
                        ExecuteERPAnalysis = true,
                        AskUserInput = true,
                        Channels2Retain = new[] { -1 },
                        ZScoresFilePath = null,
                        ZScoreAvailabilityInformation = "Not Available"
                    };
                    analyzer.RunProcess(cts, settings);
                }
                finally
                {
                    analyzer.ProgressEventHandler -= PublishProgress;
                }
            }
            else
            {
                throw new Exception("You can not export. Please contact support service");
            }
        }

        /// <summary>
        /// Sends the chosen task's modality results to filefullpath, behind the same export gate as
        /// ExportXDF.
        /// </summary>
        public void ExportModalities(string filefullpath, ERPTaskType taskType)
        {
            if ((taskType == ERPTaskType.Audio && CanExportAudioTask) ||
                (taskType == ERPTaskType.Visual && CanExportVisualTask) ||
                (taskType == ERPTaskType.Mixed && CanExportMixedTask))
            {
                var taskSummary = GetTaskSummary(taskType);
                // Passing the gate means the status is neither NotCarriedOut nor CarriedOutWithoutLicence, so the summary
                // is expected to be set.
                _dataController.ExportModalities(taskSummary.TaskData.ModalityResults, filefullpath);
            }
            else
            {
                throw new Exception("You can not export. Please contact support service");
            }
        }

        /// <summary>
        /// Returns null for a task without a summary; only a type other than Audio, Visual or Mixed
        /// throws.
        /// </summary>
        public TaskSummary GetTaskSummary(ERPTaskType taskType)
        {
            if (taskType == ERPTaskType.Audio)
                return _sessionData.AudioTaskSummary;
            if (taskType == ERPTaskType.Visual)
                return _sessionData.VisualTaskSummary;
            if (taskType == ERPTaskType.Mixed)
                return _sessionData.MixedTaskSummary;

            throw new ArgumentOutOfRangeException();
        }

        public ERPTaskMetaData GetTaskData(ERPTaskType taskType)
        {
            // Returns null for a task that never ran; a status other than NotCarriedOut is assumed to
            // come with a summary.
            if (taskType == ERPTaskType.Audio && _sessionData.AudioTaskStatus != TaskRunStatus.NotCarriedOut)
            {
                return _sessionData.AudioTaskSummary.TaskData;
            }
            else if (taskType == ERPTaskType.Visual && _sessionData.VisualTaskStatus != TaskRunStatus.NotCarriedOut)
            {
                return _sessionData.VisualTaskSummary.TaskData;
            }
            else if (taskType == ERPTaskType.Mixed && _sessionData.MixedTaskStatus != TaskRunStatus.NotCarriedOut)
            {
                return _sessionData.MixedTaskSummary.TaskData;
            }

            // An unknown task type also ends here and returns null, whereas GetTaskSummary throws
            // for one.
            return null;
        }

        /// <summary>
        /// The run's temporary XDF is moved before the session is touched, so if the move throws
        /// the summary and status stay as they were. The new summary replaces any earlier one for
        /// that task, and the status advances through ChangeStatusAfterTaskRun.
        /// </summary>
        public void SaveTaskRun(TaskSummary taskSummary, ERPTaskType taskType)
        {
            _dataController.MoveTaskXDFFile(taskSummary.TaskDataTempFilePath, taskType);

            if (taskType == ERPTaskType.Visual)
            {
                _sessionData.VisualTaskSummary = taskSummary;
                _sessionData.VisualTaskStatus = ChangeStatusAfterTaskRun(_sessionData.VisualTaskStatus);
                _eventAggregator.GetEvent<SessionDataChangedEvent>().Publish(false);
            }
            if (taskType == ERPTaskType.Audio)
            {
                _sessionData.AudioTaskSummary = taskSummary;
                _sessionData.AudioTaskStatus = ChangeStatusAfterTaskRun(_sessionData.AudioTaskStatus);
                _eventAggregator.GetEvent<SessionDataChangedEvent>().Publish(false);
            }
            if (taskType == ERPTaskType.Mixed)
            {
                _sessionData.MixedTaskSummary = taskSummary;
                _sessionData.MixedTaskStatus = ChangeStatusAfterTaskRun(_sessionData.MixedTaskStatus);
                _eventAggregator.GetEvent<SessionDataChangedEvent>().Publish(false);
            }
            
        }

        private TaskRunStatus ChangeStatusAfterTaskRun(TaskRunStatus current)
        {
            // Without an active licence every new run becomes CarriedOutWithoutLicence whatever came before, so it
            // can be neither saved with data nor exported.
            if (!IsLicenseActivated)
            {
                return TaskRunStatus.CarriedOutWithoutLicence;
            }
            else
            {
                // A run after a saved result (CarriedOutLoaded) becomes Overwritten; a
                // first run, or one after an expired run, becomes CarriedOutNotSaved. Repeats keep
                // their unsaved state.
                if (current == TaskRunStatus.NotCarriedOut || current == TaskRunStatus.CarriedOutWithoutLicence)
                {
                    return TaskRunStatus.CarriedOutNotSaved;
                }
                else if (current == TaskRunStatus.CarriedOutNotSaved)
                {
                    return TaskRunStatus.CarriedOutNotSaved;
                }
                else if (current == TaskRunStatus.CarriedOutLoaded)
                {
                    return TaskRunStatus.Overwritten;
                }
                else if (current == TaskRunStatus.Overwritten)
                {
                    return TaskRunStatus.Overwritten;
                }
            }

            // Reached only with an active licence and a status none of the branches above handles.
            throw new ArgumentOutOfRangeException("current", "Current task does not have a valid status.");
        }

        private ERPTaskMetaData PrepareMockTaskData()
        {
            // create random with data
            var mockTaskData = new ERPTaskMetaData
            {
                ModalityResults = ERPModalityInfo.GenerateMockModalityList()
            };

            return mockTaskData;
        }

        public PatientInformation GetPatientInformation()
        {
            return _sessionData.PatientInformation;
        }

        /// <summary>
        /// Get the current session file path.
        /// </summary>
        /// <returns></returns>
        public string GetSessionFilePath()
        {
            return _sessionData.SessionFilePath;
        }

        /// <summary>
        /// Get the current session file name.
        /// </summary>
        /// <returns></returns>
        public string GetSessionName()
        {
            var filePath = GetSessionFilePath();

            var sessionName = "Untitled";

            if (!CollectionHelper.IsNullOrEmpty(filePath))
            {
                var sessionFolderPath = Path.GetDirectoryName(filePath);
                // Keeps the text after the folder and its separator, then everything before the
                // first dot: C:\d\Visit.2.erp gives Visit.
                var sessionFilePath = filePath.Substring(sessionFolderPath.Length + 1);
                sessionName = sessionFilePath.Split('.')[0];
            }
            return sessionName;
        }

        /// <summary>
        /// Copies each field from the DTO into the existing patient object, storing gender and
        /// handedness as their ToString text. A patient that IsSame reports as unchanged returns
        /// early, with no status change and no event.
        /// </summary>
        public void SetPatient(PatientDto patientDto)
        {
            if (patientDto.IsSame(_sessionData.PatientInformation))
            {
                return;
            }

            _sessionData.PatientInformation.FirstName = patientDto.FirstName;
            _sessionData.PatientInformation.LastName = patientDto.LastName;
            _sessionData.PatientInformation.DateOfBirth = patientDto.BirthDate;
            _sessionData.PatientInformation.Gender = patientDto.Gender.ToString();
            _sessionData.PatientInformation.Ethnicity = patientDto.Ethnicity;
            _sessionData.PatientInformation.Handedness = patientDto.Handedness.ToString();
            _sessionData.PatientInformation.PatientId = patientDto.Id;
            _sessionData.PatientInformation.TreatmentPlan = patientDto.TreatmentPlan;
            
            // LoadedNotUpdated becomes LoadedUpdated and New becomes SavedAsTemporary; the two checks cannot chain
            // because neither result matches the other test.
            if (_sessionData.SubjectInfoStatus == ERPSaveStatus.LoadedNotUpdated)
            {
                // if it is an existing session, change the state to modified
                _sessionData.SubjectInfoStatus = ERPSaveStatus.LoadedUpdated;
            }

            if (_sessionData.SubjectInfoStatus == ERPSaveStatus.New)
            {
                // if it is a new session, change the state SavedAsTemporary
                _sessionData.SubjectInfoStatus = ERPSaveStatus.SavedAsTemporary;
            }

            _eventAggregator.GetEvent<SessionDataChangedEvent>().Publish(false);
        }

        public string ReconstructERP(SessionData sessionData, string audioTaskFilePath, string visualTaskFilePath, string mixedTaskFilePath)
        {
            // Each call writes a new .erp under AppReconstruct with a fresh GUID name. The three
            // task files are moved first, then the given data is written without copying videos,
            // and this service's own session is left untouched.
            var erpFilePath = Path.Combine(ERPDataController.AppReconstruct, Guid.NewGuid().ToString() + ".erp");

            _dataController.MoveTaskXDFFile(audioTaskFilePath,  ERPTaskType.Audio);
            _dataController.MoveTaskXDFFile(visualTaskFilePath, ERPTaskType.Visual);
            _dataController.MoveTaskXDFFile(mixedTaskFilePath,  ERPTaskType.Mixed);

            _dataController.SaveERPData(false, erpFilePath, sessionData);

            return erpFilePath;
        }

        public void SetSessionDataSubjectInfoStatus(ERPSaveStatus subjectInfoStatus)
        {
            // Sets the status directly; unlike SetPatient, it publishes nothing and does not
            // change the title.
            if (_sessionData != null)
            {
                _sessionData.SubjectInfoStatus = subjectInfoStatus;
            }
        }

        /// <summary>
        /// Marks the chosen task Overwritten whatever its earlier status, so the session counts as
        /// holding unsaved task data. The task must already have a summary, because the video path,
        /// offset and save status are written onto it directly.
        /// </summary>
        public void SetVideoPath(ERPTaskType erpTaskType, string videoPath, double offset)
        {
            TaskSummary taskSummary = null;
            if (erpTaskType == ERPTaskType.Audio)
            {
                taskSummary = _sessionData.AudioTaskSummary;
                _sessionData.AudioTaskStatus = TaskRunStatus.Overwritten;
            }
            if (erpTaskType == ERPTaskType.Visual)
            {
                taskSummary = _sessionData.VisualTaskSummary;
                _sessionData.VisualTaskStatus = TaskRunStatus.Overwritten;
            }
            if (erpTaskType == ERPTaskType.Mixed)
            {
                taskSummary = _sessionData.MixedTaskSummary;
                _sessionData.MixedTaskStatus = TaskRunStatus.Overwritten;
            }
            taskSummary.VideoPath = videoPath;
            taskSummary.VideoOffset = offset;
            taskSummary.VideoSaveStatus = ERPSaveStatus.LoadedUpdated;
        }
    }
}
