/*
 * Two flags reporting whether a document was closed or cancelled.
 */
namespace Zalbezo.Common.DataTypes.Results
{
    public class CloseDocumentResult
    {
        public bool IsClose { get; set; }
        public bool IsCancelled { get; set; }
    }
}
