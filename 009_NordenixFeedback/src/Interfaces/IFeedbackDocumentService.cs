/*
 * Adds feedback-specific document calls: opening a document from a file asynchronously with a
 * Result, and saving a protocol to a path with a bool outcome.
 */
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Common.WPF.Interfaces;
using MelroTor.Presenter.Interfaces;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.Feedback.Interfaces
{
    public interface IFeedbackDocumentService : IFeedbackDocumentServiceBase, IDocumentService
    {
        Task<Result> FeedbackOpenDocumentFromFile(string filePath);
        bool SaveFeedbackFile(string filePath, NFBProtocol nfbProtocol);
    }
}
