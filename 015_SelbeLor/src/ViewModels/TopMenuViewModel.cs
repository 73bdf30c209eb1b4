/*
 * Runs the application's top menu: it exposes enable flags, tooltips and commands for creating,
 * opening, saving and exporting sessions (.erp) and studies (.study), and for page navigation. The
 * getters hold no state of their own and read the data, study and license services each time they
 * are asked, so every action that changes those services must call RaisePropertyChanges for bound
 * controls to refresh. Prism events from elsewhere in the program trigger the same refresh,
 * navigation or session opening on the UI thread. Closing an open session or study goes through
 * CloseSession and CloseStudy, which may ask to save first and can abort the action that called
 * them.
 */
using System;
using System.Diagnostics;
using System.IO;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.License;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Enums;
using SelbeLor.Controllers;
using SelbeLor.Interfaces;
using SelbeLor.Models;
using SelbeLor.Services;
using SWM = System.Windows.Input;

namespace SelbeLor.ViewModels
{
    public class TopMenuViewModel : BindableBase
    {
        #region Property

        /// <summary>
        /// Not readonly and not injected: the constructor fills it from the CoreServicesProvider
        /// singleton rather than from a parameter.
        /// </summary>
        private IMessageBoxService _messageBoxService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private readonly IDataService _dataService;
        private readonly IStudyService _studyService;
        private readonly ILicenseService _licenseService;

        /// <summary>
        /// Plain auto-property with no notification of its own, so every writer calls
        /// RaisePropertyChanged("IsVisible") itself; it is also left out of RaisePropertyChanges.
        /// </summary>
        public bool IsVisible { get; set; }

        public bool IsTaskRunEnabled
        {
            get
            {
                return _dataService.CanRunTask;
            }
        }

        public bool IsOpenEnabled
        {
            get
            {
                return IsLicenseActivated;
            }
        }

        public bool IsSaveEnabled
        {
            get
            {
                return _dataService.CanSave;
            }
        }


        public bool IsSaveAsEnabled
        {
            get
            {
                return _dataService.CanSaveAs;
            }
        }

        public bool IsAudioTaskAnalysisEnabled
        {
            get
            {
                return _dataService.IsAudioTaskCarriedOut;
            }

        }

        public bool IsVisualTaskAnalysisEnabled
        {
            get
            {
                return _dataService.IsVisualTaskCarriedOut;
            }
        }
        public bool IsMixedTaskAnalysisEnabled
        {
            get
            {
                return _dataService.IsMixedTaskCarriedOut;
            }
        }

        public string OpenTooltip
        {
            get
            {
                if (!IsLicenseActivated)
                {
                    return "Please acquire license to open a session.";
                }
                return null;
            }
        }
        public string SaveTooltip
        {
            get
            {
                if (!IsLicenseActivated)
                {
                    return "Please acquire license to save a session.";
                }
                // Once licensed, this same text is returned whether or not saving is currently
                // possible; only the unlicensed case gives a different message.
                return "There is no change in the erp data or Subject Info not filled out yet.";
            }
        }


        public bool IsOpenStudyEnabled
        {
            get
            {
                return IsLicenseActivated;
            }
        }


        public bool IsSaveStudyEnabled
        {
            // Needs both a pending change in the study service and at least one session in the
            // study, so an empty study never counts as saveable.
            get { return _studyService.CanSave && _studyService.Sessions.Count != 0; }
        }

        public bool IsLicenseActivated
        {
            get { return _licenseService.IsLicenseActivated; }
        }


        public string OpenStudyTooltip
        {
            get
            {
                if (!IsLicenseActivated)
                {
                    return "Please acquire license to open a study.";
                }
                return null;
            }
        }

        public string SaveStudyTooltip
        {
            get
            {
                if (!IsLicenseActivated)
                {
                    return "Please acquire license to save a session.";
                }
                return "There is no change in the study";
            }
        }

        #endregion


        #region Life cycle

