/*
 * Page for the mixed audio and visual task, built on TaskPage, which takes its modality count,
 * percentages and stimulation duration from settings. Initialize creates one SoundPlayer per sound
 * path and resets the display. SendWarning and SendStim then either play a sound or set the Is
 * flags and image paths that the view binds to, and CeaseWarningOrStim and OnModalityFinished
 * clear the flags. OnStop stops and disposes every player, so Initialize must run before stimuli
 * are sent and again before a new run. The flags are plain auto-properties, so every change is
 * followed by RaisePropertyChanges.
 */
using System.Collections.Generic;
using SelbeLor.Interfaces;
using Prism.Events;
using Prism.Regions;
using Nordenix.Common.WPF.Interfaces;
using System.Linq;
using System.Media;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.CoreUtils.Devices;
using MelroTor.Presenter.Interfaces;

namespace SelbeLor.ViewModels
{
    public class MixedTaskViewModel : TaskPage
    {
        #region Variables

        /// <summary>
        /// Built in Initialize; the player at index i belongs to path i of the matching sound-path
        /// list, so stimulus indices select a player directly.
        /// </summary>
        List<SoundPlayer> _playerForWarningStims;
        List<SoundPlayer> _playerForGoStims;
        List<SoundPlayer> _playerForNoGoStims;
        #endregion Variables

        #region Properties

        public override int MaxModalityCount => SettingsService.NumberOfModalitiesForMixed;
        public override int GoPercentage => SettingsService.GoPercentageForMixedTask;
        public override int VisualStimPercentage => SettingsService.PercentageForVisualStim;
        public override int StimDurationTimeForTask => SettingsService.StimDurationForMixedTask;
        public override string SessionTitleTaskText => "Audio / Visual Task";

        public bool IsWaiting { get; set; }
        public bool IsGoStim { get; set; }
        public bool IsNoGoStim { get; set; }
        /// <summary>
        /// Derived: true only when all three flags are false, for example after CeaseWarningOrStim.
        /// It gets its notification from RaisePropertyChanges.
        /// </summary>
        public bool IsCeased => !IsWaiting && !IsGoStim && !IsNoGoStim;
        public bool IsVisualStim { get; set; }


        #endregion Properties

        public MixedTaskViewModel(IDataService dataService,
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
            // Marks this page as the mixed task type for the base class.
            TaskType = ERPTaskType.Mixed;
        }

        /// <summary>
        /// Raises all seven notifications whether or not each value changed, because the flags and
        /// image paths raise nothing when set.
        /// </summary>
        private void RaisePropertyChanges()
        {
            RaisePropertyChanged(nameof(IsWaiting));
            RaisePropertyChanged(nameof(IsGoStim));
            RaisePropertyChanged(nameof(IsNoGoStim));
            RaisePropertyChanged(nameof(IsCeased));

            RaisePropertyChanged(nameof(WaitImagePath));
            RaisePropertyChanged(nameof(GoImagePath));
            RaisePropertyChanged(nameof(NoGoImagePath));
        }

        public override void Initialize()
        {
            // Creating a SoundPlayer does not load or play the file; playback starts only in
            // SendStim or SendWarning.
            _playerForWarningStims = WaitSoundPaths.Select(x => new SoundPlayer(x)).ToList();
            _playerForGoStims = GoSoundPaths.Select(x => new SoundPlayer(x)).ToList();
            _playerForNoGoStims = NoGoSoundPaths.Select(x => new SoundPlayer(x)).ToList();

            IsWaiting = false;
            IsGoStim = false;
            IsNoGoStim = false;

            // Shows the first image of each list; this throws if any image list is empty.
            WaitImagePath = WaitImagePaths[0];
            GoImagePath = GoImagePaths[0];
            NoGoImagePath = NoGoImagePaths[0];

            RaisePropertyChanges();
        }

        public override void SendStim(bool go, bool visual, int stimIndex)
        {
            // IsVisualStim is notified only when it changes, unlike in SendWarning.
            if (visual != IsVisualStim)
            {
                IsVisualStim = visual;
                RaisePropertyChanged(nameof(IsVisualStim));
            }

            // The audio path only plays a sound: the flags, image paths and notifications stay as
            // they were.
            if (!visual)
            {
                // In the simple scheme stimIndex selects from the go or no-go players; in other
                // schemes it selects from the warning players for both go and no-go.
                if (IsSimpleTaskScheme)
                {
                    if (go)
                    {
                        _playerForGoStims[stimIndex].Play();
                    }

                    else
                    {
                        _playerForNoGoStims[stimIndex].Play();
                    }
                }

                else
                {
                    _playerForWarningStims[stimIndex].Play();
                }
            }

            else
            {
                // A visual stimulus hides the waiting display and shows exactly one of go or
                // no-go.
                IsWaiting = false;
                IsGoStim = go;
                IsNoGoStim = !go;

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
                    // Outside the simple scheme the image comes from the wait image list: a go
                    // stimulus with stimIndex 2 sets GoImagePath to WaitImagePaths[2].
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
        }

        public override void SendWarning(bool visual, int warningStimIndex)
        {
            // Set and notified on every call, even when unchanged.
            IsVisualStim = visual;
            RaisePropertyChanged(nameof(IsVisualStim));

            IsGoStim = false;
            IsNoGoStim = false;

            if (visual)
            {
                // A visual warning is shown only when warning stimuli are enabled, but the wait
                // image path is updated either way.
                IsWaiting = IsWarningStimEnabled;
                WaitImagePath = WaitImagePaths[warningStimIndex];
            }

            else
            {
                IsWaiting = false;
            }

            // The view is notified before any warning sound starts.
            RaisePropertyChanges();

            // An audio warning plays only when warning stimuli are enabled; a visual warning never
            // plays a sound.
            if (!visual && IsWarningStimEnabled)
            {
                _playerForWarningStims[warningStimIndex].Play();
            }
        }

        public override void CeaseWarningOrStim()
        {
            IsWaiting = false;
            IsGoStim = false;
            IsNoGoStim = false;

            RaisePropertyChanges();
        }

        protected override void OnStop(bool saveFile)
        {
            // The base stop runs first; after this the lists hold disposed players until
            // Initialize builds new ones.
            base.OnStop(saveFile);

            _playerForWarningStims.ForEach(_=>
            {
                _.Stop();
                _.Dispose();
            });

            _playerForNoGoStims.ForEach(_ =>
            {
                _.Stop();
                _.Dispose();
            });

            _playerForGoStims.ForEach(_ =>
            {
                _.Stop();
                _.Dispose();
            });
        }

        /// <summary>
        /// Resets the display the same way CeaseWarningOrStim does.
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
