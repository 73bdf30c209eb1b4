/*
 * Holds the visibility, font, color and number format of contour line labels as WPF dependency
 * properties, with each value also cached in a field. Each property-changed callback compares the
 * new value with its cached field, stores it, and then calls ckvgs(0u, null). Color is kept in two
 * forms: the WPF m_colorUI and the rendering xmhzk, which ChangeColor keeps in step. The font is
 * likewise kept both as the WpfFont m_fontRef and the SharedFont xmhzl. The constructor builds a
 * default font and black color, and after deserialization xmhzk is rebuilt from m_colorUI.
 */
using System;
using System.ComponentModel;
using System.Windows; using System.Windows.Controls; using System.Windows.Data; using System.Windows.Documents; using System.Windows.Input; using System.Windows.Media; using System.Windows.Navigation; using System.Windows.Shapes;


namespace Arction.Wpf.ChartingMVVM
{

    [Serializable]

    [Description("Contour Line Label settings.")]
    public partial class ContourLineLabels : ChartNode
    {

        /// <summary>
        /// Cached copy of Visible. OnVisibleChanged compares against it so that setting the same
        /// value does not call ckvgs.
        /// </summary>
        internal bool m_bVisible = false;

        /// <summary>
        /// Serialized WPF color; xmhzk is always derived from it through ChangeColor.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;

        /// <summary>
        /// Not serialized; it is rebuilt from m_fontRef through jdpdw, or created fresh in
        /// InitializeFont.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.SharedFont xmhzl;

        /// <summary>
        /// Cached number format that OnLabelsNumberFormatChanged compares new values against.
        /// </summary>
        internal string m_strLabelsNumberFormat = ryehn.relyo(19417);

        /// <summary>
        /// This class owns the instance: it is disposed when InitializeFont or ChangeFont replaces
        /// it, and in Dispose.
        /// </summary>
        internal WpfFont m_fontRef = null;//WPF-font can not be instantiated when this class is instantiated, because it needs owner LightningChartUltimate to be set.

        /// <summary>
        /// Not serialized and starts as Black. ChangeColor recomputes it, including from
        /// OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD xmhzk = Arction.RenderingDefinitions.ColorRD.Black;


        /// <summary>
        /// Chains with a null owner, so the same initialization runs either way.
        /// </summary>
        public ContourLineLabels() : this(null) { }
        public ContourLineLabels(ChartNode owner)
            : base(owner)
        {
            // Runs here so that the font and color fields are set before any property is read.
            InitializeChart();
        }

        /// <summary>
        /// Because ChangeColor stores m_colorUI before SetCurrentValue, OnColorChanged finds the
        /// values equal and returns before calling ckvgs. SetCurrentValue changes the value without
        /// removing any binding on ColorProperty.
        /// </summary>
        private void InitializeChart()
        {
            //Reset chart element.

            //Initialize default font.
            InitializeFont();

            //Initialize default color.
            ChangeColor(ExtensionsClass.jdozb(Arction.RenderingDefinitions.ColorRD.Black));

            //Update color to UI.
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        /// <summary>
        /// The font is disposed only on the managed path, but both references are cleared in every
        /// case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fontRef != null)
                    m_fontRef.Dispose();
            }
            m_fontRef = null;
            xmhzl = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// SetCurrentValue re-enters OnFontChanged with the same non-null font, so that callback
        /// returns early without calling ckvgs.
        /// </summary>
        private void InitializeFont()
        {
            if (m_fontRef != null)
                m_fontRef.Dispose();

            xmhzl = ryeap.npvxz(ryeao.qspmd);
            m_fontRef = ExtensionsClass.jdpdx(xmhzl, this);
            this.SetCurrentValue(FontProperty, m_fontRef);
        }

        //<summary>
        //Asetetaan uusi
        //</summary>
        private void ChangeFont(WpfFont newFont)
        {
            // The instance check stops a font from being disposed when the same font is assigned
            // again.
            if ((m_fontRef != null) && (m_fontRef != newFont))
                m_fontRef.Dispose();

            m_fontRef = newFont;

            xmhzl = ExtensionsClass.jdpdw(m_fontRef);
            // If the WpfFont yields no SharedFont, for example when newFont is null, the default
            // font is built instead.
            if (xmhzl == null)
                InitializeFont();
        }

        //<summary>
        //Asetetaan uusi
        //</summary>
        private void ChangeColor(System.Windows.Media.Color newColor)
        {


            // m_colorUI and xmhzk are always assigned together, so the WPF and rendering colors
            // cannot drift apart.
            m_colorUI = newColor;
            xmhzk = ExtensionsClass.jdoza(m_colorUI);
        }

