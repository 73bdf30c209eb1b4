namespace Zalbezo.CoreUtils.Interfaces
{
    /// <summary>
    /// Playback control for a video source, including visual effect settings.
    /// </summary>
    public interface IVideoPlayerService
    {
        void SetSource(string sourcePath);
        void Play();
        void Pause();
        void Stop();
        void SetVolume(double volume);
        void SetBlurEffect(double radius);
        void Crop(double radius);
        void SetInwardObfuscation(double value);
        void SetOutwardObfuscation(double value);
        void SetBrightness(double value);
    }
}
