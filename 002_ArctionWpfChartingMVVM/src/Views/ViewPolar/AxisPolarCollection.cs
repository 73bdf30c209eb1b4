using Arction.Wpf.ChartingMVVM.Axes;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// The axes of Polar view are stored into this collection.
    /// </summary>
    public class AxisPolarCollection : ChildObjectCollection<AxisPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisPolarCollection()
        {
        }
    }
}
