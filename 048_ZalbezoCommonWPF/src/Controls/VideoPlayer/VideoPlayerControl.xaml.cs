using Zalbezo.CoreUtils.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Zalbezo.Common.WPF.Controls.VideoPlayer
{
    /// <summary>
    /// Interaction logic for VideoPlayerControl.xaml
    /// </summary>
    public partial class VideoPlayerControl : UserControl, IVideoPlayerService
    {
        public VideoPlayerControl()
        {
            InitializeComponent();
        }

        #region Private Methods
        /// <summary>
        /// The triangle points are absolute container coordinates, so they must be recomputed
        /// whenever the size changes.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            SetCameraAperture();
        }

        /// <summary>
        /// Maps the player's four corners, clockwise from top-left, and its centre into
        /// VideoPlayerContainer coordinates. Each Inward/Outward pair gets the same
        /// corner-centre-corner triangle: top uses corners 0 and 1, right 1 and 2, bottom 2 and 3,
        /// left 3 and 0. For a 200 by 100 player at the container origin, the top triangle is
        /// (0,0), (100,50), (200,0).
        /// </summary>
        private void SetCameraAperture()
        {
            // set new points
            var _0Point = VideoPlayer.TranslatePoint(new Point(0, 0), VideoPlayerContainer);
            var _1Point = VideoPlayer.TranslatePoint(new Point(VideoPlayer.ActualWidth, 0), VideoPlayerContainer);
            var _2Point = VideoPlayer.TranslatePoint(new Point(VideoPlayer.ActualWidth, VideoPlayer.ActualHeight), VideoPlayerContainer);
            var _3Point = VideoPlayer.TranslatePoint(new Point(0, VideoPlayer.ActualHeight), VideoPlayerContainer);
            var centralPoint = VideoPlayer.TranslatePoint(new Point(VideoPlayer.ActualWidth / 2, VideoPlayer.ActualHeight / 2), VideoPlayerContainer);

            #region TopTriangle

            // Clearing first is needed, or each resize would append three more points to the
            // polygon.
            TopTriangleInward.Points.Clear();
            TopTriangleInward.Points.Add(_0Point);
            TopTriangleInward.Points.Add(centralPoint);
            TopTriangleInward.Points.Add(_1Point);

            TopTriangleOutward.Points.Clear();
            TopTriangleOutward.Points.Add(_0Point);
            TopTriangleOutward.Points.Add(centralPoint);
            TopTriangleOutward.Points.Add(_1Point);

            #endregion

            #region RightTriangle

            RightTriangleInward.Points.Clear();
            RightTriangleInward.Points.Add(_1Point);
            RightTriangleInward.Points.Add(centralPoint);
            RightTriangleInward.Points.Add(_2Point);

            RightTriangleOutward.Points.Clear();
            RightTriangleOutward.Points.Add(_1Point);
            RightTriangleOutward.Points.Add(centralPoint);
            RightTriangleOutward.Points.Add(_2Point);

            #endregion

            #region BottomTriangle

            BottomTriangleInward.Points.Clear();
            BottomTriangleInward.Points.Add(_2Point);
            BottomTriangleInward.Points.Add(centralPoint);
            BottomTriangleInward.Points.Add(_3Point);

            BottomTriangleOutward.Points.Clear();
            BottomTriangleOutward.Points.Add(_2Point);
            BottomTriangleOutward.Points.Add(centralPoint);
            BottomTriangleOutward.Points.Add(_3Point);

            #endregion

            #region LeftTriangle

            LeftTriangleInward.Points.Clear();
            LeftTriangleInward.Points.Add(_3Point);
            LeftTriangleInward.Points.Add(centralPoint);
            LeftTriangleInward.Points.Add(_0Point);

            LeftTriangleOutward.Points.Clear();
            LeftTriangleOutward.Points.Add(_3Point);
            LeftTriangleOutward.Points.Add(centralPoint);
            LeftTriangleOutward.Points.Add(_0Point);

            #endregion
        }
        #endregion

        #region Interface Implementations

        public void SetSource(string sourcePath)
        {
            // A null path clears the source; any other string must form an absolute URI, or the
            // Uri constructor throws.
            if (sourcePath != null)
            {
                VideoPlayer.Source = new Uri(sourcePath);
                return;
            }

            VideoPlayer.Source = null;
        }

        public void Play()
        {
            VideoPlayer.Play();
        }

        public void Pause()
        {
            VideoPlayer.Pause();
        }

        public void Stop()
        {
            VideoPlayer.Stop();
        }

        public void SetVolume(double volume)
        {
            VideoPlayer.Volume = volume;
        }

        public void SetBlurEffect(double radius)
        {
            // The input is clamped to 0..1 and scaled to a blur radius of 0 to 100, e.g. 0.25
            // gives 25.
            if (radius < 0) radius = 0;
            if (radius > 1) radius = 1;
            var blur = new BlurEffect { Radius = radius * 100 };
            VideoPlayer.Effect = blur;
        }

        public void Crop(double radius)
        {
            // Clips to a circle centred on this control's middle, not the player's, with radius
            // used unscaled: 50 on a 400 by 300 control gives a 100-wide circle at (200,150).
            var geometry = new EllipseGeometry(new Point(this.ActualWidth / 2, this.ActualHeight / 2), radius, radius);
            VideoPlayer.Clip = geometry;
            return;
        }

        public void SetInwardObfuscation(double value)
        {
            // Clamped to 0..1 before it reaches the view model; if DataContext is not a
            // VideoPlayerViewModel, the as-cast gives null and the assignment throws
            // NullReferenceException.
            if (value < 0) value = 0;
            if (value > 1) value = 1;
            (DataContext as VideoPlayerViewModel).InwardsObfuscationValue = value;
        }

        public void SetOutwardObfuscation(double value)
        {
            if (value < 0) value = 0;
            if (value > 1) value = 1;
            (DataContext as VideoPlayerViewModel).OutwardsObfuscationValue = value;
        }

        /// <summary>
        /// Brightness is stored inverted and unclamped: 0.7 becomes Darkness 0.3, and 1.2 gives
        /// -0.2.
        /// </summary>
        public void SetBrightness(double value)
        {
            (DataContext as VideoPlayerViewModel).Darkness = 1 - value;
        }

        #endregion

        private void VideoPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Rewinds to one second rather than zero, so every loop after the first skips the
            // opening second.
            VideoPlayer.Position = new TimeSpan(0, 0, 1);
            VideoPlayer.Play();
        }
    }
}
