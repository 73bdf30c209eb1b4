using System.Collections.Generic;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Polar collection base, a child object collection for the items of the Polar view.
    /// </summary>
    public class PolarCollectionBase<T> : ChildObjectCollection<T>
        where T : Freezable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PolarCollectionBase()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list">List of items.</param>
        public PolarCollectionBase(IList<T> list) : base(list)
        {
        }
    }
}
