/*
 * Holds the settings for the 3D orientation arrows: a color per axis, a length, a width and
 * visibility. Each color is kept twice: as a System.Drawing.Color, which the properties expose and
 * which is serialized, and as a ColorRD, which is marked NonSerialized. The constructor derives
 * the UI colors from the ColorRD defaults, and OnDeserialized rebuilds the ColorRD values from the
 * restored UI colors, so the two sets stay paired. Every property setter raises a change
 * notification, with level 64 for colors and 0 for the rest.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;

using ArctionRenderingDefinitions = Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// 3D Orientation Arrows options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D Orientation Arrows options.")]
    public class OrientationArrowsOptions3D : ChartNode
    {
        #region Constructors

        /// <summary>
        /// Delegates with a null owner, so both constructors build the same initial state.
        /// </summary>
        public OrientationArrowsOptions3D()
            :
            this(null)
        {
        }

        public OrientationArrowsOptions3D(IChartNode owner)
            :
            base(owner)
        {
            // Field initializers have already run, so the UI colors start as the ColorRD defaults
            // red, green and blue.
            m_colorArrowXUI = m_colorArrowX.ToDrawingColor();
            m_colorArrowYUI = m_colorArrowY.ToDrawingColor();
            m_colorArrowZUI = m_colorArrowZ.ToDrawingColor();
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing"> True when collecting garbage. </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The ColorRD fields are not serialized, so they are rebuilt here from the restored UI
            // colors.
            m_colorArrowX = m_colorArrowXUI.ToColorRD();
            m_colorArrowY = m_colorArrowYUI.ToColorRD();
            m_colorArrowZ = m_colorArrowZUI.ToColorRD();
        }

        #endregion


        #region Private & internal defaults & members

        protected const bool    m_bDefaultKeepArrowsScreenSpacePlanar   = true;

        /// <summary>
        /// Pixel defaults for the arrow length and width; the DefaultValue attributes on the
        /// properties state the same numbers.
        /// </summary>
        protected const double  m_dDefaultArrowLength                   = 100.0;
        protected const double  m_dDefaultArrowWidth                    = 2.0;

        // NB! User interface colors of default Orientation Arrows are System.Drawing.Colors:
        //     If default property palette is used: ColorRD.Red   == System.Drawing.Color.Red
        //     If default property palette is used: ColorRD.Green == System.Drawing.Color.Green
        //     If default property palette is used: ColorRD.Blue  == System.Drawing.Color.Blue

        [NonSerialized] internal ColorRD  m_colorArrowX           = ColorRD.Red;
        [NonSerialized] internal ColorRD  m_colorArrowY           = ColorRD.Green;
        [NonSerialized] internal ColorRD  m_colorArrowZ           = ColorRD.Blue;

        /// <summary>
        /// Serialized counterparts of the ColorRD fields; the color getters return these directly.
        /// </summary>
        internal Color  m_colorArrowXUI;
        internal Color  m_colorArrowYUI;
        internal Color  m_colorArrowZUI;

        internal double m_dArrowLength          = m_dDefaultArrowLength;
        internal double m_dArrowWidth           = m_dDefaultArrowWidth;

        /// <summary>
        /// Arrows start hidden.
        /// </summary>
        internal bool   m_bArrowVisible         = false;

        #endregion

        #region Public methods

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region PublicProperties
        /// <summary> 
        /// Color of X-axis Orientation Arrow.
        /// </summary> 
        [Description("Color of X-axis Orientation Arrow."), DefaultValue(typeof(System.Drawing.Color), "Red")]
        public Color ColorArrowX
        {
            get
            {
                return m_colorArrowXUI;
            }
            set
            {
                // SetColor is handed both the UI field and its ColorRD counterpart by reference.
                // Level 64 is sent for color changes, unlike the 0 used by the size and visibility
                // setters.
                ChartTools.SetColor(ref m_colorArrowXUI, value, ref m_colorArrowX);
                ValueChangedNotify(this, this, 64, "");
            }
        }

        /// <summary> 
        /// Color of Y-axis Orientation Arrow.
        /// </summary> 
        [Description("Color of Y-axis Orientation Arrow."), DefaultValue(typeof(System.Drawing.Color), "Green")]
        public Color ColorArrowY
        {
            get
            {
                return m_colorArrowYUI;
            }
            set
            {
                // Same pairing as ColorArrowX, here for the Y-axis fields.
                ChartTools.SetColor(ref m_colorArrowYUI, value, ref m_colorArrowY);
                ValueChangedNotify(this, this, 64, "");
            }
        }

        /// <summary> 
        /// Color of Z-axis Orientation Arrow.
        /// </summary> 
        [Description("Color of Z-axis Orientation Arrow."), DefaultValue(typeof(System.Drawing.Color), "Blue")]
        public Color ColorArrowZ
        {
            get
            {
                return m_colorArrowZUI;
            }
            set
            {
                // Same pairing as ColorArrowX, here for the Z-axis fields.
                ChartTools.SetColor(ref m_colorArrowZUI, value, ref m_colorArrowZ);
                ValueChangedNotify(this, this, 64, "");
            }
        }

        /// <summary> 
        /// Orientation Arrow's length [px].
        /// </summary> 
        [Description("Orientation Arrow's length [px]."), DefaultValue(typeof(double), "100")]
        public double ArrowLength
        {
            get
            {
                return m_dArrowLength;
            }
            set
            {
                // Negative lengths are clamped rather than rejected: -5 is stored as 0, while 0
                // and larger values are kept. NaN is not less than zero, so it passes through.
                if (value < 0.0)
                    value = 0.0;
                m_dArrowLength = value;
                ValueChangedNotify(this, this, 0, "");
            }
        }

        /// <summary> 
        /// Orientation Arrow's width [px].
        /// </summary> 
        [Description("Orientation Arrow's width [px]."), DefaultValue(typeof(double), "2")]
        public double ArrowWidth
        {
            get
            {
                return m_dArrowWidth;
            }
            set
            {
                // Same clamp as ArrowLength: any negative width becomes 0.
                if (value < 0.0)
                    value = 0.0;
                m_dArrowWidth = value;
                ValueChangedNotify(this, this, 0, "");
            }
        }

        /// <summary> 
        /// Is Orientation Arrows visible or not.
        /// </summary> 
        [Description("Is Orientation Arrows visible or not."), DefaultValue(false)]
        public bool Visible
        {
            get
            {
                return m_bArrowVisible;
            }
            set
            {
                // Notifies even when the value is unchanged.
                m_bArrowVisible = value;
                ValueChangedNotify(this, this, 0, "");
            }
        }

        #endregion
    }
}
