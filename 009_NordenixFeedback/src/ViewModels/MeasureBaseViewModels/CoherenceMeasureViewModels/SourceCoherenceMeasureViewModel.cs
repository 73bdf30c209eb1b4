/*
 * The source-space connectivity editor: it gives the base the message box service, a
 * SourceItemList and a new SourceConnectivity measure, and points to its own help page.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.CoherenceMeasureViewModels
{
    public class SourceCoherenceMeasureViewModel : CoherenceMeasureViewModel
    {
        public SourceCoherenceMeasureViewModel(IMessageBoxService messageBoxService)
            : base(messageBoxService, new SourceItemList(), new SourceConnectivity())
        {
        }

        public override string InfoPath => "SourceConnectivity.html";
    }
}
