using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.ViewManagers.Base;

namespace Nordenix.Feedback.Models.ViewManagers
{
    /// <summary>
    /// The top menu's view manager: it starts the feedback controller and saves the session.
    /// </summary>
    public class FeedbackTopMenuViewManager : FeedbackViewManagerBase
    {
        public FeedbackTopMenuViewManager(NFServices services) : base(services)
        {
        }

        public void InitializeControl()
        {
            // An opened session is replayed from its file: there is no live source to control.
            if (GetSessionMode() == SessionMode.OpenSession)
                return;
            FeedbackRecordingService.InitializeControl();
        }

        /// <summary>
        /// Saves the baseline and session of the current session folder, with the protocol in use,
        /// as one .nfx file.
        /// </summary>
        public bool SaveFeedbackFile(string filePath)
        {
            return FeedbackDocumentService.SaveFeedbackFile(filePath, FeedbackRecordingService.GetNFBProtocol());
        }
    }
}
