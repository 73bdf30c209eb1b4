/*
 * Code-behind for a control that plays one audio file through a MediaPlayer created in code and
 * one video through the mePlayer element, each with its own play, pause and stop buttons. The
 * audio file is picked in an open-file dialog, and its duration text is cached in _audioTimeSpan,
 * set when the file is opened and again when MediaOpened fires. A one-second DispatcherTimer
 * started in the constructor rewrites both status labels from the players' positions and
 * durations. DataContext is the control itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Zalbezo.Common.WPF.Controls.VideoPlayer
{
    /// <summary>
    /// Interaction logic for MultiVideoPlayer.xaml
    /// </summary>
    public partial class MultiVideoPlayer : UserControl
    {
        /// <summary>
        /// Audio player with no visual element; the button handlers drive it and the timer reads
        /// it.
        /// </summary>
        private readonly MediaPlayer _mediaPlayer = new MediaPlayer();
        private string _audioTimeSpan;

        public MultiVideoPlayer()
        {
            InitializeComponent();
            DataContext = this;
            _mediaPlayer.MediaFailed += MediaPlayer_MediaFailed;
            _mediaPlayer.MediaOpened += MediaPlayer_MediaOpened;
            _mediaPlayer.MediaEnded += MediaPlayer_MediaEnded;

            // The timer is only a local, but once started the dispatcher keeps it running, so the
            // labels refresh every second.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += timer_Tick;
            timer.Start();
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        private void timer_Tick(object sender, EventArgs e)
        {
            // Shows position against the cached duration as minutes:seconds, e.g. 01:05 / 03:20;
            // mm holds only the minutes part, so a position of 1:02:03 shows as 02:03.
            if (_mediaPlayer.Source != null)
                lblStatus.Content = $"{_mediaPlayer.Position.ToString("mm\\:ss")} / {_audioTimeSpan}";
            else
                lblStatus.Content = "No file selected...";

            if (mePlayer.Source != null)
            {
                // Until the video's duration is known, the label keeps whatever text it last had.
                if (mePlayer.NaturalDuration.HasTimeSpan)
                    lblVideoStatus.Content = $"{mePlayer.Position.ToString("mm\\:ss")} / {mePlayer.NaturalDuration.TimeSpan.ToString("mm\\:ss")}";
            }
            else
            {
                lblVideoStatus.Content = "No file selected...";
            }
        }

        private void MediaPlayer_MediaEnded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// MediaPlayer.Open loads asynchronously, so the duration is read again here once the media
        /// is actually open.
        /// </summary>
        private void MediaPlayer_MediaOpened(object sender, EventArgs e)
        {
            var st = _mediaPlayer.NaturalDuration;

            if (st.HasTimeSpan)
                _audioTimeSpan = st.TimeSpan.ToString("mm\\:ss");
        }

        private void MediaPlayer_MediaFailed(object sender, ExceptionEventArgs e)
        {
            MessageBox.Show("Media Failed. Error Code:" + e.ErrorException.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public string Title { get; set; }
        public int MaxLength { get; set; }


        private void btnOpenAudioFile_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog { Filter = @"MP3 files (*.mp3)|*.mp3|All files (*.*)|*.*" };

            if (openFileDialog.ShowDialog() != true) return;

            _mediaPlayer.Open(new Uri(openFileDialog.FileName));
            // Read immediately after Open; if no time span is available yet, the Duration's own
            // text is stored, and MediaOpened later overwrites it.
            var st = _mediaPlayer.NaturalDuration;

            if (st.HasTimeSpan)
                _audioTimeSpan = st.TimeSpan.ToString("mm\\:ss");
            else
                _audioTimeSpan = st.ToString();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            _mediaPlayer.Play();
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            _mediaPlayer.Pause();
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            _mediaPlayer.Stop();
        }

        #region VideoPlayer

        private void btnVideoPlay_Click(object sender, RoutedEventArgs e)
        {
            mePlayer.Play();
        }

        private void btnVideoPause_Click(object sender, RoutedEventArgs e)
        {
            mePlayer.Pause();
        }

        private void btnVideoStop_Click(object sender, RoutedEventArgs e)
        {
            mePlayer.Stop();
        }

        #endregion
    }
}
