/*
 * Sets up the title shown beside a Y axis, with its own default text, font, drop shadow, placement
 * and two alignment settings. Both public constructors forward to the internal one, which runs the
 * base constructor and then Create. Because Create runs last, its values replace both the field
 * initializers and whatever the base set. The alignment setters store the value and then notify
 * through InvokeValueChanged.
 */
namespace Arction.WinForms.Charting.Titles{
    using System;
    using Arction.WinForms.Charting;

    /// <summary>
    /// Y-axis title.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Y-axis title.")]
    public class AxisYTitle : AxisTitle
    {
        internal YAxisTitleAlignmentVertical m_enumVertAlign = YAxisTitleAlignmentVertical.Center;
        /// <summary>
        /// Create sets this to Left on every construction path, so new instances start at Left
        /// rather than the Center given here.
        /// </summary>
        internal YAxisTitleAlignmentHorizontal m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Center;

        #region Constructors

        /// <summary>
        /// Construct with default settings.
        /// </summary>
        public AxisYTitle()
            : this(null, InitType.AxisYTitle)
        {
        }

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Title owner.</param>
        public AxisYTitle(IChartNode owner)
            : this(owner, InitType.AxisYTitle)
        {
        }

        #endregion

        #region Construction

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Title owner.</param>
        /// /// <param name="type">Creator attribute.</param>
        internal AxisYTitle(IChartNode owner, InitType type)
            : base(owner, type)
        {
            // Runs after the base constructor, so the Y-axis defaults in Create override the base
            // ones.
            Create();
        }

        /// <summary>
        /// Resets text, angle, font, shadow, axis distance and alignment to the Y-axis defaults.
        /// Any UI font already held is disposed before it is replaced.
        /// </summary>
        internal void Create()
        {
            this.m_strTitleText = "Y-axis title.";
            // Angle 90 turns the text a quarter turn, so it runs along the vertical axis.
            m_dAngle = 90;

            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }
            m_sharedFont = DefaultFonts.GetDefaultFont(InitType.AxisYTitle);
            m_fontRef = m_sharedFont.GetUIFont(this);

            // The shadow colour comes from CalculateGradient with 90, between the text render
            // colour and black at alpha 200. It is stored in both UI and render form.
            ChartTools.SetColorRD(ref m_shadow.m_colorUI, m_colorRD.CalculateGradient(Arction.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0), 90).GetUIColor(), ref m_shadow.m_colorRD);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;
            // 40 units from the axis, further out than the X title's 25.
            m_iDistanceFromAxis = 40;
            this.m_enumHorizAlign = YAxisTitleAlignmentHorizontal.Left;
            this.m_enumVertAlign = YAxisTitleAlignmentVertical.Center;
        }

        #endregion

        #region Simple Properties

        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [System.ComponentModel.Description("Vertical alignment.")]
        [System.ComponentModel.DefaultValue(YAxisTitleAlignmentVertical.Center)]
        public YAxisTitleAlignmentVertical VerticalAlign
        {
            get {return m_enumVertAlign; }
            // Stores the value and raises InvokeValueChanged with zero flags and empty text to
            // notify the owner.
            set {m_enumVertAlign = value; InvokeValueChanged(this, this, 0u, ""); }
        }
        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [System.ComponentModel.Description("Horizontal alignment. Value is ignored, if YAxisTitleAutoPlacement is enabled.")]
        [System.ComponentModel.DefaultValue(YAxisTitleAlignmentHorizontal.Center)]
        public YAxisTitleAlignmentHorizontal HorizontalAlign
        {
            get { return m_enumHorizAlign; }
            set { m_enumHorizAlign = value; InvokeValueChanged(this, this, 0u, ""); }
        }

        #endregion
    }
}
