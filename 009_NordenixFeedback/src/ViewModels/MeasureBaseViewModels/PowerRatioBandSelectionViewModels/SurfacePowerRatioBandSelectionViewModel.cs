/*
 * Pairs the power-ratio editor with the surface item list and a SurfacePowerRatio measure, and
 * names SurfacePowerRatio.html as its info page.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.PowerRatioBandSelectionViewModels
{
    public class SurfacePowerRatioBandSelectionViewModel : PowerRatioBandSelectionViewModel
    {

        /// <summary>
        /// The base constructor builds the selector from SurfaceItemList, so surface sites rather
        /// than source sites are offered.
        /// </summary>
        public SurfacePowerRatioBandSelectionViewModel() : base(new SurfaceItemList(), new SurfacePowerRatio())
        {
        }

        public override string InfoPath
        {
            get
            {
                return "SurfacePowerRatio.html";
            }
        }
    }
}
