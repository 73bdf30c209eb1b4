/*
 * The surface slow-activity editor, built on a SurfaceItemList and a new SurfaceSlowActivity
 * measure. Both constructors start with the RealValue method.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.BandPowerViewModels
{
    public class SurfaceSlowActivityViewModel : SlowActivityViewModel
    {
        public SurfaceSlowActivityViewModel()
            :this(false)
        {
        }

        public SurfaceSlowActivityViewModel(bool hideItemSelector)
            : base(new SurfaceItemList(), new SurfaceSlowActivity(), hideItemSelector)
        {
        }
    }
}
