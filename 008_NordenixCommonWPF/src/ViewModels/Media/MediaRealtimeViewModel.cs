using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;
using Prism.Ioc;

namespace Nordenix.Common.WPF.ViewModels.Media
{
    /// <summary>
    /// <see cref="MediaRealtimeViewModel"/> is the view model for the real-time media viewer.
    /// This viewmodel connnects the video recorder service from application layer with the presentation layer
    /// This model subscribes to the video recorder feed and update the image that is representing the last frame from the recorder
    /// </summary>
    public class MediaRealtimeViewModel : NordenixCommonDocumentComponent<LiveViewManager>
    {
        private IVideoRecorderService _videoRecorderService;

        private BitmapSource _videoSourceFeed;
        /// <summary>
        /// <see cref="VideoSourceFeed"/> provide the last captured imaged by the video recorder service
        /// </summary>
        public BitmapSource VideoSourceFeed
        {
            get { return _videoSourceFeed; }
            set
            {
                // Compares references so the same frame object does not raise a second
                // notification.
                if (!ReferenceEquals(_videoSourceFeed, value))
                {
                    _videoSourceFeed = value;
                    RaisePropertyChanged("VideoSourceFeed");
                }
            }
        }

        public MediaRealtimeViewModel()
        {
            _videoRecorderService = ContainerLocator.Current.Resolve<IVideoRecorderService>();
            _videoRecorderService.InvalidVideoSourceEvent += _invalidVideoSourceEventHandler;
        }

        public override void InvalidatePage()
        {
            base.InvalidatePage();
            // Any earlier subscription is removed first, so each frame is delivered once
            // and Dispose removes the only one.
            _videoRecorderService.FrameCapturedEvent -= _frameCapturedEventHandler;
            _videoRecorderService.FrameCapturedEvent += _frameCapturedEventHandler;
        }

        public override void Dispose()
        {
            base.Dispose();
            _videoRecorderService.FrameCapturedEvent -= _frameCapturedEventHandler;
        }

        protected override void CommonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
        {
            base.CommonInterComponentEventSubscription(eventArgs);
        }

        private void _invalidVideoSourceEventHandler(object sender, string eventArgs)
        {
        }
        private void _frameCapturedEventHandler(object sender, BitmapSource eventArgs)
        {
            // Freezing lets a bitmap made on the capture thread be used on the UI thread; one that
            // cannot be frozen is passed on as it is.
            if (eventArgs.CanFreeze)
            {
                eventArgs.Freeze();
            }
            // The property is set on the dispatcher because the event comes from the recorder's
            // thread and bindings must update on the UI thread.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                VideoSourceFeed = eventArgs;
            });
        }        
    }
}