        //<summary>
        //Deserialize values properly
        //</summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // xmhzk is NonSerialized and comes back as its default, so it is recomputed from the
            // deserialized m_colorUI.
            ChangeColor(m_colorUI);
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns>
        /// An empty string.
        /// </returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// The value is cached in m_bVisible, and ckvgs is skipped when it is unchanged.
        /// </summary>
        internal static void OnVisibleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {ContourLineLabels labels=(ContourLineLabels)d; bool newValue = (bool)e.NewValue;if (labels.m_bVisible == newValue)  return;  labels.m_bVisible = newValue;labels.ckvgs(0u, null);}

        /// <summary>
        /// Registered default is false.
        /// </summary>
        public static readonly System.Windows.DependencyProperty VisibleProperty = System.Windows.DependencyProperty.Register(""+ryehn.relyo(19365)+"", typeof(bool), typeof(ContourLineLabels), new PropertyMetadata(false, OnVisibleChanged));
        [Description("Gets or sets text visibility. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// The first block gives the current font another yspxo call while its xmhzh is still null.
        /// A null new value is accepted, which clears m_fontRef and sets xmhzl to whatever jdpdw
        /// returns for null.
        /// </summary>
        internal static void OnFontChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {ContourLineLabels labels=(ContourLineLabels)d; WpfFont newValue = (WpfFont)e.NewValue;
            //Wait for WPF font initialization. WPF-font isn't initialized when this class is instantiated, because of Font property is initializing it with null LightningChartUltimate refreence. After Chart property is set and precondition and WPF-font initialization occurs for the second time, font will be initialized with reference to the correct LightningChartUltimate.
            if (labels.m_fontRef != null)
                if (labels.m_fontRef.xmhzh == null)
                    labels.m_fontRef.yspxo(labels);

            // For example, when InitializeFont re-sets the font it just stored, this returns
            // before yspxo and ckvgs run a second time.
            if ((labels.m_fontRef == newValue) && (newValue != null))  return; 
            if (newValue != null) newValue.yspxo(labels);//initialize sub element.
            labels.m_fontRef = newValue;//save new font.
            labels.xmhzl = ExtensionsClass.jdpdw(labels.m_fontRef);
            labels.ckvgs(0u, null);//update chart and UI.
        }

        [Description("Gets or sets title font. This is a dependency property.")]
        public WpfFont Font
        {
            get
            {
                return (WpfFont)GetValue(FontProperty);
            }
            set
            {
                SetValue(FontProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty FontProperty = System.Windows.DependencyProperty.Register(""+ryehn.relyo(19373)+"", typeof(WpfFont), typeof(ContourLineLabels), new PropertyMetadata(null, OnFontChanged));

        /// <summary>
        /// ChangeColor updates both color fields before the chart update.
        /// </summary>
        internal static void OnColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {ContourLineLabels labels=(ContourLineLabels)d; System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;  if (labels.m_colorUI == newValue)  return;  labels.ChangeColor(newValue);labels.ckvgs(0u, null);}

        [Description("Gets or sets color. This is a dependency property.")]
        [DefaultValueAttribute(typeof(System.Windows.Media.Color), "Black")]
        public System.Windows.Media.Color Color
        {
            get {
                return (System.Windows.Media.Color)GetValue(ColorProperty);
            }
            set
            {
 
                SetValue(ColorProperty, value);
            }
        }

        /// <summary>
        /// Registered default is Colors.Black, matching the color set in InitializeChart.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ColorProperty = System.Windows.DependencyProperty.Register(""+ryehn.relyo(19368)+"", typeof(System.Windows.Media.Color), typeof(ContourLineLabels), new PropertyMetadata(Colors.Black, OnColorChanged));

        /// <summary>
        /// Null is stored as is; ckvgs is skipped only when the string equals the cached one.
        /// </summary>
        internal static void OnLabelsNumberFormatChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {ContourLineLabels labels=(ContourLineLabels)d; string newValue = (string)e.NewValue;if (labels.m_strLabelsNumberFormat == newValue)  return;  labels.m_strLabelsNumberFormat = newValue;labels.ckvgs(0u, null);}


        [Description("Gets or sets labels number format. This is a dependency property.")]
        [DefaultValueAttribute(typeof(string), "0.0")]
        public string LabelsNumberFormat
        {
            get {
                return (string)GetValue(LabelsNumberFormatProperty);
            }
            set
            {
                SetValue(LabelsNumberFormatProperty, value);
            }
        }
        public static readonly System.Windows.DependencyProperty LabelsNumberFormatProperty = System.Windows.DependencyProperty.Register(""+ryehn.relyo(19378)+"", typeof(string), typeof(ContourLineLabels), new PropertyMetadata(ryehn.relyo(19343), OnLabelsNumberFormatChanged));


    }
}
