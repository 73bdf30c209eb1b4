namespace Arction.WinForms.Charting.Titles{
    using System.Runtime.Serialization;
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using Arction.WinForms.Charting;

    /// <summary>
    /// LegendBox item title.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("LegendBox item title.")]
    public class LegendBoxItemTitle : ChartNode
    {
        /// <summary>
        /// Render colour, inner title, shared font and text rectangle are not serialized;
        /// OnDeserialized and SetOwner rebuild them.
        /// </summary>
        [NonSerialized()]
        internal Arction.RenderingDefinitions.ColorRD m_colorRD = Arction.RenderingDefinitions.ColorRD.White;
        internal System.Drawing.Color m_colorUI;
        [NonSerialized()]
        internal BorderedFilledTitle m_title;
        [NonSerialized()]
        internal Arction.RenderingDefinitions.SharedFont m_sharedFont;
        internal System.Drawing.Font m_fontRef;
        [NonSerialized()]
        internal Arction.RenderingDefinitions.RectangleRD m_textRect = Arction.RenderingDefinitions.RectangleRD.Empty;

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LegendBoxItemTitle()
            : this(null)
        {
        }

        /// <summary>
        /// Construct LegendBoxItemTitle with specific parent.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public LegendBoxItemTitle(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        #endregion

        #region Construction

        /// <summary>
        /// The inner title copies this text in Construct, so it must be set before Construct runs.
        /// </summary>
        internal string m_strTitleText = "Legend item title.";

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fontRef != null)
                {
                    m_fontRef.Dispose();
                }

                if (m_title != null)
                {
                    m_title.Dispose();
                }
            }
            m_fontRef = null;
            m_sharedFont = null;
            m_title = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates legendbox item title object and sets default properties.
        /// </summary>
        protected virtual void Construct()
        {
            // The font must exist before the inner title is made, because the inner title shares
            // it.
            CreateFont();
            m_colorUI = m_colorRD.GetUIColor();
            // The inner BorderedFilledTitle does the drawing; this node mirrors text, font and
            // colour into it.
            CreateInnerTitle();
        }

        /// <summary>
        /// Makes the inner title from this node's text, font and colour.
        /// </summary>
        private void CreateInnerTitle()
        {
            m_title = new BorderedFilledTitle(this);
            m_title.m_strTitleText = m_strTitleText;
            m_title.m_sharedFont = m_sharedFont;
            // The inner title's constructor made its own font, which is disposed before being
            // replaced so no handle leaks.
            if (m_title.m_fontRef != null)
            {
                m_title.m_fontRef.Dispose();
            }
            m_title.m_fontRef = m_sharedFont.GetUIFont(m_title);
            ChartTools.SetColorRD(ref m_title.m_colorRD, m_colorRD, ref m_title.m_colorUI);
        }

        /// <summary>
        /// Creates the font.
        /// </summary>
        protected virtual void CreateFont()
        {
            m_sharedFont = DefaultFonts.GetDefaultFont(InitType.LegendItemTitle);
            if (m_fontRef != null)
            {
                m_fontRef.Dispose();
            }
            m_fontRef = m_sharedFont.GetUIFont(this);
        }        
        #endregion

        #region Properties

        /// <summary>
        /// Title font.
        /// </summary>
        [System.ComponentModel.Description("Title font.")]
        public System.Drawing.Font Font
        {
            get { return m_fontRef; }
            set
            {
                // The old font is disposed unless the same instance is assigned again; a null
                // value has no shared font, so the default font is used.
                if (m_fontRef != null && (object)m_fontRef != (object)value)
                {
                    m_fontRef.Dispose();
                }

                m_fontRef = value;
                m_sharedFont = (m_fontRef != null) ? m_fontRef.GetSharedFont() : null;
                // Falls back to the default font when the given font has no shared form; note that
                // CreateFont also replaces m_fontRef.
                if (m_sharedFont == null)
                {
                    CreateFont();
                }
                m_title.m_sharedFont = m_sharedFont;
                // Clearing the text rectangle forces the text to be measured again with the new
                // font.
                this.m_textRect = RenderingDefinitions.RectangleRD.Empty;
                // Font and Text raise their own flag values, unlike Color, which raises 0;
                // listeners may use these flags to decide whether to redo layout.
                InvokeValueChanged(this, this, 65536u, "");
            }
        }

        /// <summary>
        /// Color.
        /// </summary>
        [System.ComponentModel.Description("Color.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color),"White")]
        public System.Drawing.Color Color
        {
            get
            {
                return m_colorRD.GetUIColor();
            }
            set
            {
                SetColor(value);
                // The inner title's UI colour is not updated here, only its render colour.
                m_title.m_colorRD = m_colorRD;
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Title text.
        /// </summary>
        [System.ComponentModel.Description("Title text.")]
        [System.ComponentModel.DefaultValue("Title")]
        public string Text
        {
            get
            {
                return m_strTitleText;
            }
            set
            {
                m_strTitleText = value;
                m_title.m_strTitleText = m_strTitleText;
                this.m_textRect = RenderingDefinitions.RectangleRD.Empty;
                InvokeValueChanged(this, this, 65552u, "");
            }
        }
        #endregion

        /// <summary>
        /// Checks ownership recursively.
        /// </summary>
        /// <param name="value">The parent</param>
        /// <returns>True if ownership was changed</returns>
        internal override bool SetOwner(IChartNodeInt value)
        {

            bool bRes = base.SetOwner(value);
            // A null shared font means construction was skipped, as after deserialization before
            // OnDeserialized, so everything is rebuilt and the owner is reported as changed.
            if (m_sharedFont == null)
            {
                Construct();
                bRes = true;
            }
            else if (m_title == null)
            {
                // After deserialization the font is restored but the inner title is not.
                CreateInnerTitle();
                bRes = true;
            }

            return bRes;
        }

        /// <summary>
        /// Restores the render colour and shared font from the serialized fields; m_title stays
        /// null until SetOwner rebuilds it.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            SetColor((this.m_colorUI));
            m_sharedFont = m_fontRef.GetSharedFont();
        }

        #region Property handlers

        private void SetColor(System.Drawing.Color value)
        {
            m_colorUI = value;
            m_colorRD = m_colorUI.GetRenderColor();
        }

        #endregion

    }
}
