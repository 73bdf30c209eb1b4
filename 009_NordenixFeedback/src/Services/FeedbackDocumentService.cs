/*
 * Opens and saves feedback session documents through the shared base service, passing in the
 * feedback app's fixed arguments. Each call adds
 * FeedbackAppResourcesController.CurrentSessionFolder as the working folder. Opening also adds the
 * baseline and session file names. The result comes straight from the base class methods.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Common.WPF.Services;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.Interfaces;
using System.Threading.Tasks;

namespace Nordenix.Feedback.Services
{
    public class FeedbackDocumentService : FeedbackDocumentServiceBase, IFeedbackDocumentService
    {
        #region Constructors

        public FeedbackDocumentService(IMessageBoxService messageBoxService) : base(messageBoxService)
        {
        }

        #endregion

        #region Override Methods

        public async Task<Result> FeedbackOpenDocumentFromFile(string filePath)
        {
            // The baseline recording is named "NFBaseline.xdf" and the session recording
            // "NFSession.xdf", and the base call is awaited so that its Result passes back to the
            // caller.
            return await base.FeedbackOpenDocumentFromFile(filePath, FeedbackAppResourcesController.CurrentSessionFolder, "NFBaseline.xdf", "NFSession.xdf", true);
        }

        public bool SaveFeedbackFile(string filePath, NFBProtocol nfbProtocol)
        {
            // Returns the base class's success flag unchanged.
            return base.SaveFeedbackFile(filePath, nfbProtocol, FeedbackAppResourcesController.CurrentSessionFolder);
        }

        #endregion
    }
}
