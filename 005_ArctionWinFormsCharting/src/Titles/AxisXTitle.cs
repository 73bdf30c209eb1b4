/*
 * Sets up the title shown along an X axis, with its own default text, font, drop shadow, placement
 * and two alignment settings. Both public constructors forward to the internal one, which runs the
 * base constructor first and then Create. As a result, every value set in Create replaces both
 * what the base set up and this class's field initializers. The alignment setters store the new
 * value and then notify through InvokeValueChanged.
 */
namespace Arction.WinForms.Charting.Titles{
    using System;
    using Arction.WinForms.Charting;

    /// <summary>
    /// X-axis title.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("X-axis title.")]
    public class AxisXTitle : AxisTitle
    {
        /// <summary>
        /// Create sets this to Bottom on every construction path, so a new instance starts at
        /// Bottom rather than the Center given here.
        /// </summary>
        internal XAxisTitleAlignmentVertical m_enumVertAlign = XAxisTitleAlignmentVertical.Center;
        internal XAxisTitleAlignmentHorizontal m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;

        #region Constructors

        /// <summary>
        /// Construct with default settings.
        /// </summary>
        public AxisXTitle()
            : this(null, InitType.AxisXTitle)
        {
        }

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Title owner.</param>
        public AxisXTitle(IChartNode owner)
            : this(owner, InitType.AxisXTitle)
        {
        }

        #endregion

        #region Construction

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Title owner.</param>
        /// <param name="type">Creator attribute.</param>
        internal AxisXTitle(IChartNode owner, InitType type)
            : base(owner, type)
        {
            // Runs after the base constructor, so the X-axis defaults in Create win over the base
            // defaults.
            Create();
        }

        /// <summary>
        /// Resets text, angle, font, shadow, visibility, alignment and axis distance to the X-axis
        /// defaults. Any UI font already held is disposed before it is replaced.
        /// </summary>
        internal void Create()
        {
            this.m_strTitleText = "X-axis title.";
            // Angle 0 leaves the text unrotated.
            m_dAngle = 0;

            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }
            // The shared font comes from the X-axis default set, and the UI font is then derived
            // from it for this node.
            m_sharedFont = DefaultFonts.GetDefaultFont(InitType.AxisXTitle);
            m_fontRef = m_sharedFont.GetUIFont(this);

            // The shadow colour comes from CalculateGradient with 90, between the text render
            // colour and black at alpha 200. It is stored in both UI and render form.
            ChartTools.SetColorRD(ref m_shadow.m_colorUI, m_colorRD.CalculateGradient(Arction.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0), 90).GetUIColor(), ref m_shadow.m_colorRD);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            // The shadow is shifted by one unit on each axis.
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;

            m_bVisible = true;
            this.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
            this.m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Center;
            // 25 units from the axis; the Y-axis title uses 40.
            m_iDistanceFromAxis = 25;
        }
        #endregion

        #region Simple Properties

        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [System.ComponentModel.Description("Vertical alignment. Value is ignored, if XAxisTitleAutoPlacement is enabled.")]
        [System.ComponentModel.DefaultValue(XAxisTitleAlignmentVertical.Center)]
        public XAxisTitleAlignmentVertical VerticalAlign
        {
            get {return m_enumVertAlign; }
            // Stores the value, then raises InvokeValueChanged with zero flags and empty text so
            // the owner is told of the change.
            set {m_enumVertAlign = value; InvokeValueChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [System.ComponentModel.Description("Horizontal alignment.")]
        [System.ComponentModel.DefaultValue(XAxisTitleAlignmentHorizontal.Center)]
        public XAxisTitleAlignmentHorizontal HorizontalAlign
        {
            get { return m_enumHorizAlign; }
            set { m_enumHorizAlign = value; InvokeValueChanged(this, this, 0u, ""); }
        }

        #endregion
    }
}
