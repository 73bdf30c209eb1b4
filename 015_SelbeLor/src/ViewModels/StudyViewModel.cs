/*
 * View model for a study screen that lists sessions loaded through IStudyService, shows the
 * subject's name and birth date, and plots per-session reaction times for a task type the user
 * picks. Adding, reloading and deleting sessions go through the study service. Each of these
 * changes, like the service's StudyDocumentChanged event, is followed by re-raising the bound
 * properties and rebuilding the chart with PrepareChartData. TaskTypeSelectionIndex is mapped to a
 * task type and optional subtype by _getSelectedTask; both the chart and the pre/post comparison
 * dialog read it from there. Two small models at the end describe single bars and histogram
 * buckets for other charts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.CoreUtils.ErrorHandling;
using SelbeLor.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Report;
using NordeNix.Common.ML2Wrapper;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using SelbeLor.Helper;
using SelbeLor.Models;
using SelbeLor.Models.Studies;
using SelbeLor.Services;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.WPF.ViewModels.Reports;
using Path = System.IO.Path;
using Nordenix.Common.WPF.Models.Enums;
using IContainerProviderExtension = Prism.Ioc.IContainerProviderExtensions;
using ContainerLocator = Prism.Ioc.ContainerLocator;
using Nordenix.Common.Scenarios.Helpers;

namespace SelbeLor.ViewModels
{
    /// <summary>
    /// Navigation-aware Prism view model whose state lives mostly in the injected study service;
    /// the chart properties here are cached results of the last PrepareChartData run.
    /// </summary>
    public class StudyViewModel : BindableBase, INavigationAware
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly IStudyService _studyService;
        private readonly IEventAggregator _eventAggregator;
        
        #region pre-post study report
        
        /// <summary>
        /// Collects clean-set files for the selected task and subtype, wraps each path in a
        /// CleanSetFileModel, and shows them in a modal comparison window; go is true from the GO
        /// command and false from the NOGO command.
        /// </summary>
        private void _runPrePostComparison(bool go)
        {
            var taskType = _getSelectedTask( out var subtype );
            
            // subtype is null unless a mixed task is narrowed to audio or visual, so the service
            // gets the same selection the chart uses.
            var cleanSetPaths = _studyService.TryToFindCleanSetFiles( taskType, subtype, go );
            ObservableCollection<CleanSetFileModel> selectedCleanSetFiles = new ObservableCollection<CleanSetFileModel>();
            foreach ( var item in cleanSetPaths )
            {
                selectedCleanSetFiles.Add( new CleanSetFileModel()
                {
                    FilePath = item,
                } );
            }

            // Services for the comparison view model are resolved from the global container
            // locator rather than injected into this class.
            var viewModel = new ERPPrePostComparisonViewModel(IContainerProviderExtension.Resolve<ICommonSettingsService>(ContainerLocator.Current),
                IContainerProviderExtension.Resolve<IMessageBoxService>(ContainerLocator.Current))
            {
                SelectedCleanSetFiles = selectedCleanSetFiles
            };
            var erpPrePostReportWnd = new Views.ERPPrePostReportWnd()
            {
                DataContext = viewModel
            };
            // The popup is bound to the main window before ShowDialog, so ownership is in place
            // while the modal loop runs.
            App.BindPopupToMainWindow(erpPrePostReportWnd);
            try
            {
                erpPrePostReportWnd.ShowDialog();
            }
            catch (Exception e)
            {
                // A null result means the exception is not one with a prepared user message, so it
                // is rethrown unchanged with its original stack.
                var caughtException = SpecialExceptionUserNotifications.FindSpecialException(e);

                // User achieves a Messagebox  with a special "informational" message in situations such as
                // You haven't purchased                                        <- user is sent to Help | About box
                // We don't transform data of your age or sex
                if (caughtException == null)
                    throw;

                _messageBoxService.ShowError(caughtException.UserMsg, caughtException.Caption);
            }
        }

        private void _runNOGOPrePostComparison()
        {
            _runPrePostComparison( false );
        }
        
        private void _runGOPrePostComparison()
        {
            _runPrePostComparison( true );
        }

        #endregion

        public string FullName => _studyService.FullName;
        public DateTime? DateOfBirth => _studyService.DateOfBirth;
        public List<SessionStudy> StudiesFromService => _studyService.Sessions;
        public bool AnySession => StudiesFromService.Any();
        /// <summary>
        /// A new collection is built on every read, so raising SessionStudies hands the view a
        /// fresh snapshot; it does not follow later list changes by itself.
        /// </summary>
        public ObservableCollection<SessionStudy> SessionStudies => new ObservableCollection<SessionStudy>( StudiesFromService );
        
        public bool NotLegacy => RuntimeConfiguration.Mode != SelbeLorMode.Legacy;

        public StudyViewModel(IEventAggregator eventAggregator, IStudyService studyService)
        {
            // The message box service comes from the CoreServicesProvider singleton, not from the
            // constructor parameters.
            _messageBoxService = CoreServicesProvider.Instance.Provider.MessageBoxService;
            _studyService = studyService;
            _eventAggregator = eventAggregator;

            // Any change to the underlying study document refreshes header fields, the session
            // list and the chart.
            _studyService.StudyDocumentChanged += ( _, _ ) =>
            {
                _raisePropertyChanges();
                PrepareChartData();
            };

            AddSessionCommand = new DelegateCommand(_addSession);
            DeleteSessionCommand = new DelegateCommand<Guid?>(DeleteSession);
            GoToSessionCommand = new DelegateCommand<Guid?>(GoToSession);
            ReloadSessionCommand = new DelegateCommand<Guid?>(_reloadSession);
            
            // Refreshes the graph
            TaskTypeChangedCommand = new DelegateCommand(TaskTypeChanged);

            RunGOPrePostComparisonCommand = new DelegateCommand( _runGOPrePostComparison );
            RunNOGOPrePostComparisonCommand = new DelegateCommand( _runNOGOPrePostComparison );
        }
        
        /// <summary>
        /// msg only reaches the diagnostics log; the user sees just the exception's own message.
        /// </summary>
        public void ShowExceptionMessage(Exception e, string msg = null )
        {
            msg ??= "not categorized";
            NordenixLogHelper.LogForDiagnosticsAsync( e, msg );
            _messageBoxService.ShowError(e.Message);
        }

        /// <summary>
        /// Covers header and list properties only; chart properties are raised by PrepareChartData,
        /// which is why callers run both.
        /// </summary>
        private void _raisePropertyChanges()
        {
            RaisePropertyChanged( nameof( FullName ) );
            RaisePropertyChanged( nameof( DateOfBirth ) );
            RaisePropertyChanged( nameof( SessionStudies ) );
            RaisePropertyChanged( nameof( AnySession ) );
        }
        
        #region Command Properties, for ease of navigation

        public DelegateCommand AddSessionCommand { get; set; }
        public DelegateCommand<Guid?> DeleteSessionCommand { get; set; }
        public DelegateCommand<Guid?> GoToSessionCommand { get; set; }
        public DelegateCommand<Guid?> ReloadSessionCommand { get; set; }
        public DelegateCommand RunGOPrePostComparisonCommand { get; set; }
        public DelegateCommand RunNOGOPrePostComparisonCommand { get; set; }
        /// <summary>
        /// False when the selection is Mixed without a subtype: index 2, or any index above 4,
        /// gives Mixed with subtype null; index 3 gives Mixed with Audio and returns true.
        /// </summary>
        public bool PrePostComparisonEnabled
        {
            get
            {
                var erpTaskType = _getSelectedTask( out var subtaskType );
                if ( erpTaskType == ERPTaskType.Mixed && subtaskType == null )
                    return false;
                return true;
            }
        }
        #endregion
        
        #region Command Methods

        /// <summary>
        /// A null id is ignored; otherwise the session is removed and the view refreshed.
        /// </summary>
        private void DeleteSession(Guid? sessionId)
        {
            if (sessionId == null)
                return;

            _studyService.RemoveSession(sessionId.Value);
            _raisePropertyChanges();
            PrepareChartData();
        }

        /// <summary>
        /// Looks up the session's absolute path and publishes it through OpenSessionEvent; an
        /// unknown id or a null path publishes nothing.
        /// </summary>
        private void GoToSession(Guid? sessionId)
        {
            if(sessionId == null)
                return;

            var filePath = StudiesFromService
                .Where(x => x.UniqueId == sessionId)
                .Select(x => x.AbsolutePath)
                .FirstOrDefault();

            if (filePath == null)
                return;

            _eventAggregator.GetEvent<OpenSessionEvent>().Publish( filePath );
        }

        /// <summary>
        /// Re-adds the same file with force set first and removes the entry with the old id only if
        /// that succeeded, so a failed reload leaves the original session in place.
        /// </summary>
        private void _reloadSession( Guid? sessionId )
        {
            if (sessionId == null)
                return;

            var session = StudiesFromService
                .FirstOrDefault(x => x.UniqueId == sessionId);

            if (session == null)
                return;

            var wasAddSucceeded = _addSession(session.AbsolutePath, true, "reload");
            if (wasAddSucceeded == false)
                return;

            _studyService.RemoveSession(sessionId.Value);
            _raisePropertyChanges();
            PrepareChartData();
        }
        
        /// <summary>
        /// A cancelled file dialog returns without changing anything; the view is refreshed only
        /// after a successful add.
        /// </summary>
        private void _addSession()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Add a Session",
                DefaultExt = "erp",
                Filter = "SelbeLor files (*.erp)|*.erp",
            };

            if(openFileDialog.ShowDialog() != true)
                return;
            
            bool wasAddSucceeded = _addSession( openFileDialog.FileName, false, "add" );
            if ( !wasAddSucceeded )
                return;
            
            _raisePropertyChanges();
            PrepareChartData();
        }

        /// <summary>
        /// Returns true when the service accepted the file. An ErpException asks the user whether
        /// to add anyway, showing the Name and DOB from the exception's Data; Yes retries with
        /// force set to true, and that retry can prompt again if it throws the same type. Any other
        /// exception is logged and shown, with failMessage in the caption, e.g. "Failed to reload
        /// session for s1.erp", and returns false.
        /// </summary>
        private bool _addSession( string filePath, bool force, string failMessage )
        {
            try
            {
                _studyService.AddSession( filePath, force );
            }
            catch (ErpException ex)
            {
                var result = _messageBoxService.ShowYesNo(  "Do you still want to add subject \n" +
                                                           $"Name: {ex.Data["Name"]}\n" +
                                                           $" Date of Birth: {ex.Data["DOB"]}", 
                    
                                                            ex.Message, CustomDialogIcons.Question );
                return result == CustomDialogResults.Yes && _addSession(filePath, true, failMessage);
            }
            catch (Exception ex)
            {
                NordenixLogHelper.LogForDiagnosticsAsync( ex, "Add Session in Study List" );
                
                var message = ExceptionHelper.FormatExceptionString(ex);
                _messageBoxService.ShowError( message, $"Failed to {failMessage} session for {Path.GetFileName( filePath)}" );
                return false;
            }

            return true;
        }
        #endregion

        #region Chart Needs

        public DelegateCommand TaskTypeChangedCommand { get; set; }

        /// <summary>
        /// Index 0 selects Audio, 1 Visual, 2 Mixed, 3 Mixed audio only, 4 Mixed visual only. The
        /// setter raises nothing; the chart updates through TaskTypeChangedCommand.
        /// </summary>
        public int TaskTypeSelectionIndex { get; set; }
        // Known programming sin - these are initialized only in method PrepareChartData
        public double ReactionTimeMaximum { get; set; }
        public int SessionCountMaximum { get; set; }
        public string ChartHeader { get; set; }
        
        private void TaskTypeChanged()
        {
            PrepareChartData();
        }

        public ObservableCollection<ReactionTimeChartDataModel> ReactionTimeChartData { get; set; }
        
        /// <summary>
        /// Maps the selection index to a main task type and sets subTaskType only for indices 3 and
        /// 4; every other index leaves it null.
        /// </summary>
        private ERPTaskType _getSelectedTask(out ERPTaskType? subTaskType)
        {
            ERPTaskType taskType = TaskTypeSelectionIndex switch
            {
                0 => ERPTaskType.Audio,
                1 => ERPTaskType.Visual,
                _ => ERPTaskType.Mixed
            };
            subTaskType = null; 
            if ( taskType == ERPTaskType.Mixed )
            {
                subTaskType = TaskTypeSelectionIndex switch
                {
                    3 => ERPTaskType.Audio,
                    4 => ERPTaskType.Visual,
                    _ => subTaskType
                };
            }

            return taskType;
        }
        
        /// <summary>
        /// Rebuilds the chart bounds, data and header from the current sessions and task selection.
        /// With no sessions it sets fixed defaults and leaves ChartHeader as it was. Otherwise only
        /// resolved sessions that have a study for the selected task produce points, using the
        /// session order, mean reaction time, standard deviation as the error bar, and correct
        /// percentage, each filtered by the subtype.
        /// </summary>
        private void PrepareChartData()
        {
            RaisePropertyChanged( nameof( PrePostComparisonEnabled ) );
            if ( !AnySession )
            {
                SessionCountMaximum = 1;
                ReactionTimeMaximum = 1000;
                ReactionTimeChartData = new ObservableCollection<ReactionTimeChartDataModel>();
                RaisePropertyChanged( nameof( SessionCountMaximum ) );
                RaisePropertyChanged( nameof( ReactionTimeMaximum ) );
                RaisePropertyChanged( nameof( ReactionTimeChartData ) );
                return;
            }
            
            try
            {
                var taskType = _getSelectedTask( out var subTaskType );
                var items = StudiesFromService
                    .Where( x => x.IsResolved )
                    .Select( x => new
                    {
                        x.Order,
                        Item3 = taskType == ERPTaskType.Audio 
                            ? x.AudioTaskStudy 
                            : taskType == ERPTaskType.Visual 
                                ? x.VisualTaskStudy 
                                : x.MixedTaskStudy,
                    } )
                    .Where( x => x.Item3 != null )
                    .Select( x => new ReactionTimeChartDataModel()
                    {
                        SessionNo = x.Order,
                        ReactionTime = x.Item3.GetAverageReactionTime( subTaskType ),
                        Error = x.Item3.GetStdReactionTime( subTaskType ),
                        CorrectPercentage = x.Item3.GetCorrectPercentage( subTaskType ),
                    } )
                    .ToList();

                // One past the highest session number, so the last point is not on the axis edge;
                // orders 1, 2 and 4 give 5.
                SessionCountMaximum = items.Any()
                    ? items.Max( x => x.SessionNo ) + 1
                    : 1;

                // Rounds the tallest bar plus error up to the next multiple of 200 above it: 431.7
                // + 52.4 = 484.1, truncated to 484, 484 / 200 = 2, 2 * 200 + 200 = 600. An exact
                // 400 also gives 600.
                ReactionTimeMaximum = items.Any()
                    ? (items.Max( x => (int)( x.ReactionTime + x.Error ) ) / 200) * 200 + 200
                    : 200;

                ReactionTimeChartData = new ObservableCollection<ReactionTimeChartDataModel>( items );

                // Header starts as "Audio" and is overwritten by task type; a Mixed task with
                // subtype Visual ends as "Audio/Visual (visual only)".
                ChartHeader = "Audio";
                if ( taskType == ERPTaskType.Visual )
                    ChartHeader = "Visual";
                if ( taskType == ERPTaskType.Mixed )
                    ChartHeader = "Audio/Visual";
                if ( taskType == ERPTaskType.Mixed )
                {
                    if ( subTaskType == ERPTaskType.Audio )
                        ChartHeader += " (audio only)";
                    if ( subTaskType == ERPTaskType.Visual )
                        ChartHeader += " (visual only)";
                }
                
                RaisePropertyChanged( nameof( ChartHeader ) );
                RaisePropertyChanged( nameof( SessionCountMaximum ) );
                RaisePropertyChanged( nameof( ReactionTimeMaximum ) );
                RaisePropertyChanged( nameof( ReactionTimeChartData ) );
            }
            catch ( Exception e )
            {
                // Errors are shown and logged but not rethrown, so the chart keeps whatever values
                // were set before the failure.
                ShowExceptionMessage( e, "While preparing chart" );
            }
        }
        #endregion

        #region Navigation

        /// <summary>
        /// Each navigation here rebuilds the chart and sets the window title to the study file name
        /// plus ".study".
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            PrepareChartData();
            
            ApplicationHelper.SetTitle( $"{_studyService.StudyFileName}.study");
        }

        /// <summary>
        /// Always true, so Prism reuses this instance for every navigation request to this view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        #endregion
    }

    /// <summary>
    /// One bar of a reaction-time chart; BarColor is cyan for a Missed result and red for every
    /// other result, and a new brush is created on each read.
    /// </summary>
    public class BottomChartDataModel 
    {
        public int Index { get; set; }

        public double ReactionTime { get; set; }

        public ERPModalityResult ModalityResult { get; set; }

        public SolidColorBrush BarColor => ModalityResult == ERPModalityResult.Missed
            ? new SolidColorBrush(Color.FromRgb(0, 255, 255))
            : new SolidColorBrush(Color.FromRgb(255,0,0));
    }

    /// <summary>
    /// Histogram bucket for reaction times. Min, Max and BucketCount are static and shared by every
    /// instance, so they must be set before BucketLength or BucketDescription is read.
    /// </summary>
    public class TopChartDataModel
    {
        public static int Min { get; set; }
        public static int Max { get; set; }
        public static int BucketCount { get; set; }
        /// <summary>
        /// Bucket width rounded up: Min 100, Max 1000, BucketCount 8 gives 900 / 8 = 112.5, so 113.
        /// </summary>
        public static int BucketLength => (int)Math.Ceiling((Max - Min) * 1.0 / BucketCount);

        public int BucketIndex { get; set; }
        public int CountOfItemsInBucket { get; set; }

        /// <summary>
        /// Label is the bucket midpoint with integer halving: with the values above and BucketIndex
        /// 2, 100 + 2 * 113 + 113 / 2 = 100 + 226 + 56 = 382.
        /// </summary>
        public string BucketDescription => (Min + BucketIndex * BucketLength + BucketLength / 2).ToString();
    }
}
