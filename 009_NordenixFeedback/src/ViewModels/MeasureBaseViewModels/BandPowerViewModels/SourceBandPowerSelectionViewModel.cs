/*
 * The source variant of the band-power editor: it gives the base a SourceItemList, a new
 * SourceBandPower measure and its own help page. The parameterless constructor leaves the item
 * selector shown.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.BandPowerViewModels
{
    public class SourceBandPowerSelectionViewModel : BandPowerSelectionViewModel
    {
        public SourceBandPowerSelectionViewModel()
            : this(false)
        {
        }
        public SourceBandPowerSelectionViewModel(bool hideItemSelector)
            : base(new SourceItemList(), new SourceBandPower(), hideItemSelector)
        {
        }

        public override string InfoPath => "SourceBandPower.html";
    }
}
