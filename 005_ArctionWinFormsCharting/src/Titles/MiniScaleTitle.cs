namespace Arction.WinForms.Charting.Titles{
    using System;
    using Arction.WinForms.Charting;

    /// <summary>
    /// Mini scale title. Shows text near mini scale axes.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Mini scale title. Shows text near mini scale axes.")]
    public class MiniScaleTitle : BorderedFilledTitle
    {
        /// <summary>
        /// Default is Far, but Construct sets Center, so a new instance never matches its
        /// DefaultValue.
        /// </summary>
        internal Alignment m_enumAlign = Alignment.Far;
        /// <summary>
        /// Default of 10 matches the DefaultValue attribute on Distance.
        /// </summary>
        internal int m_iDistance = 10;

        #region Constructors
        /// <summary>
        /// Construct with default settings.
        /// </summary>
        public MiniScaleTitle()
            : this(null)
        {
        }
        
        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public MiniScaleTitle(IChartNode owner)
            : base(owner, InitType.MiniScaleTitle)
        {
            Construct();
        }

        /// <summary>
        /// Construct with default settings and specific owner and type.
        /// </summary>
        /// <param name="owner">Owner.</param>
        /// <param name="type">Initialization type.</param>
        internal MiniScaleTitle(IChartNode owner, InitType type)
            : base(owner, type)
        {
            Construct();
        }
        #endregion

        #region Construction
        private void Construct()
        {
            // Overrides the field initializer; the designer will serialize Center because it
            // differs from the declared default.
            m_enumAlign = Alignment.Center;
        }

        protected override void CreateShadow()
        {
            base.CreateShadow();
            m_shadow.m_style = TextShadowStyle.Off;
        }
    
        #endregion

        #region Properties

        /// <summary>
        /// Alignment.
        /// </summary>
        [System.ComponentModel.Description("Alignment.")]
        [System.ComponentModel.DefaultValue(Alignment.Far)]
        public Alignment Align
        {
            get { return m_enumAlign; }
            set { m_enumAlign = value; InvokeValueChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Label distance from dimension line.
        /// </summary>
        [System.ComponentModel.Description("Label distance from dimension line.")]
        [System.ComponentModel.DefaultValue(10)]
        public int Distance
        {
            get { return m_iDistance; }
            set { m_iDistance = value; InvokeValueChanged(this, this, 0u, ""); }
        }
        #endregion
    }
}
