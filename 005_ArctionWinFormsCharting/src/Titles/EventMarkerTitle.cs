namespace Arction.WinForms.Charting.Titles{
    using System;
    using System.Drawing;
    using Arction.WinForms.Charting;

    /// <summary>
    /// Event marker title. Shows text near an event marker.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Event marker title. Shows text near an event marker.")]
    public class EventMarkerTitle : BorderedFilledTitle
    {
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Bottom;
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
        internal int m_iDistance = 2;

        #region Constructors

        /// <summary>
        /// Construct with default settings.
        /// </summary>
        public EventMarkerTitle()
            : this(null, InitType.EventMarkerTitle)
        {
        }

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public EventMarkerTitle(IChartNode owner)
            : this(owner, InitType.EventMarkerTitle)
        {
        }

        #endregion

        #region Construction

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        /// <param name="type">Initialization type.</param>
        internal EventMarkerTitle(IChartNode owner, InitType type)
            : base(owner, type)
        {
            // Reuses the shared font set up by the base for this init type, but makes a UI font
            // reference owned by this title.
            m_fontRef = m_sharedFont.GetUIFont(this);
            // Copies the colour so this title does not share a colour instance with the defaults.
            ChartTools.SetColorRD(ref m_colorRD, m_colorRD.CopyColor(), ref m_colorUI);
        }

        protected override void CreateShadow()
        {
            base.CreateShadow();
            // Shadow is off by default; the full constructor below can supply its own shadow
            // instead.
            m_shadow.m_style = TextShadowStyle.Off;
        }


        /// <summary>
        /// Construct event marker title with all properties specified.
        /// </summary>
        /// <param name="owner">Owner.</param>
        /// <param name="text">Title text.</param>
        /// <param name="horizAlign">Horizontal alignment.</param>
        /// <param name="vertAlign">Vertical alignment.</param>
        /// <param name="font">Text font.</param>
        /// <param name="color">Text color.</param>
        /// <param name="angle">Text angle.</param>
        /// <param name="distance">Text distance from symbol.</param>
        /// <param name="shadow">Text shadow.</param>
        public EventMarkerTitle(IChartNode owner, string text, AlignmentHorizontal horizAlign, AlignmentVertical vertAlign,
            System.Drawing.Font font, System.Drawing.Color color, double angle, int distance, TextShadow shadow)
            : base(owner)
        {
            m_strTitleText = text;
            m_enumVertAlign = vertAlign;
            m_enumHorizAlign = horizAlign;
            // The caller's font is converted to a shared font. The UI font previously made by the
            // base is not disposed before being replaced.
            m_sharedFont = font.GetSharedFont();
            m_fontRef = m_sharedFont.GetUIFont(this);
            m_dAngle = angle;

            // The base shadow is disposed unless the caller passed that same instance; the
            // caller's shadow is then stored as it is and may be null.
            if (m_shadow != null && (object)m_shadow != (object)shadow)
            {
                m_shadow.Dispose();
            }
            m_shadow = shadow;

            m_iDistance = distance;
            ChartTools.SetColorRD(ref m_colorRD, color.GetRenderColor(), ref m_colorUI);
        }
        #endregion

        #region Simple Properties
        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [System.ComponentModel.Description("Vertical alignment.")]
        [System.ComponentModel.DefaultValue(AlignmentVertical.Bottom)]
        public AlignmentVertical VerticalAlign
        {
            get { return m_enumVertAlign; }
            set {m_enumVertAlign = value; InvokeValueChanged(this, this, 0u, "");}
        }

        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [System.ComponentModel.Description("Horizontal alignment.")]
        [System.ComponentModel.DefaultValue(AlignmentHorizontal.Center)]
        public AlignmentHorizontal HorizontalAlign
        {
            get {return m_enumHorizAlign;}
            set { m_enumHorizAlign = value; InvokeValueChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Text distance from symbol.
        /// </summary>
        [System.ComponentModel.Description("Text distance from symbol.")]
        [System.ComponentModel.DefaultValue(2)]
        public int Distance
        {
            get { return m_iDistance; }
            set { m_iDistance = value; InvokeValueChanged(this, this, 0u, ""); }
        }
        #endregion
    }
}
