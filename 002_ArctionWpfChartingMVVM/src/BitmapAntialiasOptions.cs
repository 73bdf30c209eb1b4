using System;
using System.Windows;
using System.Xaml;
using System.Xml.Schema;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Anti-aliasing options for bitmap output; each field defaults to 1.
    /// </summary>
    [System.ComponentModel.Description("Bitmap anti-aliasing options.")]
    public class BitmapAntialiasOptions
    {
        /// <summary>
        /// Use 1 to get high blur effect
        /// </summary>
        [System.ComponentModel.Description("Use 1 to get high blur effect")]
        public int ActualPixelWeight = 1;

        /// <summary>
        /// Use ResolutionDivider to divide the output bitmap size.
        /// </summary>
        [System.ComponentModel.Description("Use ResolutionDivider to divide the output bitmap size.")]
        public int ResolutionDivider = 1;

        /// <summary>
        /// Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.
        /// </summary>
        [System.ComponentModel.Description("Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]
        public int BlurRadius = 1;

        public BitmapAntialiasOptions()
        {
        }

        /// <summary>
        /// Returns an empty string, so property grids show no summary text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Layout of vertically stacked Y-axis segments; the arrays start null and must be allocated
    /// before use.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Graph segment info. Needed when showing multiple Y-axes stacked.")]
    public class GraphSegmentInfo
    {
        /// <summary>
        /// Graph height.
        /// </summary>
        [System.ComponentModel.Description("Graph height.")]
        public float GraphHeight = 0;

        /// <summary>
        /// Segment count.
        /// </summary>
        [System.ComponentModel.Description("Segment count.")]
        public int SegmentCount = 0;

        /// <summary>
        /// First segment top.
        /// </summary>
        [System.ComponentModel.Description("First segment top.")]
        public float FirstSegmentTop = 0;

        /// <summary>
        /// Segment top coordinates.
        /// </summary>
        [System.ComponentModel.Description("Segment top coordinates.")]
        public float[] SegmentTops = null;

        /// <summary>
        /// Segment bottom coordinates.
        /// </summary>
        [System.ComponentModel.Description("Segment bottom coordinates.")]
        public float[] SegmentBottoms = null;

        public GraphSegmentInfo()
        {
        }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Items paired with the float range they cover.
    /// </summary>
    class RangeArray<T>
    {
        public float Min;
        public float Max;
        public T[] Items;
        public RangeArray() {
        }
    }
}
