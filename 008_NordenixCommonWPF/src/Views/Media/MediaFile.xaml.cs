using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Nordenix.Common.WPF.Models.Events;
using Zalbezo.CoreUtils.Helpers;
using Prism.Events;
using MelroTor.Presenter.Interfaces;
using Prism.Ioc;

namespace Nordenix.Common.WPF.Views.Media
{
    /// <summary>
    /// Interaction logic for MediaFile.xaml
    /// This control manages playback of video files attached to the user's neural data.
    /// The control should always be visible and active in the Media tab, even if none of the 
    /// buttons are pressed. 
    /// It listens to the changes of the x-axis of its parent, the MediaView, and makes appropriate adjustments
    /// to its own time-line, playing new files if necessary. 

    /// Broadcasts the x-axis the time-line its playing at every 500ms to assist other components to synchronize 
    /// the playback with their own x-axis . 
    /// </summary>
    public partial class MediaFile : UserControl
    {
        /// <summary>
        /// Stopped means no timer is running; Tiny plays a 400 ms preview at the start of the
        /// interval, Interval stops at its end, and Continuous asks the charts to advance to the
        /// next interval.
        /// </summary>
        public enum PlayMode { Stopped, Tiny, Interval, Continuous };
        /// <summary>
        /// Set just before this control publishes MoveToNextInterval, so the resulting interval
        /// change is not treated as an outside jump in Continuous mode.
        /// </summary>
        private bool _intervalChangeSourceIsSelf = false;
        /// <summary>
        /// Set when the interval moved while media was playing; the next tick then only updates the
        /// slider instead of publishing a position or advancing.
        /// </summary>
        private bool _epochChangeSourceIsAnotherMediaPage = false;
        private DispatcherTimer _singleIntervalPlayTimer;
        /// <summary>
        /// The handler is kept in a field so the same delegate instance stays attached to the
        /// timer.
        /// </summary>
        EventHandler singleIntervalPlayTimer_TickEvtHandler;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMediaService _mediaService;


        public PlayMode CurrentPlayMode = PlayMode.Stopped;

        public MediaFile()
        {

            InitializeComponent();
            _eventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();
            _mediaService = ContainerLocator.Current.Resolve<IMediaService>();
            singleIntervalPlayTimer_TickEvtHandler = new EventHandler(singleIntervalPlayTimer_Tick);
            _singleIntervalPlayTimer = new DispatcherTimer();
            _singleIntervalPlayTimer.Tick += singleIntervalPlayTimer_TickEvtHandler;
            _eventAggregator.GetEvent<CommonInterComponentEvent>().Subscribe(_onCommonInterComponentEvent);
            // Chart x-axis changes arrive on the UI thread because this handler touches the
            // MediaElement and the slider.
            _eventAggregator.GetEvent<XAxisChangedEvent>().Subscribe(_adjustInterval, ThreadOption.UIThread);

        }

        /// <summary>
        /// Any x-axis change cancels the current playback before the new interval is evaluated.
        /// </summary>
        private void _adjustInterval()
        {
            StopMedia();
            HandleIntervalChange();
        }

