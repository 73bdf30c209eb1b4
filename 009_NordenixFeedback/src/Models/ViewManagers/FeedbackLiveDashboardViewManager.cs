/*
 * Gives the live dashboard the recording service's controller setup, protocol and session calls.
 * Each one passes straight through and holds no state of its own.
 */
using System.Collections.Generic;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Models.ViewManagers.Base;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.Feedback.Models.ViewManagers
{
    /// <summary>
    /// The live dashboard's view manager: protocol, baseline and feedback session steps, handed
    /// to the feedback recording service.
    /// </summary>
    public class FeedbackLiveDashboardViewManager : FeedbackLiveViewManager
    {
        public FeedbackLiveDashboardViewManager(NFServices services) : base(services)
        {
        }

        /// <summary>
        /// Disposes any earlier controller and source and builds new ones. It throws when no device
        /// is available and the source is not playback.
        /// </summary>
        public void InitializeControl() => FeedbackRecordingService.InitializeControl();

        public List<string> GetEEGChannels() => FeedbackRecordingService.GetChannels();

        /// <summary>
        /// Also raises the service's protocol-loaded event.
        /// </summary>
        public void SetNFBProtocol(NFBProtocol nfbProtocol) => FeedbackRecordingService.SetNFBProtocol(nfbProtocol);

        public void SetLoadedProtocolFile(string filePath) => FeedbackRecordingService.SetLoadedProtocolFile(filePath);

        public string GetLoadedProtocolFile() => FeedbackRecordingService.GetLoadedProtocolFile();

        public LslStreamProtocol GetStreamProtocol() => FeedbackRecordingService.StreamProtocol;

        /// <summary>
        /// Only the stream protocol is cleared; the protocol and file name it set stay in the
        /// service.
        /// </summary>
        public void ReleaseStreamProtocol() => FeedbackRecordingService.ReleaseStreamProtocol();

        /// <summary>
        /// The service calls the controller without a null check, so InitializeControl must run
        /// first. The same holds for StartFeedback.
        /// </summary>
        public bool StartBaseline(NFBSettings nfbSettings) => FeedbackRecordingService.StartBaseline(nfbSettings);

        public void CancelBaseline() => FeedbackRecordingService.CancelBaseline();

        public void StartFeedback(FeedbackSessionSettings sessionSettings) => FeedbackRecordingService.StartFeedback(sessionSettings);

        /// <summary>
        /// Succeeds only while a session is recording or paused; otherwise the result carries the
        /// exception.
        /// </summary>
        public Result PauseResumeFeedback() => FeedbackRecordingService.PauseResumeFeedback();

        public void UpdateSessionSettings(FeedbackSessionSettings sessionSettings) => FeedbackRecordingService.UpdateSessionSettings(sessionSettings);

        public void CancelFeedback() => FeedbackRecordingService.CancelFeedback();

        /// <summary>
        /// The session length in minutes, kept by the recording service.
        /// </summary>
        public void SetAllocationTime(double minutes) => Services.RecordingService.AllocationTime = minutes;
    }
}
