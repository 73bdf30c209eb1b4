/*
 * Wraps a single NFVideoRecorder that drives camera preview, recording and audio capture. The
 * Refresh methods fill the device name lists, and the selected camera and microphone names are
 * kept in the common settings service. _start maps the stored names to device indices, builds a
 * new recorder and forwards its frames through FrameCapturedEvent. Start(outputPath) records to a
 * file, while StartDisplayingCameraFeed only previews. StopAsync stops the stream and merges audio
 * and video. Pause and Resume toggle recording on the current recorder, so a start must come
 * first.
 */
using NAudio;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Nordenix.Common.WPF.Controllers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.RecordingSession;
using OpenCvSharp;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Nordenix.Common.WPF.Services
{
    public class NFVideoRecorderService : IVideoRecorderService
    {

        private readonly ICommonSettingsService _settingsService;

        public List<string> AvailableVideoSources { get; set; }
        public List<string> AvailableMicrophoneSources { get; set; }
        public List<string> AvailableSpeakerSources { get; set; }
        public EventHandler<BitmapSource> FrameCapturedEvent { get; set; }
        public EventHandler<string> InvalidVideoSourceEvent { get; set; }

        /// <summary>
        /// Holds the single active recorder. It is null before the first start and after
        /// StopDisplayingCameraFeed, and Pause and Resume dereference it without checking for null.
        /// </summary>
        private NFVideoRecorder _recorder;

        public NFVideoRecorderService()
        {
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

            AvailableVideoSources = new();
            AvailableMicrophoneSources = new();
            AvailableSpeakerSources = new();
        }

        public void Resume() => _recorder.IsRecording = true;

        public async Task StopAsync()
        {
            // Nothing was ever started, so there is nothing to stop or merge.
            if (_recorder == null) return;

            if (_recorder.IsCapturing)
            {
                _recorder.StopAudioVideoStream();
                _recorder.NewFrame -= NewFrame;
            }

            // The merge runs whether or not the stream was still capturing. Unlike
            // StopDisplayingCameraFeed, this method keeps _recorder set.
            await _recorder.MergeAudioAndVideo(CancellationToken.None);
        }

        public async Task<List<string>> RefreshVideoSourcesAsync()
        {
            // Detection yields names by position, and the loop below treats position i as the
            // OpenCV device index i.
            var foundSources = NFVideoRecorder.DetectCameraAndImageSources();

            // Opening each device can block, so the probe runs on a worker thread. The same list
            // instance is cleared, refilled there and then returned.
            await Task.Run(() =>
            {
                AvailableVideoSources.Clear();

                for (int i = 0; i < foundSources.Count; i++)
                {
                    // Each probe capture is disposed at the end of its iteration, before the next
                    // device is opened.
                    using var cap = new VideoCapture(i);
                    if (cap.IsOpened())
                        AvailableVideoSources.Add(foundSources[i]);
                }
            });

            return AvailableVideoSources;
        }

        public List<string> RefreshMicrophoneSources()
        {
            // The shared list is refilled rather than replaced, so callers that hold the earlier
            // reference see the new contents.
            var currentMicro = _detectMicrophones();

            AvailableMicrophoneSources.Clear();
            foreach (var input in currentMicro)
            {
                AvailableMicrophoneSources.Add(input);
            }

            return AvailableMicrophoneSources;
        }

        private List<string> _detectMicrophones()
        {
            var availableInputs = new List<string>();

            // WaveIn device numbers run from 0 to DeviceCount - 1, so a name's position in this
            // list is the microphone index that _start passes to the recorder.
            for (int i = 0; i < WaveInEvent.DeviceCount; i++)
            {
                var caps = WaveInEvent.GetCapabilities(i);
                availableInputs.Add(caps.ProductName);
            }

            return availableInputs;
        }

        public List<string> RefreshSpeakerSources()
        {
            var availableSpeakers = _detectSpeakersWASAPI();

            AvailableSpeakerSources.Clear();
            foreach (var speaker in availableSpeakers)
            {
                AvailableSpeakerSources.Add(speaker);
            }

            return AvailableSpeakerSources;
        }

        private List<string> _detectSpeakersWASAPI()
        {
            var availableOutputs = new List<string>();

            var enumerator = new MMDeviceEnumerator();
            // Only active render endpoints are listed, by friendly name.
            foreach (var device in enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
            {
                availableOutputs.Add(device.FriendlyName);
            }
            return availableOutputs;
        }

        public void Pause() => _recorder.IsRecording = false;

        public void SetVideoSource(string videoSourceName)
        {
            // The camera name is stored first because _start reads the camera from the settings
            // service when it restarts the preview.
            _settingsService.LastSelectedCamera = videoSourceName;

            StartDisplayingCameraFeed();
        }
        public void SetAudioSource(string audioSourceName)
        {
            _settingsService.LastSelectedMic = audioSourceName;
        }

        private void _start(string? outputVideoFilePath = null)
        {
            // With no camera chosen, nothing happens and any existing recorder keeps running.
            if (string.IsNullOrEmpty(_settingsService.LastSelectedCamera))
            {
                return;
            }

            // A recorder that is still capturing is stopped and unsubscribed before it is
            // replaced.
            if (_recorder != null)
                if (_recorder.IsCapturing)
                {
                    _recorder.StopAudioVideoStream();
                    _recorder.NewFrame -= NewFrame;

                    _recorder = null;
                }

            // The camera must appear in the list from the last RefreshVideoSourcesAsync call,
            // otherwise this throws. The index is the camera's position in that filtered list.
            var videoSourceIndex = AvailableVideoSources.IndexOf(_settingsService.LastSelectedCamera);
            if (videoSourceIndex < 0)
            {
                throw new Exception("Selected Camera is not available.");
            }

            // -1 means no audio, and NFVideoRecorderSettings.RecordAudio tests for index >= 0. A
            // microphone name that is not found also yields -1 from IndexOf, so audio is dropped
            // instead of failing.
            var audioSourceIndex = -1;

            if (_settingsService.SaveAudio)
            {
                audioSourceIndex = _detectMicrophones().IndexOf(_settingsService.LastSelectedMic);
            }

            string? workingFolder = null;

            // A preview has no output path and therefore no working folder. For an output of
            // out/session.mp4, the temporary folder is out/TempCapture.
            if (outputVideoFilePath != null)
            {
                var parentDir = Path.GetDirectoryName(outputVideoFilePath);
                // GetDirectoryName returns null for a root path, so a file path directly under a
                // drive root with nothing else cannot be used here.
                if (parentDir == null) throw new NullReferenceException();

                workingFolder = Path.Combine(parentDir, "TempCapture");

                if (!Directory.Exists(workingFolder))
                {
                    Directory.CreateDirectory(workingFolder);
                }
            }

            // FFmpeg is expected in a Resources folder under the application base directory.
            var recorderSettings = new NFVideoRecorderSettings
            {
                SelectedCameraIndex = videoSourceIndex,
                SelectedMicIndex = audioSourceIndex,
                WorkingFolder = workingFolder,
                OutputFilePath = outputVideoFilePath,
                FFMpegExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "ffmpeg.exe")
            };

            _recorder = new NFVideoRecorder(recorderSettings);
            // The recorder only records when an output path was given. A preview streams frames
            // without writing them.
            _recorder.IsRecording = outputVideoFilePath != null;
            // The handler is attached before the stream starts, so no early frames are lost.
            _recorder.NewFrame += NewFrame;

            _recorder.StartAudioVideoStream();
        }

        /// <summary>
        /// Re-raises each recorder frame with the service as the sender.
        /// </summary>
        private void NewFrame(object sender, BitmapSource e)
        {
            FrameCapturedEvent?.Invoke(this, e);
        }

        public void Start(string outputPath) => _start(outputPath);
        public void StartDisplayingCameraFeed() => _start();
        /// <summary>
        /// Unlike StopAsync, this does no merge, and it clears _recorder only if it was capturing.
        /// </summary>
        public void StopDisplayingCameraFeed()
        {
            if (_recorder == null)
            {
                return;
            }
            if (_recorder.IsCapturing)
            {
                _recorder.StopAudioVideoStream();
                _recorder.NewFrame -= NewFrame;

                _recorder = null;
            }
        }


        public bool CheckVideoSource(string videoSourceName)
        {
            // Uses the raw detection index rather than AvailableVideoSources. The source counts as
            // valid only if it opens and returns one non-empty frame.
            int rawIndex = NFVideoRecorder.DetectCameraAndImageSources().IndexOf(videoSourceName);
            if (rawIndex < 0) return false;

            using var cap = new VideoCapture(rawIndex);
            if (!cap.IsOpened()) return false;

            using var testFrame = new Mat();
            cap.Read(testFrame);

            return !testFrame.Empty();
        }

        public bool CheckMicrophoneSource(string microphoneName)
        {
            int index = _detectAudioInputDevices().IndexOf(microphoneName);
            // The range check guards against the device count changing between enumeration and
            // this check.
            if (index < 0 || index >= WaveInEvent.DeviceCount) return false;

            try
            {
                // Records mono at the recorder's sampling rate for about 100 ms and discards the
                // data. Any exception while opening or starting reports the microphone as
                // unusable.
                using var waveIn = new WaveInEvent { DeviceNumber = index, WaveFormat = new WaveFormat(NFVideoRecorder.AudioSamplingRate, 1) };
                waveIn.DataAvailable += (s, e) => { };
                waveIn.StartRecording();
                Thread.Sleep(100);
                waveIn.StopRecording();
                return true;
            }
            catch (MmException) { return false; }
            catch (Exception) { return false; }
        }

        private List<string> _detectAudioInputDevices()
        {
            var availableInputs = new List<string>();

            for (int i = 0; i < WaveInEvent.DeviceCount; i++)
            {
                var caps = WaveInEvent.GetCapabilities(i);
                availableInputs.Add(caps.ProductName);
            }

            return availableInputs;
        }
    }

    public class NFVideoRecorderSettings
    {
        public int SelectedMicIndex { get; init; }
        /// <summary>
        /// An index of -1, used when audio is off or the microphone is not found, gives false.
        /// </summary>
        public bool RecordAudio => SelectedMicIndex >= 0;
        public int SelectedCameraIndex { get; init; }
        public string WorkingFolder { get; init; }
        public string OutputFilePath { get; init; }

        public string FFMpegExecutablePath { get; init; }
    }
}
