using System;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Fast, compact series point.
    /// </summary>
    [Description("Fast, compact series point.")]
    [Serializable]
    public struct SeriesPoint : IColorPointInt, IColoredPoint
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
        /// <summary>
        /// Packed ARGB; 0 means no color, as in SeriesErrorPoint.
        /// </summary>
        int m_iColor;  // 0 means no color
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        public SeriesPoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
            // Every field must be assigned in a struct constructor.
            this.m_iColor = 0;
            this.Tag = null;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="color">Color.</param>
        public SeriesPoint(double x, double y, System.Windows.Media.Color color)
        {
            this.X = x;
            this.Y = y;
            // A color whose packed value is 0 cannot be told apart from "no color".
            this.m_iColor = color.ToInt32();
            this.Tag = null;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="tag">Tag.</param>
        public SeriesPoint(double x, double y, Object tag)
        {
            this.X = x;
            this.Y = y;
            this.m_iColor = 0;
            this.Tag = tag;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="tag">Tag.</param>
        /// <param name="color">Color.</param>
        public SeriesPoint(double x, double y, Object tag,
            System.Windows.Media.Color color)
        {
            this.X = x;
            this.Y = y;
            this.m_iColor = color.ToInt32();
            this.Tag = tag;
        }
        #endregion


        public System.Windows.Media.Color PointColor
        {

            get
            {
                // Unpacks the stored int into a Windows.Media Color.
                ColorRD _col = new ColorRD(m_iColor);
                return System.Windows.Media.Color.FromArgb(_col.A, _col.R, _col.G, _col.B);
            }
            set
            {
                m_iColor = value.ToInt32();
            }
        }

        /// <summary>
        /// Explicit implementation: the raw int is reachable only through the interface.
        /// </summary>
        int IColorPointInt.ColorInt { get { return this.m_iColor; } }

        public override string ToString()
        {
            return "";
        }
    }
}