        /// <summary>
        /// Order matters here: the services must be stored before the subscriptions and commands
        /// use them, and the command-line file is opened last, once every command exists.
        /// </summary>
        public TopMenuViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IDataService dataService, IStudyService studyService, ILicenseService licenseService)
        {
            IsVisible = true;
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            _dataService = dataService;
            _studyService = studyService;
            _licenseService = licenseService;

            _messageBoxService = CoreServicesProvider.Instance.Provider.MessageBoxService;
            // The payload is true to hide the menu and false to show it again, which undoes the
            // hiding that Navigate does for task pages.
            _eventAggregator.GetEvent<TopMenuHideEvent>().Subscribe(IsHidden =>
            {
                IsVisible = !IsHidden;
                RaisePropertyChanged("IsVisible");
            }, ThreadOption.UIThread);

            // The boolean payload is ignored; any session change refreshes every computed flag and
            // tooltip.
            _eventAggregator.GetEvent<SessionDataChangedEvent>().Subscribe(IsNewOrLoaded =>
            {
                RaisePropertyChanges();
            }, ThreadOption.UIThread);

            _eventAggregator.GetEvent<LicenceActivatedEvent>().Subscribe(() =>
            {
                RaisePropertyChanges();
            }, ThreadOption.UIThread);

            // Only the task-run flag depends on the data source, so just that one property is
            // refreshed.
            _eventAggregator.GetEvent<SelectedDataSourceChangedEvent>().Subscribe(() =>
            {
                RaisePropertyChanged("IsTaskRunEnabled");
            }, ThreadOption.UIThread);

            _eventAggregator.GetEvent<NavigateToTaskEvent>().Subscribe(navigatePath =>
            {
                Navigate(navigatePath);
            }, ThreadOption.UIThread);

            _eventAggregator.GetEvent<OpenSessionEvent>().Subscribe(filePath =>
            {
                // Passes ask as true so the user can save or keep the current session before it is
                // replaced.
                OpenSession(filePath, true);
            }, ThreadOption.UIThread);

            // Needs Application.Current.MainWindow to exist when this view model is built;
            // cancelling the window close keeps the app open whenever the user cancels a save
            // prompt.
            System.Windows.Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler((sender, e) =>
            {
                e.Cancel = !CloseCurrent();
            });

            // Unlike the aggregator subscriptions, this handler has no UI-thread option, so it
            // runs on whichever thread raises StudyDocumentChanged.
            _studyService.StudyDocumentChanged += new EventHandler((sender, e) =>
            {
                RaisePropertyChanges();
            });

            NavigateCommand = new DelegateCommand<string>(Navigate);
            ExportXDFCommand = new DelegateCommand<string>(_exportXDF);

            SaveAsCommand = new DelegateCommand(SaveAs);
            SaveCommand = new DelegateCommand(Save);
            OpenCommand = new DelegateCommand(Open);
            CreateNewCommand = new DelegateCommand(CreateNew);

            SaveStudyAsCommand = new DelegateCommand(SaveStudyAs);
            SaveStudyCommand = new DelegateCommand(SaveStudy);
            OpenStudyCommand = new DelegateCommand(OpenStudy);
            CreateNewStudyCommand = new DelegateCommand(CreateNewStudy);
            OpenHelpAppCommand = new DelegateCommand(_openHelpHtml);

            ExitCommand = new DelegateCommand(Exit);
            OpenAboutCommand = new DelegateCommand(OpenAboutWindow);
            // Element 0 is the executable path, so a file to open, if any, arrives as element 1.
            string[] args = Environment.GetCommandLineArgs();
            OpenSessionOrStudy(args);
        }
        /// <summary>
        /// Matching is exact and case-sensitive: only "Audio" and "Visual" are recognised, and
        /// anything else, including null or "audio", falls through to Mixed.
        /// </summary>
        private ERPTaskType _textToTaskType(string taskType)
        {
            ERPTaskType result;

            if (taskType == "Audio")
            {
                result = ERPTaskType.Audio;
            }
            else if (taskType == "Visual")
            {
                result = ERPTaskType.Visual;
            }
            else
            {
                result = ERPTaskType.Mixed;
            }
            return result;
        }
        private void _exportXDF(string taskType)
        {
            ERPTaskType erpTaskType = _textToTaskType(taskType);
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "Export xdf file",
                DefaultExt = "xdf",
                Filter = "XDF files (*.xdf)|*.xdf"
            };

