using System;

namespace Nordenix.Common.CascadeProcessing
{
    /// <summary>
    /// Base definition for Zalbezo Diagram
    /// </summary>
    public interface INordenixDiagramBase
    {

        #region operation

        /// <summary>
        /// Start
        /// </summary>
        void Start();

        /// <summary>
        /// Stop
        /// </summary>
        void Stop();

        /// <summary>
        /// When diagram is waiting in the Modal Pause state, use Resume to resume processing.
        /// </summary>
        void Resume();

        /// <summary>
        /// Modal Pause Supports pausing a session mid-recording (e.g. to put Q21 on the participant head.) and adds records that note when the pause/resume occurred.
        /// </summary>
        void Pause();

        /// <summary>
        /// set to start block at a specific time in a playback EEG source
        /// </summary>
        void JumpToSpecificTimeInPlayback(int eegSourceBlockId, double value);

        /// <summary>
        /// Send predefined marker
        /// </summary>
        void SendPredefinedMarker(PredefinedMarkerRequest request);

        /// <summary>
        /// Cancel the last predefined marker
        /// </summary>
        void CancelLastPredefinedMarker();

        #endregion

        #region event

        /// <summary>
        /// Raised with plain EventArgs, so subscribers learn only that a block failed and which
        /// sender raised it, not the exception itself. Handlers should find the failure details
        /// some other way rather than through the event arguments.
        /// </summary>
        event EventHandler BlockExceptionEvent;

        #endregion
    }
}
