/*
 * The surface connectivity editor: it gives the base the message box service, a SurfaceItemList
 * and a new SurfaceConnectivity measure, together with its own help page.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.CoherenceMeasureViewModels
{
    public class SurfaceCoherenceMeasureViewModel : CoherenceMeasureViewModel
    {
        public SurfaceCoherenceMeasureViewModel(IMessageBoxService messageBoxService)
            : base(messageBoxService, new SurfaceItemList(), new SurfaceConnectivity())
        {
        }

        public override string InfoPath => "SurfaceConnectivity.html";
    }
}
