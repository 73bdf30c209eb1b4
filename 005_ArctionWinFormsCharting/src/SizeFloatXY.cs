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
    public class SizeFloatXY : ChartNode
    {
        internal float m_fWidth;
        internal float m_fHeight;

        #region construction

        /// <summary>
        /// Create 2D size object.
        /// </summary>
        public SizeFloatXY(IChartNode owner, float width, float height)
            : base(owner)
        {
            // Unlike the other constructors and setters, this one stores negative values as given.
            m_fWidth = width;
            m_fHeight = height;
        }

        /// <summary>
        /// Create 2D size object.
        /// </summary>
        public SizeFloatXY(float width, float height)
        {
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            m_fWidth = width;
            m_fHeight = height;
        }

        /// <summary>
        /// Create 2D size object.
        /// </summary>
        public SizeFloatXY()
        {
            m_fWidth = 0;
            m_fHeight = 0;
        }
        #endregion

        #region Dispose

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
        public void SetValues(float width, float height)
        {
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            m_fWidth = width;
            m_fHeight = height;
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
        [DefaultValue(typeof(float), "0")]
        public float Width { get { return m_fWidth; } set { if (value < 0) value = 0; m_fWidth = value; Invalidate(); } }

        /// <summary>
        /// Height
        /// </summary>
        [Description("Height")]
        [DefaultValue(typeof(float), "0")]
        public float Height { get { return m_fHeight; } set { if (value < 0) value = 0; m_fHeight = value; Invalidate(); } }

        #endregion
    }
}
