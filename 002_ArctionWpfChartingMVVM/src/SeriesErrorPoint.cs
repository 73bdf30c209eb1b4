using System;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using System.Windows.Media;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Series point with error tolerance.
    /// </summary>
    [Description("Series point with error tolerance.")]
    [Serializable]
    public struct SeriesErrorPoint : IColorPointInt, IColoredPoint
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
        /// Packed ARGB value; the value 0 is treated as "no color" by the constructors that take no
        /// color argument.
        /// </summary>
        int m_iColor;  // 0 means no color
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public Object Tag;
		/// <summary>
		/// X amount to X-axis negative direction.
		/// </summary>
		[Description("X amount to X-axis negative direction.")]
		public double ErrorXMinus;
        /// <summary>
        /// X amount to X-axis positive direction.
        /// </summary>
        [Description("X amount to X-axis positive direction.")]
        public double ErrorXPlus;
        /// <summary>
        /// Y amount to Y-axis negative direction.
        /// </summary>
        [Description("Y amount to Y-axis negative direction.")]
        public double ErrorYMinus;
		/// <summary>
		/// Y amount to Y-axis positive direction.
		/// </summary>
		[Description("Y amount to Y-axis positive direction.")]
		public double ErrorYPlus;
        #endregion

        /// <summary>
        /// Converts through ColorRD on every get and set, so reading a point that has no color
        /// returns a color built from 0.
        /// </summary>
        public System.Windows.Media.Color PointColor
        {

            get
            {
                ColorRD _col = new ColorRD(m_iColor);
                return System.Windows.Media.Color.FromArgb(_col.A, _col.R, _col.G, _col.B);
            }
            set
            {
                // Assigning through PointColor changes a copy if the struct is reached through a
                // by-value access, because this is a mutable struct.
                m_iColor = value.ToInt32();
            }
        }

        /// <summary>
        /// Gives the renderer the raw int without converting it to a Color.
        /// </summary>
        int IColorPointInt.ColorInt { get { return this.m_iColor; } }


		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
        /// <param name="errorXMinus">X error value (to X axis negative direction).</param>
        /// <param name="errorXPlus">X error value (to X axis positive direction).</param>
        /// <param name="errorYMinus">Y error value (to Y axis negative direction).</param>
		/// <param name="errorYPlus">Y error value (to Y axis positive direction).</param>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus) {
			// A struct constructor must assign every field, so each overload sets all eight,
			// including the private color.
			this.X = x;
			this.Y = y;
			this.ErrorXMinus = errorXMinus;
            this.ErrorXPlus = errorXPlus;
            this.ErrorYMinus = errorYMinus;
			this.ErrorYPlus = errorYPlus;
            this.Tag = null;
			// 0 marks the point as having no color of its own.
			this.m_iColor = 0;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="errorXMinus">X error value (to X axis negative direction).</param>
        /// <param name="errorXPlus">X error value (to X axis positive direction).</param>
        /// <param name="errorYMinus">Y error value (to Y axis negative direction).</param>
        /// <param name="errorYPlus">Y error value (to Y axis positive direction).</param>
		/// <param name="color">Color.</param>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus,
            System.Windows.Media.Color color)
        {
			this.X = x;
			this.Y = y;
			this.ErrorXMinus = errorXMinus;
			this.ErrorXPlus = errorXPlus;
            this.ErrorYMinus = errorYMinus;
            this.ErrorYPlus = errorYPlus;
            this.Tag = null;
            // The color is stored packed; an all-zero color packs to 0 and so reads the same as
            // "no color".
            this.m_iColor = color.ToInt32();
        }
		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="errorXMinus">X error value (to X axis negative direction).</param>
        /// <param name="errorXPlus">X error value (to X axis positive direction).</param>
        /// <param name="errorYMinus">Y error value (to Y axis negative direction).</param>
        /// <param name="errorYPlus">Y error value (to Y axis positive direction).</param>
		/// <param name="tag">Tag.</param>
		public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, Object tag) {
			this.X = x;
			this.Y = y;
			this.ErrorXMinus = errorXMinus;
			this.ErrorXPlus = errorXPlus;
            this.ErrorYMinus = errorYMinus;
            this.ErrorYPlus = errorYPlus;
            this.Tag = tag;
			this.m_iColor = 0;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="errorXMinus">X error value (to X axis negative direction).</param>
        /// <param name="errorXPlus">X error value (to X axis positive direction).</param>
        /// <param name="errorYMinus">Y error value (to Y axis negative direction).</param>
        /// <param name="errorYPlus">Y error value (to Y axis positive direction).</param>
		/// <param name="tag">Tag.</param>
		/// <param name="color">Color.</param>
		public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, Object tag,
			System.Windows.Media.Color color) {
			this.X = x;
			this.Y = y;
			this.ErrorXMinus = errorXMinus;
			this.ErrorXPlus = errorXPlus;
            this.ErrorYMinus = errorYMinus;
            this.ErrorYPlus = errorYPlus;
            this.Tag = tag;
            this.m_iColor = color.ToInt32();
        }
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		public SeriesErrorPoint(double x, double y) {
			this.X = x;
			this.Y = y;
			// Zero error in every direction: a point with no error bars.
			this.ErrorXMinus = 0;
			this.ErrorXPlus = 0;
            this.ErrorYMinus = 0;
            this.ErrorYPlus = 0;
            this.Tag = null;
			this.m_iColor = 0;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="color">Color.</param>
		public SeriesErrorPoint(double x, double y, System.Windows.Media.Color color) {
			this.X = x;
			this.Y = y;
			this.ErrorXMinus = 0;
			this.ErrorXPlus = 0;
            this.ErrorYMinus = 0;
            this.ErrorYPlus = 0;
            this.Tag = null;
            this.m_iColor = color.ToInt32();
        }
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="tag">Tag.</param>
		public SeriesErrorPoint(double x, double y, Object tag) {
			this.X = x;
			this.Y = y;
			this.ErrorXMinus = 0;
			this.ErrorXPlus = 0;
            this.ErrorYMinus = 0;
            this.ErrorYPlus = 0;
            this.Tag = tag;
			this.m_iColor = 0;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="tag">Tag.</param>
		/// <param name="color">Color.</param>
		public SeriesErrorPoint(double x, double y, Object tag,
			System.Windows.Media.Color color) {
			this.X = x;
			this.Y = y;
			this.ErrorXMinus = 0;
			this.ErrorXPlus = 0;
            this.ErrorYMinus = 0;
            this.ErrorYPlus = 0;
            this.Tag = tag;
            this.m_iColor = color.ToInt32();
        }
		#endregion
		/// <summary>
		/// Returns an empty string for every point.
		/// </summary>
		public override string ToString() {
			return "";
		}
    }
}
