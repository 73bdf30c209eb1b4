using System;
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Base class for Chart's event arguments
    /// </summary>
    public class ChartEventArgs : EventArgs { }

    /// <summary>
    /// Base class for custom line point coloring and shaping event arguments
    /// </summary>
    public class CustomLinePointColoringAndShapingBaseEventArgs : ChartEventArgs
    {
        /// <summary>
        /// point data (XY) in pixel coordinates
        /// </summary>
        public PointFloat[] Coords;

        /// <summary>
        /// point colors
        /// </summary>
        public int[] Colors;

        /// <summary>
        /// Tells if Coords array can be modified. If true, it is ok to modify individual elements.
        /// </summary>
        public bool CanModifyCoords;
        /// <summary>
        /// Tells if Colors array can be modified. If true, it is ok to modify individual elements.
        /// </summary>
        public bool CanModifyColors;

        /// <summary>
        /// Designates the sweeping page for sweeping serie.
        /// </summary>
        public int SweepPageIndex;

        /// <summary>
        /// Tells if DataPointIndices contains valid data. A valid data tells that DataPointIndices array is valid and holds the input data point indices from which can holds the index.
        /// Beginning of data: 0. End of data: nPoints.
        /// </summary>
        public bool HasDataPointIndices;

        /// <summary>
        /// Is available when HasDataPointIndices is true. Holds point indices in input serie data array. Since x pixel coordinates can refer to multiple data values
        /// (e.g. multiple data values are visible on single pixel of x axis), the index indicates the end of such multiple value series. 
        /// </summary>
        public int[] DataPointIndices;
    }
}
