/*
 * Keeps a list of media definitions in step with the view manager and exposes the selected entry's
 * file path and offset for playback. Each InvalidatePage re-syncs that list, then raises change
 * notifications for the playback properties. Other components start that refresh with a
 * file-opened or media-changed event. Playback is driven only through the StartStop flag. The play
 * command sets it when MediaExists, and the stop command or a StopMedia event clears it. The
 * replay command publishes MediaReplayed to other components.
 */
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.CoreUtils.NFFile;
using MelroTor.Presenter.Interfaces;
using Prism.Commands;
using Prism.Ioc;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Nordenix.Common.WPF.ViewModels.Media
{
    public class MediaFileViewModel : NordenixCommonDocumentComponent<FileViewManager>
    {
        private readonly IMediaService _mediaService;
        private readonly Prism.Events.IEventAggregator _eventAggregator;
        /// <summary>
        /// True only when the collection exists and has items. MediaOffset and VideoPath use it to
        /// return 0 or null instead of reading CurrentMediaDefinition.
        /// </summary>
        public bool HasMediaDefinitions
        {
            get
            {
                return MediaDefinitions != null && MediaDefinitions.Count > 0;
            }
        }

        /// <summary>
        /// Services come from the Prism container locator, so this view model is created without
        /// constructor arguments.
        /// </summary>
        public MediaFileViewModel()
        {
            _mediaService = ContainerLocator.Current.Resolve<IMediaService>();
            _eventAggregator = ContainerLocator.Current.Resolve<Prism.Events.IEventAggregator>();
            MediaDefinitions = new ObservableCollection<MediaDefinitionGridModel>();
            PlayContinuousCommand = new DelegateCommand(_playContinuous);
            StopCommand = new DelegateCommand(_stop);
            ReplayButtonCommand = new DelegateCommand(_publishMediaReplayed);
            ContainerLocator.Current.Resolve<ICommonSettingsService>();
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            switch (eventArgs.EventType)
            {
                case CommonInterComponentEventType.MoveToNextInterval:
                    _supressEcho = true;
                    break;
                // A StopMedia event ends playback along the same path as the stop command.
                case CommonInterComponentEventType.StopMedia:
                    _stop();
                    break;
            }
        }
        private void _playContinuous()
        {
            // Without media the play command does nothing, so StartStop stays false.
            if (!MediaExists) return;
            StartStop = true;
        }
        private void _stop()
        {
            StartStop = false;
        }
        private void _publishMediaReplayed()
        {
            if (!MediaExists) return;
            _eventAggregator.GetEvent<CommonInterComponentEvent>()
                .Publish(new CommonInterComponentEventArgs() { EventType = CommonInterComponentEventType.MediaReplayed });
        }
        private void _onSourceFileLoadedEvent()
        {
            InvalidatePage();
        }

        /// <summary>
        /// Merges instead of replacing, comparing through ToMediaDefinition and Equals. Source
        /// entries with no matching row are added, rows with no match in the source are removed,
        /// and matching rows keep their object identity. Example: rows A,B and source B,C end as
        /// B,C, with B untouched. A null source list leaves the rows as they are.
        /// </summary>
        private void _adjustMediaDefinitions()
        {
            var mediaDefinitionsFromRecording = ViewManager.GetMediaDefinitions();          
            if (mediaDefinitionsFromRecording == null) return;

            foreach (var item in mediaDefinitionsFromRecording)
            {
                if (!MediaDefinitions.Any(md => md.ToMediaDefinition().Equals(item)))
                {
                    MediaDefinitions.Add(MediaDefinitionGridModel.FromMediaDefinition(item));
                }
            }
            // The removal set is copied with ToList first, because removing from the collection
            // while enumerating it would throw.
            foreach (var item in MediaDefinitions.Where(item => !mediaDefinitionsFromRecording.Any(md => md.Equals(item.ToMediaDefinition()))).ToList())
            {
                MediaDefinitions.Remove(item);
            }
            // A removed selection, or no selection, falls back to the first row, which is null
            // when the list is empty.
            if (CurrentMediaDefinition == null || !MediaDefinitions.Contains(CurrentMediaDefinition))
            {
                CurrentMediaDefinition = MediaDefinitions.FirstOrDefault();
            }
        }
        private void _currentMediaDefinitionSelectionChanged()
        {
            InvalidatePage();
        }
        public ObservableCollection<MediaDefinitionGridModel> MediaDefinitions { get; set; }
        private MediaDefinitionGridModel _currentMediaDefinition { get; set; }
        public MediaDefinitionGridModel CurrentMediaDefinition { get { return _currentMediaDefinition; } set { _currentMediaDefinition = value; RaisePropertyChanged("CurrentMediaDefinition"); } }
        private enum MediaFileVMInternalMessages
        {
            MediaPlayed,
            MediaStopped
        }
        /// <summary>
        /// The sync must come before the notifications, because MediaOffset and VideoPath read the
        /// selection it may change.
        /// </summary>
        public override void InvalidatePage()
        {
            base.InvalidatePage();

            if (!IsComponentAvailable) return;
            _adjustMediaDefinitions();

            RaisePropertyChanged("VideoAvailable");
            RaisePropertyChanged("MediaOffset");
            RaisePropertyChanged("VideoPath");
            RaisePropertyChanged("TimingInformation");
        }

        protected override void CommonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
        {
            base.CommonInterComponentEventSubscription(eventArgs);
            if (eventArgs.EventType == CommonInterComponentEventType.EEGPLotFileOpened
                || eventArgs.EventType == CommonInterComponentEventType.MediaChanged)
            {
                InvalidatePage();
            }
        }
        public string NoMediaTxt
        {
            get { return "No media available for this time interval"; }
        }
        private bool _mediaExists;
        /// <summary>
        /// Repeating the same value is ignored. Becoming true restarts playback when the media
        /// service already reports media playing.
        /// </summary>
        public bool MediaExists
        {
            get
            {
                return _mediaExists;
            }
            set
            {
                if (_mediaExists == value) return;
                _mediaExists = value;
                if (!value) return;
                if (_mediaService.MediaPlaying == true)
                    _playContinuous();
            }
        }
        public double MediaOffset
        {
            get
            {
                return (!HasMediaDefinitions) ? 0 : CurrentMediaDefinition.Offset;
            }
        }
        public string VideoPath
        {
            get
            {
                return (!HasMediaDefinitions) ? null : CurrentMediaDefinition.FilePath;
            }
        }
        private bool _startStop;
        public bool StartStop
        {
            get
            {
                return _startStop;
            }
            set
            {
                // Raises a notification on every set, even if the value is unchanged.
                _startStop = value;
                RaisePropertyChanged("StartStop");

            }
        }
        public bool VideoAvailable
        {
            get { return true; }
        }
        public string TimingInformation { get; set; }
        public DelegateCommand PlayContinuousCommand { get; private set; }
        public DelegateCommand StopCommand { get; private set; }
        public DelegateCommand ReplayButtonCommand { get; private set; }
        private bool _supressEcho = false;
        public override void Dispose()
        {
            base.Dispose();

        }
    }
}
