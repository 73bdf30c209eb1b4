/*
 * Contract for camera and audio capture: listing and refreshing sources, selecting and checking
 * them, recording to an output path with pause and resume, stopping asynchronously, and showing a
 * live camera feed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Nordenix.Common.WPF.Interfaces
{
    public interface IVideoRecorderService
    {
        /// <summary>
        /// These are settable delegate properties, not events, so assigning one replaces every
        /// handler already attached.
        /// </summary>
        EventHandler<BitmapSource> FrameCapturedEvent { get; set; }
        EventHandler<string> InvalidVideoSourceEvent { get; set; }
        List<string> AvailableVideoSources { get; set; }
        List<string> AvailableMicrophoneSources { get; set; }
        List<string> AvailableSpeakerSources { get; set; }

        void SetVideoSource(string videoSourceName);
        void SetAudioSource(string audioSourceName);
        /// <summary>
        /// Only the video source refresh is asynchronous; the microphone and speaker refreshes
        /// return their lists directly.
        /// </summary>
        Task<List<string>> RefreshVideoSourcesAsync();
        List<string> RefreshMicrophoneSources();
        List<string> RefreshSpeakerSources();
        void Start(string outputPath);
        void Pause();
        void Resume();
        Task StopAsync();
        void StartDisplayingCameraFeed();
        void StopDisplayingCameraFeed();
        bool CheckVideoSource(string videoSourceName);
        bool CheckMicrophoneSource(string microphoneName);
    }
}
