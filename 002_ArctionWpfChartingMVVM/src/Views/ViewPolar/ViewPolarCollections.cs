using System.Collections.Generic;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.SeriesPolar;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Polar view contains Point Line serie by using this collection.
    /// </summary>
    public class PointLineSeriesPolarCollection : PolarCollectionBase<PointLineSeriesPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PointLineSeriesPolarCollection()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list">List of items.</param>
        public PointLineSeriesPolarCollection(IList<PointLineSeriesPolar> list) : base(list)
        {
        }
    }

    /// <summary>
    /// Polar view contains Area serie by using this collection.
    /// </summary>
    public class AreaSeriesPolarCollection : PolarCollectionBase<AreaSeriesPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AreaSeriesPolarCollection()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list">List of items.</param>
        public AreaSeriesPolarCollection(IList<AreaSeriesPolar> list) : base(list)
        {
        }
    }

    /// <summary>
    /// Polar view contains polar annotations by using this collection.
    /// </summary>
    public class AnnotationPolarCollection : PolarCollectionBase<AnnotationPolar>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AnnotationPolarCollection()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="list">List of items.</param>
        public AnnotationPolarCollection(IList<AnnotationPolar> list) : base(list)
        {
        }
    }
}
