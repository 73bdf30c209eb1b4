/*
 * Creates one document manager at construction; nothing here replaces it afterwards, so
 * ActiveDocumentManager stays the same instance.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;

namespace Nordenix.Common.WPF.Controllers.Documents
{
    public class BaseNordenixDocumentsController
    {
        public BaseDocumentManager ActiveDocumentManager { get; private set; }

        public BaseNordenixDocumentsController()
        {
            ActiveDocumentManager = new BaseDocumentManager();
        }
    }
}
