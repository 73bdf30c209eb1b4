/*
 * Lets a caller drive a running diagram: start, stop, pause and resume it, forward a subject's
 * click to a block, pull data by key, seek playback on a source block and ask whether it stopped
 * or was cancelled.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.CoreUtils.ERPProcessing;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.Common.DataTypes.Enums;
using System;

namespace SelbeLor
{
    [Obsolete("Replaced by Nordenix.CoreUtils.ERPProcessing.ERPTaskController.")]
    public interface IDiagramControl
    {
        void Start();
        void Stop();
        void Resume();
        void Pause();
        void SubjectClicked(int blockId, object value);
        object PullDataFromDiagramControl(string key);
        void JumpToSpecificTimeInPlayback(int sourceBlockId, double value);
        string GetSessionFolderPath();
        bool IsControllerStopped();
        bool IsCancelled();
    }
}
