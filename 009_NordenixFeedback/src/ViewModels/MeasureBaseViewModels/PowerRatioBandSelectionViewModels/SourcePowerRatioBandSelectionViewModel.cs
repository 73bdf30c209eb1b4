/*
 * Pairs the power-ratio editor with the source item list and a SourcePowerRatio measure, and names
 * SourcePowerRatio.html as its info page.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.PowerRatioBandSelectionViewModels
{
    public class SourcePowerRatioBandSelectionViewModel : PowerRatioBandSelectionViewModel
    {

        /// <summary>
        /// The base constructor fills the item selector from this list, so the list type decides
        /// which sites can be chosen.
        /// </summary>
        public SourcePowerRatioBandSelectionViewModel() : base(new SourceItemList(), new SourcePowerRatio())
        {
        }

        public override string InfoPath
        {
            get
            {
                return "SourcePowerRatio.html";
            }
        }
    }
}
