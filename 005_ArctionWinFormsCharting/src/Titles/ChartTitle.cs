/*
 * Holds the chart's main title: one alignment setting plus an integer offset from that aligned
 * position. It builds on the bordered, filled title and changes its defaults to the default title
 * colour, angle 0, the chart title default font and a drop shadow. The offset is a child node
 * owned by this object: construction creates it, SetOffset replaces it, SetOwner re-parents it and
 * Dispose releases it. Setters store the value and then report the change through
 * InvokeValueChanged.
 */
namespace Arction.WinForms.Charting.Titles{
    using System;
    using System.ComponentModel;
    using Arction.WinForms.Charting;

    /// <summary>
    /// Chart title. Shows title text for the chart.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Chart title. Shows title text for the chart.")]
    public class ChartTitle : BorderedFilledTitle
    {
        /// <summary>
        /// Defaults to the top centre of the chart.
        /// </summary>
        internal ChartTitleAlignment m_enumAlign = ChartTitleAlignment.TopCenter;
        /// <summary>
        /// Outside of Dispose this is never left null. Construction creates it, and assigning null
        /// through Offset rebuilds a new point at 0,0.
        /// </summary>
        internal PointIntXY m_offset;
        #region Constructors
        /// <summary>
        /// Construct with default settings.
        /// </summary>
        public ChartTitle()
            : this(null)
        {
        }

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public ChartTitle(IChartNode owner)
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
            // Text colour comes from the default title colour, stored in both render and UI form.
            ChartTools.SetColorRD(ref m_colorRD, DefaultColors.Title.GetRenderColor(), ref m_colorUI);
            m_dAngle = 0;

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
        /// The offset is disposed only when disposing is true, but its reference is cleared either
        /// way before the base releases border, fill and its own resources.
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
            // Replaces the inherited font with the chart title default font, disposing the
            // previous UI font first.
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }
            m_sharedFont = DefaultFonts.GetDefaultFont(InitType.ChartTitle);
            m_fontRef = m_sharedFont.GetUIFont(this);
        }

        /// <summary>
        /// Starts from the base shadow, then sets the title shadow colour, drop shadow style and a
        /// one-unit offset on each axis.
        /// </summary>
        protected override void CreateShadow()
        {
            base.CreateShadow();
            ChartTools.SetColorRD(ref m_shadow.m_colorRD, DefaultColors.TitleShadow.GetRenderColor(), ref m_shadow.m_colorUI);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;
        }

        /// <summary>
        /// Assigning the same instance keeps it and re-parents it, and a different one disposes the
        /// old offset first. With null, the old offset is disposed and a new 0,0 offset is built,
        /// so Offset is never left null.
        /// </summary>
        private void SetOffset(PointIntXY value)
        {
            if (m_offset != null && (object)m_offset != value)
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
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Returns an empty string instead of the type name that object.ToString would give.
            return "";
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

        #region Properties

        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [System.ComponentModel.Description("Vertical alignment.")]
        [System.ComponentModel.DefaultValue(ChartTitleAlignment.TopCenter)]
        public ChartTitleAlignment Align
        {
            get {return m_enumAlign; }
            // Stores the value, then raises InvokeValueChanged with zero flags and empty text to
            // notify the owner.
            set {m_enumAlign = value; InvokeValueChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Title shift from it's align origin.
        /// </summary>
        [System.ComponentModel.Description("Title shift from it's align origin.")]
        public PointIntXY Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                // SetOffset runs before the notification, so listeners see the replacement, or the
                // rebuilt 0,0 point when null was assigned.
                SetOffset(value);
                InvokeValueChanged(this, this, 0u, "");
            }
        }
        #endregion

    }
}
