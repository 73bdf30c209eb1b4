/*
 * Gives static access to the active document manager through one lazily created instance; its
 * controller is resolved from the Prism container on the first GetDocumentManager call, so the
 * container must be ready by then.
 */
using System;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Prism.Ioc;

namespace Nordenix.Common.WPF.Controllers.Documents
{
    public class BaseDocumentContainer
    {
        private readonly BaseNordenixDocumentsController _controller;
        private static readonly Lazy<BaseDocumentContainer> _instance = new Lazy<BaseDocumentContainer>(() =>
        {
            return new BaseDocumentContainer();
        });

        public BaseDocumentContainer()
        {
            _controller = ContainerLocator.Current.Resolve<BaseNordenixDocumentsController>();
        }

        public static BaseDocumentManager GetDocumentManager()
        {
            return _instance.Value._controller.ActiveDocumentManager;
        }

    }
}
