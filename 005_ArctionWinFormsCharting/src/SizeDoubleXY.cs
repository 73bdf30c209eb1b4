using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// 2D size.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("2D size.")]
    public class SizeDoubleXY : ChartNode
    {
        internal double m_dWidth;
        internal double m_dHeight;

        #region construction

        /// <summary>
        /// Creates a 2D size object.
        /// </summary>
        public SizeDoubleXY(IChartNode owner, double width, double height)
            : base(owner)
        {
            // Negative sizes are turned into 0 here and in every setter. For example, a width of
            // -5 is stored as 0.
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            m_dWidth = width;
            m_dHeight = height;
        }

        /// <summary>
        /// Create a 2D size arctionObject.
        /// </summary>
        public SizeDoubleXY(double width, double height)
        {
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            m_dWidth = width;
            m_dHeight = height;
        }

        /// <summary>
        /// Create a 2D size arctionObject.
        /// </summary>
        public SizeDoubleXY()
        {
            m_dWidth = 0;
            m_dHeight = 0;
        }
        #endregion

        #region IDisponsable

        /// <summary>
        /// Disposes the object and frees resources for the Garbage Collector.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region SetValues()

        /// <summary>
        /// Function for fast size settings (single Change event instead of two).
        /// <para/>Null values are not allowed.
        /// <para/>Negative values are set to zero.
        /// </summary>
        public void SetValues(double width, double height)
        {
            if (width < 0) width = 0;
            m_dWidth = width;
            if (height < 0) height = 0;
            m_dHeight = height;
            Invalidate();
        }

        #endregion

        #region ToString()

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Width
        /// </summary>
        [Description("Width")]
        [DefaultValue(typeof(double), "0")]
        public double Width { get { return m_dWidth; } set { if (value < 0) value = 0; m_dWidth = value; Invalidate(); } }

        /// <summary>
        /// Height
        /// </summary>
        [Description("Height")]
        [DefaultValue(typeof(double), "0")]
        public double Height { get { return m_dHeight; } set { if (value < 0) value = 0; m_dHeight = value; Invalidate(); } }

        #endregion
    }
}