            // ShowDialog returns bool?, so both false and null abort the export.
            if (saveFileDialog.ShowDialog() != true)
                return;

            // Any export failure is shown to the user as its message text instead of propagating
            // out of the command.
            try
            {
                _dataService.ExportXDF(saveFileDialog.FileName, erpTaskType);
                _messageBoxService.ShowInformation("Exporting to XDF file completed.");
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(e.Message);
            }

        }

        private void OpenSessionOrStudy(string[] args)
        {
            try
            {
                // A launch with no file argument does nothing.
                if (args == null || args.Length < 2)
                {
                    return;
                }

                var filePath = args[1];
                // A path without an extension gives an empty string, which matches neither branch
                // and ends in the unsupported-type error.
                var extension = Path.GetExtension(filePath);

                if (extension.Equals(".study", StringComparison.OrdinalIgnoreCase))
                {
                    OpenStudy(filePath);
                }
                else if (extension.Equals(".erp", StringComparison.OrdinalIgnoreCase))
                {
                    // Opened without asking, because nothing has been loaded yet during
                    // construction.
                    OpenSession(filePath);
                }
                else
                {
                    _messageBoxService.ShowError($"File: {Path.GetFileName(filePath)}. \"{extension}\" file type is not supported.", "Failed to open file");
                    return;
                }
            }
            catch (Exception e)
            {
                _messageBoxService.ShowError(e.Message, "Failed to open file");
            }
        }
        #endregion

        #region Menu - Setting

        public DelegateCommand OpenAboutCommand { get; private set; }
        private void OpenAboutWindow()
        {
            var dialog = new UserControls.AboutDialogBox();
            dialog.Show();
        }
        /// <summary>
        /// The session is handled first; if the user cancels that prompt, the study prompt is never
        /// shown and false is returned.
        /// </summary>
        private bool CloseCurrent()
        {
            var closeSessionResult = CloseSession();
            if (!closeSessionResult)
            {
                return false;
            }
            return CloseStudy();
        }

        #endregion

        #region Menu - File

        public DelegateCommand SaveAsCommand { get; private set; }
        public DelegateCommand OpenCommand { get; private set; }
        public DelegateCommand CreateNewCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }

        // Method is returning whether a user cancel a close current or not.
        private bool CloseSession()
        {
            // Nothing is asked when there is no unsaved change, and the method returns true so the
            // caller may go ahead.
            if (IsSaveEnabled)
            {
                if (IsLicenseActivated)
                {
                    var message = $"Do you want to save current session {_dataService.GetSessionName()}.erp?";
                    var result = _messageBoxService.ShowYesNoCancel(message, CustomDialogIcons.Question);
                    // Dismissing the dialog counts the same as Cancel, so the caller stops and the
                    // current session stays open.
                    if (result == CustomDialogResults.Cancel || result == CustomDialogResults.None)
                    {
                        return false;
                    }
                    if (result == CustomDialogResults.Yes)
                    {
                        // Always goes through the Save As dialog, even for a session that already
                        // has a file. SaveAs returns nothing, so closing still goes ahead if that
                        // dialog is then cancelled.
                        SaveAs();
                    }
                }
                else
                {
                    // Without a license, the changes are dropped after this notice and closing
                    // goes ahead.
                    _messageBoxService.ShowInformation("Session will not be saved.", "Trial Mode");
                }
            }
            return true;
        }

        private void CreateNew()
        {
            // The service is read before the user is prompted, and the new session is created only
            // if CloseSession allows it.
            var dataService = _dataService;
            if (!CloseSession())
            {
                return;
            }
            dataService.CreateNewSessionData();
            RaisePropertyChanges();
            _regionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToDashboard);
        }

        private void OpenSession(string filePath, bool ask = false)
        {
            // Callers that have already closed the current session pass false so the user is not
            // prompted twice.
            if (ask && !CloseSession())
            {
                return;
            }
            try
            {
                _dataService.LoadSessionFromFile(filePath);
            }
            catch (Exception ex)
            {
                // On a failed load the method logs, shows the error and returns before refreshing
                // or navigating, so the view stays where it was.
                NordenixLogHelper.LogForDiagnosticsAsync(ex, "Open Session", true, null);

                var exceptionMsg = ExceptionHelper.FormatExceptionString(ex);
                _messageBoxService.ShowError(exceptionMsg, "Failed to open file" + Path.GetFileName(filePath));
                return;
            }

            RaisePropertyChanges();
            _regionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToDashboard);
        }


        private void Open()
        {
            // The close prompt comes before the file dialog, so cancelling the file dialog
            // afterwards still leaves the old session open, possibly already saved.
            if (!CloseSession())
            {
                return;
            }
            // Create OpenFileDialog 
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Open an Existing Session",
                DefaultExt = "erp",
                Filter = "SelbeLor files (*.erp)|*.erp"
            };

            var result = dlg.ShowDialog();

            if (result == true)
            {
                // Uses the default ask of false because CloseSession has just run.
                OpenSession(dlg.FileName);
            }
        }

        private void Save()
        {
            // A session with no file yet has no path to save to, so it is routed to the Save As
            // dialog.
            if (_dataService.IsNew)
            {
                SaveAs();
            }
            else
            {
                var filePath = _dataService.GetSessionFilePath();
                // Passes false as the first argument, where SaveAs passes true for a newly chosen
                // path.
                _dataService.SaveSessionToFile(false, filePath);

                var directory = Path.GetDirectoryName(filePath);
                // Cutting by the directory length keeps the leading separator; for example
                // C:\data\s1.erp has directory C:\data, so the message shows \s1.erp.
                var fileName = filePath.Substring(directory.Length);

                _messageBoxService.ShowInformation("Finished saving file: " + fileName);
            }
        }

        private void SaveAs()
        {
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Save Session As",
                DefaultExt = "erp",
                Filter = "SelbeLor files (*.erp)|*.erp",
                FileName = $"Erp{DateTime.Now:yyyMMdd_HHmm}"
            };

            var result = dlg.ShowDialog();

            if (result == true)
            {
                var filePath = dlg.FileName;

                _dataService.SaveSessionToFile(true, filePath);

                var directory = Path.GetDirectoryName(filePath);
                var fileName = filePath.Substring(directory.Length);

                _messageBoxService.ShowInformation("Finished saving file: " + fileName);
            }
            else
            {
                _messageBoxService.ShowInformation("Saving current session is cancelled.");
            }
        }
        #endregion

        #region Menu - Study
        public DelegateCommand SaveStudyAsCommand { get; private set; }
        public DelegateCommand OpenStudyCommand { get; private set; }
        public DelegateCommand CreateNewStudyCommand { get; private set; }
        public DelegateCommand SaveStudyCommand { get; private set; }

        // Method is returning whether a user cancel a close current or not.
        private bool CloseStudy()
        {
            var studyService = _studyService;

            // Same flow as CloseSession but for the study: it prompts only when IsSaveStudyEnabled
            // is true, and returns false only on Cancel or a dismissed dialog.
            if (IsSaveStudyEnabled)
            {
                if (IsLicenseActivated)
                {
                    var message = $"Do you want to save current study {studyService.StudyFileName}.study?";
                    var result = _messageBoxService.ShowYesNoCancel(message, CustomDialogIcons.Question);
                    if (result == CustomDialogResults.Cancel || result == CustomDialogResults.None)
                    {
                        return false;
                    }
                    if (result == CustomDialogResults.Yes)
                    {
                        // SaveStudyAs returns nothing, so cancelling its dialog still lets the
                        // close go ahead.
                        SaveStudyAs();
                    }
                }
                else
                {
                    _messageBoxService.ShowInformation("Study will not be saved.", "Trial Mode");
                }
            }
            return true;
        }

        private void CreateNewStudy()
        {
            var studyService = _studyService;
            if (!CloseStudy())
            {
                return;
            }
            studyService.CreateNewStudy();
            RaisePropertyChanges();
            _regionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToStudy);
        }

        private void OpenStudy()
        {
            if (!CloseStudy())
            {
                return;
            }
            // Create OpenFileDialog 
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Open an Existing Study",
                DefaultExt = "study",
                Filter = "SelbeLor Study files (*.study)|*.study"
            };

            var result = dlg.ShowDialog();

            if (result == true)
            {
                // Calls the overload that takes a path; that call does not prompt again because
                // CloseStudy has already run.
                OpenStudy(dlg.FileName);
            }
        }

        private void OpenStudy(string fileName)
        {

            var studyService = _studyService;

            // The wait cursor covers the whole load; the exception is held in a variable so the
            // cursor is put back before any error box is shown.
            SWM.Mouse.OverrideCursor = SWM.Cursors.Wait;

            Exception exception = null;
            try
            {
                studyService.LoadStudyFromFile(fileName);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            SWM.Mouse.OverrideCursor = SWM.Cursors.Arrow;

            // A failed load logs the error, reports it and returns before any refresh or
            // navigation.
            if (exception != null)
            {
                NordenixLogHelper.LogForDiagnosticsAsync(exception, "Open Study", true, null);

                var exceptionMsg = ExceptionHelper.FormatExceptionString(exception);
                _messageBoxService.ShowError(exceptionMsg, "Failed to open file" + Path.GetFileName(fileName));
                return;
            }

            RaisePropertyChanges();
            _regionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToStudy);
        }

        private void SaveStudy()
        {
            var studyService = _studyService;
            // A study with no file yet goes to the Save As dialog instead.
            if (studyService.IsNew)
            {
                SaveStudyAs();
            }
            else
            {
                var filePath = studyService.StudyFilePath;
                studyService.SaveStudyToFile(filePath);
                // The message adds the .study extension to StudyFileName itself.
                _messageBoxService.ShowInformation("Finished saving file: " + studyService.StudyFileName + ".study");
                _regionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToStudy);
            }
        }

        private void SaveStudyAs()
        {
            var studyService = _studyService;
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Save Session As",
                DefaultExt = "study",
                Filter = "SelbeLor Study files (*.study)|*.study"
            };

            var result = dlg.ShowDialog();

            // On cancel the method returns early, so no refresh, no completion message and no
            // navigation take place.
            if (result == true)
            {
                studyService.SaveStudyToFile(dlg.FileName);
            }
            else
            {
                _messageBoxService.ShowInformation("Saving current study is cancelled.");
                return;
            }

            RaisePropertyChanges();
            _messageBoxService.ShowInformation("Finished saving file: " + studyService.StudyFileName + ".study");
            _regionManager.RequestNavigate(RegionController.ContentRegion, NavigationController.NavigateToStudy);
        }
        #endregion
        #region Menu - Help
        public DelegateCommand OpenHelpAppCommand { get; private set; }

        #endregion
        #region Menu - Exit
        public DelegateCommand ExitCommand { get; private set; }

        private void Exit()
        {
            System.Windows.Application.Current.MainWindow.Close();
        }

        #endregion
        #region private function

        /// <summary>
        /// Each name must match a property exactly, because the strings are not checked at compile
        /// time. The list covers every computed flag and tooltip that reads the services, so it has
        /// to be called after any change to session, study or license state.
        /// </summary>
        private void RaisePropertyChanges()
        {
            RaisePropertyChanged("IsTaskRunEnabled");
            RaisePropertyChanged("IsOpenEnabled");
            RaisePropertyChanged("OpenTooltip");
            RaisePropertyChanged("IsSaveEnabled");
            RaisePropertyChanged("SaveTooltip");
            RaisePropertyChanged("IsSaveAsEnabled");
            RaisePropertyChanged("IsAudioTaskAnalysisEnabled");
            RaisePropertyChanged("IsVisualTaskAnalysisEnabled");
            RaisePropertyChanged("IsMixedTaskAnalysisEnabled");
            RaisePropertyChanged("IsOpenStudyEnabled");
            RaisePropertyChanged("OpenStudyTooltip");
            RaisePropertyChanged("IsSaveStudyEnabled");
            RaisePropertyChanged("SaveStudyTooltip");
        }

        private void _openHelpHtml()
        {
            try
            {
                // With UseShellExecute set, the operating system opens the HTML file in its
                // default handler. The file is looked up next to the application's base directory.
                Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    "NFERPHelpFiles", "nferpHelpMain.html"))
                { UseShellExecute = true });
            }
            catch (Exception)
            {
                return;
            }
        }
        #endregion

        #region Page Navigtion
        public DelegateCommand<string> NavigateCommand { get; private set; }
        public DelegateCommand<string> ExportXDFCommand { get; private set; }


        private void Navigate(string navigatePath)
        {
            // A null path from a command parameter is ignored.
            if (navigatePath == null)
                return;

            var navigationParameters = new NavigationParameters();

            // Combined task-and-page paths are turned into the shared page path plus a TaskType
            // parameter; for example NavigateToAudioTaskERPGraph becomes NavigateToERPGraph with
            // TaskType = Audio.
            if (navigatePath == NavigationController.NavigateToAudioTaskAnalysis)
            {
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Audio);
                navigatePath = NavigationController.NavigateToTaskAnalysis;
            }
            else if (navigatePath == NavigationController.NavigateToAudioTaskERPGraph)
            {
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Audio);
                navigatePath = NavigationController.NavigateToERPGraph;
            }
            else if (navigatePath == NavigationController.NavigateToVisualTaskAnalysis)
            {
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Visual);
                navigatePath = NavigationController.NavigateToTaskAnalysis;
            }
            else if (navigatePath == NavigationController.NavigateToVisualTaskERPGraph)
            {
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Visual);
                navigatePath = NavigationController.NavigateToERPGraph;
            }
            else if (navigatePath == NavigationController.NavigateToMixedTaskAnalysis)
            {
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Mixed);
                navigatePath = NavigationController.NavigateToTaskAnalysis;
            }
            else if (navigatePath == NavigationController.NavigateToMixedTaskERPGraph)
            {
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Mixed);
                navigatePath = NavigationController.NavigateToERPGraph;
            }
            else if (navigatePath == NavigationController.NavigateToVisualTask)
            {
                // The visual task page keeps its own path and only gets the Visual parameter.
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Visual);
            }

            // These checks run after the chain above on the possibly rewritten path, and add the
            // Audio or Mixed parameter for the task pages themselves.
            if (navigatePath == NavigationController.NavigateToAudioTask)
            {
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Audio);
            }

            if (navigatePath == NavigationController.NavigateToMixedTask)
            {
                navigationParameters.Add(NavigationController.TaskType, ERPTaskType.Mixed);
            }

            // Entering any task page hides the menu; it comes back only when a TopMenuHideEvent
            // with false is published.
            if (navigatePath == NavigationController.NavigateToVisualTask || navigatePath == NavigationController.NavigateToAudioTask || navigatePath == NavigationController.NavigateToMixedTask)
            {
                IsVisible = false;
                RaisePropertyChanged("IsVisible");
            }

            // The recovery page is behind a license check against a fixed cutoff date; if the
            // check fails, a warning is shown and no navigation happens.
            if (navigatePath == NavigationController.NavigateToRecoverTemporaryRecordingPage)
            {
                var endLeasing = new DateTime(2024, 11, 2);
                var succ = _licenseService.AllowAccessIfValid(endLeasing);
                if (!succ)
                {
                    _messageBoxService.ShowWarning(_licenseService.GetNotAllowedMessage(endLeasing));
                    return;
                }
            }

            _regionManager.RequestNavigate(RegionController.ContentRegion, navigatePath, navigationParameters);
        }


        #endregion

    }
}
