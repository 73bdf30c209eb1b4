using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// 3D size.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("3D size.")]
    public class SizeDoubleXYZ : ChartNode
    {
        internal double m_dWidth;
        internal double m_dHeight;
        internal double m_dDepth;

        #region construction

        /// <summary>
        /// Creates a 3D size object.        
        /// </summary>
        public SizeDoubleXYZ(IChartNode owner, double width, double height, double depth)
            : base(owner)
        {
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            if (depth < 0) depth = 0;
            m_dWidth = width;
            m_dHeight = height;
            m_dDepth = depth;
        } 

        /// <summary>
        /// Create size arctionObject.        
        /// </summary>
        public SizeDoubleXYZ(double width, double height, double depth)
            :this(null, width, height, depth)
        {
        }

        /// <summary>
        /// Create size arctionObject.
        /// </summary>
        public SizeDoubleXYZ()
        {
            m_dWidth = 0;
            m_dHeight = 0;
            m_dDepth = 0;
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
        public void SetValues(double width, double height, double depth)
        {
            if (width < 0) width = 0;
            m_dWidth = width;
            if (height < 0) height = 0;
            m_dHeight = height;
            if (depth < 0) depth = 0;
            m_dDepth = depth;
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

        /// <summary>
        /// Depth
        /// </summary>
        [Description("Depth")]
        [DefaultValue(typeof(double), "0")]
        public double Depth { get { return m_dDepth; } set { if (value < 0) value = 0; m_dDepth = value; Invalidate(); } }

        #endregion
    }
}
