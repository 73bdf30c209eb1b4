using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;
using System.Drawing;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Axis tick style class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis tick style class.")]
    public class AxisTickStyle : ChartNode
    {
        [NonSerialized]
        internal AxisBase m_attachedAxis = null;


        internal Color m_colorUI;
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.White;

        internal int m_iLineLength = 5;
        internal bool m_bVisible = true;
        internal Alignment m_enumAlignment = Alignment.Near;

        ///<summary>
        /// Constructs AxisTickStyle.
        ///</summary>
        public AxisTickStyle() //needs parent
            : this(null)
        {
        }

         /// <summary>
        /// Constructs AxisTickStyle.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public AxisTickStyle(IChartNode owner)
            : base(owner)
        {
            // Construct runs from the base constructor path, so subclasses overriding it run
            // before their own constructor bodies.
            Construct();
        }
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The axis link is dropped whether or not disposing is true.
            m_attachedAxis = null;
            base.Dispose(disposing);
        }



        /// <summary>
        /// Initializes class.
        /// </summary>
        protected virtual void Construct()
        {
            this.m_iLineLength = 5;
            this.m_enumAlignment = Alignment.Near;

            // Every new style starts white, matching the default value declared on the Color
            // property.
            SetColor(ExtensionsClass.ToColor(ColorRD.White));
        }

        private void SetColor(Color newColor)
        {
            this.m_colorUI = newColor;
            this.m_colorRD = ExtensionsClass.ToColorRD(this.m_colorUI);
        }


        /// <summary>
        /// Clean up after deserialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the non-serialized m_colorRD from the serialized UI color, so both stay in
            // sync after load.
            SetColor(this.m_colorUI);
        }


        /// <summary>
        /// Convert class contents to string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override String ToString()
        {
            return "";
        }



        #region Properties

        /// <summary>
        /// Line length.
        /// </summary>
        [Description("Line length.")]
        [DefaultValue(5)]
        public int LineLength
        {
            get
            {
                return this.m_iLineLength;
            }
            set
            {
                // Negative lengths are stored as 0. The change notification fires even when the
                // value is unchanged.
                if (value < 0)
                {
                    this.m_iLineLength = 0;
                }
                else
                {
                    this.m_iLineLength = value;
                }               

                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Defines if division ticks are visible or not.
        /// </summary>
        [Description("Defines if division ticks are visible or not.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return this.m_bVisible;
            }
            set
            {
                this.m_bVisible = value;
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Tick alignment.
        /// </summary>
        [Description("Tick alignment.")]
        [DefaultValue(Alignment.Near)]
        public Alignment Alignment
        {
            get
            {
                return this.m_enumAlignment;
            }
            set
            {
                this.m_enumAlignment = value;
                OnPropertyChanged(this, this, 0, "");
            }
        }


        /// <summary>
        /// Line color.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Line color.")]
        [DefaultValue(typeof(Color), "White")]
        public Color Color
        {
            get
            {
                return this.m_colorUI;
            }
            set
            {
                SetColor(value);
                OnPropertyChanged(this, this, 0, "");
            }
        }
        #endregion Properties

    }
}
