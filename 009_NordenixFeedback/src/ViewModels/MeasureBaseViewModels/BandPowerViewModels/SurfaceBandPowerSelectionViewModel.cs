/*
 * The surface variant of the band-power editor: it supplies a SurfaceItemList, a new
 * SurfaceBandPower measure and its own help page. The parameterless constructor keeps the item
 * selector visible.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.BandPowerViewModels
{
    public class SurfaceBandPowerSelectionViewModel : BandPowerSelectionViewModel
    {
        public SurfaceBandPowerSelectionViewModel()
            :this(false)
        {
        }
        public SurfaceBandPowerSelectionViewModel(bool hideItemSelector)
            : base(new SurfaceItemList(), new SurfaceBandPower(), hideItemSelector)
        {
        }

        public override string InfoPath => "SurfaceBandPower.html";
    }
}
