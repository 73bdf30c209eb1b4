/*
 * The source variant of the slow-activity editor, built on a SourceItemList and a new
 * SourceSlowActivity measure. Both constructors reach the base constructor that sets the RealValue
 * method.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.BandPowerViewModels
{
    using Nordenix.Arction.Control.Models;
    using Nordenix.CoreUtils.Neurofeedback.Protocol;

    public class SourceSlowActivityViewModel : SlowActivityViewModel
    {

        public SourceSlowActivityViewModel()
            : this(false)
        {
        }

        public SourceSlowActivityViewModel(bool hideItemSelector)
            : base(new SourceItemList(), new SourceSlowActivity(), hideItemSelector)
        {
        }
    }
}