        private void myMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                // The slider range is the video length in milliseconds, the same unit used for its
                // value while playing.
                timelineSlider.Maximum = myMediaElement.NaturalDuration.TimeSpan.TotalMilliseconds;
                // The interval check must run after opening, because HandleIntervalChange returns
                // early until NaturalDuration has a time span.
                HandleIntervalChange();
            }
            catch (Exception ex)
            {
                // A failure while reading the duration leaves the slider and visibility unchanged.
                return;
            }
        }

        private void singleIntervalPlayTimer_Tick(object sender, EventArgs e)
        {

            // The timer is one-shot per tick and is restarted only on the paths that should keep
            // polling.
            _singleIntervalPlayTimer.Stop();

            //in Tiny mode, the video gets stopped as soon as it goes past the beginning of the interval.
            if ((CurrentPlayMode == MediaFile.PlayMode.Tiny))
            {
                // in Tiny mode the playback just stops right after the play button is pressed
                if (PlayStop)
                {
                    // If PlayStop was already on, it is cleared instead of calling StopMedia; its
                    // change callback then stops the media when a mode is active.
                    PlayStop = false;
                }
                else
                {
                    StopMedia();
                }
            }
            else
            {
                // in Interval and Continuous modes, the video continues playing until the end
                // VideoOffset is shifted to the right if the offset is positive (when file date is prior to epoch date)
                double position = myMediaElement.Position.TotalMilliseconds + (VideoOffset * 1000);

                if (_epochChangeSourceIsAnotherMediaPage)
                {
                    _epochChangeSourceIsAnotherMediaPage = false;
                    timelineSlider.Value = position;
                    _singleIntervalPlayTimer.Start();
                }
                else
                {
                    timelineSlider.Value = position;
                    var time = position / 1000;
                    var intercomponentArgs = new CommonInterComponentEventArgs
                    {
                        EventType = CommonInterComponentEventType.MediaTimeSlider,
                        Data = time
                    };
                    _eventAggregator.GetEvent<CommonInterComponentEvent>().Publish(intercomponentArgs);

                    // if the end of the interval has been reached, the X axis of the main plot needs to advance
                    if (time > _mediaService.CurrentInterval.End)
                    {
                        if (this.CurrentPlayMode == MediaFile.PlayMode.Interval)
                        {
                            StopMedia();
                            return;
                        }
                        else
                        {
                            _intervalChangeSourceIsSelf = true;
                            intercomponentArgs = new CommonInterComponentEventArgs
                            {
                                EventType = CommonInterComponentEventType.MoveToNextInterval,
                            };
                            _eventAggregator.GetEvent<CommonInterComponentEvent>().Publish(intercomponentArgs);
                        }
                    }
                    // Restarting here keeps the position broadcast going at the 500 ms interval
                    // set by StartPlaying.
                    _singleIntervalPlayTimer.Start();
                }
            }

        }

        /// <summary>
        /// VideoOffset is the offset between the two values. Shifting the value for the video to the left (negative), causes it to be played forward
        /// and shifting the  value for the video to the right(positive), causes it to be played later
        /// We need to have a value of at least zero to play the video. 
        /// </summary>
        private TimeSpan? _calculateVideoPosition()
        {
            // Example: an interval start of 10 s and an offset of 3 s seeks to 7 s in the video;
            // an offset of 12 s would give −2 s, which returns null because that time comes before
            // the video begins.
            double timeElapsed = _mediaService.CurrentInterval.Start - VideoOffset;
            if (timeElapsed < 0)
            {
                return null;
            }
            // Only the fractional seconds become milliseconds; 7.4567 s gives 457 ms and 7 whole
            // seconds.
            int miliSeconds = (int)Math.Round(timeElapsed % 1 * 1000);
            return new TimeSpan(0, 0, 0, (int)(timeElapsed), miliSeconds);
        }

        private void _onCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            switch (eventArgs.EventType)
            {
                case CommonInterComponentEventType.EEGPLotFileOpened:
                    {
                        // The position is read before StopMedia, because MediaElement.Stop resets
                        // it to the start.
                        var currentPosition = myMediaElement.Position;
                        StopMedia();
                        var intercomponentArgs = new CommonInterComponentEventArgs
                        {
                            Data = currentPosition,
                            EventType = CommonInterComponentEventType.MediaFilePosition,
                        };
                        _eventAggregator.GetEvent<CommonInterComponentEvent>().Publish(intercomponentArgs);
                        return;
                    }

                case CommonInterComponentEventType.MediaReplayed: StartPlaying(PlayMode.Interval); break;

                default:
                    break;
            }
        }

        public void StartPlaying(PlayMode mode)
        {
            // Stopping first clears the timer and the old mode before the new mode starts.
            if (CurrentPlayMode != MediaFile.PlayMode.Stopped)
            {
                StopMedia();
            }

            var videoposition = _calculateVideoPosition();
            if (!videoposition.HasValue)
            {
                // No video exists for this interval start, so the controls are hidden and playback
                // is not started.
                MediaControlsGrid.Visibility = Visibility.Hidden;
                NoMediaTxtBlock.Visibility = Visibility.Visible;
                return;
            }

            myMediaElement.Position = videoposition.Value;
            timelineSlider.Value = myMediaElement.Position.TotalMilliseconds;
            myMediaElement.Play();
            _mediaService.MediaPlaying = true;
            if (_singleIntervalPlayTimer.IsEnabled) _singleIntervalPlayTimer.Stop();
            if (mode == PlayMode.Tiny)
            {
                // Tiny mode uses a 400 ms single preview, and the other modes poll every 500 ms.
                _singleIntervalPlayTimer.Interval = new TimeSpan(0, 0, 0, 0, 400);
            }
            else
            {
                _singleIntervalPlayTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            }
            // The mode is set before the timer starts, because the tick branches on it.
            CurrentPlayMode = mode;
            _singleIntervalPlayTimer.Start();

        }

        /// <summary>
        /// Used after a new source is loaded; when the interval starts before the video, it plays
        /// from zero instead of hiding the controls.
        /// </summary>
        private void _initializeMediaPlayer()
        {
            var videoposition = _calculateVideoPosition();
            if (!videoposition.HasValue)
            {
                videoposition = new TimeSpan(0, 0, 0);
            }

            myMediaElement.Position = videoposition.Value;
            timelineSlider.Value = myMediaElement.Position.TotalMilliseconds;
            myMediaElement.Play();

            if (_singleIntervalPlayTimer.IsEnabled) _singleIntervalPlayTimer.Stop();
            _singleIntervalPlayTimer.Interval = new TimeSpan(0, 0, 0, 0, 400);
            CurrentPlayMode = PlayMode.Tiny;
            _singleIntervalPlayTimer.Start();
        }
        public void StopMedia()
        {
            myMediaElement.Stop();

            _singleIntervalPlayTimer.Stop();
            CurrentPlayMode = PlayMode.Stopped;
            _mediaService.MediaPlaying = false;
        }


        /// <summary>
        /// Called on interval, offset and open changes; decides whether the video covers the
        /// interval start and which playback to begin.
        /// </summary>
        public void HandleIntervalChange()
        {
            if (!myMediaElement.NaturalDuration.HasTimeSpan)
            {
                return;
            }

            // we don't want to show videos longer than the duration
            var videoposition = _calculateVideoPosition();
            // The controls are hidden when the interval starts before the video or after its end.
            if (!videoposition.HasValue || videoposition > myMediaElement.NaturalDuration.TimeSpan)
            {
                MediaExists = false;
                MediaControlsGrid.Visibility = System.Windows.Visibility.Hidden;
                NoMediaTxtBlock.Visibility = Visibility.Visible;
            }
            else
            {
                MediaControlsGrid.Visibility = System.Windows.Visibility.Visible;
                NoMediaTxtBlock.Visibility = Visibility.Collapsed;
                MediaExists = true;

                // In Continuous mode, a change caused by this control is only acknowledged, an
                // outside change during playback is left to the running timer, and otherwise a
                // preview is played.
                if (CurrentPlayMode == MediaFile.PlayMode.Continuous)
                {
                    if (_intervalChangeSourceIsSelf)
                    {
                        _intervalChangeSourceIsSelf = false;
                    }
                    else if (_mediaService.MediaPlaying)
                    {
                        this._epochChangeSourceIsAnotherMediaPage = true;
                    }
                    else
                    {
                        StartPlaying(PlayMode.Tiny);
                    }
                }
                else
                {
                    StartPlaying(PlayMode.Tiny);
                }

            }
        }
    }
}
