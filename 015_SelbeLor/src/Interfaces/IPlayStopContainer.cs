/*
 * Playback and window controls that a page implements, with flags that say whether the EEG plot or
 * media window may open.
 */
using System.Runtime.CompilerServices;

namespace SelbeLor.Interfaces
{
    public interface IPlayStopContainer
    {
        void PlayPauseOrResume();
        void _stop();
        void Exit();
        void OpenEEGPlot();
        void OpenMediaWindow();
        bool CanOpenEEGPlot { get; }
        bool CanOpenMediaWindow { get; }
    }

}
