using System;
using System.ComponentModel;

using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Point, double format.
    /// </summary>
    [Description("Point, double format.")]
    [Serializable]
    public struct PointDouble2D
    {
        #region Fields
        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
        public double X;
        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
        public double Y;
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public Object Tag;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        public PointDouble2D(double x, double y)
        {
            this.X = x;
            this.Y = y;
            this.Tag = null;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="tag">Tag.</param>
        public PointDouble2D(double x, double y, Object tag)
        {
            this.X = x;
            this.Y = y;
            this.Tag = tag;
        }
        /// <summary>
        /// Converts the rendering library's point type; the Tag is set to an empty string, not to
        /// null.
        /// </summary>
        internal PointDouble2D(Arction.RenderingDefinitions.PointDouble2D p)
        {
            this.X = p.X;
            this.Y = p.Y;
            // Callers testing Tag for null will see a non-null value for converted points.
            this.Tag = "";
        }
        #endregion


        /// <summary>
        /// Returns an empty string for every point.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }

}
