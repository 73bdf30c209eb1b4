/*
 * Carries a save check's result: the parameterless constructor means savable, and the message
 * constructor means blocked, with the reason.
 */
namespace Nordenix.CoreUtils.NFFile.Models
{
    public class NFXDocumentSaveStatus
    {
          public bool CanSave { get; }
        public string Message { get; }
        public NFXDocumentSaveStatus()
        {
            CanSave = true;
        }

        public NFXDocumentSaveStatus(string message)
        {
            CanSave = false;
            Message = message;
        }
    }
}
