/*
 * Holds the visibility, font, color and number format used for contour line labels, keeping
 * drawing-ready copies of the font and the color next to the public values. Each setter stores its
 * value, refreshes the cached form where there is one, and then calls xvryd with this node. The
 * cached SharedFont and ColorRD are NonSerialized, so OnDeserialized rebuilds them from the
 * serialized font and m_colorUI.
 */
namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Contour Line Label settings.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.Description("Contour Line Label settings.")]
    public class ContourLineLabels : ChartNode
    {
        #region --- properties ---
        /// <summary>
        /// Is text visible or not.
        /// </summary>
        [System.ComponentModel.Description("Is text visible or not.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                xvryd(this, this, 0u, "");
            }
        }
        internal bool m_bVisible;

        /// <summary>
        /// Contour Label font.
        /// </summary>
        [System.ComponentModel.Description("Contour Label font.")]
        public System.Drawing.Font Font
        {
            get { return m_fontRef; }
            set
            {
                this.RefreshSharedFont(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Color.
        /// </summary>
        [System.ComponentModel.Description("Color.")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Black")]
        public System.Drawing.Color Color
        {
            // Reads back through the cached ColorRD, not m_colorUI, so the getter returns the
            // color as it was converted by RefreshColor.
            get { return ExtensionsClass.xcxbi(this.m_colorRD); }
            set
            {
                this.RefreshColor(value);
                xvryd(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Serialized copy of the color; OnDeserialized rebuilds m_colorRD from it.
        /// </summary>
        internal System.Drawing.Color m_colorUI;

        /// <summary>
        /// Labels number format.
        /// </summary>
        [System.ComponentModel.Description("Labels number format.")]
        [System.ComponentModel.DefaultValue(typeof(string), "0.0")]
        public string LabelsNumberFormat
        {
            get { return m_strLabelsNumberFormat; }
            set
            {
                m_strLabelsNumberFormat = value;
                xvryd(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Same as Font but cached here for drawing
        /// </summary>
        [System.NonSerialized]
        internal Arction.RenderingDefinitions.SharedFont m_sharedFont;
        /// <summary>
        /// Same as Font
        /// </summary>
        internal System.Drawing.Font m_fontRef;

        /// <summary>
        /// Same as Color but cached here to avoid converting Color when drawing
        /// </summary>
        [System.NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorRD = Arction.RenderingDefinitions.ColorRD.Black;

        internal string m_strLabelsNumberFormat = "0.0";
        #endregion

        /// <summary>
        /// The parameterless form passes a null owner; both forms build the default font and a
        /// black color through VisualBuild.
        /// </summary>
        public ContourLineLabels() : this(null) {}
        public ContourLineLabels(ChartNode owner)
            : base(owner)
        {
            this.VisualBuild();
        }

        #region --- build ---
        private void VisualBuild()
        {
            this.RefreshSharedFont();
            this.RefreshColor(ExtensionsClass.xcxbi(Arction.RenderingDefinitions.ColorRD.Black));
        }

        protected override void Dispose(bool disposing)
        {
            // The font is disposed only on an explicit Dispose; both references are cleared in
            // either case.
            if (disposing && m_fontRef != null)
                m_fontRef.Dispose();

            m_fontRef = null;
            this.m_sharedFont = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the default font: disposes the current one, takes a SharedFont from eexeb.gknja
        /// and creates m_fontRef from it with ExtensionsClass.xcxgd.
        /// </summary>
        private void RefreshSharedFont()
        {
            if (m_fontRef != null)
                m_fontRef.Dispose();

            this.m_sharedFont = eexeb.gknja(eexea.rdall);
            m_fontRef = ExtensionsClass.xcxgd(this.m_sharedFont, this);
        }
        private void RefreshSharedFont(System.Drawing.Font font)
        {
            // A font that is the same reference as the current one is kept, not disposed, which is
            // what lets OnDeserialized pass m_fontRef back in.
            if (m_fontRef != null && !object.ReferenceEquals(m_fontRef, font))
                m_fontRef.Dispose();

            m_fontRef = font;
            this.m_sharedFont = ExtensionsClass.xcxgb(m_fontRef);
            // When no SharedFont can be derived from the given font, the parameterless overload
            // replaces m_fontRef with the default font.
            if (this.m_sharedFont == null)
                RefreshSharedFont();
        }
        /// <summary>
        /// Keeps both forms in step: m_colorUI is what gets serialized and m_colorRD is what the
        /// Color getter reads.
        /// </summary>
        private void RefreshColor(System.Drawing.Color color)
        {
            m_colorUI = color;
            this.m_colorRD = ExtensionsClass.xcxbf(m_colorUI);
        }
        #endregion

        #region --- serialization ---
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The color is rebuilt before the font; both cached forms are empty after
            // deserialization because they are NonSerialized.
            this.RefreshColor(m_colorUI);
            this.RefreshSharedFont(m_fontRef);
        }
        #endregion

        #region --- ToString() ---
        public override string ToString()
        {
            return string.Empty;
        }
        #endregion
    }
}
