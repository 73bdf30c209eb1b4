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
    public class SizeFloatXYZ : ChartNode
    {
        internal float m_fWidth;
        internal float m_fHeight;
        internal float m_fDepth;

        #region construction

        /// <summary>
        /// Creates a 3D size object.        
        /// </summary>
        public SizeFloatXYZ(IChartNode owner, float width, float height, float depth)
            : base(owner)
        {
            // Unlike the other constructors and setters, this one stores negative values as given.
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;
        }
        /// <summary>
        /// Create size arctionObject.        
        /// </summary>
        public SizeFloatXYZ(float width, float height, float depth)
        {
            // Negative sizes are turned into 0 here.
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            if (depth < 0) depth = 0;
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;
        }

        /// <summary>
        /// Create size arctionObject.
        /// </summary>
        public SizeFloatXYZ()
        {
            m_fWidth = 0;
            m_fHeight = 0;
            m_fDepth = 0;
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
        public void SetValues(float width, float height, float depth)
        {
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            if (depth < 0) depth = 0;
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;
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

        /// <summary>
        /// Depth
        /// </summary>
        [Description("Depth")]
        [DefaultValue(typeof(float), "0")]
        public float Depth { get { return m_fDepth; } set { if (value < 0) value = 0; m_fDepth = value; Invalidate(); } }

        #endregion
    }
}
