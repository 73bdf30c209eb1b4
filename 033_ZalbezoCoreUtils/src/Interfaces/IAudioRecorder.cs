/*
 * Recorder control: start, pause, continue, and finish into a named file.
 */
namespace Zalbezo.CoreUtils.Interfaces
{
    public interface IAudioRecorder
    {
        void Start();
        void Pause();
        void Continue();
        void Finish(string filename);
    }
}
