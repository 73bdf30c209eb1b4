/*
 * Records microphone audio into an in-memory byte buffer and encodes it to a WMA file. Start opens
 * a fresh capture device and appends every DataAvailable block to the shared buffer. Pause and
 * Continue stop and restart that same device. Finish sets the stop flag so that later blocks are
 * ignored, encodes the buffer, and then releases the device. Start must run before Finish for the
 * buffer to hold anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalbezo.CoreUtils.Interfaces;
using NAudio.MediaFoundation;
using NAudio.Wave;

namespace Zalbezo.Common.Audio
{
    public class AudioRecorder : IAudioRecorder
    {
        private WaveInEvent _waveIn;
        private bool _stopping;
        /// <summary>
        /// Preallocated to 39,321,600 bytes, so typical recordings append without the list growing.
        /// </summary>
        private readonly List<byte> _audioRecording;


        public AudioRecorder()
        {
            _audioRecording = new List<byte>(40 * 60 * 1024 * 16);
        }

        public void Start()
        {
            // Resetting the flag and clearing the buffer lets one instance record several times,
            // each recording starting from empty.
            _stopping = false;
            _audioRecording.Clear();
            try
            {
                _waveIn = new WaveInEvent();
                _waveIn.DataAvailable += WaveIn_DataAvailable;
                _waveIn.StartRecording();
            }
            catch (Exception ex)
            {
                // With the device left null, Pause, Continue and cleanup do nothing after a failed
                // start.
                _waveIn = null;
                throw new Exception("Sound recording could not started.\nThe most probable reason is that you do not have microphone hardware on your system.\n", ex);
            }
        }

        private void WaveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (_stopping) return;
            // Bytes are copied in pairs, so an odd trailing byte is dropped. For example, 1601
            // recorded bytes gives n = 800 and copies 1600 bytes.
            int n = e.BytesRecorded / 2;
            for (int i = 0; i < n; i++)
            {
                _audioRecording.Add(e.Buffer[2 * i]);
                _audioRecording.Add(e.Buffer[2 * i + 1]);
            }
        }

        public void Pause()
        {
            _waveIn?.StopRecording();
        }

        public void Continue()
        {
            _waveIn?.StartRecording();
        }

        public void Finish(string fullfilepath)
        {
            _stopping = true;
            System.Threading.Thread.Sleep(50);
            if (MediaFoundationEncoder.SelectMediaType(AudioSubtypes.MFAudioFormat_WMAudioV8, new WaveFormat(16000, 1), 16000) == null) throw new Exception("Could not create wma encoder.");
            // The bytes are read as 8000 Hz, 16-bit mono PCM, which is the default capture format
            // of NAudio's WaveInEvent, and encoded at 16000 bits per second.
            using (RawSourceWaveStream rawStream = new RawSourceWaveStream(new MemoryStream(_audioRecording.ToArray()), new WaveFormat(8000, 16, 1)))
            {
                MediaFoundationEncoder.EncodeToWma(rawStream, fullfilepath, 16000);
            }
            _cleanUp();
        }

        private void _cleanUp()
        {
            if (_waveIn == null) return;
            _waveIn.StopRecording();
            _waveIn.Dispose();
        }
    }
}
