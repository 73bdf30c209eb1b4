/*
 * Captures frames from a camera and, optionally, mono audio from a microphone. Every forwarded
 * frame is previewed, and while IsRecording is true the frames and audio are written to a
 * temporary AVI and WAV that MergeAudioAndVideo later turns into the output file.
 * StartAudioVideoStream runs three tasks: a capture task that reads the camera, thins the frames
 * and feeds the video queue while the audio callback feeds the audio queue, and one consumer per
 * queue that owns its file writer. StopAudioVideoStream stops capture first, then completes each
 * queue so its consumer drains what is left, closes its writer and disposes the queue.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NAudio.Wave;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Management;
using System.Windows.Media.Imaging;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Services;
using Zalbezo.CoreUtils.Helpers;
using System.Text;

namespace Nordenix.Common.WPF.RecordingSession;

public class NFVideoRecorder
{
    /// <summary>
    /// Samples per second of the one-channel input format, which NAudio makes 16-bit, so the audio
    /// callback counts two bytes per sample.
    /// </summary>
    public const int AudioSamplingRate = 44100;

    /// <summary>
    /// Guards only _isRecording, which the capture task, the audio callback and the video consumer
    /// read while callers may toggle it.
    /// </summary>
    private readonly object _lockIsRecording = new();
    private readonly NFVideoRecorderSettings _settings;
    private WaveInEvent _waveIn;
    private VideoCapture _videoCapture;
    private BlockingCollection<WaveInEventArgs> _audioStreamQueue;
    private BlockingCollection<Mat> _videoStreamQueue;
    private CancellationTokenSource _captureTaskCancelTokenSrc;
    private Task _captureTask;
    private Task _audioConsumeTask;
    private Task _videoConsumeTask;

    private DateTime _startTime;
    private Size _frameSize;
    private bool _isRecording;

    /// <summary>
    /// Raised on the video consumer task, not the UI thread, with each forwarded frame converted to
    /// a BitmapSource, whether or not that frame is being recorded.
    /// </summary>
    public EventHandler<BitmapSource> NewFrame;
    public bool IsRecording
    {
        get { lock (_lockIsRecording) { return _isRecording; } }
        set { lock (_lockIsRecording) { _isRecording = value; } }
    }

    public bool IsCapturing { get; private set; }
    public TimeSpan ElapsedTime { get; private set; }
    /// <summary>
    /// Counts 16-bit samples delivered since audio started, including those received while not
    /// recording.
    /// </summary>
    public int NAudioSamples { get; private set; }
    /// <summary>
    /// Counts frames that passed thinning, including those forwarded while not recording, so it can
    /// exceed the number of frames written.
    /// </summary>
    public int NVideoFrames { get; private set; }

    public string TempVideoFilePath { get; private set; }
    public string TempAudioFilePath { get; private set; }
    /// <summary>
    /// Frame rate after thinning, set by the capture task and used as the AVI frame rate; it is
    /// zero until capture has started.
    /// </summary>
    public double RealFps { get; private set; }
    /// <summary>
    /// Duration implied by the thinned frame count, e.g. 150 frames at 10 fps gives 15 s; while
    /// RealFps is still zero the double division yields NaN or infinity instead of throwing.
    /// </summary>
    public double VideoTime => NVideoFrames / RealFps;


    public NFVideoRecorder(NFVideoRecorderSettings settings)
    {
        _settings = settings;

        string workingFolder = settings.WorkingFolder;

        // With no working folder both temp paths stay null. Each file gets its own GUID name, so
        // recorders sharing a folder do not pick the same file.
        if (workingFolder != null)
        {
            TempVideoFilePath = Path.GetFullPath(Path.Combine(workingFolder, Guid.NewGuid().ToString("N") + ".avi"));
            TempAudioFilePath = Path.GetFullPath(Path.Combine(workingFolder, Guid.NewGuid().ToString("N") + ".wav"));
        }
    }

    public override string ToString()
    {
        StringBuilder builder = new();

        // Reports only the sampling rate.
        builder.Append("Audio Sampling Rate: " + AudioSamplingRate.ToString());

        return builder.ToString();
    }
    /// <summary>
    /// Static method to get a list of all camera captions
    /// </summary>
    public static List<string> DetectCameraAndImageSources()
    {
        List<string> cameraList = new();

        using ManagementObjectSearcher searcher = new("SELECT * FROM Win32_PnPEntity WHERE (PNPClass = 'Image' OR PNPClass = 'Camera')");
        // Queries WMI for Plug and Play devices whose class is Image or Camera and returns their
        // captions in the order WMI enumerates them.
        foreach (ManagementBaseObject device in searcher.Get())
        {
            cameraList.Add(device["Caption"].ToString());
        }

        return cameraList;
    }

    /// <summary>
    /// The consumers start before the capture task, so the queues exist before anything is added.
    /// IsCapturing becomes true once the tasks are scheduled, not once the camera has opened.
    /// </summary>
    public void StartAudioVideoStream()
    {
        // Audio stream queue
        if (_settings.RecordAudio)
        {
            _audioStreamQueue = new();
            // The stored task is the fault-only continuation: it ends canceled when consumption
            // finishes normally, and faulted, wrapping the consumer's exception, when consumption
            // fails.
            _audioConsumeTask = Task.Factory.StartNew(() =>
            {
                WaveFileWriter writer = null;
                foreach (WaveInEventArgs data in _audioStreamQueue.GetConsumingEnumerable())
                {
                    // The writer opens on the first buffer and takes its format from _waveIn,
                    // which the capture task sets up before any buffer can arrive; if nothing was
                    // recorded, no WAV is created.
                    if (writer == null)
                    {
                        writer = new WaveFileWriter(TempAudioFilePath, _waveIn.WaveFormat);
                    }

                    writer.Write(data.Buffer, 0, data.BytesRecorded);
                }

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }

                // The enumeration ends only after CompleteAdding, so the consumer disposes the
                // queue itself.
                _audioStreamQueue.Dispose();
            }).ContinueWith((task) =>
            {
                throw task.Exception;
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        // Video stream queue
        _videoStreamQueue = new();
        _videoConsumeTask = Task.Factory.StartNew(() =>
        {
            VideoWriter writer = null;
            foreach (Mat frame in _videoStreamQueue.GetConsumingEnumerable())
            {
                // Every frame is previewed, but only frames that arrive while recording are
                // written.
                NewFrame?.Invoke(this, frame.ToBitmapSource());
                if (!IsRecording)
                {
                    frame.Dispose();
                    continue;
                }

                if (writer == null)
                {
                    // Created lazily, so RealFps and _frameSize are already set by the capture
                    // task, and frames arriving before recording starts never create the file.
                    writer = new VideoWriter(TempVideoFilePath, FourCC.XVID, RealFps, _frameSize);
                }

                writer.Write(frame);
                frame.Dispose();
            }

            if (writer != null)
            {
                writer.Release();
                writer.Dispose();
            }

            _videoStreamQueue.Dispose();
        }).ContinueWith((task) =>
        {
            throw task.Exception;
        }, TaskContinuationOptions.OnlyOnFaulted);

        // Capture task
        _captureTaskCancelTokenSrc = new();
        _captureTask = Task.Factory.StartNew(() =>
        {
            // The camera is opened on the capture thread, and the same thread releases it on
            // cancellation.
            _videoCapture = new(_settings.SelectedCameraIndex);

            // calculate num frames to skip for a constant frame-rate in the video
            int skipFrames = TimingHelpers.CalcSkipFrames(_videoCapture.Fps, 10.0, out double fps);
            _frameSize = new(_videoCapture.FrameWidth, _videoCapture.FrameHeight);
            RealFps = fps;
            // One frame period at the thinned rate, e.g. 100 ms at 10 fps, used to back off when
            // the camera returns no frame.
            double idleTimePerFrame_ms = 1000.0 / fps;

            NVideoFrames = 0;
            int skipCounter = 0;
            if (_settings.RecordAudio)
            {
                _waveIn = new WaveInEvent();
                _waveIn.WaveFormat = new WaveFormat(AudioSamplingRate, 1);
                _waveIn.DeviceNumber = _settings.SelectedMicIndex;

                NAudioSamples = 0;
                _waveIn.DataAvailable += (_, e) =>
                {
                    // BytesRecorded / 2 turns bytes into 16-bit mono samples, e.g. 882 bytes gives
                    // 441; the count is taken before the IsRecording check.
                    NAudioSamples += e.BytesRecorded / 2;

                    if (!IsRecording) return;
                    if (_audioStreamQueue == null) throw new ArgumentNullException();
                    // Buffers arriving after CompleteAdding are dropped instead of added.
                    if (!_audioStreamQueue.IsCompleted)
                    {
                        _audioStreamQueue.Add(e);
                    }
                };

                _waveIn.StartRecording();
            }

            while (true)
            {
                // Cancellation is checked once per loop pass, and the microphone is stopped before
                // the camera is released.
                if (_captureTaskCancelTokenSrc.IsCancellationRequested)
                {
                    if (_settings.RecordAudio)
                        _waveIn?.StopRecording();

                    _videoCapture.Release();
                    _videoCapture.Dispose();
                    break;
                }



                Mat frame = new();
                _ = _videoCapture.Read(frame);
                // After an empty read the loop sleeps about one thinned frame period minus 10 ms,
                // e.g. 90 ms at 10 fps, before trying again.
                if (frame.Empty())
                {
                    frame.Dispose();
                    Thread.Sleep((int)Math.Round(idleTimePerFrame_ms - 10.0));
                    continue;
                }

                // Only every skipFrames-th non-empty frame is queued: with skipFrames 3, frames 1
                // and 2 are disposed, and frame 3 is queued and resets the counter. The video
                // consumer disposes each queued Mat.
                skipCounter++;
                if (skipCounter >= skipFrames)
                {
                    skipCounter = 0;
                    if (!_videoStreamQueue.IsCompleted)
                    {
                        _videoStreamQueue.Add(frame);
                    }
                    NVideoFrames++;
                }
                else
                {
                    frame.Dispose();
                }
            }
        }).ContinueWith((task) =>
        {
            throw task.Exception;
        }, TaskContinuationOptions.OnlyOnFaulted);

        // ElapsedTime is measured from this point, after the tasks are launched, to the end of
        // StopAudioVideoStream.
        _startTime = DateTime.Now;
        IsCapturing = true;
    }

    public void StopAudioVideoStream()
    {
        // Returns immediately when not capturing, so a second call does nothing.
        if (!IsCapturing) return;

        // Capture stops first so that no more frames or buffers are added, and IsRecording is
        // cleared before the queues are completed.
        TaskHelper.StopTask(_captureTaskCancelTokenSrc, _captureTask, "Capture task", 10000);
        IsRecording = false;

        if (_settings.RecordAudio)
        {
            if (_audioStreamQueue == null) throw new Exception("audio stream queue is null.");
            // CompleteAdding lets the consumer write the buffers still queued and close the WAV
            // before its task ends.
            _audioStreamQueue.CompleteAdding();
            TaskHelper.StopTask(_audioConsumeTask, "Audio consume task", 3000);
        }

        if (_videoStreamQueue == null) throw new Exception("video stream queue is null.");
        _videoStreamQueue.CompleteAdding();
        TaskHelper.StopTask(_videoConsumeTask, "Video consume task", 3000);

        DateTime now = DateTime.Now;
        ElapsedTime = now - _startTime;

        IsCapturing = false;
    }

    /// <summary>
    /// Meant to run after StopAudioVideoStream, once both temp files are closed. With audio, ffmpeg
    /// writes the output; without audio, the AVI is moved to the output path.
    /// </summary>
    public async Task MergeAudioAndVideo(CancellationToken cancellationToken)
    {
        if (_settings.RecordAudio)
        {
            string outputPath = _settings.OutputFilePath;

            // The AVI and WAV are merged with ffmpeg, re-encoding to H.264/AAC. The exit is
            // awaited, and a non-zero exit code keeps the temp files.
            string arguments = $"-i \"{TempVideoFilePath}\" -i \"{TempAudioFilePath}\" " +
                               $" -c:v libx264 -preset fast -crf 23 -c:a aac \"{outputPath}\"";

            Process process = new();
            process.StartInfo = new ProcessStartInfo
            {
                FileName = _settings.FFMpegExecutablePath,
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            process.Start();

            await process.WaitForExitAsync(cancellationToken);
            // A cancellation makes the await throw OperationCanceledException, which also skips
            // deleting the temp files.
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"ffmpeg exited with code {process.ExitCode}.");
            }
        }
        else
        {
            try
            {
                // A failed move propagates and leaves the AVI where it is.
                await Task.Run(() => File.Move(TempVideoFilePath, _settings.OutputFilePath), cancellationToken);
            }
            catch (Exception)
            {
                throw;
            }
        }

        // Cleanup errors are ignored; after a move the AVI no longer exists, and File.Delete does
        // not treat a missing file as an error.
        try
        {
            File.Delete(TempVideoFilePath);
            if (_settings.RecordAudio)
            {
                File.Delete(TempAudioFilePath);
            }
        }
        catch (Exception) { }
    }

}
