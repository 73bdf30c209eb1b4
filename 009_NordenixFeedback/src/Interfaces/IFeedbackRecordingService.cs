/*
 * Contract for the feedback recording engine, built on the common recording service. It raises
 * three events: one for new states, one for new feedback data and one for a loaded protocol. It
 * also exposes the protocol and its ranges, the baseline and feedback lifecycle, channel and
 * sampling-rate queries, and access to baseline data. Protocols can also be loaded from a selected
 * stream and later released.
 */
using Zalbezo.Common.DataTypes.Results;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using MelroTor.Presenter.Interfaces;
using System;
using System.Collections.Generic;

namespace Nordenix.Feedback.Interfaces
{
    public interface IFeedbackRecordingService : IRecordingService
    {
        event EventHandler<NewStateArgs> NewStateArrivedEvent;
        event EventHandler<NFBUpdateArgs> NewFeedbackDataArrivedEvent;
        event EventHandler NFBProtocolLoadedEvent;

        void SetProtocolRanges(ProtocolRanges protocolRanges);
        ProtocolRanges GetProtocolRanges();
        void SetNFBProtocol(NFBProtocol nfbProtocol);
        NFBProtocol GetNFBProtocol();
        bool StartBaseline(NFBSettings nfbSettings);
        void CancelBaseline();
        void StartFeedback(FeedbackSessionSettings sessionSettings);
        /// <summary>
        /// Pausing or resuming reports its outcome through a Result, StartBaseline through a bool,
        /// and the other lifecycle calls return nothing.
        /// </summary>
        Result PauseResumeFeedback();
        void UpdateSessionSettings(FeedbackSessionSettings sessionSettings);
        void CancelFeedback();
        void StopFeedback();
        void InitializeControl();
        List<string> GetChannels();
        double GetFeedbackSamplingRate();
        void DisposeNFBController();
        NFBState GetCurrentNFBState();
        List<double[]> GetBaselineCleanData();
        List<double[]> GetBaselineFilteredData();
        void SetLoadedProtocolFile(string filePath);
        string GetLoadedProtocolFile();
        LslStreamProtocol StreamProtocol { get; }
        DataResult<LslStreamProtocol> LoadProtocolFromSelectedStream();
        void ReleaseStreamProtocol();
    }
}
