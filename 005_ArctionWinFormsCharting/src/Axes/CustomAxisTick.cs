/*
 * Holds one user-defined tick on an axis: its value, label text, length, visibility, color and
 * style. Each is exposed as a property whose setter stores the field and raises a change
 * notification. Color is kept twice: as a serialized System.Drawing.Color and as a rendering color
 * marked NonSerialized. SetColor writes both, and the deserialization callback calls it again so
 * that the rendering copy is rebuilt after loading.
 */
using System.ComponentModel;
using System;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Contains axis tick settings
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Custom axis tick")]
    public class CustomAxisTick : ChartNode
    {
        #region Fields

        internal String m_strText = "- - -";

        internal Boolean m_bVisible = true;

        internal Int32 m_iLength = 10;

        /// <summary>
        /// Not serialized; it is always derived from m_colorUI inside SetColor, so assign color
        /// only through SetColor or the two fields stop matching.
        /// </summary>
        [NonSerialized] internal Arction.RenderingDefinitions.ColorRD m_fRD_Color = Arction.RenderingDefinitions.ColorRD.White;

        internal Double m_dValue = 0;

        internal CustomTickStyle m_style;


        /// <summary>
        /// Serializable color property
        /// </summary>
        private System.Drawing.Color m_colorUI = System.Drawing.Color.White;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomAxisTick()
            : this((AxisBase)null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomAxisTick(AxisBase owner)
          : this(owner, (Double)0, "- - -")
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="axisValue">Axis (X, Y) value</param>
        public CustomAxisTick(AxisBase owner, Double axisValue, String labelText) : base(owner)
        {
            // Both shorter constructors end here; the parameterless one passes a null owner, value
            // 0 and the text "- - -". The initial white rendering color is then converted to a
            // Color and passed back through SetColor so both color fields start equal.
            m_strText = labelText;
            m_dValue = axisValue;
            // Initialize color
            SetColor(Arction.WinForms.Charting.ExtensionsClass.ToColor(m_fRD_Color));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomAxisTick(AxisBase owner, Double axisValue, String labelText, Int32 tickLength, Boolean visible, System.Drawing.Color color, CustomTickStyle style)
            : base(owner)
        {
            m_dValue = axisValue;
            m_strText = labelText;
            // The length is stored as given, without the 0 to 20 clamp that the Length setter
            // applies.
            m_iLength = tickLength;
            m_bVisible = visible;
            // Goes through SetColor so the rendering color is derived from the same value.
            SetColor(color);
            m_style = style;
        }

        /// <summary>
        /// Initializes color.
        /// </summary>
        private void SetColor(System.Drawing.Color color)
        {
            // The UI color is stored first because the rendering color is converted from it on the
            // next line.
            m_colorUI = color;
            m_fRD_Color = Arction.WinForms.Charting.ExtensionsClass.ToColorRD(m_colorUI);
        }
        #endregion


        /// <summary>
        /// See <see cref="IChartNode.Dispose()"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Nothing extra is owned here, so disposal is left entirely to the base node.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Deserialize event handler.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Initializes color.
            SetColor(m_colorUI);
        }

        public override string ToString()
        {
            // Always returns an empty string rather than the label text or value.
            return "";
        }

        #region Properties
        /// <summary>
        ///  Used to set Axis (X,Y) value. 
        /// </summary>
        [Description("Value at axis.")]
        [DefaultValue(typeof(Double), "0")]
        public Double AxisValue
        {
            get
            {
                return m_dValue;
            }
            set
            {
                m_dValue = value;
                // This setter and the others in this class notify on every assignment, even when
                // the new value equals the old one.
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Used to set CustomAxisTickLabel Text. 
        /// </summary>
        [Description("Used to set Label text.")]
        [DefaultValue("- - -")]
        public String LabelText
        {
            get
            {
                return m_strText;
            }
            set
            {
                m_strText = value;
                NotifyPropertyChanged();
            }
        }


        /// <summary>
        /// Used to define visibility. 
        /// </summary>
        [Description("Used to define visibility.")]
        [DefaultValue(true)]
        public Boolean Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Used to set Custom Tick Length.
        /// </summary>
        [Description("Used to set Tick Length.")]
        [DefaultValue((Int32)10)]
        public Int32 Length
        {
            get
            {
                return m_iLength;
            }
            set
            {
                // Clamps into 0 to 20 before storing: -3 stores 0, 25 stores 20 and 12 stores 12,
                // and the notification follows in every case.
                if (value < 0)
                    m_iLength = 0;
                else if (value > 20)
                    m_iLength = 20;
                else
                    m_iLength = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Used to set CustomAxis Color.
        /// </summary>
        [Description("Used to set Line color.")]
        [DefaultValue(typeof(System.Drawing.Color), "White")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        public System.Drawing.Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                // SetColor updates both color fields; RefreshProperties.All asks a property grid
                // to reread every property after this one changes.
                SetColor(value);
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Used to set Custom Tick And Grid Style.
        /// </summary>
        [Description("Used to set Custom Tick And Grid Style.")]
        [DefaultValue(typeof(CustomTickStyle), "TickAndGrid")]
        public Arction.WinForms.Charting.Axes.CustomTickStyle Style
        {
            get
            {
                return m_style;
            }
            set
            {
                m_style = value;
                NotifyPropertyChanged();
            }
        }

        #endregion Properties
    }
}
