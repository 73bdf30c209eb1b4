/*
 * Holds the style for labels drawn on bar series: alignment against the bar, whether the label
 * sits outside it, a distance from the bar edge and an integer offset. It builds on the bordered,
 * filled title and changes its defaults to white text, a 90 angle, the bars default font and a
 * drop shadow. The offset is a child node owned by this object: construction creates it, SetOffset
 * replaces it, SetOwner re-parents it and Dispose releases it. Each setter stores the value and
 * then reports the change through InvokeValueChanged.
 */
namespace Arction.WinForms.Charting.Titles{
    using System;
    using Arction.WinForms.Charting;

    /// <summary>
    /// Bar series bars title style.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Bar series bars title style.")]
    public class BarLabelsStyle : BorderedFilledTitle
    {
        /// <summary>
        /// Both alignments default to the bar centre.
        /// </summary>
        internal BarsTitleVerticalAlign m_enumVertAlign = BarsTitleVerticalAlign.BarCenter;
        internal BarsTitleHorizontalAlign m_enumHorizAlign = BarsTitleHorizontalAlign.BarCenter;
        /// <summary>
        /// False by default, so labels are placed inside the bar unless set.
        /// </summary>
        internal bool m_bOutside;
        internal int m_iDistance = 2;
        /// <summary>
        /// Outside of Dispose this is never left null. Construction creates it, and assigning null
        /// through Offset rebuilds a new point at 0,0.
        /// </summary>
        internal PointIntXY m_offset;
        #region Constructors
        /// <summary>
        /// Construct with default settings.
        /// </summary>
        public BarLabelsStyle()
            : this(null)
        {
        }

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public BarLabelsStyle(IChartNode owner)
            : base(owner)
        {
            // Runs after the base constructor, so the colour and angle set here replace the base
            // defaults.
            Construct();
        }
        #endregion

        #region Construction
        private void Construct()
        {
            // Bar labels default to white text.
            ChartTools.SetColorRD(ref m_colorRD, Arction.RenderingDefinitions.ColorRD.White, ref m_colorUI);
            m_dAngle = 90;

            ConstructMembers();
        }

        /// <summary>
        /// Disposes any existing offset and creates a new one at 0,0 with this title as owner.
        /// </summary>
        private void ConstructMembers()
        {
            if (m_offset != null)
            {
                m_offset.Dispose();
            }
            m_offset = new PointIntXY(this, 0, 0);
        }

        /// <summary>
        /// The offset is disposed only when disposing is true, but the reference is cleared in both
        /// cases before the base releases border, fill and its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null)
                {
                    m_offset.Dispose();
                }
            }
            m_offset = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Creates the font.
        /// </summary>
        protected override void CreateFont()
        {
            // Replaces the inherited font with the bars default font, disposing the previous UI
            // font first.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }
            m_sharedFont = DefaultFonts.GetDefaultFont(InitType.BarsTitle);
            m_fontRef = m_sharedFont.GetUIFont(this);
        }

        /// <summary>
        /// Keeps the base shadow settings and changes only the style to a drop shadow.
        /// </summary>
        protected override void CreateShadow()
        {
            base.CreateShadow();
            m_shadow.m_style = TextShadowStyle.DropShadow;
        }

        /// <summary>
        /// Assigning the same instance keeps it and only re-parents it, and a different instance
        /// disposes the old one first. With null, the old offset is disposed and ConstructMembers
        /// builds a fresh one, so Offset = null leaves Offset at (0,0) rather than null.
        /// </summary>
        private void SetOffset(PointIntXY value)
        {
            if (m_offset != null && (object)m_offset != (object)value)
            {
                m_offset.Dispose();
            }
            m_offset = value;
            if (m_offset != null)
            { m_offset.SetOwner(this); }
            else
            {
                ConstructMembers();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Get title text.
        /// </summary>
        [System.ComponentModel.Description("Title text.")]
        [System.ComponentModel.Browsable(false)]
        public string Text
        {
            // Exposes the inherited title text without a setter.
            get
            {
                return m_strTitleText;
            }
        }
        #endregion

        #region Movement
        /// <summary>
        /// The base call re-parents or rebuilds border and fill, then the offset is re-parented.
        /// The result is true if any step reported a change.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt value)
        {
            bool bRes = base.SetOwner(value);
            if (m_offset != null)
            {
                bRes |= m_offset.SetOwner(this);
            }
            return bRes;
        }
        #endregion

        #region Simple Properties



        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [System.ComponentModel.Description("Vertical alignment.")]
        [System.ComponentModel.DefaultValue(BarsTitleVerticalAlign.BarCenter)]
        public BarsTitleVerticalAlign VerticalAlign
        {
            get
            {
                return m_enumVertAlign;
            }
            set
            {
                m_enumVertAlign = value;
                // Notifies the owner after the value is stored.
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Horizontal alignment.
        /// </summary>
        [System.ComponentModel.Description("Horizontal alignment.")]
        [System.ComponentModel.DefaultValue(BarsTitleHorizontalAlign.BarCenter)]
        public BarsTitleHorizontalAlign HorizAlign
        {
            get
            {
                return m_enumHorizAlign;
            }
            set
            {
                m_enumHorizAlign = value;
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Set true if you want to draw text outside the bar / graph segment.
        /// </summary>
        [System.ComponentModel.Description("Set true if you want to draw text outside the bar / graph segment.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Outside
        {
            get
            {
                return m_bOutside;
            }
            set
            {
                m_bOutside = value;
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Label shift from it's align origin.
        /// </summary>
        [System.ComponentModel.Description("Label shift from it's align origin.")]
        public PointIntXY Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                // SetOffset runs before the notification, so listeners already see the new offset,
                // or the rebuilt 0,0 point when null was assigned.
                SetOffset(value);
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Label distance from bar edge.
        /// </summary>
        [System.ComponentModel.Description("Label distance from bar edge.")]
        [System.ComponentModel.DefaultValue(2)]
        public int Distance
        {
            get
            {
                return m_iDistance;
            }
            set
            {
                // No range check; the value is stored as given and then reported.
                m_iDistance = value;
                InvokeValueChanged(this, this, 0u, "");
            }
        }
        #endregion
    }
}
