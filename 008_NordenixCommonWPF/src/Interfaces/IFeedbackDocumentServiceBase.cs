/*
 * Extends IDocumentService with neurofeedback session handling: opening a feedback file, which
 * exposes LoadedNFBSession, saving a protocol, loading several sessions from a working folder, and
 * comparing one measure across sessions. NFBSessionLoadedEvent passes the loaded session to its
 * handlers.
 */
using Nordenix.Common.Scenarios.DataProcessing;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using MelroTor.Presenter.Interfaces;
using System;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.Common.WPF.Interfaces
{
    public interface IFeedbackDocumentServiceBase : IDocumentService
    {
        LoadedNFBSession LoadedNFBSession { get; }

        double FeedbackSamplingRate { get; }

        event EventHandler<LoadedNFBSession> NFBSessionLoadedEvent;

        Task<Result> FeedbackOpenDocumentFromFile(string filePath, string workingFolder,
            string baselineName, string sessionName, bool loadData);
        /// <summary>
        /// Unlike the asynchronous open, saving is synchronous and reports its outcome as a bool.
        /// </summary>
        bool SaveFeedbackFile(string filePath, NFBProtocol nfbProtocol, string workingFolder);
        Task LoadMultipleSessions(string workingFolder, string[] originalNFXFilePaths);

        NFBComparisonResult CompareMeasureAcrossSessions(NFBProtocol protocol, int iFeedback, int iMeasure);
    }

}
