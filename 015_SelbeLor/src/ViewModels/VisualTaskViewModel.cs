/*
 * Drives the screen for the visual task through three flags, waiting, go and no-go, together with
 * the wait, go and no-go image paths that the bound view reads. Each override hook of TaskPage
 * sets those flags and paths and then raises notifications for all seven, because the flags are
 * plain auto-properties. The task settings are read from SettingsService, except the visual share
 * of stimuli, which is fixed at 100.
 */
using Nordenix.Common.WPF.Interfaces;
using Prism.Events;
using Prism.Regions;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using MelroTor.Presenter.Interfaces;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.CoreUtils.Devices;
using SelbeLor.Interfaces;

namespace SelbeLor.ViewModels
{
    public class VisualTaskViewModel : TaskPage
    {
        public bool IsWaiting { get; set; }

        public bool IsGoStim { get; set; }

        public bool IsNoGoStim { get; set; }

        public override int MaxModalityCount
        {
            get
            {
                return SettingsService.NumberOfModalitiesForVisual;
            }
        }

        public override int GoPercentage
        {
            get
            {
                return SettingsService.GoPercentageForVisualTask;
            }
        }

        public override int VisualStimPercentage
        {
            get
            {
                return 100;
            }
        }

        public override int StimDurationTimeForTask
        {
            get
            {
                return SettingsService.StimDurationForVisualTask;
            }
        }

        public override string SessionTitleTaskText
        {
            get { return "Visual Task"; }
        }

        /// <summary>
        /// True only when none of the three flags is set, meaning nothing is being shown.
        /// </summary>
        public bool IsCeased
        {
            get
            {
                return !IsWaiting && !IsGoStim && !IsNoGoStim;
            }
        }
        #region ctor
        public VisualTaskViewModel(IDataService dataService,
                                     IEEGService eegService,
                                     IDeviceService deviceService,
                                     IEventAggregator eventAggregator,
                                     IRegionManager regionManager,
                                     ICommonSettingsService settingsService,
                                     INordenixGetConnections nordenixGetConnections,
                                     IERPRecordingService recordingService,
                                     IDocumentService documentService,
                                     IDataProcessingService dataProcessingService)
        : base(dataService, eegService, deviceService, eventAggregator, regionManager, settingsService, nordenixGetConnections, recordingService, documentService, dataProcessingService)
        {
            // Sets the task type right after the base constructor so that base logic sees this
            // page as a visual task.
            TaskType = ERPTaskType.Visual;
        }
        #endregion


        private void RaisePropertyChanges()
        {
            RaisePropertyChanged("IsWaiting");
            RaisePropertyChanged("IsGoStim");
            RaisePropertyChanged("IsNoGoStim");
            RaisePropertyChanged("IsCeased");
            RaisePropertyChanged("WaitImagePath");
            RaisePropertyChanged("GoImagePath");
            RaisePropertyChanged("NoGoImagePath");
        }
        public override void Initialize()
        {
            IsWaiting = false;
            IsGoStim = false;
            IsNoGoStim = false;
            // Uses the first image of each list, so each list must hold at least one entry.
            WaitImagePath = WaitImagePaths[0];
            GoImagePath = GoImagePaths[0];
            NoGoImagePath = NoGoImagePaths[0];

            RaisePropertyChanges();
        }

        public override void SendStim(bool go, bool visual, int stimIndex)
        {
            IsWaiting = false;
            IsGoStim = go;
            IsNoGoStim = !go;
            // In the simple scheme the image comes from the go or no-go list; otherwise both go
            // and no-go stimuli take their image from the wait list at the same index. stimIndex
            // must be a valid index for the list used. The visual argument is not read here.
            if (IsSimpleTaskScheme)
            {
                if (go)
                {
                    GoImagePath = GoImagePaths[stimIndex];
                }
                else
                {
                    NoGoImagePath = NoGoImagePaths[stimIndex];
                }
            }
            else
            {
                if (go)
                {
                    GoImagePath = WaitImagePaths[stimIndex];
                }
                else
                {
                    NoGoImagePath = WaitImagePaths[stimIndex];
                }
            }

            RaisePropertyChanges();

        }

        public override void SendWarning(bool visual, int warningStimIndex)
        {
            // The wait flag is set only if warning stimuli are enabled, but the wait image path is
            // updated in either case.
            IsWaiting = IsWarningStimEnabled;
            IsGoStim = false;
            IsNoGoStim = false;
            WaitImagePath = WaitImagePaths[warningStimIndex];

            RaisePropertyChanges();
        }

        public override void CeaseWarningOrStim()
        {
            IsWaiting = false;
            IsGoStim = false;
            IsNoGoStim = false;

            RaisePropertyChanges();

        }

        /// <summary>
        /// Clears all three flags, just as CeaseWarningOrStim does, so the view is empty when a
        /// modality ends.
        /// </summary>
        protected override void OnModalityFinished()
        {
            IsWaiting = false;
            IsGoStim = false;
            IsNoGoStim = false;

            RaisePropertyChanges();
        }
    }
}
