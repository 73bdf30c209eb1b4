using System;
using System.Windows;
using System.Windows.Controls;
using Zalbezo.CoreUtils.Helpers;


namespace Nordenix.Common.WPF.Views.Media
{
    public partial class MediaFile
    {
        /// <summary>
        /// Holds the actual epoch that is displayed in the chart
        /// </summary>
        public IntervalDouble Interval
        {
            get { return (IntervalDouble)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(IntervalDouble), typeof(MediaFile), new PropertyMetadata(new IntervalDouble(0.0, 0.0), ChangeInterval));


        /// <summary>
        /// Changing the chart interval reevaluates whether the video covers it and restarts the
        /// preview.
        /// </summary>
        private static void ChangeInterval(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MediaFile)//this is instance of the object
                .HandleIntervalChange();
        }


        /// <summary>
        /// The offset is in seconds; a positive value means the video starts later on the chart
        /// axis.
        /// </summary>
        public double VideoOffset
        {
            get { return (double)GetValue(VideoOffsetProperty); }
            set { SetValue(VideoOffsetProperty, value); }
        }

        public static readonly DependencyProperty VideoOffsetProperty =
            DependencyProperty.Register("VideoOffset", typeof(double), typeof(MediaFile), new PropertyMetadata(0.0, ChangeVideoOffset));

        /// <summary>
        /// A new offset shifts the video position, so the interval is checked again.
        /// </summary>
        private static void ChangeVideoOffset(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MediaFile)//this is instance of the object
                .HandleIntervalChange();
        }
        #region MedaiPath (dependency property)

        /// <summary>
        /// Holds the URI of the video file handled by this media control
        /// </summary>
        public string MediaPath
        {
            get { return (string)GetValue(MediaPathProperty); }
            set { SetValue(MediaPathProperty, value); }
        }


        public static readonly DependencyProperty MediaPathProperty =
            DependencyProperty.Register("MediaPath", typeof(String), typeof(MediaFile), new PropertyMetadata("", ChangeMediaPath));

        /// <summary>
        /// This is called every time the media path is changed.
        /// </summary>
        private static void ChangeMediaPath(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mediaView = d as MediaFile;//this is instance of the object
            // Any playback from the previous file is stopped before its source is replaced.
            if (mediaView.CurrentPlayMode != PlayMode.Stopped)
            {
                mediaView.StopMedia();
            }
            // A null path keeps the previous source loaded but stopped.
            if (e.NewValue == null)
                return;
            // An empty path clears the loaded video.
            if (((string)e.NewValue).Length == 0)
            {
                mediaView.myMediaElement.Source = null;
                return;
            }
            // The string must be an absolute URI, or the Uri constructor throws.
            mediaView.myMediaElement.Source = new System.Uri((string)e.NewValue);
            mediaView._initializeMediaPlayer();

        }

        #endregion

        public bool PlayStop
        {
            get { return (bool)GetValue(PlayStopProperty); }
            set { SetValue(PlayStopProperty, value); }
        }

        public static readonly DependencyProperty PlayStopProperty =
            DependencyProperty.Register("PlayStop", typeof(bool), typeof(MediaFile), new PropertyMetadata(false, ChangePlayStop));

        private static void ChangePlayStop(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mediaView = d as MediaFile;
            //we only want to react to the change if the value of the propery has ACTUALLY changed
            if ((bool)e.NewValue != (bool)e.OldValue)
            {
                if ((bool)e.NewValue == true)
                {
                    // Turning PlayStop on starts Continuous playback from the start of the current
                    // interval.
                    mediaView.StartPlaying(PlayMode.Continuous);
                }
                else
                {
                    //if main play is still not stupped, we stop it
                    if (mediaView.CurrentPlayMode != PlayMode.Stopped)
                    {
                        mediaView.StopMedia();

                    }
                };
            }
        }


        /// <summary>
        /// Set by HandleIntervalChange to show whether the video covers the current interval start.
        /// </summary>
        public bool MediaExists
        {
            get { return (bool)GetValue(MediaExistsProperty); }
            set { SetValue(MediaExistsProperty, value); }
        }

        public static readonly DependencyProperty MediaExistsProperty =
            DependencyProperty.Register("MediaExists", typeof(bool), typeof(MediaFile), new PropertyMetadata(false));





    }
}
