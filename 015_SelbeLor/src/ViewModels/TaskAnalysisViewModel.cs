/*
 * Shows the results of one finished ERP task run. On navigation it loads the run's modality
 * results for the current TaskType from the data service, restores that task type's bucket count
 * from settings and sets the window title. PrepareChartData then builds the bottom chart with one
 * point per modality. It also filters the correct Go modalities into a sorted list, which
 * PrepareCorrectModalities turns into a reaction-time histogram for the top chart. The
 * bucket-count command reruns only the histogram step, which also writes the chosen count back to
 * settings, and the export command writes the run's modalities to a CSV file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Win32;
using Nordenix.Common.CascadeProcessing.ERP;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Interfaces;
using SelbeLor.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using SelbeLor.Helper;
using SelbeLor.Controllers;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace SelbeLor.ViewModels
{
    public class TaskAnalysisViewModel : AnalysisBaseViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDataService _dataService;
        private readonly ICommonSettingsService _settingsService;
        private IMessageBoxService _messageBoxService;

        /// <summary>
        /// Holds the correct Go modalities sorted by ascending ReactionSpeed. PrepareChartData
        /// fills it and every PrepareCorrectModalities call reads it, so the histogram command
        /// relies on PrepareChartData having run first.
        /// </summary>
        private List<ERPModalityInfo> _taskDataForTopChart;

        public ERPTaskMetaData TaskData { get; set; }
        public ObservableCollection<BottomChartDataModel> BottomChartData { get; set; }
        public ObservableCollection<TopChartDataModel> TopChartData { get; set; }

        /// <summary>
        /// Sets the number of histogram buckets. OnNavigatedTo loads it per task type and
        /// PrepareCorrectModalities saves it back per task type.
        /// </summary>
        public int BucketCount { get; set; }

        /// <summary>
        /// Builds a new list of 1 through 15 on each read; these are the bucket counts offered for
        /// selection.
        /// </summary>
        public List<int> OptionsForBucketCount => new() { 
            1, 2, 3, 4, 
            5, 6, 7, 8, 
            9, 10, 11, 12,
            13, 14, 15};

        public DelegateCommand BucketCountChangedCommand { get; private set; }
        public DelegateCommand ExportModalitiesCommand { get; }

        /// <summary>
        /// Joins first and last name with a space, asking the data service for the patient
        /// information once for each part.
        /// </summary>
        public string FullName => _dataService.GetPatientInformation().FirstName + " " + _dataService.GetPatientInformation().LastName;
        public DateTime? DateOfBirth => _dataService.GetPatientInformation().DateOfBirth;

        public TaskAnalysisViewModel(
            IEventAggregator eventAggregator, 
            ICommonSettingsService settingsService, 
            IDataService dataService, 
            IMessageBoxService messageBoxService)
        {
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            _settingsService = settingsService;
            _messageBoxService = messageBoxService;

            TopChartData = new ObservableCollection<TopChartDataModel>();

            BucketCountChangedCommand = new DelegateCommand(PrepareCorrectModalities);
            ExportModalitiesCommand = new DelegateCommand(_exportModalities);

            // Starts with an empty result list so the count properties return 0 before the first
            // navigation loads real data.
            TaskData = new ERPTaskMetaData
            {
                ModalityResults = new List<ERPModalityInfo>()
            };
        }

        public string Title
        {
            get 
            {
                // Task types other than Audio, Visual and Mixed fall back to "...".
                if (TaskType == ERPTaskType.Audio)
                    return "Auditory - Test Taking";
                else if (TaskType == ERPTaskType.Visual)
                    return "Visual - Test Taking";
                else if (TaskType == ERPTaskType.Mixed)
                    return "Mixed Task - Test Taking";
                else
                    return "...";
            }
        }
        /// <summary>
        /// These four counts are recomputed over the whole list on each read, so views only see new
        /// values after OnNavigatedTo raises their change notifications. Wrong answers are the
        /// results marked False.
        /// </summary>
        public int TotalCount => TaskData.ModalityResults.Count();
        public int CorrectCount => TaskData.ModalityResults.Count(x => x.Result == ERPModalityResult.Correct);
        public int MissedCount => TaskData.ModalityResults.Count(x => x.Result == ERPModalityResult.Missed);
        public int WrongCount => TaskData.ModalityResults.Count(x => x.Result == ERPModalityResult.False);

        void PrepareChartData()
        {
            BottomChartData = new ObservableCollection<BottomChartDataModel>();
            for (int index = 0; index < TaskData.ModalityResults.Count; index++)
            {
                ERPModalityInfo modality = TaskData.ModalityResults[index];
                // Indexes are 1-based and ReactionSpeed is scaled by 1000, so a ReactionSpeed of
                // 0.45 at position 0 becomes point 1 with a value of 450.
                BottomChartData.Add(new BottomChartDataModel
                {
                    Index = index + 1,
                    ReactionTime = modality.ReactionSpeed * 1000,
                    ModalityResult = modality.Result
                });
            }

            // The collection was replaced rather than changed, so this notification is what makes
            // bindings read the new one.
            RaisePropertyChanged(nameof(BottomChartData));

            // Only correct responses to Go stimuli feed the histogram, and the sort puts the
            // smallest reaction speed first.
            _taskDataForTopChart = TaskData.ModalityResults
                .Where(x => x.Result == ERPModalityResult.Correct && x.Go)
                .ToList();

            _taskDataForTopChart
                .Sort((x, y) => x.ReactionSpeed.CompareTo(y.ReactionSpeed));

            PrepareCorrectModalities();
        }

        /// <summary>
        /// Saves BucketCount for the current task type, then rebuilds the histogram from
        /// _taskDataForTopChart. The bucket count, Min and Max are static members of
        /// TopChartDataModel, so every bucket object shares them.
        /// </summary>
        private void PrepareCorrectModalities()
        {
            if (TaskType == ERPTaskType.Audio)
                _settingsService.BucketCountForAudioAnalysis = BucketCount;
            else if (TaskType == ERPTaskType.Visual)
                _settingsService.BucketCountForVisualAnalysis = BucketCount;
            else if (TaskType == ERPTaskType.Mixed)
                _settingsService.BucketCountForMixedAnalysis = BucketCount;

            TopChartDataModel.BucketCount = BucketCount;
            var correctModalityBuckets = new List<TopChartDataModel>();


            // Min is the fastest reaction in ms rounded down to a hundred, or 0 when there are no
            // correct Go modalities; for example, 234 ms gives a Min of 200.
            var minimumTime = (_taskDataForTopChart.Any() ? _taskDataForTopChart.Select(x => x.ReactionSpeed * 1000).Min() : 0);
            TopChartDataModel.Min = ((int)(minimumTime / 100)) * 100;

            // Max rounds the slowest reaction down to a hundred and adds 100, so 876 ms gives 900;
            // with no data, the 2900 default gives 3000.
            var maximumTime = (_taskDataForTopChart.Any() ? _taskDataForTopChart.Select(x => x.ReactionSpeed * 1000).Max() : 2900);
            TopChartDataModel.Max = ((int)(maximumTime / 100)) * 100 + 100;

            // Prepare Buckets
            for (int i = 0; i < TopChartDataModel.BucketCount; i++)
                correctModalityBuckets.Add(new TopChartDataModel
                {
                    BucketIndex = i,
                    CountOfItemsInBucket = 0
                });

            for (int i = 0; i < _taskDataForTopChart.Count; i++)
            {
                ERPModalityInfo modality = _taskDataForTopChart[i];
                // The offset is measured from the unrounded minimumTime, so the fastest reaction
                // has offset 0 and lands in bucket 0. BucketLength is read after BucketCount, Min
                // and Max were set above.
                int bucketIndex = (int)((((modality.ReactionSpeed * 1000) - minimumTime) / TopChartDataModel.BucketLength));
                correctModalityBuckets[bucketIndex].CountOfItemsInBucket++;
            }

            // A new collection replaces the old one, and the notification tells bindings to read
            // TopChartData again.
            TopChartData = new ObservableCollection<TopChartDataModel>(correctModalityBuckets);

            RaisePropertyChanged(nameof(TopChartData));
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
            => true;

        /// <summary>
        /// Leaving the page drops the task-specific suffix, so the title becomes the session name
        /// plus ".erp".
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            ApplicationHelper.SetTitle(_dataService.GetSessionName() + ".erp");
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The base navigation handling runs before anything below reads TaskType.
            base.OnNavigatedTo(navigationContext);

            TaskData = _dataService.GetTaskData(TaskType);

            // A TaskType outside the three known types leaves BucketCount at its previous value.
            if (TaskType == ERPTaskType.Audio)
                BucketCount = _settingsService.BucketCountForAudioAnalysis;
            else if (TaskType == ERPTaskType.Visual)
                BucketCount = _settingsService.BucketCountForVisualAnalysis;
            else if (TaskType == ERPTaskType.Mixed)
                BucketCount = _settingsService.BucketCountForMixedAnalysis;

            string title = _dataService.GetSessionName();
            // Any type other than Audio or Visual gets the audio/visual suffix, unlike Title,
            // which shows "..." for unknown types.
            if(TaskType == ERPTaskType.Audio)
            {
                title += ".erp - Auditory Task Taking";
            }
            else if(TaskType == ERPTaskType.Visual)
            {
                title += ".erp - Visual Task Taking";
            }
            else
            {
                title += ".erp - Audio /Visual Task Taking";
            }
            ApplicationHelper.SetTitle(title);

            // These notifications come before PrepareChartData, which raises its own notifications
            // for the two chart collections.
            RaisePropertyChanged(nameof(BucketCount));
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(TotalCount));
            RaisePropertyChanged(nameof(CorrectCount));
            RaisePropertyChanged(nameof(MissedCount));
            RaisePropertyChanged(nameof(WrongCount));

            PrepareChartData();
        }

        /// <summary>
        /// If the dialog is cancelled, the method returns without calling the helper. Otherwise
        /// success or failure is shown in a message box, and the helper is called in both cases
        /// with the outcome and the chosen path.
        /// </summary>
        private void _exportModalities()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Export Modalities to Text",
                DefaultExt = "csv",
                Filter = "csv files (*.csv)|*.csv"
            };

            if (saveFileDialog.ShowDialog() != true) return;

            var isExportModalitiesSuccess = false;
            try
            {
                _dataService.ExportModalities(saveFileDialog.FileName, TaskType);
                _messageBoxService.ShowInformation("Successfully exported.");
                isExportModalitiesSuccess = true;
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(ex.Message);
            }

            ExportHelper.HandleExportResult(
    isExportModalitiesSuccess,
    new List<string> { saveFileDialog.FileName });
        }

    }
}
